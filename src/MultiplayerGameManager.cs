using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a match: spawns the local player and, offline, the bots, gives teams in team modes, keeps the
/// players, the scores and the match clock, and ends the match at the selected end type's limit.
/// </summary>
public class MultiplayerGameManager : Photon.PunBehaviour
{
    public static MultiplayerGameManager instance;

    [HideInInspector]
    public List<BasePlayer> players = new List<BasePlayer>();

    [Header("Spawn")]
    public string namePrefabPlayer = "UserPlayer";
    public string namePrefabBot = "BotPlayer";
    public int countBots = 3;
    public Transform[] spawnPointsTeam1;
    public Transform[] spawnPointsTeam2;

    [Header("Capture the flag")]
    public FlagTeam flagTeam1;
    public FlagTeam flagTeam2;

    [Header("Effects")]
    public GameObject prefabEffectTeleport;
    public GameObject prefabEffectHeadshot;

    [Header("Sounds")]
    public AudioSource audioSource;
    public AudioClip clipDeath;
    public float maxDistanceSound = 20f;

    public PlayMenu playMenu;
    public Transform targetForBot;

    int teamKills1 = 0;
    int teamKills2 = 0;
    int teamFlags1 = 0;
    int teamFlags2 = 0;
    int countSpawned = 0;
    float timeMatch = 0;
    bool isGameOver = false;
    bool isLeaderboardReady = false;

    void Awake()
    {
        instance = this;
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        // Spawned on waking, so the players start before the match menu, which pauses the bots
        // for the countdown.
        SpawnPlayer(namePrefabPlayer);

        // Online, every client spawns only its own player.
        if (PhotonNetwork.offlineMode)
        {
            for (int i = 0; i < countBots; i++)
            {
                SpawnPlayer(namePrefabBot);
            }
        }
    }

    /// <summary>
    /// In team modes players go to teams 1 and 2 in turn; the team is set before the player's Start
    /// picks its spawn point.
    /// </summary>
    BasePlayer SpawnPlayer(string namePrefab)
    {
        GameObject go = PhotonNetwork.Instantiate(namePrefab, Vector3.zero, Quaternion.identity, 0);
        BasePlayer player = go ? go.GetComponent<BasePlayer>() : null;
        if (player && IsTeamMode())
        {
            player.SetTeam(countSpawned % 2 + 1);
        }
        countSpawned++;
        return player;
    }

    void Update()
    {
        if (isGameOver)
        {
            return;
        }
        timeMatch += Time.deltaTime;
        if (playMenu)
        {
            playMenu.RefreshTimer((int)timeMatch);
        }
    }

    public bool IsTeamMode()
    {
        return ModesManager.instance && ModesManager.instance.GetCurrentMode().modeGame != ModeGame.DeathMatch;
    }

    #region Players
    /// <summary>
    /// Once the leaderboard has asked for its rows, each new player gets its row here.
    /// </summary>
    public void AddedPlayerToArray(BasePlayer player)
    {
        if (players.Contains(player))
        {
            return;
        }
        players.Add(player);
        if (isLeaderboardReady && MenuInGame.instance)
        {
            MenuInGame.instance.playersLeaderboard.AddedPlayer(player);
        }
    }

    public void PostRefreshLeaderboard()
    {
        isLeaderboardReady = true;
        foreach (BasePlayer player in players)
        {
            MenuInGame.instance.playersLeaderboard.AddedPlayer(player);
        }
    }

