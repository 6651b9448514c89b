/*
 * Back button inside the hotkey configurator. Pressing it plays a sound and calls the
 * configurator's BackButton, which closes the panel and saves options.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class UIBtnMainMenuOptionsBackHotkeys : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,IPointerDownHandler,IPointerUpHandler {

	public RectTransform rect;
	public UIBtnMainMenuOpenHotkeyConfigurator config;

	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");
		// Its tweens use SetUpdate(true), like the configurator's fades, so they keep running at a
		// time scale of zero.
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
		config.BackButton ();
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.1f).SetUpdate(true);
	}
}
