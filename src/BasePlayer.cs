/*
 * Drives one networked player character: it scales its health from upgrades, spawns and removes a
 * ragdoll child, picks animation triggers from a ground check and per-frame movement, and applies
 * damage, death and flag carrying. Most state changes run locally first and are then repeated to
 * other clients through buffered Photon RPCs. That forwarding happens only when the id passed in
 * equals the local one, so a call that arrives from the network is not sent on again. Dead clears
 * the ragdoll reference and RespawnWithId builds a new ragdoll. RagdollState lists the animation
 * states chosen each frame.
 */
using UnityEngine;
using UnityEngine.UI;


public class BasePlayer : Photon.PunBehaviour, IPunObservable {
    [Header("Prefabs")]
    public Ragdoll prefabRagdoll;

    [HideInInspector]
    public MoveController moveController;

    [HideInInspector]
    public Ragdoll ragdoll;

    Collider2D mainCollider;

    [Header("Check Ground")]
    public Transform groundTrigger;
    public LayerMask maskGround;

    public string playerName = "GG";
    /// <summary>
    /// Scaled once in Start by the health upgrade, then used as the full-health value and as the
    /// denominator of the health bar fill.
    /// </summary>
    private float maxHealth = 100f;
    public float health = 100f;
    /// <summary>
    /// Stays -1 until set; in DeathMatch it is replaced by the view id, so every player gets a team
    /// of its own.
    /// </summary>
    public int teamId = -1;

    /// <summary>
    /// Last state sent to the animator; triggers are fired only when the newly calculated state
    /// differs from it.
    /// </summary>
    RagdollState currentRagdollState;
    /// <summary>
    /// Position at the previous state calculation, used to get the movement delta for one frame.
    /// </summary>
    Vector3 prevPosition;

    public PlayerInfoUI infoUI;
    public GameObject canvasHealth;
    public Image imageHealth;
    public Text textPlayerName;
    public Image imageReloading;

    protected Rigidbody2D mainBody;
    protected bool isDead = false;

    [HideInInspector]
    public int countKills = 0;
    public int countDeath = 0;

    public int playerId;

    /// <summary>
    /// Flag currently carried, or null when none.
    /// </summary>
    private FlagMid flag;

    public virtual void Awake() {
        moveController = GetComponent<MoveController>();
        mainBody = GetComponent<Rigidbody2D>();
    }

    public virtual void Start() {
        // Multiplier from a percentage upgrade: a value of 20 gives 1.2, so 100 health becomes
        // 120. The local user gets its own upgrade value and other players get a random one.
        float koefMaxHealth = 1f;
        if (UpgradesManager.instance) {
            if (IsUser()) {
                koefMaxHealth = 1f + UpgradesManager.instance.GetValueForUpgrade(UpgradeType.Player, UpgradeParamType.IncreasePlayerHealth) / 100f;
            }
            else {
                koefMaxHealth = 1f + UpgradesManager.instance.GetRandomValueForUpgrade(UpgradeType.Player, UpgradeParamType.IncreasePlayerHealth) / 100f;
            }
        }
        maxHealth = maxHealth * koefMaxHealth;

        // In DeathMatch the view id becomes the team, so each other player's team differs from the
        // local one and counts as an opponent.
        if (ModesManager.instance && ModesManager.instance.GetCurrentMode().modeGame == ModeGame.DeathMatch)
            if (photonView)
                teamId = photonView.viewID;

        // Only the owning client, or an object without a view, spawns itself. Remote copies are
        // set up by the buffered RespawnWithId RPC that the owner sends.
        if (!photonView || photonView.isMine) {
            Respawn();
        }

        if (MultiplayerGameManager.instance)
            MultiplayerGameManager.instance.AddedPlayerToArray(this);

        // Health bars of players outside the local player's team are tinted red.
        if (UserPlayer.LocalPlayerInstance && UserPlayer.LocalPlayerInstance.teamId != teamId)
            imageHealth.color = new Color(231f / 255f, 47f / 255f, 56f / 255f);

    }

