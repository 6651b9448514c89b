/*
 * Toggles the resolution list in UISettingsWindow on each click. Open and Close alternate, so the
 * scroll height changes stay paired.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIOpenResolutionList : MonoBehaviour,
IPointerClickHandler {
	public UISettingsWindow settingsManager;
	private bool isOpen;

	public void OnPointerClick( PointerEventData eventData ) {
		if( !isOpen ) {
			settingsManager.OpenResolution();
			isOpen = true;
		} else {
			settingsManager.CloseResolution();
			isOpen = false;
		}
	}
}
