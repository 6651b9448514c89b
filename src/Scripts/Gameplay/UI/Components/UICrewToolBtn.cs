/*
 * Drives the crew tool button in the ring menu. A left click, or a call to Click with no pointer
 * data, acts only while the button is active: it closes the ring menu, runs the
 * crew-activate-from-building command on UIManager's selected script, and raises
 * SetHUDPossibleCrew. Hovering shows the crew card and crew info for the active or deactivated
 * state, and leaving hides both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Commands;

public class UICrewToolBtn : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RingMenu ringMenu;
    public UIButton button;
    public RingCardManager ringCardManager;
    public RectTransform ringMenuRect;

    public void Click()
    {
        this.OnPointerClick(null);
    }

    public void OnPointerClick(PointerEventData eventData)
    {

        // Click passes null, so this mouse-button filter applies only to real pointer events;
        // right and middle clicks are ignored.
        if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            return;

        if (button.buttonState == UIButton.ButtonStates.Active)
        {
            UIManager.Instance.CloseRingMenu();

            // The selected script is read at click time, so the command acts on whatever is
            // selected at that moment.
            Command.CommandParams parms = new Command.CommandParams(UIManager.Instance.selectedScript);
            CommandManager.Instance.Execute(CommandManager.Instance.cmdCrewActivateFromBuilding, parms);

           
            EventManager.instance.Raise(new SetHUDPossibleCrew() { });

        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

        if (button.buttonState == UIButton.ButtonStates.Active)
        {
            ringCardManager.ShowCard("CREW", "DBUnits", true, false, true, button, ringMenuRect);
            ringMenu.ShowCrewInfo(false, true);
        }
        else if (button.buttonState == UIButton.ButtonStates.Deactive)
        {
            ringCardManager.ShowCard("CREW", "DBUnits", false, false, true, button, ringMenuRect);
            ringMenu.ShowCrewInfo(false, false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ringMenu.HideInfo();
        ringCardManager.HideCard();
    }
}
