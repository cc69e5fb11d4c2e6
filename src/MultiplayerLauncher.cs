using UnityEngine;

/// <summary>
/// Connects to Photon and creates, joins and leaves the lobby rooms for the lobby menus; Photon's
/// answers refresh the menus that are open.
/// </summary>
public class MultiplayerLauncher : Photon.PunBehaviour
{
    public string gameVersion = "1";
    public string playerName = "Player";

    void Start()
    {
        Connect();
    }

    void Connect()
    {
        if (string.IsNullOrEmpty(PhotonNetwork.playerName))
            PhotonNetwork.playerName = playerName;
        if (!PhotonNetwork.connected)
            PhotonNetwork.ConnectUsingSettings(gameVersion);
    }

    public void CreateLobby(string nameLobby, int maxPlayers)
    {
        Connect();
        RoomOptions options = new RoomOptions();
        options.MaxPlayers = (byte)maxPlayers;
        PhotonNetwork.CreateRoom(nameLobby, options, TypedLobby.Default);
    }

    public void JoinToLobby(string nameLobby)
    {
        Connect();
        PhotonNetwork.JoinRoom(nameLobby);
    }

    public void LeaveFromLobby()
    {
        if (!PhotonNetwork.LeaveRoom())
            RefreshMenus();
    }

    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    #region Photon
    public override void OnJoinedRoom()
    {
        RefreshMenus();
    }

    public override void OnLeftRoom()
    {
        RefreshMenus();
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        RefreshMenus();
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        RefreshMenus();
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        RefreshMenus();
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        RefreshMenus();
    }
    #endregion

    void RefreshMenus()
    {
        foreach (CreateLobbyMenu menu in FindObjectsOfType<CreateLobbyMenu>())
            menu.RefreshButtons();
        foreach (JoinLobbyMenu menu in FindObjectsOfType<JoinLobbyMenu>())
            menu.RefreshButtons();
        if (PhotonNetwork.room != null)
        {
            foreach (ConnectMenu menu in FindObjectsOfType<ConnectMenu>())
                menu.RefreshCountConnectedPlayers(PhotonNetwork.room.PlayerCount, PhotonNetwork.room.MaxPlayers);
        }
    }
}
