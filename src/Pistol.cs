/*
 * A BaseWeapon whose empty Start replaces the base one, leaving lineAiming untouched.
 */
using UnityEngine;

public class Pistol : BaseWeapon {
	void Start () 
	{	
		
	}
}
