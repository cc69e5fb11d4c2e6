/*
 * Sizes an orthographic camera so the anchor's horizontal distance from x = 0 is half the screen
 * width and the anchor's y lies on the bottom edge. It then follows the target vertically at the
 * offset measured at start.
 */
using UnityEngine;

public class CameraFixedWidth : MonoBehaviour {

    public Transform anchorTr;
    public Transform target;

    private float yOffset;

	// Use this for initialization
	void Start () {
        Camera cam = GetComponent<Camera>();
        float koef = (float) Screen.width / Screen.height;
        cam.orthographicSize = Mathf.Abs(anchorTr.position.x) / koef;

        cam.transform.position = new Vector3(0.0f, cam.orthographicSize + anchorTr.position.y, cam.transform.position.z);
        yOffset = target.position.y - transform.position.y;
    }
	
	// Update is called once per frame
	void Update () {
        transform.position = new Vector3(transform.position.x, target.position.y - yOffset, transform.position.z);
    }
}
