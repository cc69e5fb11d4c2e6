/*
 * A movement joystick whose background jumps to where the touch lands, kept inside an allowed
 * rectangle, and returns to its home position on release. The movement mapping itself comes from
 * MoveJoystick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MoveJoystickFloat : MoveJoystick
{
    public RectTransform accessMoveRect;
    public Image bkgJoystick;
    Vector3 startBkgPosition;

    CanvasScaler canvasScaler;

    public void Start()
    {
        base.Start();
        startBkgPosition = bkgJoystick.rectTransform.position;

        rectTransform = bkgJoystick.GetComponent<RectTransform>();
        // maxRadius becomes half the background's width times its world scale.
        maxRadius = rectTransform.sizeDelta.x * rectTransform.lossyScale.x / 2;

        MenuInGame menuInGame = FindObjectOfType<MenuInGame>();
        if (menuInGame)
            canvasScaler = menuInGame.GetComponent<CanvasScaler>();
    }

    public override void TouchBegan(PointerEventData data)
    {
        Debug.Log("MoveJoystickFloat TouchBegan");

        // sizeDelta is in canvas units, so the rectangle's half-size is multiplied by the canvas
        // scale before the screen-space touch is clamped. With centre x 200, width 300 and scale
        // 2, x is allowed from -100 to 500, so a touch at 600 places the background at 500.
        float scale = canvasScaler.transform.localScale.x;

        float x = Mathf.Min(Mathf.Max(data.position.x, accessMoveRect.position.x - accessMoveRect.sizeDelta.x * 0.5f * scale), accessMoveRect.position.x + accessMoveRect.sizeDelta.x * 0.5f * scale);
        float y = Mathf.Min(Mathf.Max(data.position.y, accessMoveRect.position.y - accessMoveRect.sizeDelta.y * 0.5f * scale), accessMoveRect.position.y + accessMoveRect.sizeDelta.y * 0.5f * scale);
        bkgJoystick.rectTransform.position = new Vector3(x, y, bkgJoystick.rectTransform.position.z);

        startCenterPosition = centerJoystick.rectTransform.position;
        lastCenterPosition = Vector2.zero;

        base.TouchBegan(data);
    }

    public override void TouchMoved(PointerEventData data, Vector2 axis)
    {
        Debug.Log("MoveJoystickFloat TouchMoved");

        base.TouchMoved(data, axis);
    }

    public override void TouchEnded(PointerEventData data, Vector3 pos)
    {
        Debug.Log("MoveJoystickFloat TouchEnded");

        bkgJoystick.rectTransform.position = startBkgPosition;

        base.TouchEnded(data, pos);
    }
}
