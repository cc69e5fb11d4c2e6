/*
 * Steers a bot through a path of graph points toward a target. Start picks a random start point
 * and the point nearest MultiplayerGameManager's bot target, gets the path from GraphManager as
 * point indices, and places the bot on the first point. Each frame, Update checks the current
 * waypoint and, once it is reached, IdentifyNextAction advances to the next index and steers.
 * needPos and currentIndex hold the state these methods share, and RefreshPath re-plans from the
 * current waypoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotPlayerGraph : BasePlayer {

    public GraphPoint pointBegin;
    public GraphPoint pointEnd;

    private List<int> path;
    private int currentIndex;

    private Vector3 needPos;

    private bool isEnabledMove;
    /// <summary>
    /// Update cannot advance while this is true; Start clears it, and so does pressing N.
    /// </summary>
    private bool waitKeyboard = true;
    private bool previousActionIsJump = false;

    private bool isUpdateEndPoint = true;

    public override void Start() {
        playerName = "BOT_GRAPH";
        base.Start();

        pointBegin = GraphManager.instance.GetRandomPoint();
        pointEnd = GraphManager.instance.GetNearPoint(MultiplayerGameManager.instance.targetForBot.position);

        path = GraphManager.instance.GetPath(pointBegin, pointEnd);
        string pathText = "path = ";
        foreach(int index in path) {
            pathText += index + "  ";
        }
        Debug.Log(pathText);

        // currentIndex is still 0 here, so the path must hold at least one index.
        GraphPoint p = GraphManager.instance.GetPointFromIndex(path[currentIndex]);
        needPos = p.transform.position;
        transform.position = needPos;

        waitKeyboard = false;
        Invoke("EnabledMove", 1f);
    }

    void RefreshPath() {
        GraphPoint endNewPoint = GraphManager.instance.GetNearPoint(MultiplayerGameManager.instance.targetForBot.position);
        if(endNewPoint != pointEnd) {
            pointEnd = endNewPoint;
            // Re-planning starts from the waypoint the bot is heading to, which becomes index 0 of
            // the new path.
            pointBegin = GraphManager.instance.GetPointFromIndex(path[currentIndex]);
            path = GraphManager.instance.GetPath(pointBegin, pointEnd);
            currentIndex = 0;
        }
    }

    void IdentifyNextAction() {
        previousActionIsJump = false;
        currentIndex++;
        if(currentIndex >= path.Count) {
            moveController.MoveStop();
            return;
        }

        GraphPoint p = GraphManager.instance.GetPointFromIndex(path[currentIndex]);
        needPos = p.transform.position;

        // With equal x, no horizontal command is issued.
        if(transform.position.x > needPos.x) {
            moveController.MoveLeft();
        }
        else if(transform.position.x < needPos.x) {
            moveController.MoveRight();
        }

        // Example: bot at y 1.0, next point at 1.5 gives a difference of 0.5, which is over 0.4,
        // so it jumps; a point at 1.3 gives no jump.
        if(needPos.y - transform.position.y > 0.4f) {
            moveController.JumpOnce();
            Debug.Log("JumpOnce");
            previousActionIsJump = true;
        }

        Debug.Log("this pos = " + transform.position + "     need pos = " + needPos);
    }

    bool IsEndCurrentAction() {
        // All three checks must pass. Example: a distance of 0.3 with x off by 0.2 still returns
        // false.
        if(Vector3.Distance(needPos, transform.position) < 0.5f) {
            if(Mathf.Abs(needPos.x - transform.position.x) < 0.1f) {
                if(moveController.GetIsGrounded()) {
                
                    return true;
                }
            }
        }
        return false;
    }

    void Update() {
        base.Update();

        if (Input.GetKeyDown(KeyCode.N)) {
            waitKeyboard = false;
        }
        
        if(IsEndCurrentAction() && !waitKeyboard) {
            IdentifyNextAction();
        }
        else {
            // While the step is unfinished, horizontal motion stops once x is within 0.1, and
            // grounding finishes the step.
            if(Mathf.Abs(needPos.x - transform.position.x) < 0.1f) {
                moveController.MoveStop();
            }
        }
    }

    void EnabledMove() {
        isEnabledMove = true;
    }

    void DisabledMove() {
        isEnabledMove = false;
    }

    void EndWaitKeyboard() {
        waitKeyboard = false;
    }
}
