/*
 * Toggles the settings window's display-mode list on each click. Open and Close alternate, so the
 * window's relative height changes stay paired.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIOpenDisplayModeList : MonoBehaviour,
IPointerClickHandler {
	public UISettingsWindow settingsManager;
	private bool isOpen;

	public void OnPointerClick( PointerEventData eventData ) {
		if( !isOpen ) {
			settingsManager.OpenDisplayMode();
			isOpen = true;
		} else {
			settingsManager.CloseDisplayMode();
			isOpen = false;
		}
	}
}
