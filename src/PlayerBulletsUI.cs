/*
 * Shows the current weapon's ammunition as loaded/reserve, with a small icon beside it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerBulletsUI : MonoBehaviour
{
    public Image imageMiniIcon;
    public Text textCountBullets;
    public RectTransform rtBulletIcon;

    // Start is called before the first frame update
    void Start()
    {
        if (UserPlayer.LocalPlayerInstance)
        {
            UserPlayer.LocalPlayerInstance.RefreshReloadingUI();
        }
    }
    public void RefreshBullets(int countBulletsInOboyma, int countBulletsReserve, Sprite iconMini)
    {
        string strReserve = "" + countBulletsReserve;
        // A reserve of -1 is shown as infinite.
        if (countBulletsReserve == -1)
        {
            strReserve = "∞";
        }
        textCountBullets.text = "" + countBulletsInOboyma + "/" + strReserve;
        // Keeps the bullet icon 30 units left of the text as its preferredWidth changes; for text
        // 120 wide the icon's x becomes -150.
        rtBulletIcon.anchoredPosition = new Vector2(-textCountBullets.preferredWidth - 30, rtBulletIcon.anchoredPosition.y);
        imageMiniIcon.sprite = iconMini;
    }
}
