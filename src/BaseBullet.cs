using UnityEngine;

/// <summary>
/// Flies along its rotation (mirrored when its x scale is) at moveSpeed once Run is called. It hits
/// the first body part of another player or the ground on its way, and goes away after lifeTime
/// either way.
/// </summary>
public class BaseBullet : MonoBehaviour {
    [HideInInspector] public BasePlayer parentPlayer;
    [HideInInspector] public float damage;
    [HideInInspector] public float moveSpeed;

    public float lifeTime = 2f;
    public float force = 5f;

    private bool isRun;

    public void SetLayerBullet(bool value) {
        gameObject.layer = LayerMask.NameToLayer(value ? "Bullet" : "Default");
    }

    public void Run() {
        isRun = true;
        Destroy(gameObject, lifeTime);
    }

    void Update() {
        if (!isRun) {
            return;
        }

        Vector2 direction = transform.rotation * Vector3.right;
        // A bullet that a left-facing weapon mirrored flies the mirrored way.
        if (transform.lossyScale.x < 0) {
            direction.x = -direction.x;
        }
        float step = moveSpeed * Time.deltaTime;

        // The whole step is checked, so a fast bullet can't pass through a thin part.
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(transform.position, direction, step)) {
            if (hit.transform.tag == "Ground") {
                Stop();
                return;
            }

            PartRagdoll part = hit.transform.GetComponent<PartRagdoll>();
            // Only the living body of another player counts; a dead body has left its player.
            if (part && part.parentRagdoll && part.parentRagdoll.parentPlayer && part.parentRagdoll.parentPlayer != parentPlayer && part.parentRagdoll.parentPlayer.ragdoll == part.parentRagdoll) {
                part.parentRagdoll.parentPlayer.SetDamage(parentPlayer, damage, part.name, direction * force, hit.point);
                Stop();
                return;
            }
        }

        transform.position += (Vector3)(direction * step);
    }

    private void Stop() {
        isRun = false;
        Destroy(gameObject);
    }
}
