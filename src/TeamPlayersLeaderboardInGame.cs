/*
 * Shows an in-game scoreboard split into two lists by team: team 2 players go to one list and
 * everyone else to the other. Each row's slot comes from its index within its own team's list. The
 * background height follows the row just added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamPlayersLeaderboardInGame : PlayersLeaderboardInGame
{
    public List<TextPlayerScore> cellsTeam1 = new List<TextPlayerScore>();
    public List<TextPlayerScore> cellsTeam2 = new List<TextPlayerScore>();

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
    }
    public override void ResetPlayer(int userId)
    {
        // A matching row in either list keeps its place and shows DISCONNECT.
        foreach (TextPlayerScore tps in cellsTeam1)
        {
            if (tps.GetPlayer() && tps.GetPlayer().playerId == userId)
            {
                tps.SetPlayer(null);
            }
        }
        foreach (TextPlayerScore tps in cellsTeam2)
        {
            if (tps.GetPlayer() && tps.GetPlayer().playerId == userId)
            {
                tps.SetPlayer(null);
            }
        }
    }

    public override void AddedPlayer(BasePlayer player)
    {
        List<TextPlayerScore> cells = cellsTeam1;
        if (player.GetTeam() == 2)
        {
            cells = cellsTeam2;
        }
        TextPlayerScore tps = Instantiate(prefabPlayerScore, transform);
        tps.SetPlayer(player);
        Vector2 pos = GetPositionFromIndex(cells.Count);
        tps.SetPosition(pos);
        cells.Add(tps);
        // A first row lands at y -67, which makes the background 97 tall.
        rtBkg.sizeDelta = new Vector2(rtBkg.sizeDelta.x, -pos.y + 30);
        heightShow = rtBkg.sizeDelta.y;
    }
}
