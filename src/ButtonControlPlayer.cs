/*
 * Turns the press and release of a control into calls on the local player's moveController, with
 * the calls chosen by the type set on this component. OnnPointerDown starts the action and
 * OnPointerUp ends it, so each press should be paired with a release for the same type. Both read
 * UserPlayer.LocalPlayerInstance at call time, so it must be set before either runs.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class ButtonControlPlayer : MonoBehaviour
{    
    /// <summary>
    /// Selects which branch both handlers take; any value not listed in a switch does nothing
    /// there.
    /// </summary>
    public TypeControlAction type;

// Use this for initialization
void Start () 
{
	}
	
	/// <summary>
	/// Each movement or jump branch calls EndSitDown first, so pressing it while crouching stands
	/// the player up before acting; SitDown and the shooting branches leave the crouch state alone.
	/// </summary>
	public void OnnPointerDown()
    {
        switch (type)
        {
            case TypeControlAction.MoveLeft:
                UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
                UserPlayer.LocalPlayerInstance.moveController.MoveLeft();
                break;
            case TypeControlAction.MoveRight:
                UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
                UserPlayer.LocalPlayerInstance.moveController.MoveRight();
                break;
            case TypeControlAction.SitDown:
                UserPlayer.LocalPlayerInstance.moveController.SitDown();
                break;
            case TypeControlAction.Jump:
                UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
                UserPlayer.LocalPlayerInstance.moveController.StartJump();
                break;
            // Combined buttons start horizontal movement before the jump, both within one press.
            case TypeControlAction.MoveLeftAndJump:
                UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
                UserPlayer.LocalPlayerInstance.moveController.MoveLeft();
                UserPlayer.LocalPlayerInstance.moveController.StartJump();
                break;
            case TypeControlAction.MoveRightAndJump:
                UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
                UserPlayer.LocalPlayerInstance.moveController.MoveRight();
                UserPlayer.LocalPlayerInstance.moveController.StartJump();
                break;
            // Shooting picks a direction only on press; on release both sides call the same
            // ShootEnd.
            case TypeControlAction.ShootLeft:
                UserPlayer.LocalPlayerInstance.moveController.ShootLeftStart();
                break;
            case TypeControlAction.ShootRight:
                UserPlayer.LocalPlayerInstance.moveController.ShootRightStart();
                break;
        }
    }

    /// <summary>
    /// Undoes what the press started: movement stops, crouch and jump end, and shooting stops; a
    /// combined button ends both its movement and its jump.
    /// </summary>
    public void OnPointerUp()
    {
        switch (type)
        {
            case TypeControlAction.MoveLeft:
                UserPlayer.LocalPlayerInstance.moveController.MoveStop();
                break;
            case TypeControlAction.MoveRight:
                UserPlayer.LocalPlayerInstance.moveController.MoveStop();
                break;
            case TypeControlAction.SitDown:
                UserPlayer.LocalPlayerInstance.moveController.EndSitDown();
                break;
            case TypeControlAction.Jump:
                UserPlayer.LocalPlayerInstance.moveController.EndJump();
                break;
            case TypeControlAction.MoveLeftAndJump:
                UserPlayer.LocalPlayerInstance.moveController.MoveStop();
                UserPlayer.LocalPlayerInstance.moveController.EndJump();
                break;
            case TypeControlAction.MoveRightAndJump:
                UserPlayer.LocalPlayerInstance.moveController.MoveStop();
                UserPlayer.LocalPlayerInstance.moveController.EndJump();
                break;
            case TypeControlAction.ShootLeft:
                UserPlayer.LocalPlayerInstance.moveController.ShootEnd();
                break;
            case TypeControlAction.ShootRight:
                UserPlayer.LocalPlayerInstance.moveController.ShootEnd();
                break;
        }
    }
}
