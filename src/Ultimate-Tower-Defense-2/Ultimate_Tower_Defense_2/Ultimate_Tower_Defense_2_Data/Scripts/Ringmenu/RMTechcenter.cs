/*
 * A ring menu for a tech-center building. Opening it shows the techtree only while the building is
 * enabled and picks one info state from energy, crew and research status. Each UpdateValues call
 * checks availability again and hides the research and crew-on-the-way states once they end. It
 * also marks perk icons on active tree buttons while the HURRYUP perk yields a value above -1.
 */
using System.Collections.Generic;
using UnityEngine;


public class RingMenuTechcenter : RingMenu
{
    [System.Serializable]
    public class perkInfoTechtreeIcons
    {
        public string id;
        public GameObject icon;
    }

    public List<perkInfoTechtreeIcons> perkInfoIcons;

    /// <summary>
    /// Set when the ring opens with crew on the way, so UpdateValues hides that state exactly once
    /// after the crew arrives.
    /// </summary>
    private bool listenTocrewIncoming;

    public GameObject sellConfirmation;
    public RectTransform ringMenu;

    public GameObject techtree;

    public override void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        building = _building;
        // building is assigned before the base call, and the serialized ringMenu field is passed
        // in place of the _ringMenu argument.
        base.OpenRing(ringMenu, _building, _bldHit, _target);
        UIManagerTechtree.Instance.CheckAvailability();
    }

    public override void OnOpenRingComplete()
    {
        techtree.SetActive(building.isEnabled);


        // Priority: no hub shows no energy; otherwise no crew, then crew incoming, then research.
        // If none of these hold, no state is shown.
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
            else if (TechManager2.Instance.isResearching)
            {
                ShowDefaultResearch();
            }
        }
    }

    public override void UpdateValues()
    {
        techtree.SetActive(building.isEnabled);
        UIManagerTechtree.Instance.CheckAvailability();

        if (!TechManager2.Instance.isResearching)
        {
            HideDefaultResearch();
        }

        if (listenTocrewIncoming && !building.crewIncoming)
        {
            listenTocrewIncoming = false;
            HideDefaultCrewOnTheWay();
        }


        // The code treats -1 or lower as the perk being absent, which hides every icon.
        float value = PerksManager.Instance.GetValue("HURRYUP", "_ResearchTime");

        if (value > -1)
        {
            // All icons are cleared first, so only buttons that are active right now get an icon
            // back.
            for (int i = 0; i < perkInfoIcons.Count; i++)
            {
                if (perkInfoIcons[i].icon.activeSelf)
                {
                    perkInfoIcons[i].icon.SetActive(false);
                }
            }

            for (int i = 0; i < UIManagerTechtree.Instance.treeButtons.Count; i++)
            {
                // Each tree button is matched against every icon entry, so every entry with the
                // same id is shown.
                for (int j = 0; j < perkInfoIcons.Count; j++)
                {
                    if (perkInfoIcons[j].id == UIManagerTechtree.Instance.treeButtons[i].id)
                    {
                        if (UIManagerTechtree.Instance.treeButtons[i].button.buttonState == UIButton.ButtonStates.Active)
                        {
                            perkInfoIcons[j].icon.SetActive(true);
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < perkInfoIcons.Count; i++)
            {
                if (perkInfoIcons[i].icon.activeSelf)
                {
                    perkInfoIcons[i].icon.SetActive(false);
                }
            }
        }
    }

    
    public override void CloseRing(bool _deactivate)
    {
        base.CloseRing(_deactivate);
        // The techtree and sell confirmation are hidden after the base close.
        techtree.SetActive(false);
        sellConfirmation.SetActive(false);
    }
}
