using UnityEngine;

/// <summary>
/// Unknown is the first member, so it is the default value and is returned when no action can be
/// chosen.
/// </summary>
public enum ActionTypeAI : int
{
    Unknown,
    Nothing,       // нет действия
    Stay,          // стоять
    SitDowm,       // сесть
    JumpLeft,      // свыполнить прыжок влево (на месте)
    JumpRight,     // свыполнить прыжок вправо (на месте)
    MoveLeft,      // бежать налево
    MoveRight,     // бежать направо
    JumpUp,        // свыполнить прыжок вверх (на месте)
}

public class MarkerAI : MonoBehaviour
{
    public ActionTypeAI[] availableActions;

    #region Init
    // Use this for initialization
    void Start()
    {
        //убираем спрайт, кот будит не нужен
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        // The marker only needs to be visible in the editor, so its sprite is hidden at runtime.
        if (sprite)
        {
            sprite.enabled = false;
        }
    }
    #endregion

    #region Mono
    void OnTriggerEnter2D(Collider2D collider)
    {
        // Only objects tagged Enemy that carry a BotPlayer react to the marker.
        if (collider.gameObject.tag == "Enemy")
        {
            BotPlayer bot = collider.gameObject.GetComponent<BotPlayer>();
            if (bot)
            {
                bot.Action(this);
            }
        }
    }
    #endregion

    #region Public
    public ActionTypeAI GetRandomAction()
    {
        if (availableActions.Length > 0)
        {
            // The integer Random.Range excludes its upper bound, so every index from 0 to Length-1
            // can be picked.
            int index = Random.Range(0, availableActions.Length);
            return availableActions[index];
        }
        // An empty list gives Unknown rather than a real action.
        return ActionTypeAI.Unknown;
    }
    #endregion
}
