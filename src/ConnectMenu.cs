/*
 * Drives the connection-wait screen. Each time it is enabled it shows the loader and hides the
 * player count. RefreshCountConnectedPlayers swaps them back, so the count appears only after its
 * first call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectMenu : MenusMonoBehaviour
{
    #region Variable
    public GameObject loader;
    public Text textCountPlayers;
    #endregion

    #region Init
    // Use this for initialization
    void Start()
    {
    }

    private void OnEnable()
    {
        loader.SetActive(true);
        textCountPlayers.gameObject.SetActive(false);
    }
    #endregion

    #region UI
    public void ClickCancel()
    {
        // The launcher is disconnected only if one is found in the scene, but the return to the
        // main menu and the analytics event happen either way.
        MultiplayerLauncher launcher = FindObjectOfType<MultiplayerLauncher>();
        if (launcher)
        {
            launcher.Disconnect();
        }
        BaseMenu.instance.StateMainMenu();
        AnalyticsManager.instance.LogEvent("ConnectMenu_Cancel");
    }
    #endregion

    #region Public
    public void RefreshCountConnectedPlayers(int players, int maxPlayers)
    {
        loader.SetActive(false);
        textCountPlayers.gameObject.SetActive(true);
        // For 3 players of 4 this shows "3 / 4"; the leading empty string makes the ints join as
        // text.
        textCountPlayers.text = "" + players + " / " + maxPlayers;
    }
    #endregion
}
