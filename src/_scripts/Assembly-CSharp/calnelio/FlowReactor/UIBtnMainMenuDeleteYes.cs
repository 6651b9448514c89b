/*
 * Hover-scaled button that confirms profile deletion by raising the FlowReactor event YES on a
 * left press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UIBtnMainMenuDeleteYes : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,IPointerDownHandler,IPointerUpHandler {

	public RectTransform rect;
	/// <summary>
	/// Guards against raising YES twice: it blocks further presses until the pointer is released,
	/// then OnPointerUp clears it.
	/// </summary>
	private bool clicked = false;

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
		if (eventData.button == PointerEventData.InputButton.Left && !clicked) {
			rect.DOScale (new Vector3 (0.8f, 0.8f, 0.8f), 0.1f);
			MasterAudio.PlaySoundAndForget("buttonPress02");
			FlowReactorEvents.DoEvent ("YES");
			clicked = true;
		}
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.1f);
		clicked = false;
	}
}