    public BasePlayer GetPlayer(int id)
    {
        foreach (BasePlayer player in players)
        {
            if (player && player.playerId == id)
            {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// A spawn point of the team where no living player stands; any of them when none is free.
    /// Players without a team spawn at the points of both teams.
    /// </summary>
    public Vector3 GetFreeSpawnPosition(int teamId)
    {
        List<Transform> points = new List<Transform>();
        if (teamId != 2)
            points.AddRange(spawnPointsTeam1);
        if (teamId != 1)
            points.AddRange(spawnPointsTeam2);

        List<Transform> free = new List<Transform>();
        foreach (Transform point in points)
        {
            bool isFree = true;
            foreach (BasePlayer player in players)
            {
                if (player && !player.IsDead() && Vector2.Distance(player.transform.position, point.position) < 1.5f)
                {
                    isFree = false;
                }
            }
            if (isFree)
            {
                free.Add(point);
            }
        }
        if (free.Count == 0)
        {
            free = points;
        }
        return free[Random.Range(0, free.Count)].position;
    }

    public void DisabledPlayers()
    {
        foreach (BasePlayer player in players)
        {
            if (!player)
            {
                continue;
            }
            BotGraphMoveController bot = player.GetComponent<BotGraphMoveController>();
            if (bot)
            {
                bot.Pause();
            }
            if (player.moveController)
            {
                player.moveController.MoveStop();
                player.moveController.EndJump();
                player.moveController.ShootEnd();
                player.moveController.enabled = false;
            }
        }
    }

    public void AddedTestBot()
    {
        SpawnPlayer(namePrefabBot);
    }
    #endregion

    #region Effects and sounds
    public void AddedEffectTeleport(Vector3 position)
    {
        if (prefabEffectTeleport)
        {
            Destroy(Instantiate(prefabEffectTeleport, position, Quaternion.identity), 2f);
        }
    }

    public void AddedEffectHeadshot(Vector2 position, int damage)
    {
        if (prefabEffectHeadshot)
        {
            Destroy(Instantiate(prefabEffectHeadshot, position, Quaternion.identity), 2f);
        }
    }

    public void PlaySoundDeath(Vector3 position)
    {
        PlaySoundDistance(position, clipDeath);
    }

    /// <summary>
    /// The volume falls linearly with the distance from the local player and is 0 at
    /// maxDistanceSound; e.g. half that distance plays at half the volume.
    /// </summary>
    public void PlaySoundDistance(Vector3 position, AudioClip clip, float volume = 1f)
    {
        if (!clip || !audioSource || !SoundManager.instance || !SoundManager.instance.isSound)
        {
            return;
        }
        float distance = 0;
        if (UserPlayer.LocalPlayerInstance)
        {
            distance = Vector2.Distance(position, UserPlayer.LocalPlayerInstance.transform.position);
        }
        float koef = 1f - distance / maxDistanceSound;
        if (koef > 0)
        {
            audioSource.PlayOneShot(clip, volume * koef);
        }
    }
    #endregion

    #region Scores
    public void IncTeamKills(int teamId)
    {
        if (teamId == 1)
            teamKills1++;
        else if (teamId == 2)
            teamKills2++;
    }

    public void IncTeamFlags(int teamId)
    {
        if (teamId == 1)
            teamFlags1++;
        else if (teamId == 2)
            teamFlags2++;
        if (MenuInGame.instance)
            MenuInGame.instance.RefreshLeaderboard();
        CheckGameOver();
    }

    public void IncScoreForPlayer(BasePlayer player)
    {
        player.IncScoreKills(PhotonNetwork.player.ID);
    }

    public int GetTeamValue1()
    {
        return ModesManager.instance.GetCurrentMode().modeGame == ModeGame.CaptureFlags ? teamFlags1 : teamKills1;
    }

    public int GetTeamValue2()
    {
        return ModesManager.instance.GetCurrentMode().modeGame == ModeGame.CaptureFlags ? teamFlags2 : teamKills2;
    }

    public static Color GetColorFromTeam(int teamId)
    {
        if (teamId == 1)
            return new Color(40f / 255f, 229f / 255f, 106f / 255f);
        if (teamId == 2)
            return new Color(255f / 255f, 85f / 255f, 76f / 255f);
        return Color.white;
    }

    /// <summary>
    /// In death match a player, in team modes a team, that reaches the selected end type's limit
    /// ends the match.
    /// </summary>
    public void CheckGameOver()
    {
        if (isGameOver || !ModesManager.instance)
        {
            return;
        }
        GameModeInfo mode = ModesManager.instance.GetCurrentMode();
        int limit = mode.availableEndTypes[mode.selectedIndexEndType].limit;
        bool isEnd = false;
        if (mode.modeGame == ModeGame.DeathMatch)
        {
            foreach (BasePlayer player in players)
            {
                if (player && player.countKills >= limit)
                    isEnd = true;
            }
        }
        else
        {
            isEnd = GetTeamValue1() >= limit || GetTeamValue2() >= limit;
        }
        if (isEnd)
        {
            GameOver();
        }
    }

    public void GameOver()
    {
        isGameOver = true;
        if (MenuInGame.instance)
        {
            MenuInGame.instance.ShowGameOver();
        }
    }

    public bool IsGameOver()
    {
        return isGameOver;
    }
    #endregion

    #region Photon
    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (MenuInGame.instance)
        {
            MenuInGame.instance.ResetPlayer(otherPlayer.ID);
        }
    }
    #endregion
}
