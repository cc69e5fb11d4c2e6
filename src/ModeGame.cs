/// <summary>
/// The game modes; every mode but DeathMatch splits the players into two teams.
/// </summary>
public enum ModeGame {
    DeathMatch,
    TeamDeathMatch,
    CaptureFlags,
    Domination
}
