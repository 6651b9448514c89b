/*
 * Switches one UI element between a normal and a dimmed look: text and image swap colors, while a
 * raw image gets the grayscale material or none. isText wins over isRawImage, and with neither set
 * the image field is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIColorChanger : MonoBehaviour
{
    public Material matGrayscale;

    public bool isText;
    public bool isRawImage;

    public RawImage rawImage;
    public Image image;
    public Text text;

    public Color normal = Color.white;
    /// <summary>
    /// White with alpha 125 of 255.
    /// </summary>
    public Color deactive = new Color(1f, 1f, 1f, 125f / 255f);

    public void Deactivate()
    {
        if (isText)
        {
            text.color = deactive;
        }
        else if(isRawImage)
        {
            rawImage.material = matGrayscale;
        }
        else
        {
            image.color = deactive;
        }
    }

    public void Activate()
    {
        if (isText)
        {
            text.color = normal;
        }
        else if (isRawImage)
        {
            rawImage.material = null;
        }
        else
        {
            image.color = normal;
        }
    }
}
