/*
 * Draws one block of the scoreboard: a header with the team name and kill total, and one row per
 * player beneath it, sorted by kills. Awake reads the current mode to decide whether the header
 * shows, which sets where the first row sits. SetTeamId tints the background, and AddedPlayer
 * grows the block to fit each new row. Refresh re-sorts the rows, sums kills and deaths over
 * connected players and finds the local player's place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamLeaderboardScore : MonoBehaviour
{
    public Text textTeamName;
    public Text textTeamKills;
    public Text textTeamKillsEnd;
    public Text textTeamDeathsEnd;
    public Image imageGradient;
    public TextPlayerScore prefabPlayerScore;
    public TextPlayerScoreEnd prefabPlayerScoreEndGame;

    RectTransform rtBkg;
    Image imageBkg;
    float heightShow;
    int teamKills = 0;
    /// <summary>
    /// One-based rank of the local player within this block; it stays 1 when the local player is
    /// not in the block.
    /// </summary>
    int yourPlace = 1;
    /// <summary>
    /// Offset of the first row below the block's top, set once in Awake.
    /// </summary>
    float topBorder = 0;
    bool isEndGame = false;
    int teamId = -1;

    public List<TextPlayerScore> cells = new List<TextPlayerScore>();

    void Awake()
    {
        rtBkg = GetComponent<RectTransform>();
        imageBkg = GetComponent<Image>();
        textTeamKillsEnd.gameObject.SetActive(false);
        textTeamDeathsEnd.gameObject.SetActive(false);

        if (ModesManager.instance)
        {
            if (ModesManager.instance.GetCurrentMode().modeGame == ModeGame.DeathMatch)
            {
                textTeamName.gameObject.SetActive(false);
                textTeamKills.gameObject.SetActive(false);
                imageGradient.gameObject.SetActive(false);
                // Without a header the rows start 20 below the top. With a header they also clear
                // the team name's height, so a name 30 high gives -50.
                topBorder -= 20;
            }
            else
            {
                textTeamName.gameObject.SetActive(true);
                textTeamKills.gameObject.SetActive(true);
                imageGradient.gameObject.SetActive(true);
                topBorder -= textTeamName.preferredHeight;
                topBorder -= 20;
            }
        }

    }
    void RefreshColorBkg()
    {
        // Any team id other than 1 or 2 leaves the background fully transparent.
        Color color = Color.white;
        color.a = 0f;
        if (teamId == 1)
            color = new Color(40f/255f, 229f/255f, 106f/255f, 0.22352941176470587f);
        else if (teamId == 2)
            color = new Color(255f/255f, 85f/255f, 76f/255f, 0.22352941176470587f);
        imageBkg.color = color;
    }
    public void ResetPlayer(int userId)
    {
        foreach (TextPlayerScore tps in cells)
        {
            // The row stays in place with its player cleared, so it reads DISCONNECT and drops out
            // of the team sums.
            if (tps.GetPlayer() && tps.GetPlayer().playerId == userId)
            {
                tps.SetPlayer(null);
            }
        }
    }
    public void AddedPlayer(BasePlayer player, bool isEndGameValue)
    {
        TextPlayerScore tps = null;
        // Each call overwrites this flag, so the block follows the last player added.
        isEndGame = isEndGameValue;
        if (isEndGame)
        {
            tps = Instantiate(prefabPlayerScoreEndGame, transform);
        }
        else
        {
            tps = Instantiate(prefabPlayerScore, transform);
        }
        tps.SetPlayer(player);
        Vector2 pos = GetPositionFromIndex(cells.Count);
        tps.SetPosition(pos);
        cells.Add(tps);
        if (isEndGame)
        {
            // End-game blocks are also widened to a fixed 450; both kinds end 24 below the newest
            // row.
            rtBkg.sizeDelta = new Vector2(450, -pos.y + 24);
        }
        else
        {
            rtBkg.sizeDelta = new Vector2(rtBkg.sizeDelta.x, -pos.y + 24);
        }
        heightShow = rtBkg.sizeDelta.y;
    }
    public Vector2 GetPositionFromIndex(int index)
    {
        return new Vector2(92, topBorder - 33 * index);
    }
    public void SetTeamId(int value)
    {
        teamId = value;
        RefreshColorBkg();
    }
    public int GetTeamId()
    {
        return teamId;
    }
    public void SetAnchorPosition(Vector2 pos)
    {
        rtBkg.anchoredPosition = pos;
    }
    public Vector2 GetSize()
    {
        return rtBkg.sizeDelta;
    }
    public void Refresh()
    {
        // The rows take their players' counts before they are sorted on them.
        foreach (TextPlayerScore tps in cells)
        {
            tps.Refresh();
        }
        cells.Sort();
        int c = 0;
        yourPlace = 1;
        teamKills = 0;
        int teamDeath = 0;
        foreach (TextPlayerScore tps in cells)
        {
            tps.SetPosition(GetPositionFromIndex(c));
            c++;
            if (tps.GetPlayer() == UserPlayer.LocalPlayerInstance)
            {
                // c has already been incremented, so this gives the one-based rank.
                yourPlace = c;
            }
            // A disconnected row has no player left to count.
            if (tps.GetPlayer())
            {
                teamKills += tps.GetPlayer().countKills;
                teamDeath += tps.GetPlayer().countDeath;
            }
        }
        textTeamName.text = "TEAM " + teamId;
        textTeamKills.text = "" + teamKills;

        if (isEndGame)
        {
            textTeamKillsEnd.gameObject.SetActive(true);
            textTeamDeathsEnd.gameObject.SetActive(true);
            textTeamKills.gameObject.SetActive(false);
            textTeamKillsEnd.text = "" + teamKills;
            textTeamDeathsEnd.text = "" + teamDeath;
            // In DeathMatch the end-game totals are hidden as well, matching the header hidden in
            // Awake.
            if (ModesManager.instance.GetCurrentMode().modeGame == ModeGame.DeathMatch)
            {
                textTeamKillsEnd.gameObject.SetActive(false);
                textTeamDeathsEnd.gameObject.SetActive(false);
            }
        }
    }
    public int GetYourPlace()
    {
        return yourPlace;
    }
    public string ToTeamColorString(int value)
    {
        // Wraps the value in a rich-text colour tag built from the background's RGB with full
        // alpha, so the translucent tint shows as solid text.
        return "<color=#" + ColorUtility.ToHtmlStringRGB(imageBkg.color) + "ff>" + value + "</color>";
    }
}
