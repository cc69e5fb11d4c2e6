/*
 * Stores inspector settings for platform generation: a platform sprite prefab, a parent transform,
 * four border transforms, and min/max ranges for platform width, gaps and height, with a starting
 * y and a vertical step.
 */
using UnityEngine;

public class PlatformPrefabs : MonoBehaviour {

    public SpriteRenderer prefabPlatform;

    public Transform parentForPlatforms;

    public Transform borderLeft;
    public Transform borderRight;
    public Transform borderBottom;
    public Transform borderTop;

    [Header("Params")]
    public float startY = 1f;
    public float stepJumpY = 1f;

    [Header("Width X")]
    public float minWidthX = 2f;
    public float maxWidthX = 5f;

    [Header("Space X")]
    public float minSpaceX = 2f;
    public float maxSpaceX = 5f;

    [Header("Height Y")]
    public float minY = 0.5f;
    public float maxY = 5f;
}
