/*
 * Handles the ring menu of a production building. Closing also hides the sell confirmation.
 * OnOpenRingComplete picks one hint, checking no energy first, then no crew, then crew on the way.
 * UpdateValues refreshes the card for the selected sell, upgrade or repair button on each call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

public class RingMenuProduction : RingMenu
{
    public GameObject sellConfirmation;
    public RectTransform ringMenu;

    public override void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        base.OpenRing(ringMenu, _building, _bldHit, _target);
    }

    public override void CloseRing(bool _deactivate)
    {
        base.CloseRing(_deactivate);
        sellConfirmation.SetActive(false);
    }

    public override void OnOpenRingComplete()
    {
        // A missing hub is checked first, so the no-energy hint takes the place of any crew hint.
        if (building.connectedHub == null)
        {
            ShowDefaultInfoStateNoEnergy();
        }
        else if (building.currentCrewCount == 0 && !building.crewIncoming)
        {
            ShowDefaultInfoStateNoCrew();
        }
        else if (building.crewIncoming)
        {
            ShowDefaultCrewOnTheWay();
        }
    }

    public override void UpdateValues()
    {
        switch (selectedButton)
        {
            case SelectedButton.sell:
                string translationSell = LocalizationManager.GetTranslation("Ringmenu/RMSELL").ToUpper();
                // The title shows rounded-up health: 19 of 40 gives 47.5, shown as 48%. The value
                // shows the sale price with a plus sign.
                txtTitle.text = translationSell + " " + Mathf.CeilToInt(building.GetFloat("_Health") * 100 / building.GetOriginalFloat("_Health")).ToString() + "%";
                txtValue.text = "+" + sellPrice.ToString();
                break;

            case SelectedButton.upgrade:
                // Copies the upgrade button's state onto the ring card; locked or frozen states
                // leave the card unchanged.
                if (btnUpgrade.buttonState == UIButton.ButtonStates.Deactive)
                {
                    ringCardManager.SetDeactive();
                }
                else
                {
                    if (btnUpgrade.buttonState == UIButton.ButtonStates.Active)
                    {
                        ringCardManager.SetActive();
                    }
                }
                break;

            case SelectedButton.repair:
                string translation = LocalizationManager.GetTranslation("Ringmenu/RMREPAIR").ToUpper();
                string repairInfo = translation + " " + Mathf.CeilToInt(building.GetFloat("_Health") * 100 / building.GetOriginalFloat("_Health")).ToString() + "%";
                // The repair cost is prefixed with a minus sign, while the sale price above uses a
                // plus sign.
                txtValue.text = "-" + repairCosts.ToString();
                txtTitle.text = repairInfo;
                break;

            default:
                break;
        }
    }
}
