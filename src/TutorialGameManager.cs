using UnityEngine;

/// <summary>
/// Runs the tutorial scene offline: spawns the local player at the spawn point, shows the arrows of
/// the move step and starts step 2 once the player reaches where they lead, and brings the bots.
/// </summary>
public class TutorialGameManager : MonoBehaviour
{
    public static TutorialGameManager instance;

    public string namePrefabPlayer = "UserPlayer";
    public Transform spawnPoint;
    public GameObject arrows1;
    public Transform targetArrows1;
    public GameObject bots;

    public AudioSource audioSource;
    public float maxDistanceSound = 20f;

    bool isStep1 = false;

    void Awake()
    {
        instance = this;
        PhotonNetwork.offlineMode = true;
        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        arrows1.SetActive(false);
        bots.SetActive(false);
        PhotonNetwork.Instantiate(namePrefabPlayer, spawnPoint.position, Quaternion.identity, 0);
    }

    void Update()
    {
        UserPlayer player = UserPlayer.LocalPlayerInstance;
        if (isStep1 && player && Mathf.Abs(player.transform.position.x - targetArrows1.position.x) < 1f)
        {
            isStep1 = false;
            arrows1.SetActive(false);
            MenuInTutorial.instance.StartStep2();
        }
    }

    public Vector3 GetFreeSpawnPosition(int teamId)
    {
        return spawnPoint.position;
    }

    public void ShowArrows1()
    {
        arrows1.SetActive(true);
        isStep1 = true;
    }

    public void ShowBots()
    {
        bots.SetActive(true);
    }

    /// <summary>
    /// Quieter the farther the sound is from the local player, silent at maxDistanceSound.
    /// </summary>
    public void PlaySoundDistance(Vector3 position, AudioClip clip, float volume = 1f)
    {
        if (!clip || !audioSource || !SoundManager.instance || !SoundManager.instance.isSound)
            return;
        float distance = UserPlayer.LocalPlayerInstance ? Vector2.Distance(position, UserPlayer.LocalPlayerInstance.transform.position) : 0;
        float koef = 1f - distance / maxDistanceSound;
        if (koef > 0)
            audioSource.PlayOneShot(clip, volume * koef);
    }
}
