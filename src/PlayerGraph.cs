/*
 * Drives one player body through the graph links and records on each link whether it can be
 * walked. The coroutine started in Start controls the body for its whole run: it teleports the
 * body back to the point before each try, then steers it through MoveController. Update feeds the
 * ground check to MoveController every frame. Both JumpOnce and the success test depend on that
 * check.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A walker of the graph test. It takes point and link pairs from MorePlayersGraph one at a time,
/// tries the link from the point with each move type of GraphPrefabs the way a bot moves, records
/// on the link what worked, and stops when there are no pairs left.
/// </summary>
public class PlayerGraph : MonoBehaviour {
    public Transform groundTrigger;
    public float timeToFail = 3f;

    /// <summary>
    /// Horizontal tolerance in world units for standing over the link point: it stops the run and
    /// is part of the success test.
    /// </summary>
    private float epsX = 0.2f;
    private MoveController moveController;
    private Rigidbody2D body;
    private MorePlayersGraph morePlayersGraph;
    private GraphPrefabs graphPrefabs;

    void Awake() {
        moveController = GetComponent<MoveController>();
        body = GetComponent<Rigidbody2D>();
    }

    void Start() {
        morePlayersGraph = FindObjectOfType<MorePlayersGraph>();
        graphPrefabs = FindObjectOfType<GraphPrefabs>();
        StartCoroutine(TestLinks());
    }

    void Update() {
        // Checks a circle of radius 0.2 around groundTrigger against the graph's ground layers;
        // without it, JumpOnce never jumps and no try can succeed.
        moveController.SetIsGrounded(Physics2D.OverlapCircle(groundTrigger.position, 0.2f, graphPrefabs.groundLayerMask));
    }

    IEnumerator TestLinks() {
        GraphPoint point;
        LinkInfo link;
        morePlayersGraph.GetNextTwoPoints(out point, out link);
        while (point != null && link != null) {
            // The link counts as broken unless one of the move types below reaches the link point.
            link.isNormalLink = false;
            foreach (TypeMove typeMove in graphPrefabs.typesMoveToLinkPoint) {
                // Each try starts standing still on the point.
                moveController.MoveStop();
                body.velocity = Vector2.zero;
                transform.position = point.transform.position;
                // Waits one frame so physics takes the teleported position before the try begins.
                yield return null;

                Vector3 needPos = link.linkPoint.transform.position;
                bool needJump = typeMove.needJump;
                // The height at which a jumping try starts to run; for example, a point at y 2
                // with moveY 1.5 gives 3.5.
                float yPositionForMove = point.transform.position.y + typeMove.moveY;
                if (needJump) {
                    moveController.JumpOnce();
                }
                // Without a jump, or with a moveY under 0.1 either way, the run toward the target
                // starts at once rather than after rising.
                if (!needJump || Mathf.Abs(typeMove.moveY) < 0.1f) {
                    ChooseDirection(needPos);
                    needJump = false;
                }

                float time = 0;
                bool isSuccess = false;
                // Each try lasts at most timeToFail seconds, 3 by default.
                while (time < timeToFail && !isSuccess) {
                    yield return null;
                    time += Time.deltaTime;
                    if (needJump && transform.position.y >= yPositionForMove) {
                        ChooseDirection(needPos);
                        needJump = false;
                    }
                    // Stops the run within epsX so the body does not overshoot while it settles
                    // onto the point.
                    if (Mathf.Abs(needPos.x - transform.position.x) < epsX) {
                        moveController.MoveStop();
                    }
                    // Success means the body has landed at the point: within 0.5 of it, within
                    // epsX on x, and grounded.
                    isSuccess = Vector3.Distance(needPos, transform.position) < 0.5f && Mathf.Abs(needPos.x - transform.position.x) < epsX && moveController.GetIsGrounded();
                }
                moveController.MoveStop();

                if (isSuccess) {
                    link.isNormalLink = true;
                    link.nameMoveType = typeMove.name;
                    link.timeMove = time;
                    // The first move type that works is kept, so the order of typesMoveToLinkPoint
                    // sets the preference.
                    break;
                }
            }
            // Marked as tested whether or not any move type worked, so the next pair is taken.
            link.isCheck = true;
            morePlayersGraph.IncCountTestedPoints();
            morePlayersGraph.GetNextTwoPoints(out point, out link);
        }
    }

    void ChooseDirection(Vector3 needPos) {
        if (needPos.x > transform.position.x) {
            moveController.MoveRight();
        }
        else {
            moveController.MoveLeft();
        }
    }
}
