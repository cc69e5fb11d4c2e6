/// <summary>
/// What an on-screen button does (ButtonControlPlayer).
/// </summary>
public enum TypeControlAction {
    MoveLeft,
    MoveRight,
    SitDown,
    Jump,
    MoveLeftAndJump,
    MoveRightAndJump,
    ShootLeft,
    ShootRight
}
