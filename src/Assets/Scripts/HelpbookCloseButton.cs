/*
 * Close control for the help panel. A left click, or releasing Escape (checked every frame in
 * LateUpdate), calls Helpbook.Close. Hovering plays a sound and grows the button to 1.2 scale, and
 * leaving shrinks it back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class HelpbookCloseButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	public Helpbook helpbook;
	public RectTransform rect;

	public void OnPointerClick(PointerEventData eventData) {
		if(eventData.button == PointerEventData.InputButton.Left) {
			helpbook.Close();
		}
	}

	public void OnPointerEnter(PointerEventData eventData) {
		MasterAudio.PlaySoundAndForget("buttonOver02");
		// SetUpdate(true) runs the tween on unscaled time, so it still animates while the game is
		// paused.
		rect.DOScale(new Vector3(1.2f,1.2f,1.2f), 0.2f).SetUpdate(true);
	}

	public void OnPointerExit(PointerEventData eventData) {
		rect.DOScale(new Vector3(1f,1f,1f), 0.2f).SetUpdate(true);
	}

	public void LateUpdate() {
		if(Input.GetKeyUp(KeyCode.Escape))
			helpbook.Close();
	}
}
