 /*
  * Wraps the required AudioSource so that playback follows the global SoundManager sound switch.
  * The setters do nothing, and GetVolume returns 0, when no source is assigned.
  */
 using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CustomAudioSource : MonoBehaviour {

	public AudioSource audioSource;

	void Awake()
	{
		if (audioSource == null)
		{
			audioSource = GetComponent<AudioSource>();
		}
		// Disabling play-on-awake and stopping here means nothing sounds until Play is called, and
		// Play starts the clip only while SoundManager.instance.isSound is true.
		audioSource.playOnAwake = false;
		audioSource.Stop();
	}

	void Start () {

		RefreshState();
	}
	
	public void Play() 
	{
		if (SoundManager.instance.isSound) 
		{
			audioSource.Play();
		}
	}

	public void Stop() 
	{
		audioSource.Stop();
	}

	public void SetPitch(float value) 
	{
		if (audioSource) 
		{
			audioSource.pitch = value;
		}
	}

	public void SetVolume(float value)
	{
		if (audioSource) 
		{
			audioSource.volume = value;
		}
	}

	public void SetAudioClip(AudioClip clip) 
	{
		if (audioSource) 
		{
			audioSource.clip = clip;
		}
	}

	public float GetVolume()
	{
		if (audioSource)
		{
			return audioSource.volume;
		}
		return 0;
	}

	public void RefreshState()
	{
    }
}
