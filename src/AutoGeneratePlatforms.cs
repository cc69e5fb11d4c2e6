/*
 * Fills a bordered area with rows of randomly placed horizontal platforms under a parent
 * transform, and can then add random upright blocks as children of those platforms.
 * GenerateHorizontal clears the parent first; GenerateVertical only adds, working on whatever
 * platforms currently sit under the parent. Settings and prefabs come from a PlatformPrefabs
 * component on the same object.
 */
using UnityEngine;

public class AutoGeneratePlatforms : MonoBehaviour
{
    
    /// <summary>
    /// Fetched again by each public method before use.
    /// </summary>
    private PlatformPrefabs platformPrefabs;
    void Start()
    {
        
    }
    
    /// <summary>
    /// Deletes the first child of the platform parent and recurses, stopping when no children
    /// remain; the break avoids continuing an enumeration whose child list has just changed.
    /// </summary>
    public void ClearPlatforms()
    {
        platformPrefabs = GetComponent<PlatformPrefabs>();
        foreach (Transform transformForPlatform in platformPrefabs.parentForPlatforms)
        {
            DestroyImmediate(transformForPlatform.gameObject);
            ClearPlatforms();
            break;
        }
    }

    public void GenerateHorizontal()
    {
        ClearPlatforms();
        platformPrefabs = GetComponent<PlatformPrefabs>();
        float xLeft = platformPrefabs.borderLeft.position.x;
        float xRight = platformPrefabs.borderRight.position.x;
        float yBottom = platformPrefabs.borderBottom.position.y;
        float yTop = platformPrefabs.borderTop.position.y;
        
        // Rows run upward from startY in steps of stepJumpY while below the top border. In each
        // row x walks right from the left border, and every step either skips a random gap (about
        // half the time, since Random.Range(0,100) yields 0 to 99) or places a platform followed
        // by a gap.
        for (float y = platformPrefabs.startY; y < yTop; y+=platformPrefabs.stepJumpY)
        {
            for (float x = xLeft; x < xRight; )
            {
                if (Random.Range(0,100) < 50)
                {
                    x += Random.Range(platformPrefabs.minSpaceX, platformPrefabs.maxSpaceX);
                }
                else
                {
                    SpriteRenderer platform =
                        Instantiate(platformPrefabs.prefabPlatform, platformPrefabs.parentForPlatforms);
                    float width = Random.Range(platformPrefabs.minWidthX, platformPrefabs.maxWidthX);
                    // Clips the width so the platform ends at the right border. Example: x=9,
                    // width 3 and a right border at 10 give width 1, centred at 9.5.
                    if (x + width > xRight)
                    {
                        width = xRight - x;
                    }
                    platform.size = new Vector2(width, platform.size.y);
                    platform.transform.position = new Vector3(x+width/2, y, 0);
                    x += width + Random.Range(platformPrefabs.minSpaceX, platformPrefabs.maxSpaceX);
                }
            }
        }
    }
    /// <summary>
    /// Visits each direct child of the parent, and with even odds gives it a child block 0.8 to 1.5
    /// wide and 0.8 to 5 tall, drawn above it through sortingOrder 1.
    /// </summary>
    public void GenerateVertical()
    {
        platformPrefabs = GetComponent<PlatformPrefabs>();
        foreach (Transform transformPlatform in platformPrefabs.parentForPlatforms)
        {
            int isNeedGenerateVertical = Random.Range(0, 2);
            if (isNeedGenerateVertical == 0)
            {
                continue;
            }
            int isSetLeft = Random.Range(0, 2);
            int isSetTop = Random.Range(0, 2);
            SpriteRenderer parentPart = transformPlatform.GetComponent<SpriteRenderer>();
            SpriteRenderer platform =
                Instantiate(platformPrefabs.prefabPlatform, transformPlatform.transform);
            platform.sortingOrder = 1;
            float width = Random.Range(0.8f, 1.5f);
            float height = Random.Range(0.8f, 5f);
            
            platform.size = new Vector2(width, height);
            float x = 0;
            float y = 0;
            // With isSetLeft 0, the block's right edge meets the platform's right edge; otherwise
            // its left edge meets the platform's left edge. Both are measured in the platform's
            // local space.
            if (isSetLeft == 0)
            {
                x = (parentPart.size.x - platform.size.x) * 0.5f;
            }
            else
            {
                x = -(parentPart.size.x - platform.size.x) * 0.5f;
            }
            
            // With isSetTop 0, the block's bottom meets the platform's bottom and it extends
            // upward; otherwise its top meets the platform's top and it hangs down.
            if (isSetTop == 0)
            {
                y = (platform.size.y - parentPart.size.y) / 2;
            }
            else
            {
                y = -(platform.size.y - parentPart.size.y) / 2;
            }
            
            platform.transform.localPosition = new Vector3(x, y, 0);
            
        }
    }
    
}
