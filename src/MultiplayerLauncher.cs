using UnityEngine;

/// <summary>
/// Connects to Photon and creates, joins and leaves the lobby rooms for the lobby menus; Photon's
/// answers refresh the menus that are open.
/// </summary>
public class MultiplayerLauncher : Photon.PunBehaviour
{
    public string gameVersion = "1";
    public string playerName = "Player";

    // A create or join request that waits for the connection.
    System.Func<bool> request;

    void Start()
    {
        Connect();
    }

    void Connect()
    {
        if (string.IsNullOrEmpty(PhotonNetwork.playerName))
            PhotonNetwork.playerName = playerName;
        // The tutorial and the offline match leave Photon offline; the lobbies are online.
        PhotonNetwork.offlineMode = false;
        if (!PhotonNetwork.connected)
            PhotonNetwork.ConnectUsingSettings(gameVersion);
    }

    public void CreateLobby(string nameLobby, int maxPlayers)
    {
        RoomOptions options = new RoomOptions();
        options.MaxPlayers = (byte)maxPlayers;
        Send(() => PhotonNetwork.CreateRoom(nameLobby, options, TypedLobby.Default));
    }

    public void JoinToLobby(string nameLobby)
    {
        Send(() => PhotonNetwork.JoinRoom(nameLobby));
    }

    /// <summary>
    /// While Photon is not yet connected the request waits for the connection.
    /// </summary>
    void Send(System.Func<bool> value)
    {
        Connect();
        request = value;
        if (PhotonNetwork.connected)
            SendRequest();
    }

    void SendRequest()
    {
        System.Func<bool> value = request;
        request = null;
        // A request that Photon refuses outright gets no answer, so the menus' buttons come back
        // here.
        if (value != null && !value())
            RefreshMenus();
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
    public override void OnConnectedToMaster()
    {
        SendRequest();
    }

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
