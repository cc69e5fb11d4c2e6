/// <summary>
/// A game mode with the ways its match can end; selectedIndexEndType picks the one in force.
/// </summary>
[System.Serializable]
public class GameModeInfo {
    public ModeGame modeGame;
    public EndTypeInfo[] availableEndTypes;
    public int selectedIndexEndType;
}
