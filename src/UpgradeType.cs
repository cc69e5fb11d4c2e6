/// <summary>
/// What an upgrade applies to: the player itself or one kind of weapon.
/// </summary>
public enum UpgradeType {
    Player,
    Pistol,
    Shotgun,
    Rifle
}
