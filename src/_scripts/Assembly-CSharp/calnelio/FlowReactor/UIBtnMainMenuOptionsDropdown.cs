/*
 * Dropdown header that toggles panel height between 0 and openHeight at a fixed width of 300, and
 * collapses it on any OnOptionsCloseAllValues event while enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class UIBtnMainMenuOptionsDropdown : MonoBehaviour,IPointerDownHandler{

	public RectTransform panel;
	public GameObject raycastBlocker;
	public float openHeight;

	private bool isOpen = false;

	public void OnEnable()
	{
		EventManager.instance.AddListener<OnOptionsCloseAllValues>(Close);
	}
	public void OnDisable()
	{
		EventManager.instance.RemoveListener<OnOptionsCloseAllValues>(Close);
	}

	public void Close(OnOptionsCloseAllValues _event)
	{
		// Collapses to height 0 whatever the current state, so a close event on a dropdown that is
		// already shut has no visible effect.
		panel.DOSizeDelta(new Vector2(300,0),0.2f).SetUpdate(true);
		raycastBlocker.SetActive(false);
		isOpen = false;
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left) {
			// Reads isOpen before the toggle: opening shows the blocker, closing hides it.
			// Example: while closed, a left press turns the blocker on and tweens the height from
			// 0 to openHeight.
			raycastBlocker.SetActive (!isOpen);
		}
		if (!isOpen) {
			panel.DOSizeDelta (new Vector2 (300, openHeight), 0.2f).SetUpdate(true);
			isOpen = true;
		} else {
			panel.DOSizeDelta (new Vector2 (300, 0), 0.2f).SetUpdate(true);
			isOpen = false;
		}
	}
}
