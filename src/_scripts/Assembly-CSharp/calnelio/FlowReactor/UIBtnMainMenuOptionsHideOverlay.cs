/*
 * Overlay that, when pressed, hides itself on a left click and raises OnOptionsCloseAllValues, so
 * open dropdowns and the hotkey panel close together.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class UIBtnMainMenuOptionsHideOverlay : MonoBehaviour,IPointerDownHandler{

	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left) {
			gameObject.SetActive (false);
		}
		EventManager.instance.Raise (new OnOptionsCloseAllValues());
	}
}
