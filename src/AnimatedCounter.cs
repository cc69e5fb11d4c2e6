/*
 * Writes prefix, the formatted number and postfix into text: zero while it waits, then a linear
 * rise updated every frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts a text up from 0 to a value: after durationHide it takes durationCounter seconds.
/// </summary>
public class AnimatedCounter : MonoBehaviour
{
    public Text text;

    public void GoWithDelay(float durationHide, float durationCounter, float value, string format, string prefix, string postfix)
    {
        // A new call stops a count already running, so two coroutines don't write the same text.
        StopAllCoroutines();
        StartCoroutine(Counting(durationHide, durationCounter, value, format, prefix, postfix));
    }

    IEnumerator Counting(float durationHide, float durationCounter, float value, string format, string prefix, string postfix)
    {
        text.text = prefix + 0f.ToString(format) + postfix;
        yield return new WaitForSeconds(durationHide);

        float currentTime = 0;
        do
        {
            text.text = prefix + Mathf.Lerp(0, value, currentTime / durationCounter).ToString(format) + postfix;
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= durationCounter);
        // The last frame of the loop can still show less than value, so the exact value is written
        // once the loop ends.
        text.text = prefix + value.ToString(format) + postfix;
    }
}
