using UnityEngine;

/// <summary>
/// The local player's aiming line. Aiming counts as true once it has been shown for
/// durationTrueAiming seconds.
/// </summary>
public class AimingSegment : MonoBehaviour {
    public float durationTrueAiming = 0.2f;

    private float timeShown;

    void OnEnable() {
        timeShown = 0f;
    }

    void Update() {
        timeShown += Time.deltaTime;
    }

    public bool GetIsTrueAiming() {
        return timeShown >= durationTrueAiming;
    }
}
