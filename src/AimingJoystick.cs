/*
 * Turns touches on the aiming joystick into the local player's aim. A touch starts aiming and
 * shooting, each drag sets the ragdoll's aim angle, and release stops both. The first touch also
 * hides the second tutorial hint when the tutorial menu exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AimingJoystick : BaseJoystick
{
    Vector2 axisMove = Vector2.zero;

    void Start()
    {
        base.Start();
    }

    public override void TouchBegan(PointerEventData data)
    {
        if(MenuInTutorial.instance)
            MenuInTutorial.instance.HideTutorialText2();

        UserPlayer.LocalPlayerInstance.ragdoll.SetIsAiming(true);
        // Handles the touch point as a drag straight away, before shooting starts.
        OnDrag(data);

        UserPlayer.LocalPlayerInstance.moveController.ShootStart();
    }

    public override void TouchMoved(PointerEventData data, Vector2 axis)
    {
        axisMove = axis;        
        CheckControl(axisMove);
    }

    public override void TouchEnded(PointerEventData data, Vector3 pos)
    {
        axisMove = Vector2.zero;

        if (UserPlayer.LocalPlayerInstance && UserPlayer.LocalPlayerInstance.ragdoll)
            UserPlayer.LocalPlayerInstance.ragdoll.SetIsAiming(false);

        if (UserPlayer.LocalPlayerInstance && UserPlayer.LocalPlayerInstance.moveController)
            UserPlayer.LocalPlayerInstance.moveController.ShootEnd();
    }

    void CheckControl(Vector2 axis)
    {
        // Atan2 gives -180 to 180 degrees, which is folded into 0 to 360; axis (0,-1) gives -90,
        // stored as 270.
        float angle = Mathf.Atan2(axis.y, axis.x) * Mathf.Rad2Deg;
        if (angle < 0) angle += 360;

        if (UserPlayer.LocalPlayerInstance && UserPlayer.LocalPlayerInstance.ragdoll)
            UserPlayer.LocalPlayerInstance.ragdoll.SetAimingAngle(angle);
    }
}
