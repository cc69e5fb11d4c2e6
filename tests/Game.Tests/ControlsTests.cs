/*
 * Starts a match and drives the move stick, aim stick, shoot slider and action buttons by calling
 * their handlers directly with touch positions. Between calls to the base's Frames and Seconds
 * helpers it checks the player's position, velocity, facing, aiming, shooting and animator
 * triggers. The steps in each test run in order on one player, so each step starts from the state
 * the previous one left.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ControlsTests : SceneTest
{
    /// <summary>
    /// Steps the engine up to 120 times and returns the first bullet found; if none appears it
    /// returns null, and the caller then fails at its first use of the bullet.
    /// </summary>
    static BaseBullet NextBullet()
    {
        for (int i = 0; i < 120; i++)
        {
            EngineLoop.Step();
            BaseBullet bullet = All<BaseBullet>().FirstOrDefault();
            if (bullet) return bullet;
        }
        return null;
    }

    /// <summary>The angle of the bullet's flight over the next frame.</summary>
    static float Heading(BaseBullet bullet)
    {
        Vector3 from = bullet.transform.position;
        EngineLoop.Step();
        Vector3 step = bullet.transform.position - from;
        // Atan2 gives -180 to 180 degrees and Repeat maps that into 0 to 360: a step of (0, -1)
        // gives -90, reported as 270, as the aim-down check expects.
        return Mathf.Repeat(Mathf.Atan2(step.y, step.x) * Mathf.Rad2Deg, 360f);
    }

    [Fact]
    public void MoveStickRunsJumpsCrouchesAndStops()
    {
        UserPlayer user = StartMatch();
        EventTrigger trigger = MatchScene.Menu.controlLeft1.GetComponent<EventTrigger>();
        Vector3 c = MatchScene.Menu.controlLeft1.transform.position;
        float x0 = user.transform.position.x, y0 = user.transform.position.y;

        // A touch 100 px right of the stick's centre is expected to run the player more than half
        // a unit right in 0.3 s.
        trigger.OnPointerDown(Touch(c.x + 100, c.y));
        Seconds(0.3f);
        Assert.True(user.transform.position.x > x0 + 0.5f);

        float x1 = user.transform.position.x;
        trigger.OnDrag(Touch(c.x - 100, c.y));
        Seconds(0.3f);
        Assert.True(user.transform.position.x < x1 - 0.5f);

        // A 20 by 20 offset is expected to stop the player; x2 is read one frame after the drag so
        // the 0.3 s comparison sees only the new input.
        trigger.OnDrag(Touch(c.x + 20, c.y + 20));
        Frames(1);
        float x2 = user.transform.position.x;
        Seconds(0.3f);
        Assert.Equal(x2, user.transform.position.x, 3);

        // Straight up is expected to jump more than a unit above the floor; after release the
        // player should be back on it to one decimal place.
        trigger.OnDrag(Touch(c.x, c.y + 100));
        Seconds(0.3f);
        Assert.True(user.transform.position.y > FloorUnder(user) + 1f);
        trigger.OnPointerUp(Touch(c.x, c.y + 100));
        Seconds(2f);
        Assert.Equal(FloorUnder(user), user.transform.position.y, 1);

        // No frame is stepped here, so press and release are expected to set and clear isSitDown
        // at once.
        trigger.OnPointerDown(Touch(c.x, c.y - 100));
        Assert.True(user.moveController.isSitDown);
        trigger.OnPointerUp(Touch(c.x, c.y - 100));
        Assert.False(user.moveController.isSitDown);
    }

    static float FloorUnder(BasePlayer player)
    {
        Vector2 p = player.transform.position;
        // The ray starts half a unit up because a ray that starts inside a ground box hits at
        // distance 0 and reports its own origin; with no ground hit, the default result gives 0.
        return Physics2D.Raycast(p + Vector2.up * 0.5f, Vector2.down, 20, LayerMask.GetMask("Ground")).point.y;
    }

    [Fact]
    public void FloatingMoveStickJumpsToTheTouchInsideItsAreaAndRunsFromThere()
    {
        UserPlayer user = StartMatch();
        GameObject canvas = MatchScene.Menu.gameObject;
        RectTransform area = MatchScene.Child(canvas, "accessMoveRect", 400, 300, true).GetComponent<RectTransform>();
        area.sizeDelta = new Vector2(400, 400);
        MoveJoystickFloat stick = MatchScene.Joystick<MoveJoystickFloat>(canvas, "moveFloat", 300).GetComponent<MoveJoystickFloat>();
        stick.bkgJoystick = stick.centerJoystick;
        stick.accessMoveRect = area;
        stick.centerJoystick = MatchScene.Add<Image>(stick.bkgJoystick.gameObject, "knob");
        stick.gameObject.SetActive(true);
        Frames(1);
        EventTrigger trigger = stick.GetComponent<EventTrigger>();

        // The background is expected to move to (600, 350), keeping the touch's height of 350 but
        // not its x of 1000.
        trigger.OnPointerDown(Touch(1000, 350));
        Assert.Equal(new Vector2(600, 350), (Vector2)stick.bkgJoystick.rectTransform.position);
        float x0 = user.transform.position.x;
        trigger.OnDrag(Touch(1100, 350));
        Seconds(0.3f);
        Assert.True(user.transform.position.x > x0 + 0.5f);

        trigger.OnPointerUp(Touch(1100, 350));
        Assert.Equal(new Vector2(300, 200), (Vector2)stick.bkgJoystick.rectTransform.position);
    }

    [Fact]
    public void AimStickAimsDownAndUpLeftAndTheShotsFlyThatWay()
    {
        UserPlayer user = StartMatch();
        EventTrigger trigger = MatchScene.Menu.controlRight4.GetComponent<EventTrigger>();
        Vector3 c = MatchScene.Menu.controlRight4.transform.position;

        // A touch 100 px below the aim stick's centre is expected to aim at 270 degrees and turn
        // the bullet spawner to 270, with the shot's heading within 2.1 degrees of that.
        trigger.OnPointerDown(Touch(c.x, c.y - 100));
        Assert.True(user.ragdoll.isAiming);
        Assert.Equal(270f, user.ragdoll.aimingAngle, 3);
        BaseBullet bullet = NextBullet();
        Assert.Equal(270f, user.ragdoll.weapon.spawnerBullet.eulerAngles.z, 3);
        Assert.InRange(Heading(bullet), 267.9f, 272.1f);

        trigger.OnDrag(Touch(c.x - 100, c.y + 100));
        Assert.Equal(135f, user.ragdoll.aimingAngle, 3);
        // Old bullets are destroyed so NextBullet picks up a shot fired at the new angle rather
        // than one still in flight.
        foreach (BaseBullet old in All<BaseBullet>()) Object.DestroyImmediate(old.gameObject);
        bullet = NextBullet();
        // An up-left aim at 135 degrees is expected to turn the body left, so the shot starts left
        // of the player.
        Assert.False(user.moveController.isTurnRight);
        Assert.True(bullet.transform.position.x < user.transform.position.x);
        Assert.InRange(Heading(bullet), 132.9f, 137.1f);

        trigger.OnPointerUp(Touch(c.x - 100, c.y + 100));
        Assert.False(user.ragdoll.isAiming);
        Assert.False(user.ragdoll.weapon.isStartShoot);
    }

    [Fact]
    public void ShootSliderTurnsAndFiresLevelToEachSide()
    {
        UserPlayer user = StartMatch();
        SliderShoot slider = MatchScene.Joystick<SliderShoot>(MatchScene.Menu.gameObject, "slider", 1500).GetComponent<SliderShoot>();
        slider.gameObject.SetActive(true);
        Frames(1);
        EventTrigger trigger = slider.GetComponent<EventTrigger>();
        // The back to the right-hand wall: a shot to the left must still start left of the body.
        user.transform.position = new Vector3(11.6f, user.transform.position.y, 0);
        Frames(1);

        trigger.OnPointerDown(Touch(1400, 230));
        Assert.False(user.moveController.isTurnRight);
        BaseBullet bullet = NextBullet();
        Assert.True(bullet.transform.position.x < user.transform.position.x);
        Assert.InRange(Heading(bullet), 177.9f, 182.1f);

        trigger.OnDrag(Touch(1600, 170));
        Assert.True(user.moveController.isTurnRight);
        foreach (BaseBullet old in All<BaseBullet>()) Object.DestroyImmediate(old.gameObject);
        // Moves the player away from the right-hand wall before the shot to the right is measured.
        user.transform.position = new Vector3(0, user.transform.position.y, 0);
        bullet = NextBullet();
        Assert.True(bullet.transform.position.x > user.transform.position.x);
        float angle = Heading(bullet);
        // A level shot to the right wraps around 0, so a heading up to 2.1 degrees either side
        // shows as at most 2.1 or at least 357.9.
        Assert.True(angle <= 2.1f || angle >= 357.9f);

        trigger.OnPointerUp(Touch(1600, 170));
        Assert.False(user.ragdoll.weapon.isStartShoot);
    }

    [Fact]
    public void ButtonsDoWhatTheirActionSaysOnPressAndRelease()
    {
        UserPlayer user = StartMatch();
        ButtonControlPlayer button = MatchScene.Add<ButtonControlPlayer>(MatchScene.Menu.gameObject, "button");
        Rigidbody2D body = user.GetComponent<Rigidbody2D>();
        MoveController mc = user.moveController;

        (float vx, float vy) Press(TypeControlAction type)
        {
            button.type = type;
            button.OnnPointerDown();
            Frames(2);
            return (body.velocity.x, body.velocity.y);
        }
        // Waits 1.8 s and expects the body at rest, so every later press starts from a standstill.
        void Release()
        {
            button.OnPointerUp();
            Seconds(1.8f);
            Assert.Equal(0f, body.velocity.x);
            Assert.Equal(0f, body.velocity.y, 2);
        }

        Assert.True(Press(TypeControlAction.MoveLeft).vx < 0); Release();
        Assert.True(Press(TypeControlAction.MoveRight).vx > 0); Release();
        Assert.True(Press(TypeControlAction.Jump).vy > 0); Release();
        var leftJump = Press(TypeControlAction.MoveLeftAndJump);
        Assert.True(leftJump.vx < 0 && leftJump.vy > 0); Release();
        var rightJump = Press(TypeControlAction.MoveRightAndJump);
        Assert.True(rightJump.vx > 0 && rightJump.vy > 0); Release();

        // Sitting and shooting are checked by flags that release is expected to clear without any
        // frame being stepped.
        Press(TypeControlAction.SitDown);
        Assert.True(mc.isSitDown);
        button.OnPointerUp();
        Assert.False(mc.isSitDown);

        Press(TypeControlAction.ShootLeft);
        Assert.False(mc.isTurnRight);
        Assert.True(user.ragdoll.weapon.isStartShoot);
        button.OnPointerUp();
        Assert.False(user.ragdoll.weapon.isStartShoot);
        Press(TypeControlAction.ShootRight);
        Assert.True(mc.isTurnRight);
        Assert.True(user.ragdoll.weapon.isStartShoot);
        button.OnPointerUp();
        Assert.False(user.ragdoll.weapon.isStartShoot);
    }

    [Fact]
    public void BodyFacesItsRunOrAimAndTheAnimationFollows()
    {
        UserPlayer user = StartMatch();
        MoveController mc = user.moveController;
        Animator animator = user.ragdoll.animator;

        mc.MoveRight();
        Frames(3);
        Assert.True(mc.isTurnRight && user.ragdoll.transform.localScale.x > 0);
        Assert.True(animator.IsTriggerSet("walk"));

        // Aiming at 180 degrees while running right is expected to turn the body left and switch
        // the walk trigger to walkBack.
        user.ragdoll.SetIsAiming(true);
        user.ragdoll.SetAimingAngle(180);
        Frames(3);
        Assert.True(!mc.isTurnRight && user.ragdoll.transform.localScale.x < 0);
        Assert.True(animator.IsTriggerSet("walkBack") && !animator.IsTriggerSet("walk"));

        user.ragdoll.SetIsAiming(false);
        mc.MoveStop();
        Frames(3);
        Assert.True(animator.IsTriggerSet("stay"));

        // A jump is expected to set JumpBegin within five frames, then by 1.1 s later to set
        // JumpEnd with JumpBegin reset; a further second passes before sitting down.
        mc.JumpOnce();
        Frames(5);
        Assert.True(animator.IsTriggerSet("JumpBegin"));
        Seconds(1.1f);
        Assert.True(animator.IsTriggerSet("JumpEnd") && !animator.IsTriggerSet("JumpBegin"));
        Seconds(1f);
        mc.SitDown();
        Frames(2);
        Assert.True(animator.IsTriggerSet("SitDown"));
    }
}
