/*
 * Drives one player's gun. SetInfo loads the weapon's stats, scales them by upgrade multipliers
 * and fills the clip and reserve. While isStartShoot is set, Update fires networked bullets with a
 * muzzle flash and a sound. Each shot blocks firing for info.speedShoot seconds through Invoke and
 * spends one round, and an empty clip starts a timed reload that refills it from the reserve.
 * Every ammo change is passed to the owning player through RefreshReloadingUI. When clip and
 * reserve are both zero, the player's ragdoll gets the default weapon back. parentPlayer must be
 * assigned before SetInfo is called.
 */
using UnityEngine;

public class BaseWeapon : MonoBehaviour {
	public Transform spawnerBullet;
	public BaseBullet prefabBullet;
	public GameObject lineAiming;

	[HideInInspector] public bool isStartShoot;
	[HideInInspector] public BasePlayer parentPlayer;
	[HideInInspector] public bool isHaveSilencer;

	public GameObject spriteIcon;
	private AimingSegment aimingSegment;

	private bool isReloading;
	private int countBulletsInOboyma;
	private int countBulletsReserve;
	private bool isEnabledShoot = true;
	private float reloadDuration = 1f;

	private WeaponInfo info;

	/// <summary>
	/// These multipliers come from upgrade percentages: reload time and spread shrink as the
	/// upgrade grows, and clip size, bullet speed and damage grow with it. They stay at 1 until
	/// SetInfo runs.
	/// </summary>
	private float koefReloadSpeed = 1f;
	private float koefAccuracy = 1f;
	private float koefSizeClip = 1f;
	private float koefBulletSpeed = 1f;
	private float koefBulletDamage = 1f;

	void Awake() {
		if (spriteIcon) { spriteIcon.SetActive(false); }
	}

	void Start() {
		lineAiming.SetActive(false);
	}

	public void ShowIcon() {
		if (spriteIcon) { spriteIcon.SetActive(true); }
	}

	public WeaponInfo GetInfo() {
		return info;
	}

	public void SetInfo(WeaponInfo value) {
		info = value;
		// The multipliers have to exist before reloadDuration and the ammo counts are derived from
		// them, and the UI is refreshed last so it shows the new numbers.
		CalculateKoefs();
		reloadDuration = info.reloadDuration * koefReloadSpeed;
		Refresh();
		RefreshReloadingUI();
	}

