/*
 * Builds a scoreboard from TeamLeaderboardScore blocks: one per team, or one shared block in
 * DeathMatch. Each added player goes into its block, and the blocks are restacked top to bottom
 * with the background resized to fit. With isEndGameLeaderboard set, Start skips the base Start
 * and its delayed refresh and fills the table from MultiplayerGameManager's players at once. The
 * title names the mode's score, and the value beside it shows the local player's place or both
 * team totals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayersLeaderboardInGame : PlayersLeaderboardInGame
{
    public TeamLeaderboardScore prefabTeamLeaderboardScore;

    public Text textTitleTopName;
    public Text textTitleTopValue;
    public bool isEndGameLeaderboard = false;

    public List<TeamLeaderboardScore> teamScores = new List<TeamLeaderboardScore>();

    // Start is called before the first frame update
    public override void Start()
    {
        if (!isEndGameLeaderboard)
        {
            base.Start();
            // The title shows the mode's name from the start, not only after a fold.
            SetVisibleCells(isShow);
        }

        if (isEndGameLeaderboard)
        {
            // The end-game path caches the background itself because base.Start, which normally
            // does it, is skipped.
            textTitleTopName.gameObject.SetActive(false);
            imageBkg = GetComponent<Image>();
            rtBkg = imageBkg.GetComponent<RectTransform>();

            foreach (BasePlayer bp in MultiplayerGameManager.instance.players)
            {
                AddedPlayer(bp);
            }
            Refresh();
        }


    }

    public override void ResetPlayer(int userId)
    {
        foreach (TeamLeaderboardScore tls in teamScores)
        {
            tls.ResetPlayer(userId);
        }
    }

    public TeamLeaderboardScore GetTeamLeaderboard(int teamId)
    {
        // In DeathMatch every player shares the first block, whose team id comes from the first
        // player added.
        if (ModesManager.instance && ModesManager.instance.GetCurrentMode().modeGame == ModeGame.DeathMatch)
        {
            if (teamScores.Count > 0)
                return teamScores[0];
            
            TeamLeaderboardScore teamScore = Instantiate(prefabTeamLeaderboardScore, transform);
            teamScore.SetTeamId(teamId);
            teamScores.Add(teamScore);

            return teamScore;
        }
        else
        {
            // Other modes look the block up by team id and create it on first use.
            foreach (TeamLeaderboardScore tls in teamScores)
            {
                if (tls.GetTeamId() == teamId)
                {
                    return tls;
                }
            }
            TeamLeaderboardScore teamScore = Instantiate(prefabTeamLeaderboardScore, transform);
            teamScore.SetTeamId(teamId);
            teamScores.Add(teamScore);

            return teamScore;
        }
    }
    public override void AddedPlayer(BasePlayer player)
    {
        TeamLeaderboardScore tl =  GetTeamLeaderboard(player.teamId);
        tl.AddedPlayer(player, isEndGameLeaderboard);
        // Blocks stack from y -50 with 5 units between them. Blocks 100 and 80 tall sit at -50 and
        // -155, and the background ends 240 tall. heightShow follows, so an unfold restores the
        // full height.
        float posY = -50;
        foreach (TeamLeaderboardScore tls in teamScores)
        {
            tls.SetAnchorPosition(new Vector2(0, posY));
            posY -= tls.GetSize().y;
            posY -= 5;
            rtBkg.sizeDelta = new Vector2(rtBkg.sizeDelta.x, -posY);
            heightShow = rtBkg.sizeDelta.y;
        }
    }
    public override void Refresh()
    {
        foreach (TeamLeaderboardScore tls in teamScores)
        {
            tls.Refresh();
        }
        RefreshYourPlace();
    }
    public override void SetVisibleCells(bool value)
    {
        foreach (TeamLeaderboardScore tls in teamScores)
        {
            tls.gameObject.SetActive(value);
        }
        // With no ModesManager the title text is left as it is; DeathMatch and any mode not named
        // below get YOUR PLACE.
        if (ModesManager.instance)
        {
            if (ModesManager.instance.GetCurrentMode().modeGame == ModeGame.TeamDeathMatch)
            {
                textTitleTopName.text = "TEAMS KILLS:";
            }
            else if (ModesManager.instance.GetCurrentMode().modeGame == ModeGame.CaptureFlags)
            {
                textTitleTopName.text = "TEAMS FLAGS:";
            }
            else if (ModesManager.instance.GetCurrentMode().modeGame == ModeGame.Domination)
            {
                textTitleTopName.text = "TEAMS POINTS:";
            }
            else
            {
                textTitleTopName.text = "YOUR PLACE:";
            }
        }
        if (value)
        {
            Refresh();
        }
        else
        {

        }
        Refresh();
    }
    void RefreshYourPlace()
    {
        // One block shows the local player's place in it. Two blocks show the game manager's two
        // team values, each coloured by its block. Any other count leaves the value text
        // unchanged.
        if (teamScores.Count == 1)
        {
            textTitleTopValue.text = "" + teamScores[0].GetYourPlace();
        }
        else if (teamScores.Count == 2)
        {
            int val1 = MultiplayerGameManager.instance.GetTeamValue1();
            int val2 = MultiplayerGameManager.instance.GetTeamValue2();
            textTitleTopValue.text = teamScores[0].ToTeamColorString(val1) + "/" + teamScores[1].ToTeamColorString(val2);
        }
    }
}
