/*
 * Route marker trigger: an entering collider tagged Enemy that has a BotPlayer receives this
 * marker, with its configured actionType, through ActionWay.
 */
using UnityEngine;

public class MarkerWay : MonoBehaviour
{
    public ActionTypeAI actionType;

    #region Init
    // Use this for initialization
    void Start()
    {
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
                bot.ActionWay(this);
            }
        }
    }
    #endregion
}
