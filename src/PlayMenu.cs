/*
 * Drives the in-game pause overlay and timer label. Pausing swaps the pause button for the pause
 * panel and freezes time only in offline mode. Unpausing and exiting restore normal time scale,
 * and exiting leaves any multiplayer room before loading the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayMenu : MonoBehaviour {

    public Button buttonPause;
    public Image panelPause;
    public Text textTimer;

    void Start() {
        buttonPause.gameObject.SetActive(true);
        panelPause.gameObject.SetActive(false);
        textTimer.gameObject.SetActive(false);
    }

    public void RefreshTimer(int seconds) {
        int minute;

        // For example, 3725 seconds gives minute (62 % 60) = 2 and seconds 5, shown as "02:05";
        // whole hours are dropped by the modulo.
        minute = (seconds / 60) % 60;
        seconds %= 60;

        textTimer.gameObject.SetActive(true);
        textTimer.text = string.Format("{0:D2}:{1:D2}", minute, seconds);
    }

    public void ClickPause() {
        SoundManager.instance.PlaySoundButton();
        buttonPause.gameObject.SetActive(false);
        panelPause.gameObject.SetActive(true);

        if(PhotonNetwork.offlineMode) {
            Time.timeScale = 0;
        }
    }

    public void ClickUnpause() {
        SoundManager.instance.PlaySoundButton();
        Time.timeScale = 1;
        buttonPause.gameObject.SetActive(true);
        panelPause.gameObject.SetActive(false);
    }

    public void ClickExit() {
        SoundManager.instance.PlaySoundButton();
        // Time scale is global, so resetting it keeps the next scene from starting frozen after an
        // offline pause.
        Time.timeScale = 1;

        if(MultiplayerGameManager.instance) {
            MultiplayerGameManager.instance.LeaveRoom();
        }
        LoadingScreenManager.LoadScene("MainMenu");
    }

    public void ClickDebugWin() {
        MultiplayerGameManager.instance.GameOver();
    }

    public void ClickReloading() {
        if (UserPlayer.LocalPlayerInstance) {
            UserPlayer.LocalPlayerInstance.Reloading();
        }
    }

}
