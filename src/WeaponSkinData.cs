/// <summary>
/// The saved state of one skin in WeaponsData.gd.
/// </summary>
[System.Serializable]
public class WeaponSkinData {
    public string weaponName;
    public string partName;
    public string skinName;
    public bool isOpen;
    public bool isSelected;
}
