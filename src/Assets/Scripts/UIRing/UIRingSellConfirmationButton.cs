/*
 * Carries out a sale after confirmation. On a left click or Click(), unless Locked, it aborts
 * research tied to the building and closes the ring menu. It then runs the sell command on the
 * selected script, hides the enemy and crew setcards, and asks the HUD to show required crew.
 * Hover and exit preview and clear the sell price, as the sell button does.
 */
using Commands;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRingSellConfirmationButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RingMenu ringMenu;

    public UIButton button;

    public void Click()
    {
        OnPointerClick(null);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
        if (button.buttonState == UIButton.ButtonStates.Locked) return;

        //Reset Techcenter if selling Techcenter
        if (ringMenu.building.isTechcenter) TechManager2.Instance.AbortResearch();
        // Both checks run, so a building flagged as both techcenter and armory aborts both kinds
        // of research.
        if (ringMenu.building.isArmory) SuperweaponManager.Instance.AbortResearch();

        UIManager.Instance.CloseRingMenu();

        // The selected script is passed with a second argument of true.
        var cmdparams = new Command.CommandParams(UIManager.Instance.selectedScript, true);
        CommandManager.Instance.Execute(CommandManager.Instance.cmdSell, cmdparams);

        DataSetcardsManager.Instance.HideSetcardEnemy();
        DataSetcardsManager.Instance.HideSetcardCrew();

        // Raised last, after the sell command has run, so the HUD returns to the required-crew
        // display.
        EventManager.instance.Raise(new SetHUDRequiredCrew());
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
