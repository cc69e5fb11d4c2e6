/*
 * Shows a colored message on its text component and, when its animation ends, asks the killed-info
 * panel to remove this element's rect transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMiddleInformation : MonoBehaviour {
    private Text txt;
    private Animator animator;

    void Awake() {
        txt = GetComponent<Text>();
        animator = GetComponent<Animator>();
    }

    public void SetText(string str, Color color) {
        if(txt) {
            txt.text = str;
            txt.color = color;
        }
    }

    public void FinishAnimation() {
        MenuInGame.instance.panelKilledInfo.RemoveText(GetComponent<RectTransform>());
    }
}
