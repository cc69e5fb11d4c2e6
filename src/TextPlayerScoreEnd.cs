/*
 * End-game row that adds the player's death count to the base row's name and kills.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextPlayerScoreEnd : TextPlayerScore
{
    public Text textValueDeath;

    public override void Refresh()
    {
        base.Refresh();
        if (player)
        {
            textValueDeath.text = "" + countDeath;
        }
    }
}
