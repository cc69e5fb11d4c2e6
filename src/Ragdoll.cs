using UnityEngine;

/// <summary>
/// The player's body, instantiated on every respawn. It holds the weapon, turns it to the aiming
/// angle and faces the body that way, and plays the body's animations.
/// </summary>
public class Ragdoll : MonoBehaviour {
    [HideInInspector] public BasePlayer parentPlayer;
    public Animator animator;
    public Transform weaponSpawner;
    public Transform flagSpawner;
    public AimingSegment prefabAimingSegment;

    [HideInInspector] public BaseWeapon weapon;
    [HideInInspector] public float aimingAngle;
    [HideInInspector] public bool isAiming;

    void Awake() {
        if (!animator) {
            animator = GetComponent<Animator>();
        }
    }

    /// <summary>
    /// The local player appears with the default weapon, every other player with a random one.
    /// </summary>
    void Start() {
        if (!WeaponsManager.instance) {
            return;
        }
        if (parentPlayer && parentPlayer.IsUser()) {
            AddedWeapon(WeaponsManager.instance.GetDefaultWeaponInfo());
        }
        else {
            AddedWeapon(WeaponsManager.instance.GetRandomWeaponInfo());
        }
    }

    public void AddedWeapon(WeaponInfo info) {
        if (info == null || !info.prefabWeapon) {
            return;
        }
        if (weapon) {
            Destroy(weapon.gameObject);
        }

        weapon = Instantiate(info.prefabWeapon, weaponSpawner ? weaponSpawner : transform);
        weapon.parentPlayer = parentPlayer;
        ConvertMenuToGame convert = weapon.GetComponent<ConvertMenuToGame>();
        if (convert) {
            convert.InitForPlayer(parentPlayer);
        }
        weapon.SetInfo(info);
    }

    public void AddedDefaultWeapon() {
        AddedWeapon(WeaponsManager.instance.GetDefaultWeaponInfo());
    }

    public void SetIsAiming(bool value) {
        isAiming = value;
    }

    public void SetAimingAngle(float value) {
        aimingAngle = value;
    }

    /// <summary>
    /// While aiming the body faces the side of the aim (straight up or down keeps the side) and the
    /// weapon points at aimingAngle, so bullets leave at that angle; otherwise the weapon points
    /// level to the side the body faces.
    /// </summary>
    public void Aiming() {
        MoveController moveController = parentPlayer ? parentPlayer.moveController : null;
        bool isRight = moveController ? moveController.isTurnRight : true;
        if (isAiming) {
            float cos = Mathf.Cos(aimingAngle * Mathf.Deg2Rad);
            if (cos > 0.01f) {
                isRight = true;
            }
            else if (cos < -0.01f) {
                isRight = false;
            }
        }
        if (moveController) {
            moveController.ChangeTurnRight(isRight);
        }

        if (weaponSpawner) {
            // The holder turns within the body, which faces left by mirroring: there the angle is
            // mirrored too.
            float angle = isAiming ? aimingAngle : (isRight ? 0f : 180f);
            weaponSpawner.localRotation = Quaternion.Euler(0f, 0f, isRight ? angle : 180f - angle);
        }
    }

    public void ShowDamageAnimation() {
        if (animator) {
            animator.SetTrigger("damage");
        }
    }

    /// <summary>
    /// The body stops shooting, its parts leave the players' layer and it falls where it stands.
    /// </summary>
    public void ShowDead() {
        if (animator) {
            animator.SetTrigger("dead");
        }
        if (weapon) {
            weapon.ShootEnd();
        }
        SetLayerAllParts("PlayerDead");

        gameObject.AddComponent<Rigidbody2D>();
        gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
    }

    public void StartAnimationReloading() {
        if (animator) {
            animator.SetTrigger("reload");
        }
    }

    public void EndAnimationReloading() {
        if (animator) {
            animator.SetTrigger("reloadEnd");
        }
    }

    public PartRagdoll GetPart(string namePart) {
        foreach (PartRagdoll part in GetComponentsInChildren<PartRagdoll>(true)) {
            if (part.name == namePart) {
                return part;
            }
        }
        return null;
    }

    public void SetLayerAllParts(string nameLayer) {
        int layer = LayerMask.NameToLayer(nameLayer);
        foreach (PartRagdoll part in GetComponentsInChildren<PartRagdoll>(true)) {
            part.gameObject.layer = layer;
        }
    }
}
