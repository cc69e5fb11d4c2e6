/*
 * Controls the gameplay camera through a movable anchor whose local position marks the view's
 * lower-left corner. Awake sizes the camera so the anchor's horizontal distance from x = 0 is half
 * the screen width, and it records the vertical offset to the target. ToShop and ToPlay start a
 * coroutine that lerps the orthographic size and the anchor together, recomputing the camera
 * position from the anchor every frame. Update follows the target vertically only after a ToPlay
 * transition that asked for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmartCamera : MonoBehaviour {


    Camera cam;
    float yOffset;

    public Transform target;
    public Transform anchor;

    private Vector3 beginAnchorPosition;


    float shopOrthoSize = 4f;
    float playOrthoSize = 7f;
    float duration = 0.3f;

    float koef;

    private bool startPlay;

    void Awake()
    {
        cam = GetComponent<Camera>();
        beginAnchorPosition = anchor.position;
        koef = (float)Screen.width / Screen.height;
        // Replaces the initial play size with one derived from the aspect; ToPlay later returns to
        // this size.
        playOrthoSize = Mathf.Abs(anchor.position.x) / koef;
        cam.orthographicSize = playOrthoSize;

        cam.transform.position = new Vector3(0.0f, cam.orthographicSize + anchor.position.y, cam.transform.position.z);
        yOffset = target.position.y - transform.position.y;
    }

    // Use this for initialization
    void Start () {
        GoToAnchor();
    }


    public void ToShop ()
    {
        StartCoroutine(OrthographicSizeToTime(duration, shopOrthoSize, CalculateAnchorPositionForShop(shopOrthoSize), false));
    }

    public void ToPlay (bool needStartPlay)
    {
        StartCoroutine(OrthographicSizeToTime(duration, playOrthoSize, beginAnchorPosition, needStartPlay));
    }

    private void GoToAnchor()
    {
        float koef = (float) Screen.width / Screen.height;
        // Adds half the view width and half the view height so the anchor lands on the view's
        // lower-left corner.
        float x = anchor.localPosition.x + cam.orthographicSize * koef;
        float y = anchor.localPosition.y + cam.orthographicSize;
        float z = cam.transform.position.z;
        cam.transform.position = new Vector3(x, y, z);
    }
    

    IEnumerator OrthographicSizeToTime (float time, float to, Vector3 needAnchorPos, bool needStartPlay)
    {
        float currentTime = 0f;
        float from = cam.orthographicSize;

        Vector3 fromAnchorPos = anchor.position;
        
        do
        {
            cam.orthographicSize = Mathf.Lerp(from, to, currentTime / time);
            anchor.position = Vector3.Lerp(fromAnchorPos, needAnchorPos, currentTime / time);
            GoToAnchor();
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= time);
        cam.orthographicSize = to;
        anchor.position = needAnchorPos;
        GoToAnchor();
        
        // startPlay changes only when the transition finishes; ToShop passes false, which stops
        // the vertical following in Update.
        startPlay = needStartPlay;

        yield return null;
    }
    

    Vector3 CalculateAnchorPositionForShop (float orthoSize)
    {
        // The shop anchor sits one half-width to the left of the target, and its vertical drop
        // scales with the aspect rather than the size: an aspect of 0.5 puts it 2.5 units below
        // the target.
        return new Vector3(target.position.x - orthoSize * koef, target.position.y - 5 * koef, anchor.position.z);
    }
    

    // Update is called once per frame
    void Update () {
        if (startPlay && target)
        {
            transform.position = new Vector3(transform.position.x, target.position.y - yOffset, transform.position.z);
        }
	}

}
