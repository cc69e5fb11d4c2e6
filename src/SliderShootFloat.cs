/*
 * A shooting slider whose background moves to the touch point, clamped inside an allowed
 * rectangle, and goes back to its home position on release. Direction handling is inherited from
 * SliderShoot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderShootFloat : SliderShoot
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
        maxRadius = rectTransform.sizeDelta.x * rectTransform.lossyScale.x / 2;

        MenuInGame menuInGame = FindObjectOfType<MenuInGame>();
        if (menuInGame)
            canvasScaler = menuInGame.GetComponent<CanvasScaler>();

        // Set again after the base Start and this method's own setup, keeping the centre locked on
        // y.
        lockedCenterY = true;
    }

    public override void TouchBegan(PointerEventData data)
    {
        Debug.Log("MoveJoystickFloat TouchBegan");

        // Clamp bounds are the rectangle's centre plus or minus half its sizeDelta times the
        // canvas scale; with centre y 100, height 80 and scale 1.5, the background can sit from y
        // 40 to 160.
        float scale = canvasScaler.transform.localScale.x;

        float x = Mathf.Min(Mathf.Max(data.position.x, accessMoveRect.position.x - accessMoveRect.sizeDelta.x * 0.5f * scale), accessMoveRect.position.x + accessMoveRect.sizeDelta.x * 0.5f * scale);
        float y = Mathf.Min(Mathf.Max(data.position.y, accessMoveRect.position.y - accessMoveRect.sizeDelta.y * 0.5f * scale), accessMoveRect.position.y + accessMoveRect.sizeDelta.y * 0.5f * scale);
        bkgJoystick.rectTransform.position = new Vector3(x, y, bkgJoystick.rectTransform.position.z);

        // The knob's start point is re-read after the background moves, and the last offset is
        // cleared, before the base handling runs.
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
