/*
 * Toggles the quality list in UISettingsWindow on each click. Open and Close alternate, so the
 * scroll height changes stay paired.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIOpenQualityList : MonoBehaviour,
IPointerClickHandler {
	public UISettingsWindow settingsManager;
	private bool isOpen;

	public void OnPointerClick( PointerEventData eventData ) {
		if( !isOpen ) {
			settingsManager.OpenQuality();
			isOpen = true;
		} else {
			settingsManager.CloseQuality();
			isOpen = false;
		}
	}
}
