/*
 * On start, resizes hairline UI images to suit the screen. For each Image under rootUI, including
 * inactive ones, any side that is exactly 1 is set to the reference-to-screen ratio on that axis.
 * Other images using the 1px border sprite switch to the 2px one when either ratio is above 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HairlineCheck : MonoBehaviour {

    public CanvasScaler scaler;
    public Sprite border1px;
    public Sprite border2px;
    public GameObject rootUI;

    private void Start()
    {
        Check();
    }

    private void Check()
    {
        float smallestHeight;
        float smallestWidth;

        // Example: a reference height of 1080 on a 720-pixel screen gives 1.5, so a 1-unit line
        // becomes 1.5 units tall.
        smallestHeight = scaler.referenceResolution.y / Screen.height;
        smallestWidth = scaler.referenceResolution.x / Screen.width;

        Image[] images = rootUI.GetComponentsInChildren<Image>(true);

        for (int i = 0; i < images.Length; i++)
        {

            // The test is an exact equality with 1; an image with both sides 1 has both sides
            // changed.
            if (images[i].rectTransform.sizeDelta.x == 1 || images[i].rectTransform.sizeDelta.y == 1)
            {

                RectTransform rect = images[i].rectTransform;
                Vector2 vsize = rect.sizeDelta;

                if (images[i].rectTransform.sizeDelta.y == 1)
                {
                    vsize.y = smallestHeight;
                }
                if (images[i].rectTransform.sizeDelta.x == 1)
                {
                    vsize.x = smallestWidth;
                }
                rect.sizeDelta = vsize;

            }
            else
            {
                if (images[i].sprite != null)
                {
                    // Sprites are matched by name rather than by reference.
                    if (images[i].sprite.name == border1px.name)
                    {
                        if (smallestHeight > 1 || smallestWidth > 1)
                        {
                            images[i].sprite = border2px;
                        }
                    }
                }
            }
        }
    }
}
