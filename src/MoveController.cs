using UnityEngine;

/// <summary>
/// Runs, jumps and crouches the player's body and hands the fire button to the ragdoll's weapon.
/// BasePlayer tells it each frame whether the feet are on the ground.
/// </summary>
public class MoveController : MonoBehaviour {
    public float speedMove = 4f;
    public float speedJump = 8f;

    [HideInInspector] public bool isSitDown;
    [HideInInspector] public bool isTurnRight = true;

    private Rigidbody2D body;
    private BasePlayer player;
    private int moveDirection;
    private bool isJump;
    private bool isGrounded;

    void Awake() {
        body = GetComponent<Rigidbody2D>();
        player = GetComponent<BasePlayer>();
    }

    void Update() {
        if (!body) {
            return;
        }
        // A dead player's body is kinematic and stays where it fell.
        if (body.bodyType != RigidbodyType2D.Dynamic) {
            body.velocity = Vector2.zero;
            return;
        }

        // Crouching holds the body in place; the run resumes when the player stands up.
        float speedX = isSitDown ? 0f : moveDirection * speedMove;
        body.velocity = new Vector2(speedX, body.velocity.y);

        // A held jump jumps again on every landing.
        if (isJump) {
            JumpOnce();
        }
    }

    // Only Update writes the run to the body, so a disabled controller stops it here.
    void OnDisable() {
        if (body) {
            body.velocity = new Vector2(0f, body.velocity.y);
        }
    }

    public void MoveLeft() {
        moveDirection = -1;
        if (!IsAiming()) {
            ChangeTurnRight(false);
        }
    }

    public void MoveRight() {
        moveDirection = 1;
        if (!IsAiming()) {
            ChangeTurnRight(true);
        }
    }

    public void MoveStop() {
        moveDirection = 0;
    }

    public void StartJump() {
        isJump = true;
        JumpOnce();
    }

    public void EndJump() {
        isJump = false;
    }

    /// <summary>
    /// Jumps only from the ground and not while the body still rises.
    /// </summary>
    public void JumpOnce() {
        if (body && isGrounded && !isSitDown && body.velocity.y <= 0.01f) {
            body.velocity = new Vector2(body.velocity.x, speedJump);
            isGrounded = false;
        }
    }

    public void SitDown() {
        isSitDown = true;
    }

    public void EndSitDown() {
        isSitDown = false;
    }

    /// <summary>
    /// Faces the body: the ragdoll is mirrored on x when it looks left.
    /// </summary>
    public void ChangeTurnRight(bool value) {
        isTurnRight = value;
        if (player && player.ragdoll) {
            Vector3 scale = player.ragdoll.transform.localScale;
            player.ragdoll.transform.localScale = new Vector3(value ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x), scale.y, scale.z);
        }
    }

    public void SetIsGrounded(bool value) {
        isGrounded = value;
    }

    public bool GetIsGrounded() {
        return isGrounded;
    }

    public void ShootStart() {
        BaseWeapon weapon = GetWeapon();
        if (weapon) {
            weapon.ShootStart();
        }
    }

    public void ShootEnd() {
        BaseWeapon weapon = GetWeapon();
        if (weapon) {
            weapon.ShootEnd();
        }
    }

    public void ShootLeftStart() {
        ShootToSide(false);
    }

    public void ShootRightStart() {
        ShootToSide(true);
    }

    /// <summary>
    /// Turns to that side, aims level and fires.
    /// </summary>
    private void ShootToSide(bool right) {
        ChangeTurnRight(right);
        if (player && player.ragdoll) {
            player.ragdoll.SetAimingAngle(right ? 0f : 180f);
        }
        ShootStart();
    }

    private bool IsAiming() {
        return player && player.ragdoll && player.ragdoll.isAiming;
    }

    private BaseWeapon GetWeapon() {
        if (player && player.ragdoll) {
            return player.ragdoll.weapon;
        }
        return null;
    }
}
