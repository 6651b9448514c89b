/*
 * First step of a sale. A click, unless Locked, only activates the sellConfirmation object, and
 * UIRingSellConfirmationButton performs the actual sale. Hover previews the sell price of
 * ringMenu.buildingHit in the resource event's second slot, and exit resets it. Any mouse button
 * opens the confirmation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRingSellButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform sellConfirmation;
    public RingMenu ringMenu;

    public UIButton button;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (button.buttonState == UIButton.ButtonStates.Locked) return;

        sellConfirmation.gameObject.SetActive(true);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ringMenu.ShowSellInfo();

        EventManager.instance.Raise(new SubtractResourcesEvent(0, ringMenu.building.GetSellPrice(ringMenu.buildingHit),
            0, 1));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ringMenu.HideInfo();

        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
    }
}
