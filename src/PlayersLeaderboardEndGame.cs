/*
 * Builds the end-of-game score table. Start adds one end-game row per player known to
 * MultiplayerGameManager, then Refresh orders the rows by kills, highest first, and lays them out
 * 45 units apart. A player reset by ResetPlayer keeps its row, with the player cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayersLeaderboardEndGame : MonoBehaviour
{
    public TextPlayerScoreEnd prefabPlayerScore;
    Image imageBkg;
    public List<TextPlayerScore> cells = new List<TextPlayerScore>();

    // Start is called before the first frame update
    void Start()
    {
        // This must be set before AddedCell runs, because AddedCell resizes this image.
        imageBkg = GetComponent<Image>();
        foreach (BasePlayer bp in MultiplayerGameManager.instance.players)
        {
            AddedCell(bp);
        }
        Refresh();
    }

    public void AddedCell(BasePlayer player)
    {
        TextPlayerScore tps = Instantiate(prefabPlayerScore, transform);
        tps.SetPlayer(player);
        Vector2 pos = GetPositionFromIndex(cells.Count);
        tps.SetPosition(pos);
        cells.Add(tps);
        RectTransform rtBkg = imageBkg.GetComponent<RectTransform>();
        // The background grows to 40 below the newest row: the third row sits at y -207, so the
        // height is 247.
        rtBkg.sizeDelta = new Vector2(rtBkg.sizeDelta.x, -pos.y + 40);
    }
    public void Refresh()
    {
        cells.Sort();
        int c = 0;
        foreach (TextPlayerScore tps in cells)
        {
            tps.Refresh();
            tps.SetPosition(GetPositionFromIndex(c));
            c++;
        }
    }
    public Vector2 GetPositionFromIndex(int index)
    {
        return new Vector2(160, -117- 45 * index);
    }
    public void ResetPlayer(int userId)
    {
        foreach (TextPlayerScore tps in cells)
        {
            if (tps.GetPlayer() && tps.GetPlayer().playerId == userId)
            {
                tps.SetPlayer(null);
            }
        }
    }
}
