using UnityEngine;

/// <summary>
/// The match camera: follows its target and zooms between the play size and the close-up on a dead
/// player.
/// </summary>
public class CameraPlatformer : MonoBehaviour {
    public float defaultOrthoSize = 5f;
    public float deadOrthoSize = 3f;
    public float speedZoom = 4f;

    private Camera cam;
    private Transform target;
    private float needOrthoSize;

    void Awake() {
        cam = GetComponent<Camera>();
        needOrthoSize = cam ? cam.orthographicSize : defaultOrthoSize;
    }

    public void SetTarget(Transform value) {
        target = value;
    }

    public void ToDefaultOrthoSize() {
        needOrthoSize = defaultOrthoSize;
    }

    public void ToDeadOrthoSize() {
        needOrthoSize = deadOrthoSize;
    }

    void LateUpdate() {
        if (target) {
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
        if (cam) {
            cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, needOrthoSize, speedZoom * Time.deltaTime);
        }
    }
}
