/*
 * Decides the state of one ring-menu building button and hands the chosen building to BuildManager
 * on click. On each CheckAvailableBuildings event, CheckBuilding first freezes a tech-center
 * button in skirmish outbreak mode, then checks tech availability, research, credits, the selected
 * hub's energy, single-build and extractor limits and the hub cap, and sets the UIButton state.
 * The hover handlers read that state to pick ring-menu messages and the card, and raise a cost
 * preview that leaving clears. A click on a Normal button passes the ids and the buildOnce flag to
 * SelectBuilding.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIConstructionBldBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public RingCardManager ringCardManager;
    public RectTransform ringMenuRect;
    public RingMenu ringMenu;

    public string id;
    public string dbSystemID;
    public UIButton button;
    public RectTransform buttonRect;

    public bool buildOnce;
    public bool isExtractor;
    public bool isTechcenter;

    /// <summary>
    /// Set while the pointer is over the button; the ring card is changed or hidden only while this
    /// is true.
    /// </summary>
    bool pointerEnter;

    bool lockOverride;

    Color colorActive = new Color(160f / 255f, 255f / 255f, 235f / 255f, 255f / 255f);
    Color colorDisabled = new Color(160f / 255f, 255f / 255f, 235f / 255f, 80f / 255f);

    public void OnEnable()
    {
        EventManager.instance.AddListener<CheckAvailableBuildings>(CheckBuilding);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<CheckAvailableBuildings>(CheckBuilding);
    }

    public void Click()
    {
        // Runs the click path from code; the null event is treated as a left click.
        OnPointerClick(null);
    }

    public void CheckBuilding(CheckAvailableBuildings _event)
    {
        // Returning early skips every later check, including the lock override at the end, so in
        // outbreak skirmish this button stays Freezed.
        if (isTechcenter)
        {
            //obsolete tech slot building, disable it in skirmish game mode
            if (LevelName.Instance.skirmishMode)
            {
                if(LevelName.Instance.skirmishGameMode == SkirmishSettings.GameMode.outbreak)
                {
                    button.SetFreezed();
                    return;
                }
                
            }
        }

        float buildcosts = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, id, "_BuildCosts");
        bool isAvailable = false;
        bool techLocked = false;
        bool toggleBuild = false;

        // A tech-availability value of exactly zero locks the item before research or cost is
        // checked.
        if (DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", id, "_TechAvailable") == 0)
        {
            isAvailable = false;
            techLocked = true;

        }
        else
        {
            if (CheckIsUnlocked(id))
            {
                if (ResourcesManager.Instance.prop.credits < buildcosts)
                {
                    isAvailable = false;
                }
                else
                {
                    isAvailable = true;

                    // Without a selected hub the energy test is skipped and only credits count.
                    if (UIManager.Instance.selectedHubScript != null)
                    {

                        float _energyConsumption = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, id, "_EnergyConsumption");

                        // Example: local energy 4 against a consumption of 4 passes, since the
                        // test is greater-or-equal.
                        if (UIManager.Instance.selectedHubScript.localEnergy >= _energyConsumption)
                        {
                            isAvailable = true;
                        }
                        else
                        {
                            isAvailable = false;
                        }
                    }
                }

                // Exactly one built entry with this id counts as the limit being reached;
                // toggleBuild then freezes the button rather than dimming it.
                if (buildOnce)
                {
                    int _maxCount = 1;
                    int _count = 0;

                    for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
                    {
                        if (BuildManager.Instance.buildedBuildings[i].id == id)
                        {
                            _count++;
                        }
                    }

                    if (_count == _maxCount)
                    {
                        isAvailable = false;
                        toggleBuild = true;
                    }
                }

                // Extractors are summed across every hub's building list and compared with the
                // number of resource fields; equality means none is free.
                if (isExtractor)
                {
                    int _countExtractors = 0;

                    for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
                    {
                        if (BuildManager.Instance.buildedBuildings[i].isHub)
                        {
                            //count all available stock fields left
                            for (int j = 0; j < BuildManager.Instance.buildedBuildings[i].hub.buildingList.Count; j++)
                            {
                                //sometimes the list contains a prefab that is a gameobject
                                //so it causes a query error
                                if (BuildManager.Instance.buildedBuildings[i].hub.buildingList[j] != null)
                                {
                                    if (BuildManager.Instance.buildedBuildings[i].hub.buildingList[j].isExtractor)
                                    {
                                        _countExtractors++;
                                    }
                                }
                                else
                                {
                                    // Removing a null entry shifts the rest down, so j steps back
                                    // to check the entry now in slot j.
                                    BuildManager.Instance.buildedBuildings[i].hub.buildingList.RemoveAt(j);
                                    j--;
                                }
                            }
                        }
                    }

                    //compare if available stock fields is equal to the total amount of extracors
                    if (_countExtractors == ResourcesManager.Instance.resourceFields.fields.Count)
                    {
                        isAvailable = false;
                        toggleBuild = true;
                    }
                }

                // For HUB ids, a built-hub count equal to the level's startEnergy makes the item
                // unavailable; below that the earlier result stands.
                if (id.Contains("HUB"))
                {
                    if (BuildManager.Instance.buildedHubCount == LevelManager.Instance.levelProperties.startEnergy)
                    {
                        isAvailable = false;
                    }
                }

            }
            else
            {
                isAvailable = false;
                techLocked = true;
            }
        }

        // Available gives Active; too few credits without a reached limit gives Deactive; any
        // other unavailable case, such as an energy shortage or a limit, gives Freezed;
        // tech-locked gives Locked.
        if (isAvailable)
        {
            if (ringCardManager != null)
            {
                if (pointerEnter)
                    ringCardManager.SetActive();
            }

            button.SetActive();
        }
        else if (!isAvailable && !techLocked)
        {
            if (!toggleBuild && ResourcesManager.Instance.prop.credits < buildcosts)
            {
                if (ringCardManager != null)
                {
                    if (pointerEnter)
                        ringCardManager.SetDeactive();
                }

                button.SetDeactive();
            }
            else
            {
                button.SetFreezed();
            }
        }
        else
        {
            button.SetLocked();
        }

        // Applied last, so while the override is on, every non-HUB button but the one with the
        // override id is Locked regardless of the checks above.
        if (UIManager.Instance.ringMenuLockOverride)
        {
            if (UIManager.Instance.ringMenuLockOverrideID != id)
            {
                if (!id.Contains("HUB"))
                {
                    button.SetLocked();
                }
            }

        }
    }

    /// <summary>
    /// Reads the state from the last CheckBuilding instead of checking again.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {

        float buildcosts = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, id, "_BuildCosts");
        float _energyConsumption = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, id, "_EnergyConsumption");
        float _energyProduction = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, id, "_EnergyProduction");
        float _crewRequr = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, id, "_CrewRequired");
        bool isAvailable = false;

        pointerEnter = true;

        // Outside build mode the cost and crew need go out as a preview event; OnPointerExit sends
        // zeros to clear it.
        if (BuildManager.Instance.buildMode == false)
        {
            EventManager.instance.Raise(new SubtractResourcesEvent((int)buildcosts, 0, (int)_crewRequr, 0));
        }

        if (!id.Contains("HUB"))
        {
            if (button.buttonState == UIButton.ButtonStates.Locked)
            {
                ringMenu.ShowValueInfo((int)buildcosts, true);

                if (ringCardManager != null)
                    ringCardManager.ShowCard(id, dbSystemID, false, false, ringMenuRect);

            }
            else if (button.buttonState == UIButton.ButtonStates.Deactive)
            {
                // Deactive needs credits below the cost, so the energy messages in the else branch
                // appear only if credits have since risen past it.
                if (buildcosts >= ResourcesManager.Instance.prop.credits)
                {
                    ringMenu.ShowValueInfo((int)buildcosts, false);
                }
                else
                {
                    ringMenu.ShowHubNotEnoughEnergy();
                    ringMenu.ShowAdditionalInfo(_energyConsumption.ToString());
                }

                if (ringCardManager != null)
                    ringCardManager.ShowCard(id, dbSystemID, false, false, ringMenuRect);

            }
            else if (button.buttonState != UIButton.ButtonStates.Freezed)
            {
                ringMenu.ShowValueInfo((int)buildcosts, false);
                ringMenu.ShowAdditionalInfo(_energyConsumption.ToString());

                if (ringCardManager != null)
                    ringCardManager.ShowCard(id, dbSystemID, true, false, ringMenuRect);

            }
            else if (button.buttonState == UIButton.ButtonStates.Freezed)
            {

                if (id == "EXTRACTOR_1")
                {
                    ringMenu.ShowNoResourcefieldsAvailable();
                }

                // Zero local energy takes priority over the build-once message.
                if (UIManager.Instance.selectedHubScript.localEnergy == 0)
                {
                    ringMenu.ShowHubNotEnoughEnergy();
                }
                else if (id == "TECHCENTER" || id == "ARMORY" || id == "UPLINK")
                {
                    ringMenu.ShowOnlyOnce();
                }


                if (ringCardManager != null)
                    ringCardManager.ShowCard(id, dbSystemID, true, false, ringMenuRect);

            }
        }
        else if (id.Contains("HUB"))
        {
            if (button.buttonState == UIButton.ButtonStates.Locked)
            {
                ringMenu.ShowEnergyInfo();
            }
            else if (button.buttonState == UIButton.ButtonStates.Deactive)
            {
                ringMenu.ShowEnergyInfo();

                if (ringCardManager != null)
                    ringCardManager.ShowCard(id, dbSystemID, false, false, ringMenuRect);
            }
            else if (button.buttonState == UIButton.ButtonStates.Freezed)
            {
                ringMenu.ShowEnergyInfoAllInUse();

                if (ringCardManager != null)
                    ringCardManager.ShowCard(id, dbSystemID, true, false, ringMenuRect);
            }
            else
            {
                ringMenu.ShowEnergyInfo();

                if (ringCardManager != null)
                    ringCardManager.ShowCard(id, dbSystemID, true, false, ringMenuRect);
            }

        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (BuildManager.Instance.buildMode == false)
        {
            EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
        }

        ringMenu.HideInfo();
        ringMenu.HideAdditionalInfo();

        if (id == "EXTRACTOR_1")
        {
            if (button.buttonState == UIButton.ButtonStates.Freezed)
            {
                ringMenu.HideNoResourcefieldsAvailable();
            }
        }
        if(id == "TECHCENTER" || (id == "ARMORY" && button.buttonState == UIButton.ButtonStates.Freezed))
        {
            ringMenu.HideOnlyOnce();
        }
        

        if (ringCardManager != null)
        {
            // Hides the card only if an enter was seen first, pairing with ShowCard.
            if (pointerEnter)
                ringCardManager.HideCard();
        }

        pointerEnter = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only left clicks pass; Click's null event skips this test.
        if (eventData != null)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
        }


        if (button.buttonState == UIButton.ButtonStates.Normal)
        {

            BuildManager.Instance.SelectBuilding(dbSystemID, id, buildOnce);
            

        }
    }

    /// <summary>
    /// Returns true when no tech slot lists the id; otherwise the research flag of the last
    /// matching technology decides.
    /// </summary>
    bool CheckIsUnlocked(string _id)
    {
        bool id = true;
        for (int i = 0; i < TechManager2.Instance.techslots.Count; i++)
        {
            for (int j = 0; j < TechManager2.Instance.techslots[i].technologies.Count; j++)
            {
                if (TechManager2.Instance.techslots[i].technologies[j].id == _id)
                {
                    id = TechManager2.Instance.techslots[i].technologies[j].isResearched;
                }
            }
        }

        return id;
    }
}
