using UnityEngine;

/// <summary>
/// A team's base in capture the flag, holding that team's flag while it is home.
/// </summary>
public class FlagTeam : MonoBehaviour
{
    public int teamId = 1;
    public FlagMid flagMid;

    void Awake()
    {
        if (flagMid)
        {
            flagMid.flagTeam = this;
        }
    }
}
