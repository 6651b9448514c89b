/*
 * Handles one entry in the resolution list. A left press stores index as the selected resolution.
 * Any press then shows the resolution at that index, collapses the list, hides the raycast blocker
 * and applies the options. Hover and exit scale the entry and move the shared lines, as the other
 * dropdown entries do.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIBtnMainMenuOptionsSetResolution : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public int index;

    public Text txtCurrentResolution;

    public Text txtSelectedResolution;

    public RectTransform resolutionPanel;

    public RectTransform rect;

    public RectTransform lines;

    public GameObject raycastBlocker;

    public UIBtnMainMenuOptionsSetResolution()
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OptionsManager.Instance.options.selectedResolution = index;
        }
        // The index must lie inside the singleton's resolutions array. A 1920 by 1080 entry shows
        // as "1920 x 1080".
        txtSelectedResolution.text = OptionsManager.Instance.resolutions[this.index].width + " x " + OptionsManager.Instance.resolutions[this.index].height;
        this.resolutionPanel.DOSizeDelta(new Vector2(300f, 0), 0.2f, false).SetUpdate(true);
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
