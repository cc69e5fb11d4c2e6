/*
 * Fires a fan of seven bullets per shot, splitting the damage among them and varying each bullet's
 * speed by up to ten percent.
 */
using UnityEngine;

public class Shotgun : BaseWeapon {
	void Start () {	
		
	}

	public override BaseBullet AddedBullet(Vector3 angle, float damage, float speed) {
		BaseBullet bullet = null;

		const float angleSpread = 15f;
		const float bulletsCount = 7f;
		float rateAngle = angleSpread / bulletsCount;
		for (int i = 0; i < bulletsCount; ++i) {
			Vector3 newAngle = angle;
			// For i from 0 to 6, the offsets run from -7.5 to about +5.36 degrees in steps of
			// 15/7.
			newAngle.z += (i - bulletsCount/2f) * rateAngle;
			bullet = base.AddedBullet(newAngle, damage / bulletsCount, speed * Random.Range(900, 1100)/1000f);
		}

		return bullet;
	}
}