    /// <summary>
    /// Takes the spawn point from whichever game manager exists, or keeps the current position. It
    /// passes the local id so that RespawnWithId also forwards the spawn to other clients.
    /// </summary>
    public virtual void Respawn() {
        Vector3 freePosition = transform.position;
        if (MultiplayerGameManager.instance) {
            Debug.Log("MultiplayerGameManager.instance = " + MultiplayerGameManager.instance);
            freePosition = MultiplayerGameManager.instance.GetFreeSpawnPosition(teamId);
            MultiplayerGameManager.instance.AddedEffectTeleport(freePosition);
        }
        else if (TutorialGameManager.instance) {
            freePosition = TutorialGameManager.instance.GetFreeSpawnPosition(teamId);
        }
        RespawnWithId(GetThisPlayerId(), playerName, freePosition);
    }

    [PunRPC]
    public void RespawnWithId(int pId, string name, Vector3 position) {
        // Setup runs only when no ragdoll exists, so a repeated call on a live player changes
        // nothing here. The forwarding at the end still runs.
        if (ragdoll == null) {

            health = maxHealth;
            isDead = false;
            playerName = name;
            playerId = pId;
            if (textPlayerName)
                textPlayerName.text = playerName;

            if (moveController) {
                moveController.MoveStop();
                moveController.EndSitDown();
                moveController.EndJump();
            }


            // The body sits at the origin while the ragdoll is created at local zero. It is then
            // moved to the spawn point below, and prevPosition records the origin.
            transform.position = new Vector3(0f, 0f, 0f);
            prevPosition = transform.position;

            if (canvasHealth)
                canvasHealth.SetActive(true);

            // Resets health to full. With the local id this also broadcasts the value.
            RefreshHealth(playerId, maxHealth);

            // Dead switches the body to Kinematic, so it is made Dynamic again here.
            if (mainBody) {
                mainBody.bodyType = RigidbodyType2D.Dynamic;
            }

            if (prefabRagdoll) {
                ragdoll = Instantiate(prefabRagdoll, transform);
                ragdoll.transform.localPosition = Vector3.zero;
                ragdoll.parentPlayer = this;
            }


            transform.position = position;
            
            // On remote copies the MoveController and the Rigidbody2D simulation are switched off,
            // so this client does not drive them. The owner's ragdoll parts are moved to the
            // "Player" layer.
            if (photonView && !photonView.isMine) {
                GetComponent<MoveController>().enabled = false;
                GetComponent<Rigidbody2D>().simulated = false;
            }
            else {
                if (ragdoll) {
                    ragdoll.SetLayerAllParts("Player");
                }
            }

            // The camera follows only the local player and returns to its default zoom after
            // respawning.
            if(this==UserPlayer.LocalPlayerInstance) {
                CameraPlatformer cameraScene = FindObjectOfType<CameraPlatformer>();
                if (cameraScene) {
                    cameraScene.SetTarget(transform);
                    cameraScene.ToDefaultOrthoSize();
                }
            }
        }

        // OthersBuffered also delivers the spawn to clients that join later. Receivers get the
        // sender's id, which differs from their own, so they do not forward it again.
        if (photonView && playerId == GetThisPlayerId()) {
            photonView.RPC("RespawnWithId", PhotonTargets.OthersBuffered, playerId, playerName, position);
        }
    }

    public virtual void Update() {
        // While dead there is no ragdoll, so aiming and animation updates are skipped.
        if(isDead) {
            return;
        }

        if(ragdoll) {
            ragdoll.Aiming();
        }

        RefreshAnimationState();
    }

