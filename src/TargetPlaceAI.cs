/*
 * Acts as a destination trigger for bots and stores routes as ordered arrays of MarkerWay markers.
 * An Enemy-tagged BotPlayer entering the trigger is told to Stay. StartInitMarker finds the route
 * and position of a first marker, and CheckMarker confirms each following marker, so a caller
 * keeps the returned indices and passes them back each time.
 */
using UnityEngine;

[System.Serializable]
public class WayToPlace
{
    public MarkerWay[] markers;
}

public class TargetPlaceAI : MonoBehaviour
{
    public WayToPlace[] ways;

    #region Init
    // Use this for initialization
    void Start()
    {
        //убираем спрайт, кот будит не нужен
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite)
        {
            sprite.enabled = false;
        }
    }
    #endregion

    #region Mono
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.tag == "Enemy")
        {
            BotPlayer bot = collider.gameObject.GetComponent<BotPlayer>();
            if (bot)
            {
                bot.Action(ActionTypeAI.Stay);
            }
        }
    }
    #endregion

    #region Public
    /// <summary>
    /// Scans the routes in order, so if one marker appears in several routes the first match wins;
    /// a miss returns -1 for both indices and Unknown.
    /// </summary>
    public bool StartInitMarker(MarkerWay marker, out int outIndexWay, out int outIndexMarker, out ActionTypeAI needAction)
    {
        for (int i = 0; i < ways.Length; i++)
        {
            for (int j = 0; j < ways[i].markers.Length; j++)
            {
                if (ways[i].markers[j] == marker)
                {
                    outIndexWay = i;
                    outIndexMarker = j;
                    needAction = ways[i].markers[j].actionType;
                    return true;
                }
            }
        }
        outIndexWay = -1;
        outIndexMarker = -1;
        needAction = ActionTypeAI.Unknown;
        return false;
    }
    public bool CheckMarker(MarkerWay marker, int indexWay, int indexMarker, out ActionTypeAI needAction)
    {
        if (indexWay < 0 || indexWay >= ways.Length)
        {
            needAction = ActionTypeAI.Unknown;
            return false;
        }

        WayToPlace way = ways[indexWay];

        // Expects the index of the previously matched marker: after marker 2 only way.markers[3]
        // is accepted, and passing the last index fails.
        indexMarker++;
        if (indexMarker < 0 || indexMarker >= way.markers.Length)
        {
            needAction = ActionTypeAI.Unknown;
            return false;
        }

        if (way.markers[indexMarker] != marker)
        {
            needAction = ActionTypeAI.Unknown;
            return false;
        }

        needAction = way.markers[indexMarker].actionType;
        return true;
    }
    #endregion
}
