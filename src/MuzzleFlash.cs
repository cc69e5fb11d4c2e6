using UnityEngine;

/// <summary>
/// The flash at the muzzle; it removes itself shortly after it appears.
/// </summary>
public class MuzzleFlash : MonoBehaviour {
    public float lifeTime = 0.05f;

    void Start() {
        Destroy(gameObject, lifeTime);
    }
}
