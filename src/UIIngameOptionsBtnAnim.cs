/*
 * Scales a button to 1.2 with a sound on hover and to 0.8 with a sound on press. Release and exit
 * return it to 1. Every tween ignores Time.timeScale, so the buttons animate while the game is
 * paused.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIIngameOptionsBtnAnim : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
    public RectTransform rect;

    public void OnPointerEnter(PointerEventData eventData) {
        MasterAudio.PlaySoundAndForget("buttonOver02");
        rect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).SetUpdate(isIndependentUpdate: true);
    }

    public void OnPointerExit(PointerEventData eventData) {
        rect.DOScale(new Vector3(1, 1, 1), 0.2f).SetUpdate(isIndependentUpdate: true);
    }

    public void OnPointerDown(PointerEventData eventData) {
        rect.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f).SetUpdate(isIndependentUpdate: true);
        MasterAudio.PlaySoundAndForget("buttonPress02");
    }

    /// <summary>
    /// Release returns the button to 1, not the hover size of 1.2, even if the pointer is still
    /// over it.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        rect.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetUpdate(isIndependentUpdate: true);
    }
}
