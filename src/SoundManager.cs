using UnityEngine;

/// <summary>
/// Singleton holding the sound setting and the button click.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;

    public bool isSound = true;
    public AudioSource audioSource;
    public AudioClip clipButton;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            if (audioSource == null)
                audioSource = GetComponent<AudioSource>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void PlaySoundButton()
    {
        if (isSound && audioSource && clipButton)
            audioSource.PlayOneShot(clipButton);
    }
}
