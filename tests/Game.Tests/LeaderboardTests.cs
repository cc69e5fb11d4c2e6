/*
 * Drives matches through the base fixture's StartMatch and its frame and second waits. It then
 * reads the in-game, team and end-of-match boards back as text rows to check their order, titles,
 * colours and folding. Bots are paused first, so only the kills a test deals through Kill change
 * the scores. Rows turns each board into plain strings of "name kills", or "name kills deaths" for
 * end rows, so every assertion compares text. The team board is made the menu's board so the match
 * fills it. The disconnect test puts the single board back before it refreshes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests : SceneTest
{
    static MenuInGame Menu => MatchScene.Menu;

    /// <summary>
    /// Pauses every bot so none moves, shoots or scores on its own. The tests then index the
    /// returned array to pick victims and killers.
    /// </summary>
    static BotGraphMoveController[] PausedBots()
    {
        BotGraphMoveController[] bots = All<BotGraphMoveController>();
        foreach (BotGraphMoveController bot in bots) bot.Pause();
        return bots;
    }

    /// <summary>The rows under a board as they stand on screen, top first: name and value.</summary>
    static List<string> Rows(Component board)
    {
        // Sorting by world y, largest first, gives the order on screen whatever the order of the
        // components in the hierarchy. End rows (TextPlayerScoreEnd) add their deaths as a third
        // field.
        return board.GetComponentsInChildren<TextPlayerScore>()
            .OrderByDescending(r => r.transform.position.y)
            .Select(r => r.textName.text + " " + r.textValue.text + (r is TextPlayerScoreEnd e ? " " + e.textValueDeath.text : ""))
            .ToList();
    }

    /// <summary>A board that keeps a row list per team, made the HUD's board so the match fills it.</summary>
    static TeamPlayersLeaderboardInGame TeamBoard()
    {
        // The object stays inactive while components are added. Unity runs the board's Awake and
        // OnEnable only on activation, so they run after prefabPlayerScore has been copied from
        // the single board.
        GameObject go = MatchScene.Child(Menu.gameObject, "teamBoard", 0, 0, true);
        go.AddComponent<Image>();
        go.SetActive(false);
        TeamPlayersLeaderboardInGame teamBoard = go.AddComponent<TeamPlayersLeaderboardInGame>();
        teamBoard.prefabPlayerScore = ((SinglePlayersLeaderboardInGame)Menu.playersLeaderboard).prefabPlayerScore;
        Menu.playersLeaderboard = teamBoard;
        go.SetActive(true);
        // The frame after activation lets the board build its rows before the caller inspects
        // them.
        Frames(1);
        return teamBoard;
    }

    /// <summary>
    /// Deals 1000 damage on "telo", far beyond the 100 health a player starts with, so each call is
    /// one kill credited to killer.
    /// </summary>
    static void Kill(BasePlayer victim, BasePlayer killer) => victim.SetDamage(killer, 1000, "telo", Vector2.zero, Vector2.zero);

    [Fact]
    public void DeathMatchBoardHasARowEachSortedByKillsAndFoldsAway()
    {
        UserPlayer user = StartMatch(ModeGame.DeathMatch, 3);
        BotGraphMoveController[] bots = PausedBots();
        var board = (SinglePlayersLeaderboardInGame)Menu.playersLeaderboard;
        Assert.Equal("YOUR PLACE:", board.textTitleTopName.text);
        // bots[2] kills bots[1], so after a frame bots[2] heads the list with 1 kill.
        Kill(bots[1], bots[2]);
        Frames(1);
        Assert.Equal(bots[2].playerName + " 1", Rows(board)[0]);
        // The user then kills two bots, giving user 2, bots[2] 1 and the others 0, across four
        // rows for the user and three bots.
        Kill(bots[0], user);
        Kill(bots[2], user);
        Frames(1);

        List<string> rows = Rows(board);
        Assert.Equal(4, rows.Count);
        Assert.Equal(user.playerName + " 2", rows[0]);
        Assert.Equal(bots[2].playerName + " 1", rows[1]);
        // A death match has one block of rows. The title value "1" is the user's place, first with
        // 2 kills.
        Assert.Single(board.teamScores);
        Assert.Equal("1", board.textTitleTopValue.text);

        RectTransform bkg = board.GetComponent<RectTransform>();
        float shown = bkg.sizeDelta.y;
        // After half a second, folding hides the block and shrinks the background to a height of
        // 50. A second click restores both and leaves the title as it was.
        board.ClickShowHide();
        Seconds(0.5f);
        Assert.False(board.teamScores[0].gameObject.activeSelf);
        Assert.Equal(50f, bkg.sizeDelta.y);
        board.ClickShowHide();
        Seconds(0.5f);
        Assert.True(board.teamScores[0].gameObject.activeSelf);
        Assert.Equal(shown, bkg.sizeDelta.y);
        Assert.Equal("YOUR PLACE:", board.textTitleTopName.text);
    }

    [Fact]
    public void TeamBoardsShowABlockPerTeamInItsColourAndBothTeamValues()
    {
        UserPlayer user = StartMatch(ModeGame.TeamDeathMatch, 3);
        BotGraphMoveController[] bots = PausedBots();
        // With three bots the teams are two against two. The user's kill of a team-2 bot gives
        // team 1 one kill and team 2 none.
        Kill(bots.First(b => b.teamId == 2), user);
        Frames(1);

        var board = (SinglePlayersLeaderboardInGame)Menu.playersLeaderboard;
        Assert.Equal(new[] { 1, 2 }, board.teamScores.Select(t => t.GetTeamId()).OrderBy(t => t));
        TeamLeaderboardScore team1 = board.teamScores.First(t => t.GetTeamId() == 1);
        Assert.Equal(2, team1.cells.Count);
        // Team 1's colour 28E56A appears both on its block's Image and in the colour tag of its
        // value string.
        Assert.Equal("28E56A", ColorUtility.ToHtmlStringRGB(team1.GetComponent<Image>().color));
        // ToTeamColorString is given 1 for team 1 and 0 for team 2 here. The title joins the
        // blocks' values with "/" in the order the blocks are stored, which the ternary rebuilds.
        string value1 = team1.ToTeamColorString(1), value2 = board.teamScores.First(t => t.GetTeamId() == 2).ToTeamColorString(0);
        Assert.Equal(board.teamScores[0] == team1 ? value1 + "/" + value2 : value2 + "/" + value1, board.textTitleTopValue.text);
        Assert.Equal("<color=#28E56Aff>1</color>", value1);
        Assert.Equal("TEAMS KILLS:", board.textTitleTopName.text);

        // The team board, built mid-match, receives two rows per team, and every row in its team-2
        // list belongs to a team-2 player.
        TeamPlayersLeaderboardInGame teamBoard = TeamBoard();
        Assert.Equal(2, teamBoard.cellsTeam1.Count);
        Assert.Equal(2, teamBoard.cellsTeam2.Count);
        Assert.All(teamBoard.cellsTeam2, c => Assert.Equal(2, c.GetPlayer().teamId));
    }

    [Fact]
    public void EndBoardsListEveryoneByKillsWithDeaths()
    {
        UserPlayer user = StartMatch(ModeGame.DeathMatch, 2);
        BotGraphMoveController[] bots = PausedBots();
        // bots[1] kills bots[0] and the user, and the user kills bots[1]. bots[1] ends with 2
        // kills and 1 death, the user with 1 and 1, and bots[0] with 0 and 1, which is the
        // expected row order.
        Kill(bots[0], bots[1]);
        Kill(user, bots[1]);
        Kill(bots[1], user);
        // The debug win ends the match and brings up the game-over menu that holds the end board.
        MatchScene.PlayMenu.ClickDebugWin();
        Frames(1);

        SinglePlayersLeaderboardInGame endBoard = Menu.gameOverMenu.GetComponentInChildren<SinglePlayersLeaderboardInGame>();
        Assert.True(endBoard.isEndGameLeaderboard);
        Assert.False(endBoard.textTitleTopName.gameObject.activeSelf);
        Assert.Equal(new[] { bots[1].playerName + " 2 1", user.playerName + " 1 1", bots[0].playerName + " 0 1" }, Rows(endBoard));

        // A separate end list is built from the end board's end-row prefab, inactive until its
        // prefab is set as in TeamBoard. It must list the same rows.
        GameObject go = MatchScene.Child(Menu.gameOverMenu.gameObject, "endList", 0, 0, true);
        go.AddComponent<Image>();
        go.SetActive(false);
        PlayersLeaderboardEndGame list = go.AddComponent<PlayersLeaderboardEndGame>();
        list.prefabPlayerScore = endBoard.prefabTeamLeaderboardScore.prefabPlayerScoreEndGame;
        go.SetActive(true);
        Frames(1);
        Assert.Equal(Rows(endBoard), Rows(list));
    }

    [Fact]
    public void APlayerPhotonReportsGoneShowsDisconnectInItsRow()
    {
        // The single bot is on team 2, so its row is cellsTeam2[0].
        UserPlayer user = StartMatch(ModeGame.TeamDeathMatch, 1);
        BotGraphMoveController bot = PausedBots()[0];
        PlayersLeaderboardInGame single = Menu.playersLeaderboard;
        TeamPlayersLeaderboardInGame teamBoard = TeamBoard();
        Vector2 before = teamBoard.cellsTeam2[0].GetComponent<RectTransform>().anchoredPosition;

        // Going online and into a room lets a remote player be added and then removed. Giving the
        // bot that player's ID ties the bot's row to the player who leaves.
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.ConnectUsingSettings("1");
        Frames(1);
        PhotonNetwork.CreateRoom("match", new RoomOptions { MaxPlayers = 8 }, TypedLobby.Default);
        Frames(1);
        PhotonPlayer remote = PhotonNetwork.AddPlayerToRoom("match", "Remote");
        bot.playerId = remote.ID;
        PhotonNetwork.RemovePlayerFromRoom(remote);

        // The removal alone, with no frame in between, renames the row DISCONNECT without moving
        // it.
        Assert.Equal("DISCONNECT", teamBoard.cellsTeam2[0].textName.text);
        Assert.Equal(before, teamBoard.cellsTeam2[0].GetComponent<RectTransform>().anchoredPosition);
        // After ResetPlayer and a refresh, the single board shows that row as DISCONNECT with a
        // value of 0.
        Menu.playersLeaderboard = single;
        Menu.ResetPlayer(remote.ID);
        Menu.RefreshLeaderboard();
        Assert.Contains("DISCONNECT 0", Rows(single));
    }

    [Fact]
    public void KillFeedStacksEntriesAndCloseUpWhenOneFinishes()
    {
        UserPlayer user = StartMatch(ModeGame.TeamDeathMatch, 3);
        BotGraphMoveController[] bots = PausedBots();
        // Two kill entries and one flag message are added half a second apart.
        Kill(bots[0], user);
        Seconds(0.5f);
        Kill(bots[1], user);
        Seconds(0.5f);
        BotGraphMoveController red = bots.First(b => b.teamId == 2);
        Menu.panelKilledInfo.AddedTextFlag(red, "TOOK THE FLAG");
        Seconds(0.5f);

        TextKilledInfo[] kills = All<TextKilledInfo>();
        TextMiddleInformation flag = All<TextMiddleInformation>().Single();
        // Entries stack 30 units apart from the top: the kills at 0 and -30, the flag message at
        // -60.
        Assert.Equal(new[] { 0f, -30f }, kills.Select(k => k.GetComponent<RectTransform>().anchoredPosition.y));
        Assert.Equal(-60f, flag.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(red.playerName + " TOOK THE FLAG", flag.GetComponent<Text>().text);
        // The flag message is drawn in the carrier's team colour.
        Assert.Equal(MultiplayerGameManager.GetColorFromTeam(2), flag.GetComponent<Text>().color);
        Assert.Equal((user.playerName, bots[1].playerName), (kills[1].textLeft.text, kills[1].textRight.text));

        // Finishing the first entry destroys it, so the Unity object then tests false. Each later
        // entry moves up one 30-unit slot.
        kills[0].FinishAnimation();
        Seconds(0.5f);
        Assert.False(kills[0]);
        Assert.Equal(0f, kills[1].GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(-30f, flag.GetComponent<RectTransform>().anchoredPosition.y);
    }

    [Fact]
    public void FlagsArePickedUpDroppedReturnedAndCaptured()
    {
        // Capture the flag to a limit of 2 with one bot. The user is on team 1, so it carries
        // flagTeam2's flag, which is picked up at x = 10 and scored at x = -10.
        UserPlayer user = StartMatch(ModeGame.CaptureFlags, 1, limit: 2);
        BotGraphMoveController bot = PausedBots()[0];
        FlagMid enemyFlag = MatchScene.Manager.flagTeam2.flagMid, ownFlag = MatchScene.Manager.flagTeam1.flagMid;
        Assert.Equal(1, user.teamId);
        bot.transform.position = new Vector3(5, 0, 0);

        // Standing at x = 10 picks up the enemy flag, which is reparented to the user's ragdoll
        // flagSpawner.
        user.transform.position = new Vector3(10, 0, 0);
        Frames(2);
        Assert.Same(enemyFlag, user.GetFlag());
        Assert.Same(user.ragdoll.flagSpawner, enemyFlag.transform.parent);

        // Killed by the bot at x = 3, the user drops the flag there, unparented. The bot, of the
        // flag's own team, walking onto it sends it back to base.
        user.transform.position = new Vector3(3, 0, 0);
        Frames(2);
        Kill(user, bot);
        Assert.Null(enemyFlag.transform.parent);
        Assert.InRange(enemyFlag.transform.position.x, 2.5f, 3.5f);
        bot.transform.position = new Vector3(3, 0, 0);
        Frames(2);
        Assert.True(enemyFlag.IsOnBase());

        // Gives the killed user time to respawn, then carries the enemy flag from x = 10 home to x
        // = -10. Team 1 scores 1, both flags are on base, the user holds none and the capture
        // message is shown.
        Seconds(3.2f);
        user.transform.position = new Vector3(10, 0, 0);
        Frames(2);
        user.transform.position = new Vector3(-10, 0, 0);
        Frames(2);
        Assert.Equal(1, MatchScene.Manager.GetTeamValue1());
        Assert.True(enemyFlag.IsOnBase() && ownFlag.IsOnBase());
        Assert.False(user.GetFlag());
        Assert.Equal(user.playerName + " CAPTURED THE FLAG", All<TextMiddleInformation>().Last().GetComponent<Text>().text);

        // Unpaused, the bot picks a goal either at x = -10 or within 8 units of (10, 0), where
        // team 2's flag stands.
        bot.Unpause();
        GraphPoint goal = bot.pointEnd;
        Assert.True(goal.transform.position.x == -10 || Vector2.Distance(goal.transform.position, new Vector2(10, 0)) <= 8);

        // A carrier that brings its own dropped flag home far from its base does not also score.
        bot.Pause();
        // The bot takes team 1's flag at x = -10 and is killed at x = 0. The user, already
        // carrying team 2's flag, walks onto the dropped flag, which goes back to base while the
        // user keeps its load and the score stays 1.
        user.transform.position = new Vector3(10, 0, 0);
        bot.transform.position = new Vector3(-10, 0, 0);
        Frames(2);
        Assert.Same(ownFlag, bot.GetFlag());
        bot.transform.position = new Vector3(0, 0, 0);
        Frames(2);
        Kill(bot, user);
        user.transform.position = new Vector3(0, 0, 0);
        Frames(2);
        Assert.True(ownFlag.IsOnBase());
        Assert.Same(enemyFlag, user.GetFlag());
        Assert.Equal(1, MatchScene.Manager.GetTeamValue1());
    }
}
