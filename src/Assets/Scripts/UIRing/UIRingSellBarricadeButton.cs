/*
 * Switches unit selection into barricade-selling mode. A click, unless Locked, sets the selection
 * type, closes the ring menu, clears the resource preview and swaps the cursor. Hover previews the
 * building's sell price in the second slot of the resource event. There is no mouse-button check,
 * so any button triggers the click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRingSellBarricadeButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RingMenu ringMenu;

    public UIButton button;

    public void Click()
    {
        OnPointerClick(null);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (button.buttonState == UIButton.ButtonStates.Locked) return;

        UnitSelection.Instance.selectionType = UnitSelection.SelectionType.barricades;
        UIManager.Instance.CloseRingMenu();

        // The menu closes without an exit event, so the preview is reset here.
        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));

        CursorManager.Instance.SetCursorSellBarricades();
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
