/*
 * Drives a join-lobby panel where Join shows outside a Photon room and Leave shows inside one. A
 * click finds the MultiplayerLauncher, hides both buttons behind the loader and then sends the
 * request, so no second click can follow while it waits. RefreshButtons restores the buttons from
 * PhotonNetwork.room and refreshes the player list.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinLobbyMenu : MonoBehaviour
{
    public InputField inputFieldName;
    public Button buttonJoin;
    public Button buttonLeave;
    public Image imageLoader;

    public ListPlayersLobby listPlayersLobby;

    // Start is called before the first frame update
    void Start()
    {
        RefreshButtons();
    }

    public void ClickJoinToLobby()
    {
        // With an empty room name, or no launcher in the scene, the click does nothing.
        if (inputFieldName.text.Length > 0)
        {
            MultiplayerLauncher ml = FindObjectOfType<MultiplayerLauncher>();
            if (ml)
            {
                ProcessButtons();
                ml.JoinToLobby(inputFieldName.text);
            }
        }
    }
    public void ClickLeaveFromLobby()
    {
        MultiplayerLauncher ml = FindObjectOfType<MultiplayerLauncher>();
        if (ml)
        {
            ProcessButtons();
            ml.LeaveFromLobby();
        }
    }
    public void RefreshButtons()
    {
        buttonJoin.gameObject.SetActive(false);
        buttonLeave.gameObject.SetActive(false);
        imageLoader.gameObject.SetActive(false);
        if (PhotonNetwork.room == null)
        {
            buttonJoin.gameObject.SetActive(true);
        }
        else
        {
            buttonLeave.gameObject.SetActive(true);
        }
        listPlayersLobby.Refresh();
    }
    public void ProcessButtons()
    {
        buttonJoin.gameObject.SetActive(false);
        buttonLeave.gameObject.SetActive(false);
        imageLoader.gameObject.SetActive(true);
    }
}
