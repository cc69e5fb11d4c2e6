/*
 * A bot player that walks a graph of points toward a chosen target and, on its own timer, shoots
 * at enemies it can see. Start picks a target, asks GraphManager for a path of point indices, and
 * IdentifyNextAction turns each next edge into a jump, a sideways move or both. Update checks
 * arrival each frame and MoveResultSuccess moves on to the next step, while a timed MoveResultFail
 * replans when a step takes too long. Separately, whenever the bot is not busy, Update scans with
 * rays, schedules shooting or stopping after a random delay and eases the ragdoll aim toward the
 * found angle. When a path is finished, a new target is picked after a short random wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotGraphMoveController : BasePlayer
{
    /// <summary>
    /// Shared by every instance of this class and raised once per Start, so bots get the names
    /// BOT_1, BOT_2 and so on. It is not reset here.
    /// </summary>
    public static int numberNameBot = 0;

    public GraphPoint pointBegin;
    public GraphPoint pointEnd;
    /// <summary>
    /// Point indices from GraphManager.GetPath. IdentifyNextAction raises currentIndex before
    /// reading it, so after a replan entry 0 is treated as the point already stood on.
    /// </summary>
    List<int> path;
    int currentIndex;
    /// <summary>
    /// World position of the point the current step ends at.
    /// </summary>
    [SerializeField] Vector3 needPos;
    private bool isUpdateEndPoint = true;

    private bool isEnabledMove;

    private bool previousActionIsJump;
    private bool needJump;
    /// <summary>
    /// Height a jumping bot must reach before it starts moving sideways: the start point's y plus
    /// the move's moveY.
    /// </summary>
    private float yPositionForMove;
    /// <summary>
    /// Horizontal tolerance. Within it the bot stops moving sideways and may count as arrived.
    /// </summary>
    private float epsX = 0.2f;
    /// <summary>
    /// Seconds a step may take before MoveResultFail replans.
    /// </summary>
    private float delayToFail = 2f;
    private Transform target;

    [Header("Aiming")]
    public LayerMask raycastMask;
    public Transform raycastFront;
    public Transform raycastBack;
    /// <summary>
    /// Set while a delayed shoot or stop call is pending, and cleared when it runs. While it is
    /// set, Update skips the ray scan.
    /// </summary>
    private bool isBusy = false;
    private bool isPause = false;
    private float aimingAngle = 0;
    private float minDelayToAction = 0.1f;
    private float maxDelayToAction = 0.5f;
    /// <summary>
    /// Lets MoveResultSuccess add a pause after a step that needed a jump.
    /// </summary>
    private TypeMove lastTypeMove = null;
    /// <summary>
    /// Stopped before a new aim coroutine starts, so only one of them turns the ragdoll at a time.
    /// </summary>
    private Coroutine coroutineAiming;

    public override void Start()
    {
        // The target has to be chosen first, because its position is read for pointEnd below.
        FindTarget();

        numberNameBot++;
        playerName = "BOT_" + numberNameBot;
        base.Start();

        pointBegin = GraphManager.instance.GetNearPoint(transform.position);
        pointEnd = GraphManager.instance.GetNearPoint(target.position);
        path = GraphManager.instance.GetPath(pointBegin, pointEnd);
        GraphManager.instance.GlowPath(path);
        // The bot snaps onto its start point and begins stepping only when a nearest point was
        // found.
        if (pointBegin)
        {
            transform.position = pointBegin.transform.position;
            StartMove();
        }
    }

    private void RefreshPath()
    {
        // Replans only when the target's nearest point differs by name, or when pointEnd was
        // cleared to force it. The new path starts from the point nearest the bot now, and
        // currentIndex goes back to 0.
        GraphPoint p = GraphManager.instance.GetNearPoint(target.position);
        if (pointEnd == null || p.name != pointEnd.name)
        {
            pointBegin = GraphManager.instance.GetNearPoint(transform.position);
            pointEnd = p;
            path = GraphManager.instance.GetPath(pointBegin, pointEnd);
            GraphManager.instance.GlowPath(path);
            currentIndex = 0;
            EnabledMove();
        }
    }

    private void IdentifyNextAction()
    {
        RefreshPath();

        // For example, with path [4, 7, 9] after a replan, this gives index 1 and a step to point
        // 7. The next call steps to point 9, and the one after that reaches 3 and ends the path.
        currentIndex++;
        if (currentIndex >= path.Count)
        {
            DisabledMove();
            // The integer range gives 0 to 99, so the bot waits between 0 and 0.99 seconds before
            // picking a new target.
            Invoke(nameof(NextAfterEndPath), UnityEngine.Random.Range(0, 100) / 100f);
            return;
        }

        GraphPoint p = GraphManager.instance.GetPointFromIndex(path[currentIndex]);
        // The kind of move is looked up from the point just reached to the next one.
        TypeMove typeMove = GraphManager.instance.GetTypeMoveBetweenPoints(pointBegin, p);
        lastTypeMove = typeMove;

        needJump = typeMove.needJump;
        yPositionForMove = pointBegin.transform.position.y + typeMove.moveY;

        needPos = p.transform.position;
        if (needJump)
        {
            ChooseJump();
            // For a nearly level jump, the bot starts moving sideways together with the jump
            // rather than waiting to reach a height.
            if (Mathf.Abs(typeMove.moveY) < 0.1f)
            {
                ChooseDirection();
            }
        }
        else
        {
            ChooseDirection();
        }

        // The next step's move type is measured from this point.
        pointBegin = p;

        // Restarts the failure timer for this step, dropping any that is still pending from an
        // earlier step.
        CancelInvoke(nameof(MoveResultFail));
        Invoke(nameof(MoveResultFail), delayToFail);
        EnabledMove();
    }

    private bool IsEndCurrentAction()
    {
        // A step counts as done only when the bot is within 0.5 units of the point, within epsX
        // horizontally and on the ground.
        if (Vector3.Distance(needPos, transform.position) < 0.5f)
        {
            if (Mathf.Abs(needPos.x - transform.position.x) < epsX && moveController.GetIsGrounded())
            {
                return true;
            }
        }
        return false;
    }

    public override void Update()
    {
        base.Update();

        if (isDead || isPause) return;

        if (moveController && !isBusy)
        {
            // The same random delay sets both when shooting starts and how long the aim takes to
            // turn, so the aim reaches its angle as firing begins.
            float delay = UnityEngine.Random.Range(minDelayToAction, maxDelayToAction);
            float angle;
            if (CheckRaycastAiming360(out angle))
            {
                aimingAngle = angle;
                StartShootWithDelay(delay);
                if (coroutineAiming != null)
                {
                    StopCoroutine(coroutineAiming);
                }
                coroutineAiming = StartCoroutine(ToAimingAngle(delay, aimingAngle));
            }
            else
            {
                // With no enemy in view, shooting stops after the delay. This also sets isBusy, so
                // the next scan waits for that call.
                EndShootWithDelay(delay);
            }
        }

        if (isEnabledMove)
        {
            if (IsEndCurrentAction())
            {
                // Snaps to the exact point so that small drift does not add up over many steps.
                transform.position = needPos;

                MoveResultSuccess();
                return;
            }

            if (needJump)
            {
                // Once the jump reaches the planned height, the bot picks its sideways direction.
                // needJump is cleared so this happens once per step.
                if (transform.position.y >= yPositionForMove)
                {
                    ChooseDirection();
                    needJump = false;
                }
            }

            // Horizontal movement stops over the target x, while gravity and landing finish the
            // step.
            if (Mathf.Abs(needPos.x - transform.position.x) < epsX)
            {
                moveController.MoveStop();
            }
        }
    }

    void MoveResultSuccess()
    {
        moveController.MoveStop();
        // Forces the grounded flag on before the next step's jump is ordered.
        moveController.SetIsGrounded(true);

        CancelInvoke(nameof(MoveResultFail));
        // The move is off until the next step starts, so one arrival queues one step.
        DisabledMove();
        // After a jump step the bot waits 0.1 to 0.6 seconds before the next one. After a walk it
        // goes on at once.
        if (lastTypeMove != null && lastTypeMove.needJump)
            Invoke(nameof(IdentifyNextAction), UnityEngine.Random.Range(0.1f, 0.6f));
        else
            IdentifyNextAction();
    }

    void MoveResultFail()
    {
        moveController.MoveStop();
        moveController.SetIsGrounded(true);
        // Clearing pointEnd makes RefreshPath replan from the point nearest where the bot got
        // stuck.
        pointEnd = null;
        IdentifyNextAction();
    }

    void EnabledMove()
    {
        isEnabledMove = true;
    }

    void DisabledMove()
    {
        isEnabledMove = false;
    }

    public void StartMove()
    {
        IdentifyNextAction();
        EnabledMove();
    }

    void ChooseJump()
    {
        if (moveController)
        {
            moveController.JumpOnce();
        }
    }

    void ChooseDirection()
    {
        if (moveController)
        {
            if (needPos.x > transform.position.x)
            {
                moveController.MoveRight();
            }
            else
            {
                moveController.MoveLeft();
            }
        }
    }

    public override void Respawn()
    {
        // Clears isBusy so scanning resumes, and drops the delayed right, left and end shooting
        // calls.
        base.Respawn();
        isBusy = false;
        CancelInvoke(nameof(StartShootRight));
        CancelInvoke(nameof(StartShootLeft));
        CancelInvoke(nameof(EndShoot));
    }

    public override void ShowTimerToRespawn()
    {
        // Respawns after a fixed 3 seconds, with nothing shown.
        Invoke(nameof(Respawn), 3);
    }

    public bool CheckRaycastAiming360(out float foundAngle)
    {
        foundAngle = 0;
        // 72 rays in 5 degree steps, counterclockwise from +x. The first angle that sees an enemy
        // wins, and foundAngle stays 0 if none does.
        for (float angle = 0; angle < 360; angle += 5.0f)
        {
            bool isAim = CheckRaycastAiming(new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)));
            if (isAim)
            {
                aimingAngle = angle;
                foundAngle = angle;
                return true;
            }
        }
        return false;
    }

    public bool CheckRaycastAiming(Vector2 direction)
    {
        // Every hit up to 10 units from raycastFront in this direction, filtered by raycastMask.
        RaycastHit2D[] hits = Physics2D.RaycastAll(raycastFront.position, direction, 10, raycastMask);

        Transform targetR = null;
        Transform groundR = null;
        float targetDistance = 0;
        float groundDistance = 0;
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.transform)
            {
                if (hit.transform.tag == "Player")
                {
                    PartRagdoll partRagdoll = hit.transform.GetComponent<PartRagdoll>();
                    // Only ragdoll parts whose owning player is on another team count as targets.
                    if (partRagdoll && partRagdoll.parentRagdoll && partRagdoll.parentRagdoll.parentPlayer && partRagdoll.parentRagdoll.parentPlayer.teamId != teamId)
                    {
                        if (targetR == null)
                        {
                            targetR = hit.transform;
                            targetDistance = hit.distance;
                        }
                        else
                        {
                            // Distances are where the ray hit, not the objects' centres. The nearest
                            // enemy part and the nearest ground are tracked separately.
                            if (hit.distance < targetDistance)
                            {
                                targetR = hit.transform;
                                targetDistance = hit.distance;
                            }
                        }
                    }
                }
                else if (hit.transform.tag == "Ground")
                {
                    if (groundR == null)
                    {
                        groundR = hit.transform;
                        groundDistance = hit.distance;
                    }
                    else
                    {
                        if (hit.distance < groundDistance)
                        {
                            groundR = hit.transform;
                            groundDistance = hit.distance;
                        }
                    }
                }
            }
        }

        // The enemy is hidden when ground lies nearer along the ray. For example, an enemy at 6
        // and ground at 4 gives false.
        if (targetR && groundR && targetDistance > groundDistance)
        {
            return false;
        }

        return (targetR != null);
    }

    void StartShootWithDelay(float delay)
    {
        // Drops any earlier pending start, so at most one StartShoot is queued.
        CancelInvoke(nameof(StartShoot));
        Invoke(nameof(StartShoot), delay);
        isBusy = true;
    }

    void StartShoot()
    {
        if (ragdoll)
        {
            ragdoll.SetIsAiming(true);
            // Uses aimingAngle as it is when the call runs, which is the angle found by the latest
            // scan.
            ragdoll.SetAimingAngle(aimingAngle);
        }

        if (moveController)
        {
            moveController.ShootStart();
        }

        isBusy = false;
    }

    /// <summary>
    /// Works like StartShootWithDelay, but the delayed call starts shooting to the right without
    /// setting an aim angle.
    /// </summary>
    void StartShootRightWithDelay(float delay)
    {
        CancelInvoke(nameof(StartShootRight));
        Invoke(nameof(StartShootRight), delay);
        isBusy = true;
    }

    void StartShootRight()
    {
        if (moveController)
        {
            moveController.ShootRightStart();
        }

        isBusy = false;
    }

    void StartShootLeftWithDelay(float delay)
    {
        CancelInvoke(nameof(StartShootLeft));
        Invoke(nameof(StartShootLeft), delay);
        isBusy = true;
    }

    void StartShootLeft()
    {
        moveController.ShootLeftStart();
        isBusy = false;
    }

    void EndShootWithDelay(float delay)
    {
        CancelInvoke(nameof(EndShoot));
        Invoke(nameof(EndShoot), delay);
        isBusy = true;
    }

    /// <summary>
    /// Stops firing, drops the aiming pose and lets Update scan again.
    /// </summary>
    void EndShoot()
    {
        moveController.ShootEnd();
        if (ragdoll)
        {
            ragdoll.SetIsAiming(false);
        }
        isBusy = false;
    }

    IEnumerator ToAimingAngle(float duration, float toAngle)
    {
        if (ragdoll)
        {
            float currentTime = 0;
            float fromAngle = ragdoll.aimingAngle;

            // Takes the short way round. From 350 to 10 the difference is 340, so fromAngle
            // becomes -10 and the angle runs from -10 to 10 through 0, instead of sweeping back
            // through 180.
            if (Mathf.Abs(fromAngle - toAngle) > 180)
            {
                if (fromAngle > toAngle) fromAngle -= 360;
                else fromAngle += 360;
            }

            do
            {
                float currentAngle = Mathf.Lerp(fromAngle, toAngle, currentTime / duration);
                if (ragdoll)
                {
                    ragdoll.SetAimingAngle(currentAngle);
                }
                currentTime += Time.deltaTime;
                yield return null;
            } while (currentTime <= duration);
        }
        yield return null;
    }

    public void Pause()
    {
        moveController.MoveStop();
        isPause = true;
        isBusy = false;
        // With no arguments this cancels every pending Invoke on this component, including the
        // failure timer, the path-end wait and the delayed shooting calls.
        CancelInvoke();
    }

    public void Unpause()
    {
        isPause = false;
        isBusy = false;
        // The interrupted step was not reached, so the path is planned again from where the bot is.
        pointEnd = null;
        IdentifyNextAction();
    }

    void FindTarget()
    {
        if (ModesManager.instance.GetCurrentMode().modeGame == ModeGame.CaptureFlags)
        {
            FlagMid mainFlag; FlagMid anotherFlag;

            // Team 1's own flag is flagTeam1, and the other team's flag is the opposite one.
            if (teamId == 1)
            {
                mainFlag = MultiplayerGameManager.instance.flagTeam1.flagMid;
                anotherFlag = MultiplayerGameManager.instance.flagTeam2.flagMid;
            }
            else
            {
                mainFlag = MultiplayerGameManager.instance.flagTeam2.flagMid;
                anotherFlag = MultiplayerGameManager.instance.flagTeam1.flagMid;
            }

            // A bot that is carrying a flag heads for its own flag's point.
            if (GetFlag())
            {
                target = GraphManager.instance.GetNearPoint(mainFlag.transform.position).transform;
            }
            else
            {
                // The values 0 to 50 (51 of the 100) send the bot to the other team's flag. The
                // rest keep it near its own flag.
                int rnd = UnityEngine.Random.Range(0, 100);
                if (rnd <= 50)
                {
                    target = GraphManager.instance.GetNearPoint(anotherFlag.transform.position).transform;
                }
                else if (rnd <= 100)
                {
                    if (mainFlag.IsOnBase())
                    {
                        // While its own flag is on base, the bot guards a random point within 8
                        // units of it instead of the flag's point.
                        target = GraphManager.instance.GetRandomPointInRadius(mainFlag.transform.position, 8).transform;
                    }
                    else
                    {
                        target = GraphManager.instance.GetNearPoint(mainFlag.transform.position).transform;
                    }
                }
                else
                {
                    target = GraphManager.instance.GetRandomPoint().transform;
                }
            }
        }
        else
        {
            // In any other mode the bot wanders to a random graph point.
            target = GraphManager.instance.GetRandomPoint().transform;
        }
    }

    void NextAfterEndPath()
    {
        FindTarget();
        // If the new target's nearest point matches pointEnd, RefreshPath does not replan. The
        // path stays finished and another random wait follows.
        IdentifyNextAction();
    }
}
