/*
 * Handles one entry in the quality dropdown. A left press stores index as the options preset. Any
 * press then copies this entry's text, upper-cased, into the current-quality label, collapses the
 * panel to zero height, hides the raycast blocker and applies the options. Hovering scales the
 * entry to full size and slides the shared lines to its y, and leaving shrinks it to 0.75.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIBtnMainMenuOptionsSetQuality : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public int index;

    public Text txtCurrentQuality;

    public Text txt;

    public RectTransform rect;

    public RectTransform panel;

    public RectTransform lines;

    public GameObject raycastBlocker;

    public UIBtnMainMenuOptionsSetQuality()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OptionsManager.Instance.options.preset = index;
        }
        txtCurrentQuality.text = txt.text.ToUpper();
        this.panel.DOSizeDelta(new Vector2(300f, 0f), 0.2f, false).SetUpdate(true);
        raycastBlocker.SetActive(false);
        OptionsManager.Instance.Apply();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.rect.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetUpdate(true);
        this.lines.DOAnchorPosY(this.rect.anchoredPosition.y, 0.2f, false).SetUpdate(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.rect.DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.2f).SetUpdate(true);
    }
}
