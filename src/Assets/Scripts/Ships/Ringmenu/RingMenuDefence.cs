/*
 * Sets up the ring menu of a defence building. On opening it picks the special-upgrade sprites for
 * the weapon type and, from level 2 up, shows the special-upgrade tree and the repair-drone
 * button. It shows the hellYeah control only when the building has an FPS controller setup and a
 * HELLYEAH perk value above -1. After the open animation, OnOpenRingComplete picks one hint: no
 * energy, no crew, or crew on the way. UpdateValues then refreshes the card for the selected
 * button on each call and hides the crew-on-the-way hint once the building's crewIncoming turns
 * false; the listenTocrewIncoming flag links those two methods.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

public class RingMenuDefence : RingMenu
{
    public GameObject sellConfirmation;
    public RectTransform ringMenu;
    public GameObject hellYeah;

    /// <summary>
    /// Set only when the crew-on-the-way hint is shown, so UpdateValues hides that hint a single
    /// time, on the first call after crew stops being incoming.
    /// </summary>
    private bool listenTocrewIncoming = false;

    /// <summary>
    /// The four sprite arrays are indexed by weapon type (0 machinegun, 1 rocket, 2 laser, 3 tesla,
    /// 4 drones), so each needs at least five entries.
    /// </summary>
    public Sprite[] btnSpecialUpgradeNormal;
    public Sprite[] btnSpecialUpgradeOver;
    public Sprite[] btnSpecialUpgradeDeactive;
    public Sprite[] btnSpecialUpgradeFreezed;

    public override void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        // Assigned before the checks below, which read the level and FPS setup from it, and before
        // base.OpenRing receives the same building.
        building = _building;
        if (btnSpecialUpgrade != null)
        {
            if (building.currentLevel >= 2)
            {
                // A senderID outside these five cases keeps whatever sprites the button last had,
                // while the button and tree are still shown.
                switch (building.senderID)
                {
                    case HitEvent.SenderID.machinegun:
                        btnSpecialUpgrade.setNormalSprite = btnSpecialUpgradeNormal[0];
                        btnSpecialUpgrade.setOverSprite = btnSpecialUpgradeOver[0];
                        btnSpecialUpgrade.setDeactiveSprite = btnSpecialUpgradeDeactive[0];
                        btnSpecialUpgrade.setFreezedSprite = btnSpecialUpgradeFreezed[0];
                        break;
                    case HitEvent.SenderID.rocket:
                        btnSpecialUpgrade.setNormalSprite = btnSpecialUpgradeNormal[1];
                        btnSpecialUpgrade.setOverSprite = btnSpecialUpgradeOver[1];
                        btnSpecialUpgrade.setDeactiveSprite = btnSpecialUpgradeDeactive[1];
                        btnSpecialUpgrade.setFreezedSprite = btnSpecialUpgradeFreezed[1];
                        break;
                    case HitEvent.SenderID.laser:
                        btnSpecialUpgrade.setNormalSprite = btnSpecialUpgradeNormal[2];
                        btnSpecialUpgrade.setOverSprite = btnSpecialUpgradeOver[2];
                        btnSpecialUpgrade.setDeactiveSprite = btnSpecialUpgradeDeactive[2];
                        btnSpecialUpgrade.setFreezedSprite = btnSpecialUpgradeFreezed[2];
                        break;
                    case HitEvent.SenderID.tesla:
                        btnSpecialUpgrade.setNormalSprite = btnSpecialUpgradeNormal[3];
                        btnSpecialUpgrade.setOverSprite = btnSpecialUpgradeOver[3];
                        btnSpecialUpgrade.setDeactiveSprite = btnSpecialUpgradeDeactive[3];
                        btnSpecialUpgrade.setFreezedSprite = btnSpecialUpgradeFreezed[3];
                        break;
                    case HitEvent.SenderID.drones:
                        btnSpecialUpgrade.setNormalSprite = btnSpecialUpgradeNormal[4];
                        btnSpecialUpgrade.setOverSprite = btnSpecialUpgradeOver[4];
                        btnSpecialUpgrade.setDeactiveSprite = btnSpecialUpgradeDeactive[4];
                        btnSpecialUpgrade.setFreezedSprite = btnSpecialUpgradeFreezed[4];
                        break;
                }
                btnSpecialUpgrade.gameObject.SetActive(true);
                specialUpgradeTree.SetActive(true);
            }
            else
            {
                btnSpecialUpgrade.gameObject.SetActive(false);
                specialUpgradeTree.SetActive(false);
            }
        }
        if (btnRepairDrone != null)
        {
            if (building.currentLevel >= 2)
            {
                btnRepairDrone.gameObject.SetActive(true);
            }
            else
            {
                btnRepairDrone.gameObject.SetActive(false);
            }
        }

        if(building.fpsControllerSetup != null)
        {
            // A value above -1 counts as the perk being held; any other value hides the control
            // even when an FPS setup exists.
            var hellYeahPerkState = PerksManager.Instance.GetValue("HELLYEAH", string.Empty);
            if (hellYeahPerkState > -1)
            {
                hellYeah.SetActive(true);
            }
            else
            {
                hellYeah.SetActive(false);
            }
        }
        else
        {
            hellYeah.SetActive(false);
        }
        // The base opening runs only after every visibility choice above has been made.
        base.OpenRing(ringMenu, _building, _bldHit, _target);
    }

    public override void CloseRing(bool _deactivate)
    {
        base.CloseRing(_deactivate);
        sellConfirmation.SetActive(false);

        // Runs after the base close and restores the info icon of the building this menu was
        // showing.
        UIManager.Instance.UnhideInfoIcon(building);
    }

    public void EnableHellYeah()
    {
        building.fpsControllerSetup.EnableFPSController();
    }

    public override void OnOpenRingComplete()
    {
        // The checks are ordered: a missing hub wins over crew state, so a building with no hub
        // and no crew shows only the no-energy hint; with a hub, crew present and none incoming,
        // no hint is shown.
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
            listenTocrewIncoming = true;
            ShowDefaultCrewOnTheWay();
        }
    }

    public override void UpdateValues()
    {
        switch (selectedButton)
        {
            case SelectedButton.sell:
                break;

            case SelectedButton.upgrade:
                // Only the Deactive and Active states change the card; other button states leave
                // it as it was.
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
                // Health is shown as a rounded-up percentage: 37.2 of 50 gives 74.4, shown as 75%.
                string repairInfo = translation + " " + Mathf.CeilToInt(building.GetFloat("_Health") * 100 / building.GetOriginalFloat("_Health")).ToString() + "%";
                txtValue.text = "-" + repairCosts.ToString();
                txtTitle.text = repairInfo;
                break;

            default:
                break;
        }

        if (listenTocrewIncoming && !building.crewIncoming)
        {
            listenTocrewIncoming = false;
            HideDefaultCrewOnTheWay();
        }
    }
}
