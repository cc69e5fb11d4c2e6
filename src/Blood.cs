/*
 * Particle effect that caches its ParticleSystem, destroys its own GameObject five seconds after
 * Start, and logs each particle collision.
 */
using UnityEngine;

public class Blood : MonoBehaviour {
	
	public ParticleSystem part;

	void Start ()
	{
		part = GetComponent<ParticleSystem>();

        Destroy(this.gameObject, 5.0f);
	 }
	
	void OnParticleCollision (GameObject other) {
		Debug.Log("OnParticleCollision" + other.gameObject.name);
	}
}
