/*
 * Turns a menu-style weapon skin into an in-game weapon model. It instantiates the body prefab
 * under this object and fits the silencer, laser, optical sight and under-barrel pieces at the
 * body's spawn points. It then replaces each UI Image with a SpriteRenderer and strips the UI
 * components. The local player gets the selected skins, while other players get random ones, each
 * attachment added with a 49 percent chance. InitForPlayer then applies the weapon's game scale
 * and position and points BaseWeapon's bullet spawner at the silencer mount. Fitting a silencer
 * sets BaseWeapon's flag, so its shots use the silenced sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConvertMenuToGame : MonoBehaviour {
	public bool isInMenus;
	public string nameWeapon = "unknown";

	private Transform weaponTransform;
	private WeaponSkinElementMenu weaponView;

	void Start() {
		// Objects placed in menus build themselves as the local player's weapon when they start.
		if (isInMenus) {
			InitForPlayer(true);
		}
	}

	public void InitForPlayer(bool isLocalPlayer) {
		// Refresh must run first because it sets weaponView, which the spawner assignment below
		// reads.
		Refresh(isLocalPlayer);
		WeaponInfo info = WeaponsManager.instance.GetWeaponInfo(nameWeapon);
		transform.localScale = Vector3.one * info.scaleForGame;
		transform.localPosition = info.fixedPositionForGame;

		BaseWeapon baseWeapon = GetComponent<BaseWeapon>();
		// Bullets and the aiming segment both start from the silencer mount point.
		baseWeapon.spawnerBullet = weaponView.spawnerSilencer;

		baseWeapon.AddedAimingSegment();
	}

	public void InitForPlayer(BasePlayer player) {
		// The player counts as local when it is UserPlayer.LocalPlayerInstance.
		InitForPlayer(UserPlayer.LocalPlayerInstance == player);
	}

	public void RefreshRandom() {
	}

	public void Refresh(bool isLocalPlayer) {
		// Any model built earlier is destroyed first, so repeated calls don't stack models.
		if (weaponTransform) {
			Destroy(weaponTransform.gameObject);
			weaponTransform = null;
		}

		Transform root;
		if (isLocalPlayer) {
			root = CreateWeapon(nameWeapon);
		} else {
			root = CreateWeaponRandom(nameWeapon);
		}

		// The menu-only Animator and WeaponSkinElementMenu components are removed from the body
		// root.
		Animator anim = root.GetComponent<Animator>();
		if (anim) { Destroy(anim); }
		WeaponSkinElementMenu weaponElem = root.GetComponent<WeaponSkinElementMenu>();
		if (weaponElem) { Destroy(weaponElem); }

		RecurseChangeImageToSprite(root.transform);

		weaponTransform = root;
	}

	private Transform CreateWeaponRandom(string selectedWeaponName) {
		WeaponSkinInfo bodySkinInfo = WeaponsManager.instance.GetRandomWeaponSkinInfo(selectedWeaponName, "body");
		WeaponSkinInfo silencerSkinInfo = WeaponsManager.instance.GetRandomWeaponSkinInfo(selectedWeaponName, "silencer");
		WeaponSkinInfo laserSkinInfo = WeaponsManager.instance.GetRandomWeaponSkinInfo(selectedWeaponName, "laser");
		WeaponSkinInfo opticalSightSkinInfo = WeaponsManager.instance.GetRandomWeaponSkinInfo(selectedWeaponName, "opticalSight");
		WeaponSkinInfo underGranageSkinInfo = WeaponsManager.instance.GetRandomWeaponSkinInfo(selectedWeaponName, "underGranade");

		// Without a body skin there is nothing to build, and null is returned.
		if (bodySkinInfo != null) {
			WeaponSkinElementMenu weaponElem = Instantiate(bodySkinInfo.prefabWeaponSkinElementMenu, transform);
			weaponElem.transform.localPosition = Vector3.zero;
			weaponView = weaponElem;

			// Random.Range(0, 100) yields 0 to 99, so each roll passes only for 51 to 99, which is
			// a 49 percent chance per attachment.
			if (Random.Range(0, 100) > 50 && silencerSkinInfo != null) {
				WeaponSkinElementMenu silencerElem = Instantiate(silencerSkinInfo.prefabWeaponSkinElementMenu, weaponElem.spawnerSilencer);
				silencerElem.transform.localPosition = Vector3.zero;

				BaseWeapon baseWeapon = GetComponent<BaseWeapon>();
				if (baseWeapon) { 
					baseWeapon.isHaveSilencer = true; 
				}
			}
			if (Random.Range(0, 100) > 50 && laserSkinInfo != null) {
				WeaponSkinElementMenu laserElem = Instantiate(laserSkinInfo.prefabWeaponSkinElementMenu, weaponElem.spawnerLaser);
				laserElem.transform.localPosition = Vector3.zero;
			}
			if (Random.Range(0, 100) > 50 && opticalSightSkinInfo != null) {
				WeaponSkinElementMenu opticalSightElem = Instantiate(opticalSightSkinInfo.prefabWeaponSkinElementMenu, weaponElem.spawnerOpticalSight);
				opticalSightElem.transform.localPosition = Vector3.zero;
			}
			if (Random.Range(0, 100) > 50 && underGranageSkinInfo != null) {
				WeaponSkinElementMenu underGranageElem = Instantiate(underGranageSkinInfo.prefabWeaponSkinElementMenu, weaponElem.spawnerUnderGranage);
				underGranageElem.transform.localPosition = Vector3.zero;
			}
			return weaponElem.transform;
		} else {
			return null;
		}
	}

	private Transform CreateWeapon(string selectedWeaponName) {
		WeaponSkinInfo bodySkinInfo = WeaponsManager.instance.GetSelectedWeaponSkinInfo(selectedWeaponName, "body");
		WeaponSkinInfo silencerSkinInfo = WeaponsManager.instance.GetSelectedWeaponSkinInfo(selectedWeaponName, "silencer");
		WeaponSkinInfo laserSkinInfo = WeaponsManager.instance.GetSelectedWeaponSkinInfo(selectedWeaponName, "laser");
		WeaponSkinInfo opticalSightSkinInfo = WeaponsManager.instance.GetSelectedWeaponSkinInfo(selectedWeaponName, "opticalSight");
		WeaponSkinInfo underGranageSkinInfo = WeaponsManager.instance.GetSelectedWeaponSkinInfo(selectedWeaponName, "underGranade");

		if (bodySkinInfo != null) {
			WeaponSkinElementMenu weaponElem = Instantiate(bodySkinInfo.prefabWeaponSkinElementMenu, transform);
			weaponElem.transform.localPosition = Vector3.zero;
			weaponView = weaponElem;

			// Every selected attachment that exists is fitted, with no roll.
			if (silencerSkinInfo != null) {
				WeaponSkinElementMenu silencerElem = Instantiate(silencerSkinInfo.prefabWeaponSkinElementMenu, weaponElem.spawnerSilencer);
				silencerElem.transform.localPosition = Vector3.zero;

				BaseWeapon baseWeapon = GetComponent<BaseWeapon>();
				if (baseWeapon) { 
					baseWeapon.isHaveSilencer = true; 
				}
			}
			if (laserSkinInfo != null) {
				WeaponSkinElementMenu laserElem = Instantiate(laserSkinInfo.prefabWeaponSkinElementMenu, weaponElem.spawnerLaser);
				laserElem.transform.localPosition = Vector3.zero;
			}
			if (opticalSightSkinInfo != null) {
				WeaponSkinElementMenu opticalSightElem = Instantiate(opticalSightSkinInfo.prefabWeaponSkinElementMenu, weaponElem.spawnerOpticalSight);
				opticalSightElem.transform.localPosition = Vector3.zero;
			}
			if (underGranageSkinInfo != null) {
				WeaponSkinElementMenu underGranageElem = Instantiate(underGranageSkinInfo.prefabWeaponSkinElementMenu, weaponElem.spawnerUnderGranage);
				underGranageElem.transform.localPosition = Vector3.zero;
			}
			return weaponElem.transform;
		} else {
			return null;
		}
	}

	private void RecurseChangeImageToSprite(Transform tr) {
		Image img = tr.GetComponent<Image>();
		if (img) {
			// Each UI Image becomes a SpriteRenderer with the same sprite, and the CanvasRenderer
			// is dropped, so the tree renders as world sprites.
			SpriteRenderer sr = tr.gameObject.AddComponent<SpriteRenderer>();
			sr.sprite = img.sprite;
			Destroy(img);
		}

		CanvasRenderer cr = tr.GetComponent<CanvasRenderer>();
		if (cr) { Destroy(cr); }

		// UI offsets are converted to world units by dividing by 100. For example, a child at
		// (250, -40) ends up at (2.5, -0.4). This happens once per node during the walk, the root
		// included.
		tr.localPosition = tr.localPosition / 100f;

		foreach (Transform child in tr) {
			RecurseChangeImageToSprite(child);
		}
	}
}
