using UnityEngine;

/// <summary>
/// A weapon part's view from the menu, with the mount points for the other parts.
/// </summary>
public class WeaponSkinElementMenu : MonoBehaviour {
    public Transform spawnerSilencer;
    public Transform spawnerLaser;
    public Transform spawnerOpticalSight;
    public Transform spawnerUnderGranage;
}
