/*
 * Apply button on the options screen. Hover grows it to 1.2, a press shrinks it to 0.8 and saves
 * and applies options through OptionsManager, and release restores full size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UIBtnMainMenuOptionsApply : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler,
	IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {

	public RectTransform rect;

	public void OnPointerClick(PointerEventData eventData)
	{
	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");

		rect.DOScale(new Vector3(1.2f,1.2f,1.2f),0.2f);
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.2f);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left) {
			rect.DOScale(new Vector3(0.8f,0.8f,0.8f),0.1f);
		}
		MasterAudio.PlaySoundAndForget("buttonPress02");
		// Save runs before Apply. Both run for any pointer button; the shrink only shows on a left
		// click.
		OptionsManager.Instance.SaveOptions ();
		OptionsManager.Instance.Apply ();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.1f);
	}
}
