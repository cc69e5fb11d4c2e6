/*
 * A tutorial bot that names itself from its own counter, spawns once at its scene position and
 * never respawns, and reports each of its deaths to the tutorial menu as a kill when that menu
 * exists.
 */
using UnityEngine;

public class BotTutorial : BasePlayer
{
    /// <summary>
    /// Kept apart from BotGraphMoveController's counter, so names from the two classes can repeat.
    /// </summary>
    public static int numberNameBot = 0;

    public override void Start()
    {
        numberNameBot++;
        playerName = "BOT_" + numberNameBot;
        base.Start();

        RespawnWithId(GetThisPlayerId(), playerName, transform.position);
    }

    /// <summary>
    /// Left empty, so a dead tutorial bot stays dead.
    /// </summary>
    public override void Respawn()
    {
    }

    public override void ShowTimerToRespawn()
    {
    }

    protected override void Dead(int pId, int fromPlayerId, Vector2 force)
    {
        base.Dead(pId, fromPlayerId, force);
        if (MenuInTutorial.instance)
        {
            MenuInTutorial.instance.IncCountKills();
        }

    }
}
