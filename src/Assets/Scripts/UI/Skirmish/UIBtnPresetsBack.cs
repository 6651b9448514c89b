using UnityEngine;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using DG.Tweening;
#if MASTERAUDIO
#endif

public class UIBtnPresetsBack : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {
    public SkirmishUI skirmishUI;
    public RectTransform rect;

    public void OnPointerEnter(PointerEventData eventData) {
        MasterAudio.PlaySoundAndForget("buttonOver02");
        rect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).SetUpdate(true);
    }

    public void OnPointerExit(PointerEventData eventData) {
        rect.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetUpdate(true);
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
            rect.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f).SetUpdate(true);
        }
        MasterAudio.PlaySoundAndForget("buttonPress02");
        skirmishUI.HidePresetsList();

    }

    public void OnPointerUp(PointerEventData eventData) {
        rect.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetUpdate(true);
    }

}
