/*
 * Drives an on-screen joystick knob. Start caches the knob's rest position and the pad radius,
 * then hooks drag, pointer-down and pointer-up through the object's EventTrigger. Dragging keeps
 * the knob inside the pad's circle and sends a normalised axis to TouchMoved. Releasing snaps the
 * knob back and hands its last local position to TouchEnded, while subclasses react by overriding
 * the three empty hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BaseJoystick : MonoBehaviour
{
    public Image centerJoystick;
    protected RectTransform rectTransform;
    protected Vector2 startCenterPosition;
    protected Vector3 lastCenterPosition;
    protected float maxRadius;
    protected bool lockedCenterY;

    public void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        startCenterPosition = centerJoystick.rectTransform.position;
        lastCenterPosition = Vector2.zero;
        // Scaling by lossyScale.x puts the radius in the same units as position; a zero-width pad
        // makes it zero, and OnDrag divides the axis by it.
        maxRadius = (rectTransform.sizeDelta.x * rectTransform.lossyScale.x) / 2;

        // Listeners go onto the EventTrigger on this same object; without one, trigger is null and
        // Start throws.
        EventTrigger trigger = GetComponent<EventTrigger>();

        EventTrigger.Entry entryDrag = new EventTrigger.Entry();
        entryDrag.eventID = EventTriggerType.Drag;
        entryDrag.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
        trigger.triggers.Add(entryDrag);

        EventTrigger.Entry entryPointerDown = new EventTrigger.Entry();
        entryPointerDown.eventID = EventTriggerType.PointerDown;
        entryPointerDown.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
        trigger.triggers.Add(entryPointerDown);

        EventTrigger.Entry entryPointerUp = new EventTrigger.Entry();
        entryPointerUp.eventID = EventTriggerType.PointerUp;
        entryPointerUp.callback.AddListener((data) => { OnPointerUp((PointerEventData)data); });
        trigger.triggers.Add(entryPointerUp);
    }

    public void OnDrag(PointerEventData data)
    {
        Vector2 normalized = data.position - startCenterPosition;

        float angle = Mathf.Atan2(normalized.y, normalized.x);
        // Clamps the distance to the pad: with the rest point at (100,100), a pointer at (160,180)
        // is 100 away, so with maxRadius 50 the knob goes to (130,140) and the axis below is
        // (0.6,0.8).
        float radius = Mathf.Min(Vector2.Distance(startCenterPosition, data.position), maxRadius);
        centerJoystick.rectTransform.position = new Vector2(Mathf.Cos(angle) * radius, (Mathf.Sin(angle) * radius)) + startCenterPosition;

        if (lockedCenterY)
        {
            // Zeroes only the anchored y, pinning the knob to its anchor's row; this runs before
            // the axis is read, so the axis y reflects the pinned position.
            centerJoystick.rectTransform.anchoredPosition = new Vector2(centerJoystick.rectTransform.anchoredPosition.x, 0);
        }

        Vector2 axis = new Vector2(centerJoystick.rectTransform.position.x - startCenterPosition.x, centerJoystick.rectTransform.position.y - startCenterPosition.y) / maxRadius;
        // Kept in local space, unlike the world-space axis, and reported on release by
        // OnPointerUp.
        lastCenterPosition = centerJoystick.rectTransform.localPosition;
        TouchMoved(data, axis);
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Each touch starts from the centre, so a tap without a drag ends with zero.
        lastCenterPosition = Vector2.zero;
        TouchBegan(data);
    }

    public void OnPointerUp(PointerEventData data)
    {
        centerJoystick.rectTransform.position = startCenterPosition;
        TouchEnded(data, lastCenterPosition);
    }    

    public virtual void TouchBegan(PointerEventData data)
    {        
    }    

    public virtual void TouchMoved(PointerEventData data, Vector2 axis)
    {
    }    

    public virtual void TouchEnded(PointerEventData data, Vector3 pos)
    {
    }    
}
