using UnityEngine;

/// <summary>
/// The player the user controls; LocalPlayerInstance is the one on this device.
/// </summary>
public class UserPlayer : BasePlayer {
    public static UserPlayer LocalPlayerInstance;

    public override void Awake() {
        if (!photonView || photonView.isMine) {
            LocalPlayerInstance = this;
        }
        base.Awake();
    }

    /// <summary>
    /// The reload button: reloads a part-empty clip.
    /// </summary>
    public void Reloading() {
        if (ragdoll && ragdoll.weapon) {
            ragdoll.weapon.StartReloading();
            ragdoll.weapon.RefreshReloadingUI();
        }
    }
}
