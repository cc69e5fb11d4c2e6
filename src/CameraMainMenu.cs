/*
 * Frames the main-menu scene between border transforms and animates between that framing and a
 * closer view placed around the player for the character menu. Awake derives the orthographic size
 * from the side borders and the screen aspect. Start places the camera and remembers that
 * position. Both Go methods start a coroutine that lerps size and position over 0.3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraMainMenu : MonoBehaviour {
    Camera cam;

    public RectTransform rtMainMenu;
    public Transform leftBorder;
    public Transform rightBorder;
    public Transform topBorder;
    public Transform bottomBorder;

    public Transform playerWorldPosition;

    Vector3 positionForMainMenu;
    public float mainOrthoSize = 5f;
    public float upgradeOrthoSize = 3f;
    float duration = 0.3f;

    // Use this for initialization
    void Awake()
    {
        cam = GetComponent<Camera>();
        float koef = (float) Screen.width / Screen.height;
        // Half the border gap divided by the aspect: with borders at -3 and 3 on a 9:16 portrait
        // screen (0.5625), the size is 6 / 0.5625 / 2 ≈ 5.33, so the borders meet the screen
        // sides.
        mainOrthoSize = Mathf.Abs(rightBorder.position.x - leftBorder.position.x) / koef / 2;
    }

    void Start () {
        cam.orthographicSize = mainOrthoSize;
        // Centres the camera between the side borders and lifts it by its size so that its bottom
        // edge sits on bottomBorder.
        cam.transform.position = new Vector3((rightBorder.position.x + leftBorder.position.x) / 2, bottomBorder.position.y + cam.orthographicSize, cam.transform.position.z);
        positionForMainMenu = cam.transform.position;
    }


    public void GoMainMenu ()
    {
        StartCoroutine(OrthographicSizeToTime(duration, mainOrthoSize, positionForMainMenu));
    }

    public void GoCharacterMenu (Vector2 viewportPos)
    {
        StartCoroutine(OrthographicSizeToTime(duration, upgradeOrthoSize, CalculateAnchorPositionForShop(upgradeOrthoSize, viewportPos)));
    }


    Vector3 GetCameraPositionFromRT (float orthoSize, RectTransform rt)
    {
        float koef = (float) Screen.width / Screen.height;
        float width = 2f * orthoSize * koef;
        float height = 2f * orthoSize;
        float perX = rt.transform.position.x / Screen.width;
        float perY = rt.transform.position.y / Screen.height;
        Debug.Log("perX = " + perX + "     perY = " + perY);
        float toX = width * (0.5f - perX);
        float toY = height * (0.5f - perY);
        return new Vector3(toX, toY, cam.transform.position.z);
    }

    IEnumerator OrthographicSizeToTime(float time, float to, Vector3 needPos)
    {
        float currentTime = 0f;
        float from = cam.orthographicSize;
        Vector3 fromPos = cam.transform.position;
        // The loop's last frame uses a fraction of at most 1, and usually less, so the exact
        // targets are assigned after it.
        do
        {
            cam.orthographicSize = Mathf.Lerp(from, to, currentTime / time);
            cam.transform.position = Vector3.Lerp(fromPos, needPos, currentTime / time);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= time);
        cam.orthographicSize = to;
        cam.transform.position = needPos;
        yield return null;
    }

    /// <summary>
    /// Returns the camera position that puts the player at the given viewport point for the given
    /// size.
    /// </summary>
    Vector3 CalculateAnchorPositionForShop(float orthoSize, Vector2 viewportPos)
    {
        float koef = (float) Screen.width / Screen.height;
        float width = orthoSize * koef * 2f;
        float height = orthoSize * 2f;

        // With viewportPos (0.5, 0.25) and size 3, the view height is 6 and the camera sits 1.5
        // above the player, which places the player a quarter of the way up the screen.
        return new Vector3(playerWorldPosition.position.x - (viewportPos.x - 0.5f) * width, playerWorldPosition.position.y - (viewportPos.y - 0.5f) * height, cam.transform.position.z);
    }
}
