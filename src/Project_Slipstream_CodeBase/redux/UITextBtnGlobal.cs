/*
 * Gives a text button hover and press feedback with DOTween. Hovering plays a sound and scales it
 * to 1.2, and leaving returns it to 1.0. Pressing shrinks it to 0.8, and releasing restores 1.0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class UITextBtnGlobal : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {

	public RectTransform rect;

	public UnityEvent clickEvent;

	public void OnPointerEnter(PointerEventData eventData){
		MasterAudio.PlaySoundAndForget("buttonOver02");
		rect.DOScale(new Vector3(1.2f,1.2f,1.2f), 0.2f);
	}

	public void OnPointerExit(PointerEventData eventData){
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f), 0.2f);
	}

	/// <summary>
	/// clickEvent fires on pointer down for any mouse button, while only the left button gets the
	/// shrink animation.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		if (eventData.button == PointerEventData.InputButton.Left) {
			rect.DOScale(new Vector3 (0.8f, 0.8f, 0.8f), 0.1f);
		}
		MasterAudio.PlaySoundAndForget("buttonPress02");
		clickEvent.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData) {
		rect.DOScale(new Vector3 (1.0f, 1.0f, 1.0f), 0.1f);
	}


	

}
