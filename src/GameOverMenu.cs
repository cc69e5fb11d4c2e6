using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-over screen: the result line above the end-game board.
/// </summary>
public class GameOverMenu : MonoBehaviour
{
    public Text textResult;

    /// <summary>
    /// Death match names the player with the most kills; team modes the team with the higher value.
    /// </summary>
    public void Refresh()
    {
        MultiplayerGameManager manager = MultiplayerGameManager.instance;
        if (manager.IsTeamMode())
        {
            int value1 = manager.GetTeamValue1();
            int value2 = manager.GetTeamValue2();
            if (value1 == value2)
                textResult.text = "DRAW";
            else
                textResult.text = "TEAM " + (value1 > value2 ? 1 : 2) + " WINS";
        }
        else
        {
            BasePlayer winner = null;
            foreach (BasePlayer player in manager.players)
            {
                if (player && (winner == null || player.countKills > winner.countKills))
                    winner = player;
            }
            textResult.text = winner == UserPlayer.LocalPlayerInstance ? "YOU WIN" : "WINNER: " + (winner ? winner.playerName : string.Empty);
        }
    }
}
