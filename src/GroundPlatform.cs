using UnityEngine;

/// <summary>
/// Marks a platform that AutoGenerateGraph puts graph points on; its BoxCollider2D gives the size.
/// </summary>
public class GroundPlatform : MonoBehaviour {
}
