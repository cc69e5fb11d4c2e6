/*
 * Shows a reload indicator whose fill drains from full to empty over the reload time, then hides
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoUI : MonoBehaviour
{
    public Image imageReloading;

    private bool isReloading;
    private float reloadingDuration;
    private float maxReloadingDuration;

    // Start is called before the first frame update
    void Start()
    {
        HideReloading();
    }
    // Update is called once per frame
    void Update()
    {
        if (isReloading)
        {
            reloadingDuration -= Time.deltaTime;
            // Fill is the fraction of time left: 0.5 s into a 2 s reload it is 1.5 / 2 = 0.75.
            imageReloading.fillAmount = reloadingDuration / maxReloadingDuration;
            if (reloadingDuration <= 0)
            {
                HideReloading();
            }
        }
    }
    public void ShowReloading(float duration)
    {
        // Calling again mid-reload restarts the drain from full with the new duration.
        isReloading = true;
        reloadingDuration = duration;
        maxReloadingDuration = duration;
        imageReloading.gameObject.SetActive(true);
    }
    public void HideReloading()
    {
        isReloading = false;
        imageReloading.gameObject.SetActive(false);
    }
}
