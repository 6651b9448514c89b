/*
 * Fades the btnOver highlight to full opacity when the pointer enters and back to transparent when
 * it leaves, each over 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIBtnMainMenuSliderBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public Image btnOver;


    public void OnPointerEnter(PointerEventData eventData) {
        btnOver.DOFade(1, 0.2f);
    }

    public void OnPointerExit(PointerEventData eventData) {
        btnOver.DOFade(0, 0.2f);
    }

}
