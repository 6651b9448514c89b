/*
 * Arrow button that shifts the load-game list by scrollValue on each press, and on hover clears
 * the slot highlight so no slot stays marked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UIBtnMainMenuLoadGameScrollUpDown : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,IPointerDownHandler,IPointerUpHandler {

	public UIMainMenuLoadGameLines lineIndicator;
	public RectTransform rect;
	public RectTransform scrollView;
	public float scrollValue;

	public void OnPointerExit(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.2f);
	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");

		// A null rect matches no slot, so every enabled load button shrinks to 0.7, and the lines
		// indicator loses its anchor.
		EventManager.instance.Raise (new OnOptionsEnterLoadButton (null));
		lineIndicator.anchoredRect = null;
		rect.DOScale(new Vector3(1.2f,1.2f,1.2f),0.2f);
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left) {
			rect.DOScale (new Vector3 (0.8f, 0.8f, 0.8f), 0.2f);
		}
		// Example: with anchoredPosition.y at 100 and scrollValue -40, one press moves the content
		// to 60. The sign of scrollValue sets the direction; each press adds it once, with no
		// tween.
		scrollView.anchoredPosition = new Vector2 (scrollView.anchoredPosition.x, scrollView.anchoredPosition.y + scrollValue);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.2f);
	}
}
