/*
 * Holds the graph point prefab, the ground layer mask, the movement types, and the limits for
 * graph generation, plus TypeMove, a named movement with a vertical offset and a jump flag.
 */
using UnityEngine;

[System.Serializable]
public class TypeMove {
    public string name;
    public float moveY;
    public bool needJump = true;
}

public class GraphPrefabs : MonoBehaviour {
    public GraphPoint prefabGraphPoint;

    public LayerMask groundLayerMask;

    [Header("TypePlayerMove")]
    public TypeMove[] typesMoveToLinkPoint;

    [Header("Params generate graph")]
    public float borderCreatePoint = 0.2f;
    public float maxJumpHeight = 4f;
    public float maxJumpWidth = 6.8f;
}
