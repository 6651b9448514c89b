/*
 * One display-mode list entry; UISettingsWindow.Start sets its id to the list index and txt to its
 * label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UIBtnDisplayMode : MonoBehaviour,
IPointerClickHandler {
	public UISettingsWindow settingsManager;
	public Text txt;
	public int id;

	public void OnPointerClick( PointerEventData eventData ) {

	}
}
