/*
 * Reset button on the options screen. Its hover and press scaling ignores time scale, and a press
 * restores the default options and refreshes the screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UIBtnMainMenuOptionsReset : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,IPointerDownHandler,IPointerUpHandler {

	public RectTransform rect;
	public calnelio.FlowReactor.OptionsScreen optionsScreen;

	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");

		rect.DOScale(new Vector3(1.2f,1.2f,1.2f),0.2f).SetUpdate(true);
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.2f).SetUpdate(true);
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left) {
			rect.DOScale (new Vector3 (0.8f, 0.8f, 0.8f), 0.1f).SetUpdate(true);
		}
		MasterAudio.PlaySoundAndForget("buttonPress02");
		// optionsScreen.SetValues runs after the reset, so anything it reads from OptionsManager
		// already holds the defaults.
		OptionsManager.Instance.ResetToDefault ();
		optionsScreen.SetValues ();
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.1f).SetUpdate(true);
	}
}
