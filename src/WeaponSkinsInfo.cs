/// <summary>
/// The skin parts of one weapon.
/// </summary>
[System.Serializable]
public class WeaponSkinsInfo {
    public string nameWeapon;
    public WeaponPartInfo[] parts;
}
