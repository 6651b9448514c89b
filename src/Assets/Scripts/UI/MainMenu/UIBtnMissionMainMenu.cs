using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
#if MASTERAUDIO
#endif
using UnityEngine.Events;

public class UIBtnMissionMainMenu : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
    public Text txt;
    public string onClickEvent;
    public UnityEvent OnEnter;
    public bool enableEscapKey;
    public RectTransform lines;

    public int lineSpacing;
    public float linesPosition;

    public bool isDemoLocked;

    public void OnPointerDown(PointerEventData eventData) {

        if (isDemoLocked && DebugManager.Instance.demoVersion) {
            return;
        }

        if (eventData.button == PointerEventData.InputButton.Left) {
            txt.rectTransform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.1f);
            MasterAudio.PlaySoundAndForget("buttonPress02");
            FlowReactorEvents.DoEvent(onClickEvent);
        }

    }

    public void OnPointerUp(PointerEventData eventData) {
        txt.rectTransform.DOScale(new Vector3(1, 1, 1), 0.1f);
    }

    public void OnPointerEnter(PointerEventData eventData) {

        if (txt.rectTransform.localScale.x != 1) {
            MasterAudio.PlaySoundAndForget("buttonOver02");
            txt.rectTransform.DOScale(new Vector3(1, 1, 1), 0.2f);
        }
        lines.gameObject.SetActive(true);
        float pos = linesPosition;
        lines.DOAnchorPosY(pos, 0.2f);
        OnEnter.Invoke();

    }

    public void OnPointerExit(PointerEventData eventData) {

    }

    public void Scale() {
        txt.rectTransform.DOScale(new Vector3(.7f, .7f, .7f), 0.2f);
    }

    public void LateUpdate() {

        if (enableEscapKey) {
            if (Input.GetKeyUp(KeyCode.Escape)) {
                FlowReactorEvents.DoEvent(onClickEvent);
            }
        }
    }
}