    /// <summary>
    /// The reader must take values in the same order they are written: sit down, facing, aim angle,
    /// aiming flag.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(moveController.isSitDown);
            stream.SendNext(moveController.isTurnRight);
            // A dead player has no ragdoll until it respawns, so it sends a level, lowered aim.
            stream.SendNext(ragdoll ? ragdoll.aimingAngle : 0f);
            stream.SendNext(ragdoll && ragdoll.isAiming);
        }
        else {
            if (moveController) {
                moveController.isSitDown = (bool)stream.ReceiveNext();
                moveController.ChangeTurnRight((bool)stream.ReceiveNext());
            }

            if (ragdoll) {
                ragdoll.aimingAngle = (float)stream.ReceiveNext();
                ragdoll.isAiming = (bool)stream.ReceiveNext();
            }
        }
    }

    /// <summary>
    /// The player counts as grounded if any collider in maskGround lies within 0.2 units of
    /// groundTrigger. In the air, rising gives JumpBegin; falling or level gives JumpEnd. On the
    /// ground, crouching comes first, then Stay when deltaX is exactly 0. Otherwise the state is
    /// Walk when moving the way the player faces and WalkBack when moving the other way. For
    /// example, deltaX -0.1 while facing left gives Walk, and the same move while facing right
    /// gives WalkBack.
    /// </summary>
    private RagdollState CalculateNewRagdollState() {
        moveController.SetIsGrounded(Physics2D.OverlapCircle(groundTrigger.position, 0.2f, maskGround));

        Vector3 newPosition = transform.position;
        float deltaX = newPosition.x - prevPosition.x;
        float deltaY = newPosition.y - prevPosition.y;
        // Updated on every call, so the deltas cover one Update frame.
        prevPosition = newPosition;

        if (moveController.GetIsGrounded() == false ) {
            if (deltaY > 0) {
                return RagdollState.JumpBegin;
            }
            else  {
                return RagdollState.JumpEnd;
            }
        }
        else {
            if(moveController.isSitDown) {
                return RagdollState.SitDown;
            }
            else {
                if (deltaX == 0) {
                    return RagdollState.Stay;
                }
                else if ((deltaX > 0 && moveController.isTurnRight) || (deltaX < 0 && moveController.isTurnRight==false)) {
                    return RagdollState.Walk;
                }
                else {
                    return RagdollState.WalkBack;
                }
            }
        }
    }

    private void RefreshAnimationState() {
        RagdollState newRagdollState = CalculateNewRagdollState();
        // Every trigger is reset before setting the new one, so a trigger still pending from an
        // earlier state cannot fire after the change.
        if (currentRagdollState != newRagdollState) {
            currentRagdollState = newRagdollState;
            if (ragdoll) {

                ragdoll.animator.ResetTrigger("walk");
                ragdoll.animator.ResetTrigger("walkBack");
                ragdoll.animator.ResetTrigger("stay");
                ragdoll.animator.ResetTrigger("JumpBegin");
                ragdoll.animator.ResetTrigger("JumpEnd");
                ragdoll.animator.ResetTrigger("SitDown");

                switch (currentRagdollState) {
                    case RagdollState.Stay:
                        ragdoll.animator.SetTrigger("stay");
                        break;
                    case RagdollState.Walk:
                        ragdoll.animator.SetTrigger("walk");
                        break;
                    case RagdollState.WalkBack:
                        ragdoll.animator.SetTrigger("walkBack");
                        break;
                    case RagdollState.JumpBegin:
                        ragdoll.animator.SetTrigger("JumpBegin");
                        break;
                    case RagdollState.JumpEnd:
                        ragdoll.animator.SetTrigger("JumpEnd");
                        break;
                    case RagdollState.SitDown:
                        ragdoll.animator.SetTrigger("SitDown");
                        break;
                }
            }
        }
    }

    [PunRPC]
    public void RefreshHealth(int pId, float value) {
        // The damage animation plays only when health goes down; healing or an equal value does
        // not play it.
        if (value < health) {
            if (ragdoll) {
                ragdoll.ShowDamageAnimation();
            }
        }
        health = value;
        if (imageHealth)
            imageHealth.fillAmount = health / maxHealth;

        // Only a call carrying the local player's id is broadcast, so copies received over the
        // network stop here.
        if (photonView && pId == PhotonNetwork.player.ID)
            photonView.RPC("RefreshHealth", PhotonTargets.OthersBuffered, PhotonNetwork.player.ID, health);

    }

    public void IncreaseHealth(float value) {
        // Healing is capped at maxHealth: 90 health plus 30 with a maximum of 100 gives 100.
        RefreshHealth( GetThisPlayerId(), Mathf.Min(health + value, maxHealth));
    }

    /// <summary>
    /// Returns true on every path, including when the target is already dead. A hit on the part
    /// named "golova" deals 2.5 times the damage, so 40 becomes 100, and that rounded value is
    /// shown in the headshot effect. Health never drops below 0.
    /// </summary>
    public bool SetDamage(BasePlayer fromPlayer, float value, string partName, Vector2 force, Vector2 pointContact) {
        if (isDead)
            return true;

        if(partName == "golova") {
            value = value * 2.5f;

            if (MultiplayerGameManager.instance)
                MultiplayerGameManager.instance.AddedEffectHeadshot(pointContact, (int)value);
        }

        RefreshHealth(GetThisPlayerId(), Mathf.Max(health - value, 0f));

        // The killer's team and the killer's own score are credited only when a multiplayer
        // manager exists.
        if (health <= 0f) {
            Dead(GetThisPlayerId(), fromPlayer.playerId, force);

            if (MultiplayerGameManager.instance) {
                MultiplayerGameManager.instance.IncTeamKills(fromPlayer.teamId);
                MultiplayerGameManager.instance.IncScoreForPlayer(fromPlayer);
            }
        }

        return true;
    }

    [PunRPC]
    protected virtual void Dead(int pId, int fromPlayerId, Vector2 force) {
        // Guards against dying twice, for example from a second hit or from a buffered RPC.
        if (isDead)
            return;

        if (MultiplayerGameManager.instance)
            MultiplayerGameManager.instance.PlaySoundDeath(transform.position);

        canvasHealth.SetActive(false);
        mainBody.bodyType = RigidbodyType2D.Kinematic;
        isDead = true;
        countDeath++;
        ragdoll.ShowDead();

        // The head part is taken before the ragdoll is detached and the reference is cleared; the
        // death camera follows it.
        PartRagdoll headPart = ragdoll.GetPart("golova");

        // The flag is dropped while the ragdoll, whose flagSpawner holds it, still exists.
        DropFlag();

        // The ragdoll is detached so it stays visible for 3 seconds before it is destroyed.
        // Clearing the reference lets RespawnWithId build a new one.
        ragdoll.transform.parent = null;
        Destroy(ragdoll.gameObject, 3f);
        ragdoll = null;

        // A call carrying the local id is forwarded to other clients. Received calls take the
        // other branch, which shows the respawn timer and points the local camera at the head with
        // the death zoom.
        if (pId == GetMasterPlayerId()) {
            photonView.RPC("Dead", PhotonTargets.OthersBuffered, PhotonNetwork.player.ID, fromPlayerId, force);
        }
        else {
            ShowTimerToRespawn();

            if (this == UserPlayer.LocalPlayerInstance) {
                CameraPlatformer cameraScene = FindObjectOfType<CameraPlatformer>();
                if (cameraScene && headPart) {
                    cameraScene.SetTarget(headPart.transform);
                    cameraScene.ToDeadOrthoSize();
                }
            }
        }

        // Adds an entry to the kill feed, with the killer's weapon mini icon when the killer still
        // holds a weapon.
        if (MultiplayerGameManager.instance) {
            BasePlayer fromP = MultiplayerGameManager.instance.GetPlayer(fromPlayerId);
            Sprite spriteInfoFromPlayer = null;
            if (fromP && fromP.ragdoll && fromP.ragdoll.weapon) {
                spriteInfoFromPlayer = fromP.ragdoll.weapon.GetInfo().iconSpriteMini;
            }
            if (MenuInGame.instance) {
                // A killer who has left the room is shown as "Unknown", as the flag feed does.
                MenuInGame.instance.panelKilledInfo.AddedTextKilled(fromP ? fromP.playerName : "Unknown", playerName, spriteInfoFromPlayer);
            }
        }
    }

    public virtual void ShowTimerToRespawn() {
        // The 3-second respawn countdown appears only on the owner's client.
        if (photonView.isMine) {
            MenuInGame menu = FindObjectOfType<MenuInGame>();
            menu.ShowTimeToRespawn(3);
        }
    }

    public bool IsDead() {
        return isDead;
    }

    private void LateUpdate() {
        if(isDead) {
            return;
        }
    }

    public int GetThisPlayerId() {
        // Offline, each player object has its own view id, which is used as its id; online, the
        // Photon player number is used.
        if (PhotonNetwork.offlineMode) {
            return photonView.viewID;
        }
        else {
            return PhotonNetwork.player.ID;
        }
    }
    /// <summary>
    /// Returns the local Photon player number; the name does not change this.
    /// </summary>
    public int GetMasterPlayerId() {
        return PhotonNetwork.player.ID;
    }

    [PunRPC]
    public void IncScoreKills(int pId) {
        countKills = countKills + 1;
        MenuInGame.instance.RefreshLeaderboard();

        if (pId == PhotonNetwork.player.ID)
            photonView.RPC("IncScoreKills", PhotonTargets.OthersBuffered, PhotonNetwork.player.ID);

        MultiplayerGameManager.instance.CheckGameOver();
    }

    public void OnDestroy() {

    }

    public override void OnLeftRoom() {
        Debug.Log("Player OnLeftRoom");
    }

    public override void OnDisconnectedFromPhoton() {
        Debug.Log("Player OnDisconnectedFromPhoton");
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
        Debug.Log("Player OnPhotonPlayerDisconnected");
    }

    public void RefreshReloadingUI() {
        if (ragdoll && ragdoll.weapon) {
            ragdoll.weapon.RefreshReloadingUI();
        }
    }

    /// <summary>
    /// Ammo counts go only to the local player's HUD, in either the game menu or the tutorial menu.
    /// The reload indicator on infoUI is shown for any player.
    /// </summary>
    public void RefreshReloadingUI(int countBulletsInOboyma, int countBulletsReserve, bool isReloading, float reloadDuration, Sprite iconMini) {

        if (UserPlayer.LocalPlayerInstance == this && MenuInGame.instance && MenuInGame.instance.playerBulletsUI) {
            MenuInGame.instance.playerBulletsUI.RefreshBullets(countBulletsInOboyma, countBulletsReserve, iconMini);
        }
        if (UserPlayer.LocalPlayerInstance == this && MenuInTutorial.instance && MenuInTutorial.instance.playerBulletsUI) {
            MenuInTutorial.instance.playerBulletsUI.RefreshBullets(countBulletsInOboyma, countBulletsReserve, iconMini);
        }
        if (isReloading) {
            infoUI.ShowReloading(reloadDuration);
        }
        else {
            infoUI.HideReloading();
        }
    }

    public virtual bool IsUser() {
        return this == UserPlayer.LocalPlayerInstance;
    }

    [PunRPC]
    public void SendMultiplayerStartAnimationReloading(int pId) {

    }

    [PunRPC]
    public void SendMultiplayerEndAnimationReloading(int pId) {

    }

    [PunRPC]
    public void StartAnimationReloading(int pId) {
        if(ragdoll) {
            ragdoll.StartAnimationReloading();
        }

        if (pId == GetMasterPlayerId()) {
            photonView.RPC("StartAnimationReloading", PhotonTargets.OthersBuffered, PhotonNetwork.player.ID);
        }
    }

    [PunRPC]
    public void EndAnimationReloading(int pId) {
        if (ragdoll) {
            ragdoll.EndAnimationReloading();
        }

        if (pId == GetMasterPlayerId()) {
            photonView.RPC("EndAnimationReloading", PhotonTargets.OthersBuffered, PhotonNetwork.player.ID);
        }
    }

    public void SetTeam(int team) {
        teamId = team;
    }

    public int GetTeam() {
        return teamId;
    }

    public void SetFlag(FlagMid value) {
        // The flag is attached to the ragdoll's flagSpawner with its local transform reset and its
        // x scale forced negative. With no ragdoll it is only stored; passing null just clears it.
        flag = value;
        if(flag && ragdoll) {
            flag.transform.parent = ragdoll.flagSpawner.transform;
            flag.transform.localPosition = Vector3.zero;
            flag.transform.localEulerAngles = Vector3.zero;
            flag.transform.localScale = new Vector3(-Mathf.Abs(flag.transform.localScale.x), flag.transform.localScale.y, flag.transform.localScale.z);
        }
    }

    public FlagMid GetFlag() {
        return flag;
    }

    private void DropFlag() {
        if (flag) {
            flag.Drop(this);
            SetFlag(null);
        }
    }

}

/// <summary>
/// States chosen by CalculateNewRagdollState; each one maps to exactly one animator trigger.
/// </summary>
public enum RagdollState {
    Stay,
    Walk,
    WalkBack,
    JumpBegin,
    JumpEnd,
    SitDown
}
