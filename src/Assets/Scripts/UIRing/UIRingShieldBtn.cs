/*
 * Shield entry of the ring menu. Clicks act on ringMenu.buildingHit, while costs are read from
 * ringMenu.building. In the Active state, a click activates the shield if it is off and repairs it
 * if it is on; the Active state is the only gate. In the Deactive state, a click only plays a
 * warning sound when credits fall short of the cost that applies. Hover shows shield info and a
 * LANDERSHIELD card from DBGlobal, with a flag that follows the state. Exit hides both and raises
 * an all-zero resource event.
 */
using Commands;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRingShieldBtn : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RingMenu ringMenu;

    public UIButton button;
    public RingCardManager ringCardManager;
    public RectTransform ringMenuRect;

    public void Click()
    {
        OnPointerClick(null);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
        if (button.buttonState == UIButton.ButtonStates.Locked) return;

        // This build cost is compared only when the shield is at full health.
        var shieldCosts = ringMenu.building.GetFloat("_BuildCosts");

        if (button.buttonState == UIButton.ButtonStates.Active)
        {
            if (!ringMenu.buildingHit.isShieldActive)
                ringMenu.buildingHit.ActivateShield();
            else
                ringMenu.buildingHit.RepairShield();
        }

        if (button.buttonState == UIButton.ButtonStates.Deactive)
        {
            // The current against the original shield health picks the cost. For example, 40 of
            // 100 counts as damaged and checks the shield repair cost, while 100 of 100 checks
            // _BuildCosts.
            var actualShield = ringMenu.building.GetFloat("_ShieldHealth");
            var originalShield = ringMenu.building.GetOriginalFloat("_ShieldHealth");
            if (actualShield < originalShield)
            {
                if (ringMenu.building.GetShieldRepairCosts() > ResourcesManager.Instance.prop.credits)
                    MasterAudio.PlaySoundAndForget("notenoughmass");
            }
            else if (shieldCosts > ResourcesManager.Instance.prop.credits)
            {
                MasterAudio.PlaySoundAndForget("notenoughmass");
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Locked shows info with its flag set and no card. Freezed shows the same card arguments
        // as Active. No branch raises a preview, although exit still clears one.
        if (button.buttonState == UIButton.ButtonStates.Locked)
            ringMenu.ShowShieldInfo(true);
        else if (button.buttonState == UIButton.ButtonStates.Active)
        {
            ringMenu.ShowShieldInfo();
            ringCardManager.ShowCard("LANDERSHIELD", "DBGlobal", true, false, ringMenuRect);
        }
        else if (button.buttonState == UIButton.ButtonStates.Deactive)
        {
            ringMenu.ShowShieldInfo();
            ringCardManager.ShowCard("LANDERSHIELD", "DBGlobal", false, false, ringMenuRect);
        }
        else if (button.buttonState == UIButton.ButtonStates.Freezed)
        {
            ringMenu.ShowShieldInfo();
            ringCardManager.ShowCard("LANDERSHIELD", "DBGlobal", true, false, ringMenuRect);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ringMenu.HideInfo();
        ringCardManager.HideCard();

        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
    }
}
