/*
 * Shows health, shield, crew, energy and mass readouts that float above one building. Setup sizes
 * the health bar once, using one size for ordinary buildings and a smaller one for walls. SetHUD
 * chooses which panels are visible and stores that choice in the show flags and HUDenabled;
 * pointer handlers call it directly, and global HUD events call it through the private handlers.
 * LateUpdate then reads those flags on a throttled tick, pins the HUD to the screen point above
 * the building's collider, resizes the bars and refreshes the texts from the building's live
 * values. PlaySpecialUpgradeInstall uses a separate coroutine that keeps the HUD following the
 * building for two seconds while an animation plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingHUD : MonoBehaviour
{
    public Building building;
    public RectTransform rtHUD;
    public RectTransform rtHealthbarParent;
    public RectTransform rtHealthbar;
    public RectTransform rtBackground;
    public RectTransform rtRedBar;
    public RectTransform rtShieldbar;
    public RectTransform noCrewInfoRT;
    public RectTransform rtUpgradeBar;
    public RectTransform rtCrewHealthBar;
    public GameObject shield;
    public GameObject healthbar;
    public GameObject crewInfo;
    public GameObject crewHealth;
    public GameObject noCrewInfo;
    public GameObject energyInfo;
    public GameObject massInfo;
    public GameObject specialUpgradeInstall;
    public Animation specialUpgradeInstallAnimation;
    public RectTransform massInfoRT;
    public RectTransform energyInfoRT;
    public RectTransform crewInfoRT;

    public Text crewTxt;
    public Text energyTxt;
    public Text massTxt;

    public Image crewBG;
    public Image crewIcon;

    public Image lvlGfx;
    public Image lvlGfxBG;
    public Sprite lvl1;
    public Sprite lvl2;
    public Sprite lvl3;

    public Sprite spCrewBGBlue;
    public Sprite spCrewBGRed;
    public Sprite spCrewBGGrey;
    public Sprite spCrewIconBlue;
    public Sprite spCrewIconRed;
    public Sprite spCrewIconGrey;
    public Sprite spCrewSingleBGRed;
    public Sprite spCrewSingleBGBlue;
    public Image healthIcon;

    public Image energyBG;
    public Image energyIcon;
    public Sprite spEnergyBlue;
    public Sprite spEnergyGrey;

    public Image massBG;
    public Image massIcon;
    public Sprite spMassBGBlue;
    public Sprite spMassBGGrey;
    public Sprite spMassIconGrey;
    public Sprite spMassIconBlue;

    public Color colBlue;
    public Color colRed;
    public Color colGrey;

    /// <summary>
    /// Last computed health bar width: bldHealthbarWidth scaled by the building's
    /// current-to-original health ratio.
    /// </summary>
    private float currentWidth;
    private float currentShieldWidth;
    /// <summary>
    /// Full-health bar width for ordinary buildings; Setup replaces it with barricadeHealthbarWidth
    /// for walls.
    /// </summary>
    private float bldHealthbarWidth = 84;
    /// <summary>
    /// Shield bar width at full shield; unlike the health bar, Setup never changes it.
    /// </summary>
    private float bldShieldbarWidth = 66;
    private float barricadeHealthbarWidth = 21;
    private float barricadeHealthbarHeight = 4;
    public bool showEnergyInfo;
    public bool showCrewInfo;
    public bool showMassInfo;
    private float crewbarWidth = 40;
    private float crewbarHeight = 8;
    private float barHeight = 8;
    private float upgradebarHeight = 4;
    /// <summary>
    /// Set only by SetHUD for buildings that are neither hub nor lander; LateUpdate draws the crew
    /// rank and crew health bars only while it is true.
    /// </summary>
    private bool showCrewHealth;
    /// <summary>
    /// While false, each LateUpdate tick hides the health, crew, energy and mass panels and does
    /// nothing else.
    /// </summary>
    public bool HUDenabled;
    /// <summary>
    /// Collider of the current level's first object; its bounds decide where the HUD is anchored.
    /// Only SetHUD and WaitSpecialUpgradeIE refresh it.
    /// </summary>
    private Collider buildingCollider;
    /// <summary>
    /// Minimum number of seconds between LateUpdate refreshes; 0.02 allows about 50 refreshes per
    /// second.
    /// </summary>
    private float updateTick = 0.02f;
    /// <summary>
    /// Time of the last refresh. Setting it to 0 makes the next LateUpdate refresh at once.
    /// </summary>
    private float currentUpdateTime;

    /// <summary>
    /// Subscribes to the global HUD events while the component is enabled; OnDisable removes the
    /// same seven handlers.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddListener<SetHUDEvent>(SetHUDEvent);
        EventManager.instance.AddListener<SetHUDAvailableCrew>(SetHUDAvailableCrewEvent);
        EventManager.instance.AddListener<SetHUDPossibleCrew>(SetHUDPossibleCrewEvent);
        EventManager.instance.AddListener<SetHUDAvailableEnergy>(SetHUDAvailableEnergy);
        EventManager.instance.AddListener<SetHUDRequiredCrew>(SetHUDRequiredCrewEvent);
        EventManager.instance.AddListener<SetHUDAvailableMass>(SetHUDAvailableMassEvent);
        EventManager.instance.AddListener<SetHUDAllCrew>(SetHUDAllCrewEvent);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<SetHUDEvent>(SetHUDEvent);
        EventManager.instance.RemoveListener<SetHUDAvailableCrew>(SetHUDAvailableCrewEvent);
        EventManager.instance.RemoveListener<SetHUDPossibleCrew>(SetHUDPossibleCrewEvent);
        EventManager.instance.RemoveListener<SetHUDAvailableEnergy>(SetHUDAvailableEnergy);
        EventManager.instance.RemoveListener<SetHUDRequiredCrew>(SetHUDRequiredCrewEvent);
        EventManager.instance.RemoveListener<SetHUDAvailableMass>(SetHUDAvailableMassEvent);
        EventManager.instance.RemoveListener<SetHUDAllCrew>(SetHUDAllCrewEvent);
    }

    /// <summary>
    /// Must run before SetHUD or LateUpdate, because both read building. Ordinary buildings get an
    /// 84x8 bar inside an 88x12 background, with the health icon shown. Walls get a 21x4 bar inside
    /// a 25x8 background, no icon, and the bar parent is shifted to the side and down.
    /// </summary>
    public void Setup(Building _building)
    {
        building = _building;

        if(!building.isWall)
        {
            bldHealthbarWidth = 84;
            barHeight = 8;
            rtBackground.sizeDelta = new Vector2(88,12);            
            rtRedBar.sizeDelta = new Vector2(84,8);
            rtHealthbar.sizeDelta = new Vector2(84,8);
            rtHealthbarParent.anchoredPosition3D = new Vector3(-4,0,0);
            healthIcon.gameObject.SetActive(true);
        }
        else
        {
            bldHealthbarWidth = barricadeHealthbarWidth;
            barHeight = barricadeHealthbarHeight;
            rtBackground.sizeDelta = new Vector2(25,8);
            rtRedBar.sizeDelta = new Vector2(bldHealthbarWidth,barHeight);
            rtHealthbar.sizeDelta = new Vector2(bldHealthbarWidth,barHeight);
            healthIcon.gameObject.SetActive(false);
            rtHealthbarParent.anchoredPosition3D = new Vector3(20,-15,0);
        }
    }

    public void SetHUD(bool _healthbar, bool _crew, bool _energy, bool _mass)
    {
        // A damaged building shows its health bar even if the caller asked for it hidden. This
        // does not apply when the building is destroyed, is a hub, is upgrading or repairing, or
        // has its ring menu open.
        if(!building.buildingHit.isDestroyed && !building.isHub && building.GetFloat("_Health") < building.GetOriginalFloat("_Health") && !building.isUpgrading && !building.isRepairing && !building.ringMenuOpen)
        {
            _healthbar = true;
        }
        // Hubs never show a health bar, whatever the caller requested.
        if(building.isHub)
        {
            _healthbar = false;
        }

        // While repairing or upgrading, all four panels are forced off, so HUDenabled ends up
        // false below.
        if(building.isRepairing || building.isUpgrading)
        {
            _healthbar = false;
            _crew = false;
            _energy = false;
            _mass = false;
        }

        if(building != null)
            buildingCollider = building.levels[building.currentLevel].go[0].GetComponent<Collider>();
        else
            return;

        float shieldHealth = 0;

        // The shield value is read only while the shield is active; otherwise it stays 0 and the
        // shield bar stays hidden.
        if(building.buildingHit.isShieldActive)
        {
            shieldHealth = building.GetFloat("_ShieldHealth");
        }
        
        // When the shield bar is visible, the mass and crew panels move from 27 to 50 and the
        // energy panel from 55 to 80 so they sit above it.
        if(_healthbar && shieldHealth > 0 && building.buildingHit.isShieldActive)
        {
            shield.gameObject.SetActive(true);
            massInfoRT.anchoredPosition3D = new Vector3(0,50,0);
            energyInfoRT.anchoredPosition3D = new Vector3(0,80,0);
            crewInfoRT.anchoredPosition3D = new Vector3(0,50,0);
        }
        else
        {
            shield.gameObject.SetActive(false);
            massInfoRT.anchoredPosition3D = new Vector3(0,27,0);
            energyInfoRT.anchoredPosition3D = new Vector3(0,55,0);
            crewInfoRT.anchoredPosition3D = new Vector3(0,27,0);
        }

        healthbar.gameObject.SetActive(_healthbar);
        // Ordinary buildings show crew as the crew health and rank bars. Hubs and landers show the
        // crew count panel instead.
        if(!building.isHub && !building.isLander)
        {
            showCrewHealth = _crew;
            crewHealth.gameObject.SetActive(_crew);
            crewInfo.gameObject.SetActive(false);
        }
        else
        {
            crewInfo.gameObject.SetActive(_crew);
        }
        energyInfo.gameObject.SetActive(_energy);
        massInfo.gameObject.SetActive(_mass);
        showEnergyInfo = _energy;
        // showCrewInfo is set for every building type. For ordinary buildings, LateUpdate uses it
        // only to turn crewHealth back on while crew are present.
        showCrewInfo = _crew;
        showMassInfo = _mass;

        // The level badge appears only on defence and extractor buildings, and only together with
        // the health bar. Levels 0, 1 and 2 map to the lvl1, lvl2 and lvl3 sprites; any other
        // level keeps the previous sprite.
        if(building.isDefence || building.isExtractor)
        {
            lvlGfxBG.gameObject.SetActive(_healthbar);
            switch(building.currentLevel)
            {
                case 0:
                lvlGfx.sprite = lvl1;
                break;
                case 1:
                lvlGfx.sprite = lvl2;
                break;
                case 2:
                lvlGfx.sprite = lvl3;
                break;
            }
        }
        else
        {
            lvlGfxBG.gameObject.SetActive(false);
        }

        // Resetting the timer makes the next LateUpdate apply the new layout immediately, without
        // waiting a tick.
        currentUpdateTime = 0;
        HUDenabled = true;

        // If no panel was requested, the HUD is marked disabled so LateUpdate hides everything.
        if(!_healthbar && !_crew && !_energy && !_mass)
            HUDenabled = false;
    }

    /// <summary>
    /// Each event handler ignores events while the building is upgrading, selling or being built,
    /// so a global HUD event cannot override the HUD during those states.
    /// </summary>
    private void SetHUDEvent(SetHUDEvent _event)
    {
        if(building.isUpgrading || building.isSelling || building.isBuilding)
            return;

        SetHUD(_event.showHealthbar,_event.showCrew,_event.showEnergy,_event.showMass);
    }

    /// <summary>
    /// Shows only the crew panel, and only on buildings that currently hold crew.
    /// </summary>
    private void SetHUDAllCrewEvent(SetHUDAllCrew _event)
    {
        if(building.isUpgrading || building.isSelling || building.isBuilding)
            return;

        if(building.currentCrewCount > 0)
        {
            SetHUD(false,true,false,false);
        }
    }

    /// <summary>
    /// Only hubs and landers that hold crew respond, showing just their crew count panel.
    /// </summary>
    private void SetHUDAvailableCrewEvent(SetHUDAvailableCrew _event)
    {
        if(building.isUpgrading || building.isSelling || building.isBuilding)
            return;

        if(building.currentCrewCount > 0)
        {
            if(building.isHub || building.isLander)
            {
                SetHUD(false,true,false,false);
            }
        }
    }

    private void SetHUDPossibleCrewEvent(SetHUDPossibleCrew _event)
    {
    }

    /// <summary>
    /// Clears the HUD in every case except one: an ordinary building that is not an extractor, has
    /// no crew and has none incoming. An empty extractor is cleared, and so is any building that
    /// has crew or has crew incoming.
    /// </summary>
    private void SetHUDRequiredCrewEvent(SetHUDRequiredCrew _event)
    {
        if(building.isUpgrading || building.isSelling || building.isBuilding)
            return;

        if(building.currentCrewCount == 0 && !building.crewIncoming && !building.isHub && !building.isLander)
        {
            if(building.isExtractor)
            {
                SetHUD(false,false,false,false);
            }
        }
        else
        {
            SetHUD(false,false,false,false);
        }
    }

    /// <summary>
    /// Only landers respond, showing just the energy panel.
    /// </summary>
    private void SetHUDAvailableEnergy(SetHUDAvailableEnergy _event)
    {
        if(building.isLander)
        {
            SetHUD(false,false,true,false);
        }
    }

    /// <summary>
    /// Only extractors respond, showing just the mass panel.
    /// </summary>
    private void SetHUDAvailableMassEvent(SetHUDAvailableMass _event)
    {
        if(building.isExtractor)
        {
            SetHUD(false,false,false,true);
        }
    }

    /// <summary>
    /// Runs after all Update calls, so the anchor uses the camera and building positions from this
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if(Time.time > currentUpdateTime + updateTick)
        {
            currentUpdateTime = Time.time;

            if(!HUDenabled)
            {
                healthbar.gameObject.SetActive(false);
                crewInfo.gameObject.SetActive(false);
                energyInfo.gameObject.SetActive(false);
                massInfo.gameObject.SetActive(false);
                return;
            }

            // If the collider has been destroyed, the HUD switches itself off without being
            // positioned. The next tick then hides the panels.
            if(buildingCollider == null)
            {
                HUDenabled = false;
                return;
            }
            // Targets a point one unit above the top centre of the collider's bounds. Its viewport
            // position (0 to 1 on each axis) is used directly as both anchors, with a zero offset,
            // so the HUD sits exactly over that point.
            Vector2 tmpVec = Camera.main.WorldToViewportPoint(new Vector3(buildingCollider.bounds.center.x,buildingCollider.bounds.max.y+1f,buildingCollider.bounds.center.z));
            rtHUD.anchoredPosition3D = new Vector3 (0f, 0f, 0f);
            rtHUD.anchorMax = tmpVec;
            rtHUD.anchorMin = tmpVec;

            float h = building.GetFloat("_ShieldHealth");
            float i = building.GetOriginalFloat("_ShieldHealth");
            // The shield bar is 66 times the current-to-original shield ratio; for example, 30 of
            // 60 gives 33. Negative results are clamped to 0.
            currentShieldWidth = bldShieldbarWidth * h / i;
            if (currentShieldWidth <= 0)
            {
                currentShieldWidth = 0;
                Vector2 tmpVecShield = new Vector2(currentShieldWidth, barHeight);
                rtShieldbar.sizeDelta = tmpVecShield;
            }
            else
            {
                Vector2 tmpVecShield = new Vector2(currentShieldWidth, barHeight);
                rtShieldbar.sizeDelta = tmpVecShield;
            }
            // Same scaling for health: 50 of 100 gives 42 on an ordinary building and 10.5 on a
            // wall. Only the lower bound is clamped.
            currentWidth = bldHealthbarWidth * building.GetFloat("_Health") / building.GetOriginalFloat("_Health");
            if (currentWidth <= 0)
            {
                currentWidth = 0;
            } 
            Vector2 tmpVec2 = new Vector2(currentWidth, barHeight);
            rtHealthbar.sizeDelta = tmpVec2;

            // Only the first ranking entry feeds the crew bars.
            if(showCrewHealth && building.rankingSystem.rankingData.Count > 0)
            {
                // Rank progress is 40 × rankPoints / (upgradePoints × buildingMultiplier), clamped
                // to 0..40. For example, 50 points with 100 upgrade points and multiplier 1 gives
                // 20.
                float pointWidth = crewbarWidth * building.rankingSystem.rankingData[0].rankPoints / (building.rankingSystem.upgradePoints * building.rankingSystem.buildingMultiplier);
                // Crew health bar is 40 × health / maxHealth, clamped to the same 0..40 range.
                float crewHP = crewbarWidth * building.rankingSystem.rankingData[0].health / building.rankingSystem.rankingData[0].maxHealth;

                if (pointWidth <= 0)
                {
                    pointWidth = 0;
                }
                else
                {
                    if (pointWidth >= crewbarWidth)
                    {
                        pointWidth = crewbarWidth;
                    }
                }

                if (crewHP <= 0)
                    crewHP = 0;
                else
                {
                    if (crewHP >= crewbarWidth)
                    {
                        crewHP = crewbarWidth;
                    }
                }

                Vector2 tmpVec3 = new Vector2(pointWidth, upgradebarHeight);
                rtUpgradeBar.sizeDelta = tmpVec3;

                Vector2 tmpVec4 = new Vector2(crewHP, crewbarHeight);
                rtCrewHealthBar.sizeDelta = tmpVec4;
            }

            if(showEnergyInfo)
            {
                // Energy shown is the level's start energy minus the number of hubs built. For
                // example, 3 minus 1 shows 2 in blue; 0 or less is drawn grey. The background
                // reuses the crew background sprites.
                int tmp = LevelManager.Instance.levelProperties.startEnergy - BuildManager.Instance.buildedHubCount;
                energyTxt.text = tmp.ToString();
                if(tmp > 0)
                {
                    energyTxt.color = colBlue;
                    energyIcon.sprite = spEnergyBlue;
                    energyBG.sprite = spCrewBGBlue;
                }
                else
                {
                    energyTxt.color = colGrey;
                    energyIcon.sprite = spEnergyGrey;
                    energyBG.sprite = spCrewBGGrey;
                }
            }
            if(showCrewInfo)
            {
                // For ordinary buildings this only turns the crew bars on when crew are present;
                // it never hides them here.
                if(!building.isHub && !building.isLander)
                {
                    if(building.currentCrewCount > 0)
                    {
                        crewHealth.gameObject.SetActive(true);
                    }
                }

                // Hubs and landers follow the same colour rule: a crew count above 0 is blue, 0 is
                // grey.
                if(building.isHub)
                {
                    crewTxt.text = building.currentCrewCount.ToString();
                    if(building.currentCrewCount > 0)
                    {
                        crewTxt.color = colBlue;
                        crewBG.sprite = spCrewBGBlue;
                        crewIcon.sprite = spCrewIconBlue;
                    }
                    else
                    {
                        crewTxt.color = colGrey;
                        crewBG.sprite = spCrewBGGrey;
                        crewIcon.sprite = spCrewIconGrey;
                    }
                }
                if(building.isLander)
                {
                    crewTxt.text = building.currentCrewCount.ToString();
                    if(building.currentCrewCount > 0)
                    {
                        crewTxt.color = colBlue;
                        crewBG.sprite = spCrewBGBlue;
                        crewIcon.sprite = spCrewIconBlue;
                    }
                    else
                    {
                        crewTxt.color = colGrey;
                        crewBG.sprite = spCrewBGGrey;
                        crewIcon.sprite = spCrewIconGrey;
                    }
                }
            }
            if(showMassInfo)
            {
                if(building.isEnabled)
                {
                    // The turbo perk bonus is added only when GetValue returns more than -1; for
                    // example, production 2 plus bonus 1 shows "3".
                    float turboMassProductionBonus = PerksManager.Instance.GetValue("TURBO","_Mass");
                    float tmp = 0;

                    if(turboMassProductionBonus > -1)
                        tmp = turboMassProductionBonus;

                    float buildingMassProduction = building.GetFloat("_MassProduction");
                    massTxt.text = (buildingMassProduction + tmp).ToString();
                    massTxt.color = colBlue;
                    massBG.sprite = spMassBGBlue;
                    massIcon.sprite = spMassIconBlue;
                }
                else
                {
                    // A disabled building always shows 0 mass in grey.
                    massTxt.text = "0";
                    massTxt.color = colGrey;
                    massBG.sprite = spMassBGGrey;
                    massIcon.sprite = spMassIconGrey;
                }
            }
        }
    }

    /// <summary>
    /// Turns the HUD on and forces an immediate refresh, then starts the two-second install
    /// display.
    /// </summary>
    public void PlaySpecialUpgradeInstall()
    {
        HUDenabled = true;
        currentUpdateTime = 0;
        StartCoroutine(WaitSpecialUpgradeIE());        
    }

    private IEnumerator WaitSpecialUpgradeIE()
    {
        // Re-reads the collider so the anchor follows the current level's object.
        buildingCollider = building.levels[building.currentLevel].go[0].GetComponent<Collider>();
        specialUpgradeInstall.SetActive(true);
        specialUpgradeInstallAnimation.Play();
        float _startTime = Time.time;

        // Re-anchors every frame, without the LateUpdate throttle, for two seconds. Clearing
        // HUDenabled afterwards lets the next LateUpdate tick hide the panels.
        while(Time.time < _startTime + 2)
        {
            Vector2 tmpVec = Camera.main.WorldToViewportPoint(new Vector3(buildingCollider.bounds.center.x,buildingCollider.bounds.max.y+1f,buildingCollider.bounds.center.z));
            rtHUD.anchoredPosition3D = new Vector3 (0f, 0f, 0f);
            rtHUD.anchorMax = tmpVec;
            rtHUD.anchorMin = tmpVec;

            yield return null;
        }

        HUDenabled = false;
    }
}
