/*
 * Turns pointer input on a building's child object into game actions. A left press opens the ring
 * menu, right clicks send or release crew, hovering outlines the building and shows its info and
 * HUD, and leaving undoes those effects. The Building is taken from the parent in Start and driven
 * through its BuildingHUD.SetHUD. Global events toggle a hub's grid display.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

public class BuildingPointerEvents : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Building building;
    public bool showRadius;
    private KeyInput sendCrew;
    bool ringMenuOpen = true;

    public void OnEnable()
    {
        // The available-energy event shows a hub's grid; the required-crew event hides it.
        EventManager.instance.AddListener<SetHUDAvailableEnergy>(ShowHUBInfo);
        EventManager.instance.AddListener<SetHUDRequiredCrew>(HideHUBInfo);
    }
    public void OnDisable()
    {
        EventManager.instance.RemoveListener<SetHUDAvailableEnergy>(ShowHUBInfo);
        EventManager.instance.RemoveListener<SetHUDRequiredCrew>(HideHUBInfo);
    }

    public void Start()
    {
        // Every handler reads building, so the Building component must be on the direct parent.
        building = transform.parent.GetComponent<Building>();

        sendCrew = new KeyInput("CREWMOVETOKEY");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses are ignored while the building is busy, while crew distribution is active, or
        // while the ring menu is globally locked.
        if(building.isRepairing || building.isUpgrading || building.isSelling)
            return;

        if(CrewDistributionSystem.Instance.isActive)
            return;

        if(UIManager.Instance.ringMenuGlobalLock)
            return;

        // Only a left press on a finished building counts, and only when no build drag is in
        // progress.
        if(eventData.button == PointerEventData.InputButton.Left && !BuildManager.Instance.isDragging && !building.isUpgrading && building.isBuilded)
        {
            MasterAudio.PlaySoundAndForget("buttonPress02");

            // In barricade selection mode, walls do not open the ring menu.
            if(building.isWall)
            {
                if(UnitSelection.Instance.selectionType == UnitSelection.SelectionType.barricades)
                    return;
            }
            
            UIManager.Instance.OpenRingMenu(building,transform);
            ringMenuOpen = true;
            // Opening the ring menu clears the HUD of non-hub buildings so it does not overlap the
            // menu.
            if(!building.isHub)
                building.buildingHUD.SetHUD(false,false,false,false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The key binding is re-read on every click, so rebinding applies immediately. If either
        // slot of the crew-move binding is the right mouse button, right clicks here are left to
        // that binding.
        sendCrew = new KeyInput("CREWMOVETOKEY");
        if(sendCrew.keys[0] == KeyCode.Mouse1 || sendCrew.keys[1] == KeyCode.Mouse1)
            return;

        if(eventData.button == PointerEventData.InputButton.Right)
        {
            // A double right click on a crewed building that is neither hub nor lander disables it
            // and releases its crew. A single right click on a crewed non-hub starts crew
            // distribution from it, with info shown without a radius. Any other right click
            // cancels distribution when the abortSendCrew option is 1.
            if(eventData.clickCount == 2 && building.currentCrewCount > 0 && !building.isHub && !building.isLander)
            {
                EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));
                building.ReleaseCrewMembers(true,Vector3.zero);
            }
            else if(eventData.clickCount == 1 && building.currentCrewCount > 0 && !building.isHub && !CrewDistributionSystem.Instance.isActive)
            {
                CrewDistributionSystem.Instance.ActivateFromBuilding(building);
                EventManager.instance.Raise(new SetHUDPossibleCrew());
                UIManager.Instance.ShowBuildingInfo(false,building,transform);
            }
            else if(OptionsManager.Instance.options.abortSendCrew == 1)
            {
                CrewDistributionSystem.Instance.Deactivate();
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering a busy building stops direct ring menu commands and skips all hover effects.
        if(building.isRepairing || building.isUpgrading || building.isSelling)
        {
            BuildManager.Instance.listenTodirectRingMenuCommands = false;
            return;
        }

        BuildManager.Instance.listenTodirectRingMenuCommands = true;
        BuildManager.Instance.mouseHoverBuilding = building;

        if(building.levels[building.currentLevel].meshRenderer != null)
        {
            // No outline is drawn on a hub while crew distribution is active. Walls in barricade
            // mode get a wider 0.1 outline in a different colour; everything else gets a 0.05
            // outline.
            if(!building.isHub || !CrewDistributionSystem.Instance.isActive)
            {
                if(building.isWall)
                {
                    if(UnitSelection.Instance.selectionType == UnitSelection.SelectionType.barricades)
                    {
                        building.levels[building.currentLevel].meshRenderer.material.SetFloat("_ASEOutlineWidth", 0.1f);
                        building.levels[building.currentLevel].meshRenderer.material.SetColor("_ASEOutlineColor", new Color(.7843137f,.1764706f,0.05882353f));
                    }
                    else
                    {
                        building.levels[building.currentLevel].meshRenderer.material.SetFloat("_ASEOutlineWidth", 0.05f);
                        building.levels[building.currentLevel].meshRenderer.material.SetColor("_ASEOutlineColor", new Color(0.627451f,1,0.9215687f));
                    }
                }
                else
                {
                    building.levels[building.currentLevel].meshRenderer.material.SetFloat("_ASEOutlineWidth", 0.05f);
                    building.levels[building.currentLevel].meshRenderer.material.SetColor("_ASEOutlineColor", new Color(0.627451f,1,0.9215687f));
                }
            }
            
        }

        bool radius = showRadius;

        if(building.isBuilded && !building.ringMenuOpen)
        {
            MasterAudio.PlaySoundAndForget("buttonOver02");

            // The range radius is suppressed while the buildings menu is open.
            if(radius && UIManager.Instance.buildingsMenuOpen)
                radius = false;

            UIManager.Instance.ShowBuildingInfo(radius,building,transform);

            // Hover HUD: landers show health, crew and energy; crewed buildings show health and
            // crew; all others show health only.
            if(!building.isHub && !building.isRepairing && !building.isUpgrading)
            {
                if(building.isLander)
                {
                    building.buildingHUD.SetHUD(true,true,building.isLander,false);
                }
                else if(building.currentCrewCount > 0)
                {
                    building.buildingHUD.SetHUD(true,true,false,false);
                }
                else
                {
                    building.buildingHUD.SetHUD(true,false,false,false);
                }
            }
            if(building.isHub && !CrewDistributionSystem.Instance.isActive)
            {
                EventManager.instance.Raise(new ShowHubGridEvent(building.instanceIDINT,true));
            }
        }        
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        BuildManager.Instance.listenTodirectRingMenuCommands = false;

        if(!UIManager.Instance.buildingsMenuOpen)
            UIManager.Instance.HideBuildingInfo();

        // On exit, a damaged building keeps its health bar and an undamaged one is cleared.
        // Nothing changes while its ring menu is open.
        if(building.buildingHUD != null && !building.ringMenuOpen)
        {
            if(building.GetFloat("_Health") < building.GetOriginalFloat("_Health"))
            {
                building.buildingHUD.SetHUD(true,false,false,false);
            }
            else
            {
                building.buildingHUD.SetHUD(false,false,false,false);
            }
        }

        // The outline is removed unless this building is the selected one and a ring menu is open.
        if(UIManager.Instance.selectedScript != building || UIManager.Instance.currentOpenRingMenu == null)
        {
            if(building.levels[building.currentLevel].meshRenderer != null)
            {
                building.levels[building.currentLevel].meshRenderer.material.SetFloat("_ASEOutlineWidth", 0f);
            }
        }

        if(building.isHub)
        {
            EventManager.instance.Raise(new ShowHubGridEvent(building.instanceIDINT,false));
        }
    }

    private void ShowHUBInfo(SetHUDAvailableEnergy _event)
    {
        if(building.isHub)
        {
            EventManager.instance.Raise(new ShowHubGridEvent(building.instanceIDINT,true));
        }
    }

    private void HideHUBInfo(SetHUDRequiredCrew _event)
    {
        // building is assigned only in Start, which runs after OnEnable has already subscribed
        // this handler.
        if(building == null)
            return;

        if(building.isHub)
        {
            EventManager.instance.Raise(new ShowHubGridEvent(building.instanceIDINT,false));
        }
    }
}
