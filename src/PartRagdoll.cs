using UnityEngine;

/// <summary>
/// One body part with its collider, tagged "Player". Its name is what SetDamage reads: "golova" is
/// the head.
/// </summary>
public class PartRagdoll : MonoBehaviour {
    public Ragdoll parentRagdoll;

    void Awake() {
        if (!parentRagdoll) {
            parentRagdoll = GetComponentInParent<Ragdoll>();
        }
    }
}
