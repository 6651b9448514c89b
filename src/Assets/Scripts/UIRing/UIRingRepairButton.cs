/*
 * Repair entry of the ring menu. On hover, it shows repair info and previews the building's repair
 * cost as a credit subtraction; exit clears both. A left click, or Click(), runs the repair
 * command when the button isn't Locked and credits reach the cost.
 */
using Commands;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRingRepairButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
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

        // The click reads the cost from the selected script, while the hover preview reads
        // ringMenu.building.
        var costs = UIManager.Instance.selectedScript.GetRepairCosts();

        // Equal credits suffice. When credits are short the click does nothing, with no sound.
        if (costs <= ResourcesManager.Instance.prop.credits)
        {
            // The menu closes before the command runs, and the enemy and crew setcards are hidden
            // afterwards.
            UIManager.Instance.CloseRingMenu();

            var cmdparams = new Command.CommandParams(UIManager.Instance.selectedScript);
            CommandManager.Instance.Execute(CommandManager.Instance.cmdRepair, cmdparams);

            DataSetcardsManager.Instance.HideSetcardEnemy();
            DataSetcardsManager.Instance.HideSetcardCrew();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ringMenu.ShowRepairInfo();
        EventManager.instance.Raise(new SubtractResourcesEvent(ringMenu.building.GetRepairCosts(), 0, 0, 0));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ringMenu.HideInfo();
        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
    }
}
