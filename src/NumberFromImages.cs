/*
 * Draws a positive integer as a row of digit sprites in child Images, reusing them between calls.
 * After Start it shows 2, 3, 4 and so on, one step every 0.03 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NumberFromImages : MonoBehaviour {
    public Sprite[] numbers;

    public float height = 50f;
    public int spaceBetweenDigits = 10;

    private RectTransform rectTransform;
    private Vector2 startPosition;
    private List<Image> images = new List<Image>();
    private int testValue = 1;

    void Start() {
        rectTransform = GetComponent<RectTransform>();
        startPosition = rectTransform.anchoredPosition;

        IncTestValue();
    }

    void IncTestValue() {
        testValue++;
        SetValue(testValue);
        Invoke("IncTestValue", 0.03f);
    }

    /// <summary>
    /// Digits are taken from the lowest one up and laid out leftward from x 0 with right pivots.
    /// For 42, the "2" ends at 0 and the "4" sits to its left.
    /// </summary>
    void SetValue(int value) {
        int index = 0;
        float deltaX = 0f;
        while (value > 0) {
            int digit = value % 10;

            if (index >= images.Count) {
                images.Add(CreateNewImage());
            }
            Image image = images[index];
            image.sprite = numbers[digit];

            float ratio = numbers[digit].rect.width / numbers[digit].rect.height;
            RectTransform rt = image.GetComponent<RectTransform>();
            rt.localScale = Vector3.one;
            rt.sizeDelta = new Vector2(height * ratio, height);
            rt.pivot = new Vector2(1f, 0.5f);
            rt.anchoredPosition = new Vector2(deltaX, 0f);

            value = value / 10;
            deltaX = deltaX - rt.sizeDelta.x - spaceBetweenDigits;

            index++;
        }
        // deltaX ends at minus the total digit width minus one spacing per digit. Adding back one
        // spacing and halving centres the number on its starting position.
        rectTransform.anchoredPosition = startPosition + new Vector2((-deltaX - spaceBetweenDigits) / 2, 0f);

    }

    public Image CreateNewImage() {
        GameObject newGameObject = new GameObject();
        newGameObject.AddComponent<CanvasRenderer>();
        newGameObject.AddComponent<RectTransform>();
        Image image = newGameObject.AddComponent<Image>();
        newGameObject.transform.parent = transform;

        return image;
    }
}
