/*
 * Keeps a health bar over a monolith's collider once Activate supplies the collider and the
 * MonolithHit to read; until then LateUpdate does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMonolithHealthbar : MonoBehaviour {

	public MonolithHit monolithHit;
	public RectTransform rectTransform;
	public RectTransform rectTransformBar;
	public Collider coll;
	
	public Vector2 offset;

	private bool isEnabled;
	private float barWidth = 46;
	private float barHeight = 8;
	private float currentWidth;

	public void Activate(Collider _col, MonolithHit _monolithHit) {
		coll = _col;
		monolithHit = _monolithHit;
		isEnabled = true;
	}

    void LateUpdate() {
		if(isEnabled == false) {return;}
        // The viewport point one unit above the collider centre becomes both anchors, so the bar
        // sits at that spot of its parent, moved by offset; the Vector2 conversion drops the
        // depth.
        Vector2 _screenPos = Camera.main.WorldToViewportPoint(new Vector3(coll.bounds.center.x, coll.bounds.center.y + 1, coll.bounds.center.z));
        rectTransform.anchoredPosition3D = new Vector3(offset.x, offset.y, 0);
        rectTransform.anchorMax = _screenPos;
        rectTransform.anchorMin = _screenPos;
		// Width scales with health: health 30 of 60 gives 46 * 30 / 60 = 23; zero or negative
		// health gives 0.
		currentWidth = (barWidth * monolithHit.health) / monolithHit.maxHealth;
		if(currentWidth <= 0) {
			currentWidth = 0;
			Vector2 _barSize = new Vector2(currentWidth, barHeight);
			rectTransformBar.sizeDelta = _barSize;
		}
		else {
			Vector2 _barSize = new Vector2(currentWidth, barHeight);
			rectTransformBar.sizeDelta = _barSize;
		}
    }
}
