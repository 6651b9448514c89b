/*
 * Highlights an options row on hover. Entering shows the lines marker, hides the other two
 * markers, slides it to the row's y plus its parent's y, and fades the background to 0.05 alpha.
 * Leaving fades only the background out and leaves the marker where it is.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIBtnMainMenuOptionsSetLineIndicator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform lines;

    public RectTransform linesB;

    public RectTransform linesC;

    public RectTransform rect;

    public RectTransform rectParent;

    public Image bg;

    public UIBtnMainMenuOptionsSetLineIndicator()
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.lines.gameObject.SetActive(true);
        this.linesB.gameObject.SetActive(false);
        this.linesC.gameObject.SetActive(false);
        this.lines.DOAnchorPosY(this.rect.anchoredPosition.y + this.rectParent.anchoredPosition.y, 0.2f, false).SetUpdate(true);
        this.bg.DOFade(0.05f, 0.2f).SetUpdate(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.bg.DOFade(0f, 0.2f).SetUpdate(true);
    }

}
