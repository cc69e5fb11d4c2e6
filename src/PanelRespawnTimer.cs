/*
 * Counts down to the local player's respawn, ticking once a second through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelRespawnTimer : MonoBehaviour
{
    public Text textSeconds;

    private int countSecondsToRespawn = 0;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void StartTimer(int seconds)
    {
        gameObject.SetActive(true);
        countSecondsToRespawn = seconds;
        RefreshTimeMinusSecond();
    }
    void RefreshTimeMinusSecond()
    {
        // StartTimer(3) shows 3, 2 and 1 a second apart, then ends the timer and respawns;
        // StartTimer(0) respawns at once.
        if (countSecondsToRespawn <= 0)
        {
            MenuInGame.instance.EndTimeToRespawn();
            UserPlayer.LocalPlayerInstance.Respawn();
        }
        else
        {
            textSeconds.text = "" + countSecondsToRespawn;
            countSecondsToRespawn--;
            Invoke("RefreshTimeMinusSecond", 1);
        }
    }
}
