/*
 * Upgrade entry of the ring menu. Levels are indexes into the selected script's dataID array. The
 * cost of an upgrade is the next entry's _UpgradeCosts from the script's dbSystemID table plus the
 * current repair cost, so upgrading also pays for any damage. Hover previews that cost and shows
 * the card for the current level; Locked shows upgrade info only, and Freezed shows the card for
 * dataID[2]. A click upgrades only when the button is Active, a next level exists and credits
 * cover the cost, then clears the preview and closes the menu.
 */
using Commands;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRingUpgradeButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RingCardManager ringCardManager;
    public RectTransform ringMenuRect;

    public UIButton button;
    public RingMenu ringMenu;

    public void Click()
    {
        OnPointerClick(null);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;

        // currentLevel + 1 must be a valid index. For example, with three dataID entries, levels 0
        // and 1 can upgrade and level 2 cannot.
        if (UIManager.Instance.selectedScript.currentLevel <
            UIManager.Instance.selectedScript.dataID.Length - 1 &&
            button.buttonState == UIButton.ButtonStates.Active)
        {
            // For example, an upgrade cost of 150 plus a repair cost of 30 requires 180 credits;
            // the cast truncates only the database value.
            var costs =
                (int) DBSystemManager.Instance.ReturnFloatValue(UIManager.Instance.selectedScript.dbSystemID,
                    UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1],
                    "_UpgradeCosts") + UIManager.Instance.selectedScript.GetRepairCosts();

            if (ResourcesManager.Instance.prop.credits >= costs)
            {
                var cmdparams = new Command.CommandParams(UIManager.Instance.selectedScript);
                CommandManager.Instance.Execute(CommandManager.Instance.cmdUpgrade, cmdparams);

                EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));

                UIManager.Instance.CloseRingMenu();
            }
        }

        // A Deactive click never upgrades; it only warns with a sound when credits are below the
        // same combined cost.
        if (button.buttonState == UIButton.ButtonStates.Deactive)
        {
            var costs =
                (int) DBSystemManager.Instance.ReturnFloatValue(UIManager.Instance.selectedScript.dbSystemID,
                    UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1],
                    "_UpgradeCosts") + UIManager.Instance.selectedScript.GetRepairCosts();

            if (ResourcesManager.Instance.prop.credits < costs)
                MasterAudio.PlaySoundAndForget("notenoughmass");
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (button.buttonState == UIButton.ButtonStates.Locked)
        {
            ringMenu.ShowUpgradeInfo(true);
        }
        else if (button.buttonState != UIButton.ButtonStates.Freezed)
        {
            // This runs for Active, Deactive and any other state except Locked and Freezed.
            ringMenu.ShowUpgradeInfo();

            var costs =
                (int) DBSystemManager.Instance.ReturnFloatValue(UIManager.Instance.selectedScript.dbSystemID,
                    UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1],
                    "_UpgradeCosts") + UIManager.Instance.selectedScript.GetRepairCosts();

            // Previews the combined cost as a credit subtraction, with 1 in the third slot.
            EventManager.instance.Raise(new SubtractResourcesEvent(costs, 0, 1, 0));

            // The card is for the current level's entry, with the fourth flag set; only the third
            // argument differs between Active and Deactive.
            if (button.buttonState == UIButton.ButtonStates.Active)
                ringCardManager.ShowCard(
                    UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel],
                    UIManager.Instance.selectedScript.dbSystemID, true, true, ringMenuRect);
            else if (button.buttonState == UIButton.ButtonStates.Deactive)
                ringCardManager.ShowCard(
                    UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel],
                    UIManager.Instance.selectedScript.dbSystemID, false, true, ringMenuRect);
        }
        else
        {
            // Freezed always shows the third dataID entry, whatever the current level.
            ringCardManager.ShowCard(UIManager.Instance.selectedScript.dataID[2],
                UIManager.Instance.selectedScript.dbSystemID, true, false, true, ringMenuRect);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ringMenu.HideInfo();
        ringCardManager.HideCard();

        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
    }
}
