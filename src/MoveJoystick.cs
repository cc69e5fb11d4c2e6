/*
 * Maps the movement joystick to the local player's move controller. A small deflection stops
 * moving; otherwise the stick's direction picks one of four actions. Release ends moving, jumping
 * and sitting, and the first touch also hides the first tutorial hint.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MoveJoystick : BaseJoystick
{
    Vector2 axisMove = Vector2.zero;

    protected void Start ()
	{
        base.Start();
    }
	
	void Update ()
	{		
	}

    public override void TouchBegan(PointerEventData data)
    {
        if(MenuInTutorial.instance)
            MenuInTutorial.instance.HideTutorialText1();

        OnDrag(data);
    }

    public override void TouchMoved(PointerEventData data, Vector2 axis)
    {
        axisMove = axis;        
        CheckControl(axisMove);
    }

    public override void TouchEnded(PointerEventData data, Vector3 pos)
    {
        axisMove = Vector2.zero;

        UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
        UserPlayer.LocalPlayerInstance.moveController.MoveStop();
        UserPlayer.LocalPlayerInstance.moveController.EndJump();
    }

    void CheckControl(Vector2 axis)
    {
        // Dead zone: a deflection under 0.4, such as (0.3, 0.2) at about 0.36, stops moving and
        // ends sitting.
        if (axis.magnitude < 0.4f)
        {
            UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
            UserPlayer.LocalPlayerInstance.moveController.MoveStop();
            return;
        }

        float angle = Mathf.Atan2(axis.y, axis.x) * Mathf.Rad2Deg;
        if (angle < 0) angle += 360;

        // Four 90-degree sectors centred on the axes: 45 to 135 (up) jumps, 135 to 225 (left)
        // moves left, 225 to 315 (down) sits, and the rest, 315 through 45, moves right. Axis
        // (0.5, 0.6) is about 50 degrees, so it jumps.
        if (angle >= 45 && angle < 135)
        {
            UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
            UserPlayer.LocalPlayerInstance.moveController.StartJump();
        }
        else if (angle >= 135 && angle < 225)
        {
            UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
            UserPlayer.LocalPlayerInstance.moveController.EndJump();
            UserPlayer.LocalPlayerInstance.moveController.MoveLeft();   
        }
        else if (angle >= 225 && angle < 315)
        {
            UserPlayer.LocalPlayerInstance.moveController.EndJump();
            UserPlayer.LocalPlayerInstance.moveController.SitDown();
        }
        else
        {
            UserPlayer.LocalPlayerInstance.moveController.EndJump();
            UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
            UserPlayer.LocalPlayerInstance.moveController.MoveRight();
        }
    }
}
