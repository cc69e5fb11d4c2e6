/*
 * Runs whole matches through the shared scene fixture: spawning and the pre-game countdown,
 * damage, kills, score and respawn, the end of a match, pause and exit, sound volume and the
 * console example program. Time moves only through EngineLoop.Step, Frames or Seconds, so every
 * check reads state at a known point of simulated time. Several tests flip
 * PhotonNetwork.offlineMode to take the online path through the same menu code.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : SceneTest
{
    static MenuInGame Menu => MatchScene.Menu;

    /// <summary>
    /// Re-queried on each access, so it also sees bots that appear after the test starts.
    /// </summary>
    static BotGraphMoveController[] Bots => All<BotGraphMoveController>();

    [Fact]
    public void OfflineMatchSpawnsTeamsAtTheirPointsAndHoldsTheBotsForTheCountdown()
    {
        MatchScene.Build(ModeGame.TeamDeathMatch, 5, 3);
        EngineLoop.Step();
        // One step after building, four players exist: the local UserPlayer and three bots, two
        // per team. Each stands within 1.5 units of a spawn point of its team and has its own
        // teleport effect.
        BasePlayer[] players = MatchScene.Manager.players.ToArray();
        Assert.Equal(4, players.Length);
        Assert.Same(UserPlayer.LocalPlayerInstance, players.OfType<UserPlayer>().Single());
        Assert.Equal(2, players.Count(p => p.teamId == 1));
        Assert.Equal(2, players.Count(p => p.teamId == 2));
        foreach (BasePlayer p in players)
        {
            Transform[] points = p.teamId == 1 ? MatchScene.Manager.spawnPointsTeam1 : MatchScene.Manager.spawnPointsTeam2;
            Assert.Contains(points, s => Vector2.Distance(s.position, p.transform.position) < 1.5f);
        }
        Assert.Equal(4, All<ParticleSystem>().Count(e => e.name == "EffectTeleport(Clone)"));

        // The countdown starts at 3 and reads 1 after 2.5 seconds, while the bots stay within 0.05
        // units of where they were held. After 4 seconds in all, the play panel replaces the
        // pre-game one and the bots have moved more than 0.5.
        Assert.Equal("START IN 3", Menu.textStartTimer.text);
        Vector3[] held = Bots.Select(b => b.transform.position).ToArray();
        Seconds(2.5f);
        Assert.Equal("START IN 1", Menu.textStartTimer.text);
        float Moved() => Bots.Select((b, i) => Vector2.Distance(b.transform.position, held[i])).Max();
        Assert.True(Moved() < 0.05f);
        Seconds(1.5f);
        Assert.True(Menu.panelPlay.activeSelf && !Menu.panelPreGame.activeSelf);
        Assert.True(Moved() > 0.5f);
    }

    [Fact]
    public void OnlineMatchStartsAtOnce()
    {
        MatchScene.Build(ModeGame.DeathMatch, 5, 0);
        // Switching offlineMode off before the first step skips the countdown, so the play panel
        // is up after one step.
        PhotonNetwork.offlineMode = false;
        EngineLoop.Step();
        Assert.True(Menu.panelPlay.activeSelf);
        Assert.False(Menu.panelPreGame.activeSelf);
    }

    [Fact]
    public void DamageKillsScoresZoomsAndRespawns()
    {
        UserPlayer user = StartMatch(ModeGame.TeamDeathMatch, 1);
        BotGraphMoveController bot = Bots.Single();
        bot.Pause();

        // A 10-point hit on "telo" costs 10, leaving health 90 and the bar at 0.9. The same hit on
        // "golova" costs 25, taking health from 90 to 65, and spawns one headshot effect.
        bot.SetDamage(user, 10, "telo", Vector2.zero, Vector2.zero);
        Assert.Equal(90f, bot.health, 3);
        Assert.Equal(0.9f, bot.imageHealth.fillAmount, 3);
        bot.SetDamage(user, 10, "golova", Vector2.zero, Vector2.zero);
        Assert.Equal(65f, bot.health, 3);
        Assert.Single(All<ParticleSystem>(), e => e.name == "EffectHeadshot(Clone)");

        // The ragdoll is kept so the test can see it detached on death and later destroyed.
        Ragdoll body = bot.ragdoll;
        // The killing hit adds one death to the bot, one kill to the user and one point to team 1.
        bot.SetDamage(user, 100, "telo", Vector2.zero, Vector2.zero);
        Assert.True(bot.IsDead());
        Assert.Equal(1, bot.countDeath);
        Assert.Equal(1, user.countKills);
        Assert.Equal(1, MatchScene.Manager.GetTeamValue1());
        Assert.Null(body.transform.parent);
        bot.OnPhotonSerializeView(new PhotonStream(true), new PhotonMessageInfo());
        // The kill-feed line names the killer, the icon_Pistol1 weapon icon and the victim.
        TextKilledInfo line = All<TextKilledInfo>().Single();
        Assert.Equal((user.playerName, "icon_Pistol1", bot.playerName), (line.textLeft.text, line.imageIcon.sprite.name, line.textRight.text));
        // After 3.1 seconds the old body is gone and the bot is alive again at full health.
        Seconds(3.1f);
        Assert.False(body);
        Assert.False(bot.IsDead());
        Assert.Equal(100f, bot.health, 3);

        // When the user dies, the camera centres on its ragdoll's "golova" part within a step and
        // zooms below orthographic size 5 within a second. The respawn panel counts 2, then 1, and
        // after about 3.1 seconds the user is back at a team-1 spawn point with the panel hidden.
        Transform head = user.ragdoll.GetPart("golova").transform;
        user.SetDamage(bot, 1000, "telo", Vector2.zero, Vector2.zero);
        EngineLoop.Step();
        Assert.Equal(head.position.x, MatchScene.Camera.transform.position.x, 3);
        Seconds(1f);
        Assert.True(MatchScene.Camera.GetComponent<Camera>().orthographicSize < 5f);
        Assert.Equal("2", Menu.panelRespawnTimer.textSeconds.text);
        Seconds(1f);
        Assert.Equal("1", Menu.panelRespawnTimer.textSeconds.text);
        Seconds(1.1f);
        Assert.False(user.IsDead());
        Assert.Equal(100f, user.health, 3);
        Assert.False(Menu.panelRespawnTimer.gameObject.activeSelf);
        Assert.Contains(MatchScene.Manager.spawnPointsTeam1, s => Vector2.Distance(s.position, user.transform.position) < 1.5f);
    }

    [Fact]
    public void ReachingTheLimitEndsTheMatchAndTheRespawnPanelStaysAway()
    {
        UserPlayer user = StartMatch(ModeGame.DeathMatch, 1, limit: 1);
        BotGraphMoveController bot = Bots.Single();
        // The user is moving right before the kill, so the unchanged position a second later shows
        // the game-over state stopped it.
        user.moveController.MoveRight();
        Frames(3);
        // With limit 1 the first kill ends the match as a win.
        bot.SetDamage(user, 1000, "telo", Vector2.zero, Vector2.zero);
        Assert.True(MatchScene.Manager.IsGameOver());
        Assert.True(Menu.gameOverMenu.gameObject.activeSelf && !Menu.panelPlay.activeSelf);
        Assert.Equal("YOU WIN", Menu.gameOverMenu.textResult.text);
        Assert.False(user.moveController.enabled);
        float x = user.transform.position.x;
        Seconds(1f);
        Assert.Equal(x, user.transform.position.x, 3);

        // A death after the match is over leaves the user dead and the respawn panel hidden even 4
        // seconds later.
        user.SetDamage(bot, 1000, "telo", Vector2.zero, Vector2.zero);
        Seconds(4f);
        Assert.False(Menu.panelRespawnTimer.gameObject.activeSelf);
        Assert.True(user.IsDead());
    }

    [Fact]
    public void DebugWinEndsTheMatchTheSameWay()
    {
        StartMatch(ModeGame.TeamDeathMatch, 1);
        // With no kills in a team match, the debug win ends it as a draw.
        MatchScene.PlayMenu.ClickDebugWin();
        Assert.True(MatchScene.Manager.IsGameOver());
        Assert.Equal("DRAW", Menu.gameOverMenu.textResult.text);
        Assert.True(Menu.gameOverMenu.gameObject.activeSelf);
    }

    [Fact]
    public void PauseFreezesOfflineTimeAndExitLoadsTheMainMenu()
    {
        bool mainMenuBuilt = false;
        // The registered builder records that the scene change really built the main menu.
        SceneManager.RegisterBuilder("MainMenu", () => mainMenuBuilt = true);
        StartMatch(ModeGame.DeathMatch, 0);
        // The timer reads 01:02 after a wait of 62 − 3.2 = 58.8 seconds, so it has already counted
        // 3.2 seconds when StartMatch returns.
        Seconds(62f - 3.2f);
        Assert.Equal("01:02", MatchScene.PlayMenu.textTimer.text);

        // Offline, pause holds the timer at 01:02 through 5 seconds. 1.1 seconds after unpausing
        // it reads 01:03.
        MatchScene.PlayMenu.ClickPause();
        Assert.True(MatchScene.PlayMenu.panelPause.gameObject.activeSelf);
        Seconds(5f);
        Assert.Equal("01:02", MatchScene.PlayMenu.textTimer.text);
        MatchScene.PlayMenu.ClickUnpause();
        Seconds(1.1f);
        Assert.Equal("01:03", MatchScene.PlayMenu.textTimer.text);

        // Online, pause leaves Time.timeScale at 1.
        PhotonNetwork.offlineMode = false;
        MatchScene.PlayMenu.ClickPause();
        Assert.Equal(1f, Time.timeScale);
        MatchScene.PlayMenu.ClickUnpause();

        // Exiting from an offline room while paused restores time scale 1 and leaves the room at
        // once. The next step loads MainMenu, destroys the match manager and keeps WeaponsManager.
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom(null, new RoomOptions(), null);
        MatchScene.PlayMenu.ClickPause();
        MatchScene.PlayMenu.ClickExit();
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(PhotonNetwork.room);
        EngineLoop.Step();
        Assert.True(mainMenuBuilt);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(MatchScene.Manager);
        Assert.True(WeaponsManager.instance);
    }

    [Fact]
    public void SoundsFollowTheSettingAndFallWithDistance()
    {
        UserPlayer user = StartMatch(ModeGame.DeathMatch, 0);
        AudioSource source = MatchScene.Manager.audioSource;
        AudioClip clip = AudioClip.Create("bang", 441, 1, 44100, false);

        // The asserted volumes, 0.75 at 5 units and 0.25 at 15, drop by 0.05 per unit between
        // those distances.
        MatchScene.Manager.PlaySoundDistance(user.transform.position + new Vector3(5, 0, 0), clip);
        Assert.Equal(0.75f, source.lastPlayedVolume, 3);
        MatchScene.Manager.PlaySoundDistance(user.transform.position + new Vector3(15, 0, 0), clip);
        Assert.Equal(0.25f, source.lastPlayedVolume, 3);

        // A CustomAudioSource plays only while SoundManager.instance.isSound is on. With it off
        // the pause click plays no click sound, and turning it back on makes the unpause click
        // play one.
        GameObject go = new GameObject("music");
        go.AddComponent<CustomAudioSource>().audioSource.clip = clip;
        CustomAudioSource custom = go.GetComponent<CustomAudioSource>();
        custom.Play();
        Assert.True(custom.audioSource.isPlaying);
        custom.Stop();
        SoundManager.instance.isSound = false;
        custom.Play();
        Assert.False(custom.audioSource.isPlaying);
        MatchScene.PlayMenu.ClickPause();
        Assert.NotEqual("click", SoundManager.instance.audioSource.lastPlayedClip?.name);
        SoundManager.instance.isSound = true;
        MatchScene.PlayMenu.ClickUnpause();
        Assert.Equal("click", SoundManager.instance.audioSource.lastPlayedClip.name);
    }

    [Fact]
    public void TheExampleRunsAMatchToItsEndAndPrintsEachTeamWithItsRows()
    {
        // Console output is captured around Program.Main, which must return 0 for a team match
        // with these three arguments.
        var output = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        try
        {
            Assert.Equal(0, Program.Main(new[] { "TeamDeathMatch", "3", "300" }));
        }
        finally
        {
            System.Console.SetOut(console);
        }

        // Each block's header holds the totals of the rows under it, whose players are its team,
        // most kills first.
        string[] lines = output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
        // Everything after the "Final leaderboard" line is the board. Team headers start with "
        // TEAM ", and the rows under a header are the lines after it indented by four spaces.
        string[] board = lines.SkipWhile(l => !l.StartsWith("Final leaderboard")).Skip(1).ToArray();
        string[] headers = board.Where(l => l.StartsWith("  TEAM ")).ToArray();
        Assert.Equal(2, headers.Length);
        foreach (string header in headers)
        {
            // Splitting "  TEAM 1 ..." on single spaces gives "", "", "TEAM", "1", so index 3 is
            // the team number.
            int team = int.Parse(header.Split(' ')[3]);
            // Each row splits into name, kills and deaths.
            string[][] rows = board.SkipWhile(l => l != header).Skip(1).TakeWhile(l => l.StartsWith("    ")).Select(l => l.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)).ToArray();
            Assert.Equal(MatchScene.Manager.players.Count(p => p.teamId == team), rows.Length);
            Assert.All(rows, r => Assert.Equal(team, MatchScene.Manager.players.Single(p => p.playerName == r[0]).teamId));
            Assert.Equal(rows.Select(r => int.Parse(r[1])).OrderByDescending(k => k), rows.Select(r => int.Parse(r[1])));
            // Rows with kills 2 and 1 and deaths 0 and 3, for example, require the header to end
            // with "(kills 3, deaths 3)".
            Assert.EndsWith("(kills " + rows.Sum(r => int.Parse(r[1])) + ", deaths " + rows.Sum(r => int.Parse(r[2])) + ")", header.TrimEnd());
        }
    }
}
