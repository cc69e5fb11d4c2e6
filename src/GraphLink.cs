/*
 * Serializable records for saving a graph: each point's name, position and links, with each link
 * naming its target point.
 */
using System.Collections.Generic;

[System.Serializable]
public class GraphLinkSaveData
{
    public string namePoint;
    public string nameMoveType;
    public float timeMove;
    public bool isNormalLink;
    public bool isCheck;
}

[System.Serializable]
public class GraphSaveData
{
    public string namePoint;
    public float x;
    public float  y;
    public List<GraphLinkSaveData> linkPoints;
}
