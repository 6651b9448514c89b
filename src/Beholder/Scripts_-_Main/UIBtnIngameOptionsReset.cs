/*
 * Options reset button: hovering grows it to 1.2 with a sound, pressing shrinks it to 0.8,
 * restores the default options and pushes them back into the options UI, and release returns it to
 * normal size.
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

public class UIBtnIngameOptionsReset : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler {
	public RectTransform rect;

	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");
		// SetUpdate(true) runs the hover tweens on unscaled time, so they animate even while
		// Time.timeScale is 0; the press and release tweens lack it.
		rect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).SetUpdate(true);
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetUpdate(true);
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		// Only the left button animates, but the sound and reset run for any button.
		if(eventData.button == PointerEventData.InputButton.Left)
		{
			rect.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f);
		}
		MasterAudio.PlaySoundAndForget("buttonPress02");

		// Resetting comes before SetOptionsValue so the UI shows the defaults.
		OptionsManager.Instance.ResetToDefault();
		UIManager.Instance.SetOptionsValue();

	}
	public void OnPointerUp(PointerEventData eventData)
	{

		rect.DOScale(new Vector3(1f, 1f, 1f), 0.1f);


	}
}