	private void CalculateKoefs() {
		if (parentPlayer.IsUser()) {
			// The user's own upgrade levels are used. For example, a reload value of 20 gives a
			// multiplier of 0.8, so a 1.5 s reload lasts 1.2 s.
			koefReloadSpeed = 1f - UpgradesManager.instance.GetValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseReloadSpeed) / 100f;
			koefAccuracy = 1f - UpgradesManager.instance.GetValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseAccuracy) / 100f;
			koefSizeClip = 1f + UpgradesManager.instance.GetValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseSizeClip) / 100f;
			koefBulletSpeed = 1f + UpgradesManager.instance.GetValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseBulletSpeed) / 100f;
			koefBulletDamage = 1f + UpgradesManager.instance.GetValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseBulletDamage) / 100f;
		} else {
			// Other players take GetRandomValueForUpgrade values instead of the user's upgrade
			// levels.
			koefReloadSpeed = 1f - UpgradesManager.instance.GetRandomValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseReloadSpeed) / 100f;
			koefAccuracy = 1f - UpgradesManager.instance.GetRandomValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseAccuracy) / 100f;
			koefSizeClip = 1f + UpgradesManager.instance.GetRandomValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseSizeClip) / 100f;
			koefBulletSpeed = 1f + UpgradesManager.instance.GetRandomValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseBulletSpeed) / 100f;
			koefBulletDamage = 1f + UpgradesManager.instance.GetRandomValueForUpgrade(info.upgradeType, UpgradeParamType.IncreaseBulletDamage) / 100f;
		}
	}

	private void Refresh() {
		// The cast truncates, so a clip of 7 with a 1.3 multiplier gives 9 rounds.
		countBulletsInOboyma = (int)(info.bulletsInOboyma * koefSizeClip);
		countBulletsReserve = (int)(info.bulletsReserve * koefSizeClip);
	}

	public virtual void ShootStart() {
		isStartShoot = true;

		if (aimingSegment) { 
			aimingSegment.gameObject.SetActive(true); 
		}
	}

	public virtual void ShootEnd() {
		isStartShoot = false;

		if (aimingSegment) { 
			aimingSegment.gameObject.SetActive(false); 
		}
	}

	void Update() {
		if (MultiplayerGameManager.instance && MultiplayerGameManager.instance.IsGameOver()) { return; }

		// With no ammo left, the player is handed back the default weapon, the reload animation is
		// ended and no shot is fired.
		if (countBulletsInOboyma == 0 && countBulletsReserve == 0) {
			if (parentPlayer && parentPlayer.ragdoll) {
				parentPlayer.ragdoll.AddedDefaultWeapon();
				parentPlayer.EndAnimationReloading(parentPlayer.playerId);
			}
			return; 
		}

		if (isReloading) { return; }

		if (isStartShoot && isEnabledShoot) {
			// While the local aiming segment is shown, firing waits until the segment reports a
			// true aim.
			if (aimingSegment && aimingSegment.gameObject.activeSelf && !aimingSegment.GetIsTrueAiming()) { return; }

			Vector3 curAngle = spawnerBullet.eulerAngles;
			// The accuracy upgrade narrows the spread: 25 percent gives three quarters of it.
			curAngle.z += Random.Range(-info.spreadAngle * koefAccuracy, info.spreadAngle * koefAccuracy);

			BaseBullet curBullet = AddedBullet(curAngle, info.damage * koefBulletDamage, info.bulletSpeed * koefBulletSpeed);

			if (info.prefabMuzzleFlash) {
				// This factor cancels the spawner's world x scale, so a lossy x of 0.5 doubles the
				// flash back to its prefab size. Abs keeps the factor positive when the weapon is
				// flipped.
				float scale = 1f/Mathf.Abs(spawnerBullet.lossyScale.x);

				MuzzleFlash prefabMuzzle = Instantiate(info.prefabMuzzleFlash, spawnerBullet.transform);
				prefabMuzzle.transform.localPosition = Vector3.zero;
				prefabMuzzle.transform.localScale = prefabMuzzle.transform.localScale * scale;
			}

			if (MultiplayerGameManager.instance) {
				MultiplayerGameManager.instance.PlaySoundDistance(curBullet.transform.position, isHaveSilencer ? info.clipShootSilencer : info.clipShoot1, info.volumeShoot1);
			} else if (TutorialGameManager.instance) {
				TutorialGameManager.instance.PlaySoundDistance(curBullet.transform.position, isHaveSilencer ? info.clipShootSilencer : info.clipShoot1, info.volumeShoot1);
			}

			// This is the shot cooldown: firing stays off until EnabledShoot runs info.speedShoot
			// seconds later. Invoke finds the method by its name string, so renaming EnabledShoot
			// stops it from being called.
			DisabledShoot();
			Invoke("EnabledShoot", info.speedShoot);

			countBulletsInOboyma -= 1;
			if (countBulletsInOboyma <= 0) {
				StartReloading();
			}

			RefreshReloadingUI();
		}
	}

	public virtual BaseBullet AddedBullet(Vector3 angle, float damage, float speed) {
		// The bullet is spawned through Photon by prefab name and is then configured before Run is
		// called.
		GameObject curBullet = PhotonNetwork.Instantiate("Bullet1", spawnerBullet.position, Quaternion.Euler(angle), 0);

		BaseBullet bullet = curBullet.GetComponent<BaseBullet>();
		bullet.SetLayerBullet(true);
		bullet.parentPlayer = parentPlayer;
		bullet.damage = damage;
		bullet.moveSpeed = speed;
		// The bullet is mirrored when the weapon is flipped horizontally.
		if (transform.lossyScale.x < 0) {
			curBullet.transform.localScale = new Vector3(-curBullet.transform.localScale.x, curBullet.transform.localScale.y, curBullet.transform.localScale.z);
		}
		bullet.Run();

		return bullet;
	}

	private void DisabledShoot() {
		isEnabledShoot = false;
	}

	private void EnabledShoot() {
		isEnabledShoot = true;
	}

	public void StartReloading() {
		// Reloading starts only when the clip is below its upgraded size, so a call with a full
		// clip does nothing.
		if (countBulletsInOboyma < (int)(info.bulletsInOboyma * koefSizeClip)) {
			isReloading = true;
			Invoke("EndReloading", reloadDuration);
			parentPlayer.StartAnimationReloading(parentPlayer.playerId);

			if (MultiplayerGameManager.instance) {
				MultiplayerGameManager.instance.PlaySoundDistance(transform.position, info.clipMagazineEject);
			}
		}
	}

	private void EndReloading() {
		// A reserve of -1 means unlimited: it is never changed and never caps the clip. Otherwise
		// the unspent rounds go back to the reserve before the refill. For example, with size 10,
		// clip 2 and reserve 5, the reserve becomes 7, the clip becomes 7 and the reserve ends at
		// 0.
		if (countBulletsReserve != -1) { countBulletsReserve += countBulletsInOboyma; }
		countBulletsInOboyma = (int)(info.bulletsInOboyma * koefSizeClip);
		if (countBulletsInOboyma > countBulletsReserve && countBulletsReserve != -1) { countBulletsInOboyma = countBulletsReserve; }
		if (countBulletsReserve != -1) { countBulletsReserve -= countBulletsInOboyma; }
		isReloading = false;
		RefreshReloadingUI();

		// Unity's overloaded bool test on this is false once the weapon object has been destroyed.
		if (parentPlayer && parentPlayer.ragdoll && this) {
			parentPlayer.EndAnimationReloading(parentPlayer.playerId);

			if (MultiplayerGameManager.instance) {
				MultiplayerGameManager.instance.PlaySoundDistance(transform.position, info.clipMagazineInsert);
			}
		}
	}

	public void RefreshReloadingUI() {
		if (parentPlayer) {
			parentPlayer.RefreshReloadingUI(countBulletsInOboyma, countBulletsReserve, isReloading, reloadDuration, info.iconSpriteMini);
		}
	}

	public void AddedAimingSegment() {
		// Only the local player's weapon gets an aiming segment. It is parented to the bullet
		// spawner with zero offset and rotation and starts hidden until ShootStart.
		if (parentPlayer && parentPlayer == UserPlayer.LocalPlayerInstance && parentPlayer.ragdoll) {
			aimingSegment = Instantiate(parentPlayer.ragdoll.prefabAimingSegment);
			aimingSegment.transform.parent = spawnerBullet;
			aimingSegment.transform.localPosition = Vector3.zero;
			aimingSegment.transform.localEulerAngles = Vector3.zero;
			aimingSegment.transform.localScale = new Vector3(Mathf.Abs(aimingSegment.transform.localScale.x), aimingSegment.transform.localScale.y, aimingSegment.transform.localScale.z);

			aimingSegment.gameObject.SetActive(false);
		}
	}
}
