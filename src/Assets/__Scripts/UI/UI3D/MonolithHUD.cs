/*
 * Pins a HUD element over a target in screen space. Each frame, the point one unit above the
 * target is projected to viewport coordinates and used as both anchors, with offset and rotation
 * zeroed. Pause and Resume only swap the icon sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MonolithHUD : MonoBehaviour {
    public Transform target;
    public RectTransform rect;
    public Image icon;
    public Image progressBar;
    public Sprite spriteAnalyze;
    public Sprite spritePause;

    void Update () {
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(new Vector3(target.position.x, target.position.y + 1.0f, target.position.z));
        rect.anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
        rect.localRotation = Quaternion.identity;
		rect.anchorMax = viewportPosition;
        rect.anchorMin = viewportPosition;
	}

    //PUBLIC METHODS
    public void Pause () {
        icon.sprite = spritePause;
    }

    //PUBLIC METHODS
    public void Resume () {
        icon.sprite = spriteAnalyze;
    }
}
