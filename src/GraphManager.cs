/*
 * Builds a weighted directed graph from the GraphPoints in the scene and answers path and point
 * queries over it. RefreshPoints hides each point's sprite, indexes the points in the points list,
 * and fills an adjacency matrix whose weights are link lengths scaled by 100. GetPath runs
 * Dijkstra's algorithm on that matrix and returns point indexes, which GetPointFromIndex turns
 * back into points. The static instance is set in Awake, and RefreshPoints must run again whenever
 * points or links change.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraphManager : MonoBehaviour
{
    public static GraphManager instance;
    /// <summary>
    /// Row is the source index and column the target. 0 means no link, so a link shorter than 0.01
    /// units counts as missing.
    /// </summary>
    private int[,] matrixWeights;
    private int countPoints;
    public List<GraphPoint> points = new List<GraphPoint>();

    private GraphPrefabs graphPrefabs;

    private void Awake()
    {
        instance = this;
        graphPrefabs = GameObject.FindObjectOfType<GraphPrefabs>();

        RefreshPoints();

    }
    public void RefreshPoints()
    {
        GraphPoint[] temp = FindObjectsOfType<GraphPoint>();
        countPoints = temp.Length;
        matrixWeights = new int[countPoints, countPoints];
        points.Clear();
        foreach (GraphPoint p in temp)
        {
            SpriteRenderer s = p.GetComponent<SpriteRenderer>();
            if (s)
            {
                s.enabled = false;
            }
            points.Add(p);
        }

        for (int i = 0; i < countPoints; i++)
            for (int j = 0; j < countPoints; j++)
                {
                        matrixWeights[i, j] = 0;
                }

        // Links are one-way: only the entry from p to its target is written, so two points connect
        // both ways only if each lists the other. A target that is not in points gets index -1 and
        // is skipped.
        foreach(GraphPoint p in points)
        {
            int ind = GetIndexFromPoint(p);

            foreach(LinkInfo link in p.linkPoints)
            {
                int ind2 = GetIndexFromPoint(link.linkPoint);
                if(CheckIndex(ind) && CheckIndex(ind2))
                {
                    float distance = Vector2.Distance(p.transform.position, link.linkPoint.transform.position);
                    // Example: points 1.234 units apart give a weight of 123, because the cast
                    // truncates instead of rounding.
                    int roundD = (int)(distance * 100);

                    matrixWeights[ind, ind2] = roundD;
                }
            }
        }

        PrintMatrix();
    }

    /// <summary>
    /// Compares by reference and returns -1 for a point that is not in the list, which CheckIndex
    /// rejects.
    /// </summary>
    public int GetIndexFromPoint(GraphPoint p)
    {
        for (int i = 0; i < points.Count; i++)
        {
            if (points[i] == p) return i;
        }
        return -1;
    }
    public GraphPoint GetPointFromIndex(int index)
    {
        if (index >= 0 && index < points.Count)
        {
            return points[index];
        }
        return null;

    }
    public bool CheckIndex(int index)
    {
        if (index >= 0 && index < points.Count) return true;
        else return false;
    }
    void PrintMatrix()
    {
        string s = string.Empty;
        for (int i = 0; i < countPoints; i++)
        {
            for (int j = 0; j < countPoints; j++)
            {
                s += string.Empty + matrixWeights[i, j] + "";
            }
            s += "\n";
        }
        Debug.Log(s);
    }

    /// <summary>
    /// Returns the indexes of a shortest route, p1's index first and p2's last, or null when no
    /// points are indexed.
    /// </summary>
    public List<int> GetPath(GraphPoint p1, GraphPoint p2)
    {
        if (countPoints > 0)
        {
            //Get path from p1 to p2
            int s  = GetIndexFromPoint(p1);
            int e = GetIndexFromPoint(p2);

            // Sentinel meaning both "not yet reached" and "no node chosen", so path totals must
            // stay below it.
            int maxLong = 10000000;
            
            int[] lDistance = new int[countPoints];
            // 1 marks a node that is not yet settled, 0 a settled one.
            int[] flag = new int[countPoints];
            int i, minLDistance,v,k;
            for(i=0; i<countPoints; i++)
            {
                lDistance[i] = maxLong;
                flag[i] = 1;
            }

            lDistance[s] = 0;
            int c = 0;
            // Each pass settles the unsettled node with the smallest known distance and relaxes
            // its outgoing links. The loop ends when no unsettled node is below the sentinel,
            // meaning every reachable node is settled, or after 1000 passes.
            do
            {
                k = maxLong;
                minLDistance = maxLong;

                for(i=0; i<countPoints; i++)
                {
                    if(flag[i]==1 && lDistance[i] < minLDistance)
                    {
                        minLDistance = lDistance[i];
                        k = i; 
                    }

                }
                if (k != maxLong)
                {
                    for(i=0; i < countPoints; i++)
                    {
                        if(matrixWeights[k,i] > 0)
                        {
                            // Example: settling k at distance 150 with a weight-80 link to i gives
                            // v = 230, which replaces lDistance[i] only if that was larger.
                            v = (minLDistance + matrixWeights[k, i]);
                            if (v < lDistance[i])
                            {
                                lDistance[i] = v;
                            }

                        }

                    }
                    flag[k] = 0;
                }


                c++;
                if (c > 1000)
                {
                    break;
                }

            } while (k < maxLong);
            int[] path = new int[countPoints];
            for(i = 0; i < path.Length; i++)
            {
                path[i] = -1;
            }

            // Walks backward from the end. A node i is taken as the predecessor when the remaining
            // distance minus the weight from i to start equals lDistance[i]. Example: with remain
            // 230, a weight-80 link from a node at 150 matches, and remain becomes 150.
            int start = e;
            path[0] = start;
            int pathCount = 1;
            int remain = lDistance[start];
            c = 0;
            while(start!=s)
            {
                for(i=0; i < countPoints; i++)
                {
                    if (matrixWeights[i, start] != 0)
                    {
                        int remain2 = remain - matrixWeights[i, start];
                        if(remain2 == lDistance[i])
                        {
                            remain = remain2;
                            start = i;
                            path[pathCount] = i;
                            pathCount++;

                        }
                    }
                }
                // When no predecessor matches, for instance because p2 was never reached, this cap
                // ends the walk and the list holds only p2's index.
                c++;
                if (c > 1000)
                {
                    break;
                }
            }

            // path was filled from the end backward, so reading it in reverse and skipping the -1
            // slots gives start-to-end order.
            List<int> l = new List<int>();
            for(i = path.Length - 1; i >= 0; i--)
            {
                if (path[i] >= 0)
                {
                    l.Add(path[i]);
                }
            }
            return l;
        }
        return null;
        
    }

    public GraphPoint GetRandomPoint()
    {
        if(points.Count > 0)
        {
            int ind = Random.Range(0, points.Count);
            return points[ind];
        }
        return null;
    }
    /// <summary>
    /// Picks uniformly among points within radius on the XY plane, since Vector2.Distance drops z.
    /// Falls back to any random point when none is that close.
    /// </summary>
    public GraphPoint GetRandomPointInRadius(Vector3 pos, float radius)
    {
        List<GraphPoint> temp = new List<GraphPoint>();
        GraphPoint p = null;

        foreach(GraphPoint point in points)
        {
            float dist = Vector2.Distance(pos, point.transform.position);
            if(dist <= radius)
            {
                temp.Add(point);
            }
        }
        
        if(temp.Count > 0)
        {
            int ind = Random.Range(0, temp.Count);
            p = temp[ind];
        }
        else
        {
            p = GetRandomPoint();
        }

        return p;
    }
    /// <summary>
    /// Returns the point closest to pos on the XY plane, keeping the earlier point on ties, or null
    /// when there are no points.
    /// </summary>
    public GraphPoint GetNearPoint(Vector3 pos)
    {
        GraphPoint p = null;
        foreach (GraphPoint point in points)
        {
            if(p == null)
            {
                p = point;
            }
            else
            {
                float dist = Vector2.Distance(pos, point.transform.position);
                if(dist < Vector2.Distance(pos, p.transform.position))
                {
                    p = point;
                }
            }
        }

        return p;
    }

    public void GlowPath(List<int> path)
    {
        if(path != null)
        {

            foreach(GraphPoint p in points)
            {
                foreach(LinkInfo l in p.linkPoints)
                {
                    l.isGlow = false;
                }
            }

        }
    }
    /// <summary>
    /// Matches the link target by GameObject name rather than by reference, then returns the
    /// TypeMove in GraphPrefabs whose name equals the link's nameMoveType. Returns null when p1 has
    /// no such link or no type matches.
    /// </summary>
    public TypeMove GetTypeMoveBetweenPoints(GraphPoint p1, GraphPoint p2)
    {
        foreach (LinkInfo l in p1.linkPoints)
        {
            if (l.linkPoint.name == p2.name)
            {
                foreach (TypeMove tm in graphPrefabs.typesMoveToLinkPoint)
                {
                    if (tm.name == l.nameMoveType)
                    {
                        return tm;
                    }
                }
            }
        }
        return null;

    }
}
