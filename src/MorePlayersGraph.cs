/*
 * Drives the graph test run. Start gathers all graph points, reports their total link count to
 * GraphCanvas as the number to test, and starts jumps on two test controllers. StartMove spawns
 * countPlayers PlayerGraph instances under this object. GetNextTwoPoints hands out each point and
 * link pair in array order, using the shared indexPoint and indexLinkPoint cursor, and returns
 * nulls once the pairs run out.
 */
using UnityEngine;

public class MorePlayersGraph : MonoBehaviour {
    
    public PlayerGraph prefabPlayerGraph;
    public int countPlayers = 5;
    public MoveController testP1;
    public MoveController testP2;

    GraphPoint[] points;
    int indexPoint;
    int indexLinkPoint;

    GraphCanvas graphCanvas;

    void Start() {
        points = FindObjectsOfType<GraphPoint>();
        graphCanvas = FindObjectOfType<GraphCanvas>();
        graphCanvas.SetCountTestedPoints(0);

        int count = 0;
        foreach(GraphPoint p in points) {
            count += p.linkPoints.Count;
        }
        graphCanvas.SetCountAllPoints(count);

        testP1.StartJump();
        testP2.StartJump();

        indexPoint = 0;
        indexLinkPoint = 0;
    }

    public void StartMove() {
        for(int i = 0; i < countPlayers; i++) {
            Instantiate(prefabPlayerGraph, transform);
        }
    }

    public void GetNextTwoPoints(out GraphPoint point, out LinkInfo linkPoint) {
        bool end = false;

        if(indexPoint >= points.Length) {
            end = true;
        }
        else {
            // Example: if point 0 has two links, calls return (p0, link 0) and then (p0, link 1).
            // The third call skips ahead past any points with no links.
            if(indexLinkPoint >= points[indexPoint].linkPoints.Count) {
                indexPoint++;
                indexLinkPoint = 0;
                while(indexPoint < points.Length && points[indexPoint].linkPoints.Count <= 0) {
                    indexPoint++;
                }

                if(indexPoint >= points.Length) {
                    end = true;
                }
            }
        }
        

        if(end) {
            point = null;
            linkPoint = null;
            return;
        }

        point = points[indexPoint];
        linkPoint = points[indexPoint].linkPoints[indexLinkPoint];

        indexLinkPoint++;
    }

    public void IncCountTestedPoints() {
        graphCanvas.IncCountTestedPoints();
    }
}
