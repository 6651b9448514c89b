/*
 * Resets the content panel to anchored position zero each time it is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDifficultySelector : MonoBehaviour {
	public RectTransform contentPanel;

	public void OnEnable() {
		contentPanel.anchoredPosition = new Vector2( 0.0f, 0.0f );
	}
}
