/*
 * One quality list entry; UISettingsWindow.Start sets id to its index and txt to its label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBtnQuality : MonoBehaviour,
IPointerClickHandler {
	public UISettingsWindow settingsManager;
	public Text txt;
	public int id;

	public void OnPointerClick( PointerEventData eventData ) {

	}
}
