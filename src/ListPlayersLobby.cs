using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The names of the players in the lobby room, one a line.
/// </summary>
public class ListPlayersLobby : MonoBehaviour
{
    public Text textPlayers;

    public void Refresh()
    {
        string names = string.Empty;
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (names.Length > 0)
                names += "\n";
            names += player.NickName;
        }
        textPlayers.text = names;
    }
}
