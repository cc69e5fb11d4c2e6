/// <summary>
/// One part of a weapon ("body", "silencer", "laser", "opticalSight", "underGranade") and its skins.
/// </summary>
[System.Serializable]
public class WeaponPartInfo {
    public string namePart;
    public WeaponSkinInfo[] skins;
}
