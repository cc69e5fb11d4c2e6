/*
 * Shows one of two badges: the available marker when PlayerManager reports stars to spend,
 * otherwise the gift marker when ChestsManager has a gift ready. Both badges are hidden first, and
 * the check runs again on Start and on every enable.
 */
using UnityEngine;

public class AvailableIndicator : MonoBehaviour {

    [Space]
    public GameObject objAvailable;
    public GameObject objGift;

    public bool isAvailableUpgrade = true;
    public bool isAvailableSkinCharacter = true;
    public bool isAvailableSkinWeapon = true;
    public bool isAvailableShop = true;

	// Use this for initialization
	void Start () {
        Refresh();
	}

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh ()
    {
        if (objAvailable)
        {
            objAvailable.SetActive(false);
        }
        if (objGift)
        {
            objGift.SetActive(false);
        }
        // Stars take priority: the gift badge can only appear when the upgrade check fails.
        if (isAvailableUpgrade && PlayerManager.instance && PlayerManager.instance.GetCountStars() > 0)
        {
            objAvailable.SetActive(true);
        }
        else if (isAvailableShop && ChestsManager.instance && ChestsManager.instance.IsAvailableGift ())
        {
            objGift.SetActive(true);
        } else
        {
            objAvailable.SetActive(false);
        }
    }

}
