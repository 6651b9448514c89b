using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using DG.Tweening;
#if MASTERAUDIO
#endif

public class UIBtnMainMenuStartGame : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler {
    public RectTransform rect;
    public RectTransform exitRect;
    public RectTransform lines;
    public InputField inputField;
    public Text txt;

    public string onClickEvent;

    public Color activeCol = new Color(160 / 255f, 1f, 235 / 255f);
    public Color deactiveCol = new Color(160 / 255f, 1, 235 / 255f);
    public bool focus;

    public void Update() {
        if (Input.GetKeyUp(KeyCode.Return) && focus && inputField.text != string.Empty) {

            FlowReactorEvents.DoEvent(onClickEvent);
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left && inputField.text != string.Empty) {
            FlowReactorEvents.DoEvent(onClickEvent);
        }
    }

    public void OnValueChange() {
        if (inputField.text != string.Empty) {
            txt.color = activeCol;
        } else {
            txt.color = deactiveCol;
        }
    }

    public void OnEnterKey() {
        if (inputField.text != string.Empty) {
            lines.DOAnchorPosY(rect.anchoredPosition.y, 0.2f).OnComplete(delegate () {
                focus = true;

            });

            rect.DOScale(new Vector3(1, 1, 1), 0.2f);
            exitRect.DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.2f);
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {

        if (inputField.text != string.Empty) {
            MasterAudio.PlaySoundAndForget("buttonOver02");
            lines.DOAnchorPosY(rect.anchoredPosition.y, 0.2f).OnComplete(delegate () {
                focus = true;

            });

            rect.DOScale(new Vector3(1, 1, 1), 0.2f);
            exitRect.DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.2f);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {

        if (inputField.text != string.Empty) {
            rect.DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.2f);
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (inputField.text != string.Empty) {
            MasterAudio.PlaySoundAndForget("buttonPress02");
            rect.DOScale(new Vector3(1, 1, 1), 0.2f);
        }
    }

}
