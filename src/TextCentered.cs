using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text set from code, such as a price.
/// </summary>
public class TextCentered : MonoBehaviour
{
    public Text text;

    public void SetText(string value)
    {
        text.text = value;
    }
}
