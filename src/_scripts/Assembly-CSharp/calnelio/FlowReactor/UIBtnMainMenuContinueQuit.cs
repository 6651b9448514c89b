/*
 * Main-menu option row that reacts to hover by playing a sound, sliding the shared lines indicator
 * to its own height, growing itself to full size and shrinking exitRect to 0.7. Pressing it
 * shrinks it to 0.75 and raises the FlowReactor event named in onClickEvent; releasing restores
 * full size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class UIBtnMainMenuContinueQuit : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler{

	public RectTransform rect;
	public RectTransform exitRect;
	public RectTransform lines;
	public string onClickEvent;

	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");

		lines.DOAnchorPosY(rect.anchoredPosition.y, 0.2f);

		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.2f);
		exitRect.DOScale(new Vector3(0.7f,0.7f,0.7f),0.2f);
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left) {
			MasterAudio.PlaySoundAndForget ("buttonPress02");
		}
		rect.DOScale (new Vector3 (0.75f, 0.75f, 0.75f), 0.2f);
		// The event is raised for any pointer button; only the press sound needs a left click.
		FlowReactorEvents.DoEvent (onClickEvent);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.2f);
	}
}
