/*
 * Back button for screenshot mode: hover grows it with a sound, any mouse button press plays a
 * sound and invokes clickEvent, and only the left button shrinks it. Every tween uses
 * SetUpdate(true), so the button animates on unscaled time even while Time.timeScale is 0.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.CodeDom;

using UnityEngine.Events;

public class UIBtnScreenshotModeBack : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {
	public RectTransform rect;
	public UnityEvent clickEvent;

	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");
		rect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).SetUpdate(true);
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetUpdate(true);
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		if(eventData.button == PointerEventData.InputButton.Left)
		{
			rect.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f).SetUpdate(true);
		}
		MasterAudio.PlaySoundAndForget("buttonPress02");
		// clickEvent fires on press rather than release, for every mouse button.
		clickEvent.Invoke();
	}
	public void OnPointerUp(PointerEventData eventData)
	{

		rect.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetUpdate(true);


	}
}
