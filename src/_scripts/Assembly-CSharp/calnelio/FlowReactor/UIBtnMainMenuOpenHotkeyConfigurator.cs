/*
 * Opens the hotkey configurator panel over the options columns and closes it again. A press fades
 * panel in, fades the three column panels out, turns off their raycasts and hides btnsToHide.
 * Close reverses every step and then saves options. Close is reached through BackButton or any
 * OnOptionsCloseAllValues event raised while this component is enabled, such as the one the
 * options overlay raises.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UIBtnMainMenuOpenHotkeyConfigurator : MonoBehaviour,IPointerDownHandler{

	public CanvasGroup panel;
	public CanvasGroup columPanel1;
	public CanvasGroup columPanel2;
	public CanvasGroup columPanel3;
	public GameObject raycastBlocker;
	public GameObject[] btnsToHide;

	/// <summary>
	/// Set true by a press and false by Close; a left press reads it to decide whether to show the
	/// raycast blocker.
	/// </summary>
	private bool isOpen = false;

	public void OnEnable()
	{
		EventManager.instance.AddListener<OnOptionsCloseAllValues>(Close);
	}
	public void OnDisable()
	{
		EventManager.instance.RemoveListener<OnOptionsCloseAllValues>(Close);
	}

	public void BackButton()
	{
		// Lets callers without an event close the panel, as the hotkey back button does.
		Close (new OnOptionsCloseAllValues());
	}
	public void Close(OnOptionsCloseAllValues _event)
	{
		raycastBlocker.SetActive(false);
		isOpen = false;
		// SetUpdate(true) makes these fades ignore Time.timeScale, so they finish even at a time
		// scale of zero.
		panel.DOFade(0,0.2f).SetUpdate(true);
		// Raycast flags switch at once while the alpha takes 0.2 s, so input follows the new state
		// before the fade ends.
		panel.blocksRaycasts = false;
		columPanel1.DOFade(1,0.2f).SetUpdate(true);
		columPanel1.blocksRaycasts = true;
		columPanel2.DOFade(1,0.2f).SetUpdate(true);
		columPanel2.blocksRaycasts = true;
		columPanel3.DOFade(1,0.2f).SetUpdate(true);
		columPanel3.blocksRaycasts = true;
		for (int i = 0; i < btnsToHide.Length; i++) {
			btnsToHide [i].SetActive (true);
		}
		// Every close path ends here, so hotkey edits are saved whenever the panel closes.
		OptionsManager.Instance.SaveOptions ();
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left) {
			raycastBlocker.SetActive (!isOpen);
		}
		panel.DOFade(1,0.2f).SetUpdate(true);
		panel.blocksRaycasts = true;
		isOpen = true;
		columPanel1.DOFade(0,0.2f).SetUpdate(true);
		columPanel1.blocksRaycasts = false;
		columPanel2.DOFade(0,0.2f).SetUpdate(true);
		columPanel2.blocksRaycasts = false;
		columPanel3.DOFade(0,0.2f).SetUpdate(true);
		columPanel3.blocksRaycasts = false;
		for (int i = 0; i < btnsToHide.Length; i++) {
			btnsToHide [i].SetActive (false);
		}
	}
}
