/*
 * One kill-feed entry showing killer name, weapon icon and victim name; FinishAnimation removes it
 * from the feed panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextKilledInfo : MonoBehaviour
{
    public Text textLeft;
    public Image imageIcon;
    public Text textRight;
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void SetText(string strBegin, string strEnd, Sprite iconGun)
    {
        textLeft.text = strBegin;
        textRight.text = strEnd;
        // With no icon, the prefab's own sprite stays.
        if (iconGun)
        {
            imageIcon.sprite = iconGun;
        }
        // Shifts all three parts by half the width difference so the icon ends up centred: names
        // 120 and 80 wide shift everything 20 right. The shift is added to the current positions,
        // so it must happen only once per entry.
        float offsetCenter = (textLeft.preferredWidth - textRight.preferredWidth) / 2;

        RectTransform rtIcon = imageIcon.GetComponent<RectTransform>();
        RectTransform rtLeft = textLeft.GetComponent<RectTransform>();
        RectTransform rtRight = textRight.GetComponent<RectTransform>();

        rtIcon.anchoredPosition += Vector2.right * (offsetCenter);
        rtLeft.anchoredPosition += Vector2.right * (offsetCenter);
        rtRight.anchoredPosition += Vector2.right * (offsetCenter);

    }
    public void FinishAnimation()
    {
        MenuInGame.instance.panelKilledInfo.RemoveText(GetComponent<RectTransform>());
    }
}
