using UnityEngine;

/// <summary>
/// One weapon of the catalogue. speedShoot is the pause between shots in seconds, bulletsInOboyma the
/// clip and bulletsReserve the rounds besides it (-1 is unlimited).
/// </summary>
[System.Serializable]
public class WeaponInfo {
    public string name;
    public UpgradeType upgradeType;
    public BaseWeapon prefabWeapon;

    [Header("Shooting")]
    public float damage = 10f;
    public float bulletSpeed = 20f;
    public float speedShoot = 0.3f;
    public float spreadAngle = 2f;
    public int bulletsInOboyma = 7;
    public int bulletsReserve = -1;
    public float reloadDuration = 1.5f;

    [Header("View")]
    public float scaleForGame = 1f;
    public Vector3 fixedPositionForGame;
    public MuzzleFlash prefabMuzzleFlash;
    public Sprite iconSpriteMini;

    [Header("Sounds")]
    public AudioClip clipShoot1;
    public AudioClip clipShootSilencer;
    public float volumeShoot1 = 1f;
    public AudioClip clipMagazineEject;
    public AudioClip clipMagazineInsert;
}
