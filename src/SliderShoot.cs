/*
 * Turns a horizontal slider into shooting. Only the x part of the drag counts: a small one stops
 * shooting, and its sign picks the direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderShoot : BaseJoystick
{
    Vector2 axisMove = Vector2.zero;

    protected void Start()
	{
        base.Start();


        lockedCenterY = true;
    }

    void Update()
    {
    }

    public override void TouchBegan(PointerEventData data)
    {
        OnDrag(data);
    }

    public override void TouchMoved(PointerEventData data, Vector2 axis)
    {
        axisMove = axis;
        // Dropping y means a drag of (-0.5, 0.9) has magnitude 0.5, which clears the 0.4 dead zone
        // and starts shooting left.
        axisMove.y = 0;
        CheckControl(axisMove);
    }

    public override void TouchEnded(PointerEventData data, Vector3 pos)
    {
        axisMove = Vector2.zero;
        UserPlayer.LocalPlayerInstance.moveController.ShootEnd();
    }

    void CheckControl(Vector2 axis)
    {
        if (axis.magnitude < 0.4f)
        {
            UserPlayer.LocalPlayerInstance.moveController.ShootEnd();            
            return;
        }

        if(axis.x > 0)
            UserPlayer.LocalPlayerInstance.moveController.ShootRightStart();
        else
            UserPlayer.LocalPlayerInstance.moveController.ShootLeftStart();
    }
}
