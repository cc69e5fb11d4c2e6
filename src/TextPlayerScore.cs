/*
 * One scoreboard row for a player, showing name and kills. Rows compare by the kill count cached
 * at their last Refresh, so a sorted list puts the highest first.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextPlayerScore : MonoBehaviour, System.IComparable<TextPlayerScore> 
{
    public Text textName;
    public Text textValue;

    RectTransform rt;
    protected BasePlayer player;
    protected int countKills;
    protected int countDeath;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }
    public void SetPlayer(BasePlayer p)
    {
        player = p;
        Refresh();
    }
    public BasePlayer GetPlayer()
    {
        return player;
    }
    public virtual void Refresh()
    {
        if (player)
        {
            // Counts are copied here, so sorting uses the values from the last Refresh, not live
            // ones.
            countDeath = player.countDeath;
            countKills = player.countKills;
            textName.text = player.playerName;
            textValue.text = "" + countKills;
        }
        else
        {
            // A row with no player keeps its last counts and value text.
            textName.text = "DISCONNECT";
        }
    }
    public void SetPosition(Vector2 pos)
    {
        if (rt)
        {
            rt.anchoredPosition = pos;
        }
    }
    public void MoveToPosition(Vector2 pos)
    {

    }
    public int CompareTo(TextPlayerScore otherTextPlayerScore)
    {
        // Sorts by kills, highest first: this row at 5 and the other at 8 gives 1, which puts this
        // row later; equal counts give 0.
        int result = 0;
        if (otherTextPlayerScore.countKills > countKills)
        {
            result = 1;
        }
        else if (otherTextPlayerScore.countKills < countKills)
        {
            result = -1;
        }
        return result;
    }
}
