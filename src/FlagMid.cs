using UnityEngine;

/// <summary>
/// A team's flag. A player of the other team who touches it carries it; a carrier who touches its own
/// flag on base scores a flag for its team and the carried flag goes home. A player who touches its
/// own dropped flag brings it home.
/// </summary>
public class FlagMid : MonoBehaviour
{
    [HideInInspector]
    public FlagTeam flagTeam;

    BasePlayer carrier;
    int frameReturned = -1;

    void OnTriggerEnter2D(Collider2D other)
    {
        PartRagdoll part = other.GetComponent<PartRagdoll>();
        if (!part || !part.parentRagdoll || !flagTeam)
            return;
        BasePlayer player = part.parentRagdoll.parentPlayer;
        if (!player || player.IsDead() || player.ragdoll != part.parentRagdoll)
            return;

        if (player.teamId != flagTeam.teamId)
        {
            if (!carrier && !player.GetFlag())
            {
                carrier = player;
                player.SetFlag(this);
                AddedText(player, "TOOK THE FLAG");
            }
        }
        else if (IsOnBase())
        {
            FlagMid enemyFlag = player.GetFlag();
            // A flag that went home in this frame was not on base when this touch began.
            if (enemyFlag && frameReturned != Time.frameCount)
            {
                player.SetFlag(null);
                enemyFlag.ReturnToBase();
                AddedText(player, "CAPTURED THE FLAG");
                MultiplayerGameManager.instance.IncTeamFlags(player.teamId);
            }
        }
        else if (!carrier)
        {
            ReturnToBase();
            AddedText(player, "RETURNED THE FLAG");
        }
    }

    void AddedText(BasePlayer player, string text)
    {
        if (MenuInGame.instance)
            MenuInGame.instance.panelKilledInfo.AddedTextFlag(player, text);
    }

    /// <summary>
    /// Leaves the flag where its carrier fell.
    /// </summary>
    public void Drop(BasePlayer player)
    {
        if (player == carrier)
            carrier = null;
        transform.parent = null;
        transform.eulerAngles = Vector3.zero;
    }

    public void ReturnToBase()
    {
        carrier = null;
        frameReturned = Time.frameCount;
        transform.SetParent(flagTeam.transform, false);
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
    }

    public bool IsOnBase()
    {
        return flagTeam && transform.parent == flagTeam.transform;
    }
}
