/*
 * Installs a special upgrade on the selected building from the ring menu. The price is the
 * _BuildCosts of a DBDefence entry, chosen by the selected script's sender ID. On hover, the
 * button reads that price and shows it in the ring menu and on an info card that depends on the
 * button state; in most states it also raises a resource-preview event. On exit, it hides both and
 * raises an all-zero event to clear the preview. A click re-reads the price and acts only when the
 * button is Active and credits cover it. It then runs the install command, clears the preview,
 * closes the menu and freezes the button.
 */
using Commands;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRingInstallSpecialUpgradeButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler,
    IPointerExitHandler
{
    public RingCardManager ringCardManager;
    public RectTransform ringMenuRect;

    public UIButton button;
    public RingMenu ringMenu;

    /// <summary>
    /// Passing null goes through the left-button check in OnPointerClick, so a scripted call acts
    /// like a left click.
    /// </summary>
    public void Click()
    {
        OnPointerClick(null);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Right and middle clicks are ignored, but null pointer data passes.
        if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;

        // Stays 0 for any sender ID outside the five cases, so the credit check below then passes
        // with any balance.
        var credits = 0;

        // Each weapon type maps to one DBDefence entry, and the cast truncates the float. For
        // example, machinegun reads MINIGUN's _BuildCosts, so 120.7 becomes 120.
        switch (UIManager.Instance.selectedScript.senderID)
        {
            case HitEvent.SenderID.machinegun:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_BuildCosts");
                break;
            case HitEvent.SenderID.rocket:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_BuildCosts");
                break;
            case HitEvent.SenderID.laser:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_BuildCosts");
                break;
            case HitEvent.SenderID.tesla:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "TELEPORT", "_BuildCosts");
                break;
            case HitEvent.SenderID.drones:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINES", "_BuildCosts");
                break;
        }

        // Both must hold, so an Active button still does nothing when credits have dropped since
        // the state was set.
        if (button.buttonState == UIButton.ButtonStates.Active &&
            ResourcesManager.Instance.prop.credits >= credits)
        {
            // The sender ID's enum name is handed to the command as its string argument.
            var cmdparams = new Command.CommandParams(UIManager.Instance.selectedScript,
                UIManager.Instance.selectedScript.senderID.ToString(), 0);
            CommandManager.Instance.Execute(CommandManager.Instance.cmdInstallSpecialUpgrades, cmdparams);

            // Clears the cost preview that OnPointerEnter raised.
            EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));

            UIManager.Instance.CloseRingMenu();
            // After this, hover takes the Freezed branch and a further click matches neither
            // branch below, so nothing happens.
            button.SetFreezed();
        }

        // A Deactive button with too few credits gives only audio feedback; a Deactive button that
        // can afford the upgrade stays silent.
        if (button.buttonState == UIButton.ButtonStates.Deactive &&
            ResourcesManager.Instance.prop.credits < credits)
            MasterAudio.PlaySoundAndForget("notenoughmass");
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        var credits = 0;
        // Card key for ShowCard; it stays empty for unmatched sender IDs.
        var llid = string.Empty;
        switch (UIManager.Instance.selectedScript.senderID)
        {
            case HitEvent.SenderID.machinegun:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_BuildCosts");
                llid = "MINIGUN";
                break;
            case HitEvent.SenderID.rocket:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_BuildCosts");
                llid = "MORTAR";
                break;
            case HitEvent.SenderID.laser:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_BuildCosts");
                llid = "PRISMA";
                break;
            case HitEvent.SenderID.tesla:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "TELEPORT", "_BuildCosts");
                llid = "TELEPORT";
                break;
            case HitEvent.SenderID.drones:
                credits = (int) DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINES", "_BuildCosts");
                llid = "MINES";
                break;
        }

        // Locked shows the price with its flag set and raises no resource preview.
        if (button.buttonState == UIButton.ButtonStates.Locked)
        {
            ringMenu.ShowValueInfo(credits, true);
            ringCardManager.ShowCard(llid, "DBDefence", false, false, ringMenuRect);
        }
        else if (button.buttonState == UIButton.ButtonStates.Freezed)
        {
            // Freezed uses the ShowCard overload with an extra argument and also skips the
            // preview.
            ringCardManager.ShowCard(llid, "DBDefence", true, false, true, ringMenuRect);
        }
        else
        {
            if (button.buttonState == UIButton.ButtonStates.Active)
            {
                ringMenu.ShowValueInfo(credits, false);
                ringCardManager.ShowCard(llid, "DBDefence", true, false, ringMenuRect);
            }

            else if (button.buttonState == UIButton.ButtonStates.Deactive)
            {
                ringMenu.ShowValueInfo(credits, false);
                ringCardManager.ShowCard(llid, "DBDefence", false, false, ringMenuRect);
            }

            // Runs for every state except Locked and Freezed, showing the price as a pending
            // credit subtraction.
            EventManager.instance.Raise(new SubtractResourcesEvent(credits, 0, 0, 0));
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ringMenu.HideInfo();
        ringCardManager.HideCard();

        // An all-zero event resets the preview raised on hover.
        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
    }
}
