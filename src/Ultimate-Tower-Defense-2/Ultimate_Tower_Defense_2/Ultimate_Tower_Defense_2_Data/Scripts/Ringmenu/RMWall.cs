/*
 * A ring menu for walls that shows no status states on open. UpdateValues only refreshes the sell
 * or repair text and the upgrade card for the selected button. Closing also hides the sell
 * confirmation and gives the building its info icon back.
 */
using UnityEngine;

public class RingMenuWall : RingMenu
{
    private bool listenTocrewIncoming;

    public GameObject sellConfirmation;
    public RectTransform ringMenu;

    public override void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        building = _building;
        base.OpenRing(ringMenu, _building, _bldHit, _target);
    }

    public override void CloseRing(bool _deactivate)
    {
        base.CloseRing(_deactivate);
        sellConfirmation.SetActive(false);
        // Runs after the base close, so the building's info icon shows again once the ring is
        // gone.
        UIManager.Instance.UnhideInfoIcon(building);
    }

    public override void OnOpenRingComplete()
    {
        
    }

    public override void UpdateValues()
    {
        switch (selectedButton)
        {
            case SelectedButton.sell:
                string sellTitle = I2.Loc.LocalizationManager.GetTranslation("Ringmenu/RMSELL").ToUpper();
                // Current health over base health times 100, rounded up; e.g. 45 of 60 gives 75.
                this.txtTitle.text = sellTitle + " " + Mathf.CeilToInt((building.GetFloat("_Health") * 100) / building.GetOriginalFloat("_Health"));
                this.txtValue.text = "+" + this.sellPrice.ToString() +"";
                break;
            case SelectedButton.repair:
                string repairTitle = I2.Loc.LocalizationManager.GetTranslation("Ringmenu/RMREPAIR").ToUpper();
                string healthbarRepairString = repairTitle + " " + Mathf.CeilToInt((building.GetFloat("_Health") * 100) / building.GetOriginalFloat("_Health")) + "%";
                this.txtValue.text = "-" + this.repairCosts.ToString();
                this.txtTitle.text = healthbarRepairString;
                break;
            case SelectedButton.upgrade:
                // Only the Deactive and Active upgrade states change the card; others leave it
                // unchanged.
                if (btnUpgrade.buttonState == UIButton.ButtonStates.Deactive)
                {
                    ringCardManager.SetDeactive();
                    return;
                }

                if (btnUpgrade.buttonState == UIButton.ButtonStates.Active)
                {
                    ringCardManager.SetActive();
                    return;
                }
                break;
        }
    }
}
