/// <summary>
/// One skin of a weapon part; isOpen and isSelected are the user's saved state.
/// </summary>
[System.Serializable]
public class WeaponSkinInfo {
    public string name;
    public bool isDefaultOpen;
    public bool isOpen;
    public bool isSelected;
    public WeaponSkinElementMenu prefabWeaponSkinElementMenu;
}
