/*
 * Info-only ring button. Hover shows the card for the selected script's first dataID entry, using
 * the ShowCard overload with an extra argument. Exit hides the ring info and card and raises an
 * all-zero resource event. There is no click handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRingUplinkInfoButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public RingCardManager ringCardManager;
    public RectTransform ringMenuRect;

    public UIButton button;
    public RingMenu ringMenu;

    public void OnPointerEnter(PointerEventData eventData)
    {
        ringCardManager.ShowCard(UIManager.Instance.selectedScript.dataID[0],
            UIManager.Instance.selectedScript.dbSystemID, true, false, true, ringMenuRect);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ringMenu.HideInfo();
        ringCardManager.HideCard();

        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
    }
}
