/*
 * Defines a graph node and its outgoing links. Each LinkInfo names a target GraphPoint and carries
 * per-link data such as a move-type name and timing. LinkPoint and UnlinkPoint keep at most one
 * link per target, and GraphManager reads these lists to build its weights.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]

public class LinkInfo : System.Object
{
    public bool isNormalLink;
    public string nameMoveType = string.Empty;
    public bool isCheck;
    public GraphPoint linkPoint;
    
    public bool isGlow;
    public float timeMove;
}
public class GraphPoint : MonoBehaviour
{
    public List<LinkInfo> linkPoints;

    private void Start()
    {
    }

    /// <summary>
    /// Creates the list on first use, then returns the new LinkInfo for the caller to fill in, or
    /// null when point is already linked.
    /// </summary>
    public LinkInfo LinkPoint(GraphPoint point)
    {
        if(linkPoints == null)
        {
            linkPoints = new List<LinkInfo>();
        }
        if (!IsContains(point))
        {
            LinkInfo li = new LinkInfo();
            li.linkPoint = point;
            linkPoints.Add(li);
            return li;
        }
        return null;
    }
    bool IsContains(GraphPoint point)
    {
        foreach(LinkInfo l in linkPoints)
        {
            if(l.linkPoint == point)
            {
                return true;
            }
        }
        return false;
    }
    public void UnlinkPoint(GraphPoint point)
    {
        foreach(LinkInfo l in linkPoints)
        {
            if(l.linkPoint == point)
            {
                // Returning right after the removal keeps the foreach from continuing over the
                // modified list.
                linkPoints.Remove(l);
                return;
            }
        }
    }
}
