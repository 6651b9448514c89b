/*
 * A ring menu for the uplink building. On open it reads the research price from DBGlobal and shows
 * the energy or crew state. Each UpdateValues call sets the research button from credits and the
 * UplinkManager state, and hides the crew-on-the-way state once the crew arrives. It then
 * refreshes the sell or repair text or the upgrade card for the selected button.
 */
using UnityEngine;

public class RingMenuUplink : RingMenu
{
    public GameObject sellConfirmation;
    public RectTransform ringMenu;
    public UIButton btnUplinkResearch;

    private bool listenTocrewIncoming;

    private float researchPrice;

    public override void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        building = _building;
        base.OpenRing(ringMenu, _building, _bldHit, _target);

        // The int cast drops any fraction before storing, e.g. 149.9 becomes 149.
        researchPrice = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "UPLINK", "_ResearchCosts");
    }

    public override void OnOpenRingComplete()
    {
        if (building.connectedHub == null)
        {
            ShowDefaultInfoStateNoEnergy();
        }
        else
        {
            if (building.currentCrewCount == 0 && !building.crewIncoming)
            {
                ShowDefaultInfoStateNoCrew();
            }
            else if (building.crewIncoming)
            {
                listenTocrewIncoming = true;
                ShowDefaultCrewOnTheWay();
            }
        }
    }

    public override void UpdateValues()
    {
        // Hides the crew notice once, on the first update after the crew has arrived.
        if (listenTocrewIncoming && !building.crewIncoming)
        {
            listenTocrewIncoming = false;
            HideDefaultCrewOnTheWay();
        }

        // The checks run in order. Too few credits disable the button only while the uplink is not
        // ready; a ready uplink freezes it. Ready for research and idle enables it, and
        // researching freezes it. Example: 100 credits with a price of 150 and no ready uplink
        // gives a deactivated button even during research.
        if (ResourcesManager.Instance.prop.credits < researchPrice && !UplinkManager.Instance.uplinkReady)
        {
            btnUplinkResearch.SetDeactive();
        }
        else if (UplinkManager.Instance.uplinkReady)
        {
            btnUplinkResearch.SetFreezed();
        }
        else if (UplinkManager.Instance.readyForResearch && !UplinkManager.Instance.isResearching)
        {
            btnUplinkResearch.SetActive();
        }
        else if (UplinkManager.Instance.isResearching)
        {
            btnUplinkResearch.SetFreezed();
        }
        else
        {
            btnUplinkResearch.SetDeactive();
        }
            

        switch (selectedButton)
        {
            case SelectedButton.sell:
                string sellTitle = I2.Loc.LocalizationManager.GetTranslation("Ringmenu/RMSELL").ToUpper();
                // Health as a percentage of the base value, rounded up: 30 of 40 gives 3000 / 40 =
                // 75, and 74.2 shows as 75.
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
                // The upgrade card follows only the Deactive and Active button states; any other
                // state leaves it unchanged.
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

    public override void CloseRing(bool _deactivate)
    {
        base.CloseRing(_deactivate);
        sellConfirmation.SetActive(false);
    }
}
