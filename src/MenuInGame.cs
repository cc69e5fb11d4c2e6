/*
 * Controls the match HUD through a static instance. It starts on the pre-game panel and switches
 * to play after a countdown in offline mode, with bots paused, or at once when online. Other code
 * calls in to show and hide the respawn timer, refresh the leaderboard and show game over. Once
 * game over is shown, the respawn calls do nothing, so the timer cannot cover the end screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuInGame : MonoBehaviour
{
    public static MenuInGame instance;

    public GameObject panelPreGame;
    public GameObject panelPlay;
    public PanelRespawnTimer panelRespawnTimer;
    public PlayersLeaderboardInGame playersLeaderboard;
    public GameOverMenu gameOverMenu;
    public PanelKilledInfo panelKilledInfo;
    public PlayerBulletsUI playerBulletsUI;

    /// <summary>
    /// Latches true on the first ShowGameOver and is never reset in this class.
    /// </summary>
    bool isShowGameOver = false;

    [Header("Controls:")]
    public GameObject controlLeft1;
    public GameObject controlLeft2;
    public GameObject controlLeft3;
    public GameObject controlLeft4;
    public GameObject controlRight1;
    public GameObject controlRight2;
    public GameObject controlRight3;
    public GameObject controlRight4;

    [Header("PreGame")]
    public Text textStartTimer;
    public Text textTypeEndGame;
    int countSecondsBeforeStart = 3;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        panelPlay.SetActive(false);
        panelRespawnTimer.gameObject.SetActive(false);
        gameOverMenu.gameObject.SetActive(false);
        panelPreGame.gameObject.SetActive(true);

        if (ModesManager.instance)
            textTypeEndGame.text = ModesManager.instance.GetCurrentMode().availableEndTypes[ModesManager.instance.GetCurrentMode().selectedIndexEndType].name;

        InitControl();

        if (PhotonNetwork.offlineMode)
        {
            RefreshStartTimer();
            PauseAllBots();
        }
        else
        {
            StartGame();
        }
    }

    void RefreshStartTimer()
    {
        // Offline countdown: the calls at Start and after 1, 2 and 3 seconds show 3, 2, 1 and 0.
        // The last of these drops the count to -1 and starts the game in the same call, so the 0
        // is replaced at once.
        textStartTimer.text = "START IN " + countSecondsBeforeStart;
        countSecondsBeforeStart--;
        if (countSecondsBeforeStart >= 0)
        {
            Invoke("RefreshStartTimer", 1);
        }
        else
        {
            StartGame();
        }
    }

    public void StartGame()
    {
        panelPreGame.gameObject.SetActive(false);
        panelPlay.SetActive(true);

        // Also runs online, where this class paused no bots.
        UnpauseAllBots();
    }

    void PauseAllBots()
    {
        // Only players carrying a BotGraphMoveController are paused, and nothing happens without a
        // MultiplayerGameManager.
        if (MultiplayerGameManager.instance)
        {
            foreach (BasePlayer player in MultiplayerGameManager.instance.players)
            {
                BotGraphMoveController botController = player.GetComponent<BotGraphMoveController>();
                if (botController)
                    botController.Pause();
            }
        }
    }

    void UnpauseAllBots()
    {
        if (MultiplayerGameManager.instance)
        {
            foreach (BasePlayer player in MultiplayerGameManager.instance.players)
            {
                BotGraphMoveController botController = player.GetComponent<BotGraphMoveController>();
                if (botController)
                    botController.Unpause();
            }
        }
    }

    public void ShowTimeToRespawn(int seconds)
    {
        if (isShowGameOver)
            return;

        panelRespawnTimer.StartTimer(seconds);        
    }

    public void EndTimeToRespawn()
    {
        if (isShowGameOver)
            return;

        panelRespawnTimer.gameObject.SetActive(false);
        panelPlay.SetActive(true);
    }

    public void ResetPlayer(int userId)
    {
        playersLeaderboard.ResetPlayer(userId);
    }

    public void RefreshLeaderboard()
    {
        playersLeaderboard.Refresh();
    }

    public void ShowGameOver()
    {
        if (isShowGameOver)
            return;

        isShowGameOver = true;

        MultiplayerGameManager.instance.DisabledPlayers();
        panelRespawnTimer.gameObject.SetActive(false);
        panelPlay.SetActive(false);
        
        gameOverMenu.gameObject.SetActive(true);

        gameOverMenu.Refresh();
    }

    /// <summary>
    /// Leaves only the first left control and the fourth right control active; the other six are
    /// hidden.
    /// </summary>
    public void InitControl()
    {
        controlLeft1.SetActive(true);
        controlLeft2.SetActive(false);
        controlLeft3.SetActive(false);
        controlLeft4.SetActive(false);

        controlRight1.SetActive(false);
        controlRight2.SetActive(false);
        controlRight3.SetActive(false);
        controlRight4.SetActive(true);
    }
}
