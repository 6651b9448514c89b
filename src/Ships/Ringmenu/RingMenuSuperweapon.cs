/*
 * Runs the superweapon building's ring menu, where four buttons start research of freeze ray,
 * shield, orbital laser and nuke. OpenRing reads the four research prices from the DB table named
 * by dbSystemID, sets the nuke price to 0 under the NUKE perk, resets every button to deactive and
 * then calls UIManagerSuperweapons.CheckAvailability. Each UpdateValues call sets every unlocked
 * button to frozen when its weapon is researched or being researched; otherwise it sets it active
 * or deactive by comparing credits with its price and shows the matching perk badge. The tech tree
 * follows building.isEnabled and is hidden on close.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RingMenuSuperweapon : RingMenu
{
    public GameObject sellConfirmation;
    public RectTransform ringMenu;
    public GameObject techtree;
    public UIButton btnFreezeSuperweapon;
    public UIButton btnShieldSuperweapon;
    public UIButton btnOrbitlaserSuperweapon;
    public UIButton btnNukeSuperweapon;
    public string freezeID;
    public string nukeID;
    public string shieldID;
    public string orbitlaserID;
    public string dbSystemID;
    /// <summary>
    /// Prices are cached on each opening; UpdateValues compares credits against them without
    /// reading the DB again.
    /// </summary>
    private int nukeSuperweaponPrice;
    private int freezeSuperweaponPrice;
    private int shieldSuperweaponPrice;
    private int orbitlaserSuperweaponPrice;
    /// <summary>
    /// True when the SUPERWEAPONSALE perk value exceeds 1; it controls the sale badges on
    /// affordable buttons.
    /// </summary>
    private bool superweaponSale;
    public GameObject perkInfoFreeze;
    public GameObject perkInfoShield;
    public GameObject perkInfoOrbitlaser;
    public GameObject perkInfoNuke;
    /// <summary>
    /// Set when the NUKE perk is held; this makes the nuke free and keeps its badge shown whenever
    /// the button is active.
    /// </summary>
    private bool nukePerk;
    /// <summary>
    /// The hovered button; UpdateValues refreshes the ring info only for this one, and none matches
    /// no button.
    /// </summary>
    public SuperweaponButton currentButtonHover;

    public enum SuperweaponButton
    {
        freezeray,
        shield,
        orbitlaser,
        nuke,
        none
    }

    public override void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        perkInfoNuke.SetActive(false);
        perkInfoFreeze.SetActive(false);
        perkInfoOrbitlaser.SetActive(false);
        perkInfoShield.SetActive(false);
        float superweaponSalePerk = PerksManager.Instance.GetValue("SUPERWEAPONSALE", "_ResearchPrice");
        // The threshold here is above 1, not the above -1 used for the NUKE perk.
        if (superweaponSalePerk > 1)
        {
            superweaponSale = true;
        }
        else
        {
            superweaponSale = false;
        }

        float currentPerk = PerksManager.Instance.GetValue("NUKE", string.Empty);

        if (currentPerk > -1)
        {
            // With a zero price, the nuke button passes the credit check at any credit total of
            // zero or more.
            nukeSuperweaponPrice = 0;
            perkInfoNuke.SetActive(true);
            perkInfoFreeze.SetActive(false);
            perkInfoOrbitlaser.SetActive(false);
            perkInfoShield.SetActive(false);
            nukePerk = true;
        }
        else
        {
            nukeSuperweaponPrice = (int)DBSystemManager.Instance.ReturnFloatValue(dbSystemID, nukeID, "_ResearchCosts");
            perkInfoNuke.SetActive(false);
            perkInfoFreeze.SetActive(false);
            perkInfoOrbitlaser.SetActive(false);
            perkInfoShield.SetActive(false);
            nukePerk = false;
        }

        freezeSuperweaponPrice = (int)DBSystemManager.Instance.ReturnFloatValue(dbSystemID, freezeID, "_ResearchCosts");
        shieldSuperweaponPrice = (int)DBSystemManager.Instance.ReturnFloatValue(dbSystemID, shieldID, "_ResearchCosts");
        orbitlaserSuperweaponPrice = (int)DBSystemManager.Instance.ReturnFloatValue(dbSystemID, orbitlaserID, "_ResearchCosts");

        // Every button starts deactive; UpdateValues then sets its real state and skips any button
        // that is locked by then.
        btnFreezeSuperweapon.SetDeactive();
        btnShieldSuperweapon.SetDeactive();
        btnOrbitlaserSuperweapon.SetDeactive();
        btnNukeSuperweapon.SetDeactive();

        // Assigned before base.OpenRing; OnOpenRingComplete and UpdateValues read isEnabled and
        // the crew count from it.
        building = _building;

        base.OpenRing(ringMenu, _building, _bldHit, _target);
        UIManagerSuperweapons.Instance.CheckAvailability();
    }

    public override void OnOpenRingComplete()
    {
        // There is no crew-on-the-way branch here; the hub is checked before crew, as in the other
        // building menus.
        techtree.SetActive(building.isEnabled);

        if (building.connectedHub == null)
        {
            ShowDefaultInfoStateNoEnergy();
        }
        else if (building.currentCrewCount == 0)
        {
            ShowDefaultInfoStateNoCrew();
        }
    }

    public override void UpdateValues()
    {
        // The same steps repeat for each weapon. A locked button only hides its badge, and a
        // weapon that is researched or being researched gets a frozen button. Otherwise, credits
        // of at least the price make the button active (500 credits against a 500 price is
        // enough), and the sale badge follows superweaponSale.
        if (btnFreezeSuperweapon.buttonState != UIButton.ButtonStates.Locked)
        {
            if (SuperweaponManager.Instance.isResearched("FREEZERAY") || SuperweaponManager.Instance.IsResearching("FREEZERAY"))
            {
                btnFreezeSuperweapon.SetFreezed();
            }
            else
            {
                if (ResourcesManager.Instance.prop.credits >= freezeSuperweaponPrice)
                {
                    btnFreezeSuperweapon.SetActive();
                    if (currentButtonHover == SuperweaponButton.freezeray)
                    {
                        SetRingInfoActive();
                    }
                    perkInfoFreeze.SetActive(superweaponSale);
                }
                else
                {
                    btnFreezeSuperweapon.SetDeactive();
                    perkInfoFreeze.SetActive(false);
                }
            }
        }
        else
        {
            perkInfoFreeze.SetActive(false);
        }

        if (btnShieldSuperweapon.buttonState != UIButton.ButtonStates.Locked)
        {
            if (SuperweaponManager.Instance.isResearched("SHIELD") || SuperweaponManager.Instance.IsResearching("SHIELD"))
            {
                btnShieldSuperweapon.SetFreezed();
            }
            else
            {
                if (ResourcesManager.Instance.prop.credits >= shieldSuperweaponPrice)
                {
                    btnShieldSuperweapon.SetActive();
                    if (currentButtonHover == SuperweaponButton.shield)
                    {
                        SetRingInfoActive();
                    }
                    perkInfoShield.SetActive(superweaponSale);
                }
                else
                {
                    btnShieldSuperweapon.SetDeactive();
                    perkInfoShield.SetActive(false);
                }
            }
        }
        else
        {
            perkInfoShield.SetActive(false);
        }

        if (btnOrbitlaserSuperweapon.buttonState != UIButton.ButtonStates.Locked)
        {
            if (SuperweaponManager.Instance.isResearched("ORBITLASER") || SuperweaponManager.Instance.IsResearching("ORBITLASER"))
            {
                btnOrbitlaserSuperweapon.SetFreezed();
            }
            else
            {
                if (ResourcesManager.Instance.prop.credits >= orbitlaserSuperweaponPrice)
                {
                    btnOrbitlaserSuperweapon.SetActive();
                    if (currentButtonHover == SuperweaponButton.orbitlaser)
                    {
                        SetRingInfoActive();
                    }
                    perkInfoOrbitlaser.SetActive(superweaponSale);
                }
                else
                {
                    btnOrbitlaserSuperweapon.SetDeactive();
                    perkInfoOrbitlaser.SetActive(false);
                }
            }
        }
        else
        {
            perkInfoOrbitlaser.SetActive(false);
        }

        if (btnNukeSuperweapon.buttonState != UIButton.ButtonStates.Locked)
        {
            // The nuke's research key is ATOMBOMB, which is separate from the nukeID field used to
            // look up its price.
            if (SuperweaponManager.Instance.isResearched("ATOMBOMB") || SuperweaponManager.Instance.IsResearching("ATOMBOMB"))
            {
                btnNukeSuperweapon.SetFreezed();
            }
            else
            {
                if (ResourcesManager.Instance.prop.credits >= nukeSuperweaponPrice)
                {
                    btnNukeSuperweapon.SetActive();
                    if (currentButtonHover == SuperweaponButton.nuke)
                    {
                        SetRingInfoActive();
                    }

                    // The nuke badge shows when either the nuke perk or the sale perk is held.
                    if (nukePerk)
                    {
                        perkInfoNuke.SetActive(true);
                    }
                    else
                    {
                        if (superweaponSale)
                        {
                            perkInfoNuke.SetActive(true);
                        }
                        else
                        {
                            perkInfoNuke.SetActive(false);
                        }
                    }
                }
                else
                {
                    btnNukeSuperweapon.SetDeactive();
                    perkInfoNuke.SetActive(false);
                }
            }
        }
        else
        {
            perkInfoNuke.SetActive(false);
        }

        // Re-applied on every update, so enabling or disabling the building shows or hides the
        // tech tree while the menu is open.
        techtree.SetActive(building.isEnabled);
    }

    public override void CloseRing(bool _deactivate)
    {
        // The base close runs first; then the tech tree and the sell confirmation are hidden.
        base.CloseRing(_deactivate);
        techtree.SetActive(false);
        sellConfirmation.SetActive(false);
    }
}
