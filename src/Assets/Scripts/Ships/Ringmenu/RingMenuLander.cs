/*
 * Manages the lander's ring menu, whose three crew buttons order reinforcements of tiers 1 to 3.
 * CheckCrewButtons runs on opening and on every UpdateValues; it sets each button to locked,
 * frozen, active or deactive from tech availability, credits and whether a reinforcement is
 * already active, and keeps the ring info in step with the hovered button. UpdateValues also fills
 * the crew or shield card and shows perk icons only beside active crew buttons. OnOpenRingComplete
 * shows a reinforcement timer when none is ready, and UpdateValues hides it once the main building
 * reports reinforcementReady.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

public class RingMenuLander : RingMenu
{
    public RectTransform ringMenu;
    public UIButton btnCrew1;
    public UIButton btnCrew2;
    public UIButton btnCrew3;
    public Sprite[] spCrewTimer;

    /// <summary>
    /// Hover flags for the crew buttons; CheckCrewButtons reads them to keep the ring info in step
    /// when a hovered button changes between active and deactive.
    /// </summary>
    public bool isOverButtonCrew1;
    public bool isOverButtonCrew2;
    public bool isOverButtonCrew3;

    public GameObject perkCheapSupportIcon1;
    public GameObject perkCheapSupportIcon2;
    public GameObject perkCheapSupportIcon3;
    public GameObject perkReinforcementIcon1;
    public GameObject perkReinforcementIcon2;
    public GameObject perkReinforcementIcon3;

    public GameObject hubTree1;
    public GameObject hubTree2;

    public RectTransform btnHub;
    public GameObject btnWall;

    /// <summary>
    /// Set by OnOpenRingComplete when a reinforcement timer is shown, so UpdateValues hides that
    /// timer once, when reinforcementReady becomes true.
    /// </summary>
    private bool listenToReinforcementIncoming = false;
    /// <summary>
    /// Looked up on the first skirmish opening and reused after that.
    /// </summary>
    private SkirmishSettings skirmishSettings;

    public override void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        base.OpenRing(ringMenu, _building, _bldHit, _target);

        EventManager.instance.Raise(new CheckAvailableBuildings());

        CheckCrewButtons();
        if (LevelName.Instance.skirmishMode)
        {
            if (skirmishSettings == null)
            {
                skirmishSettings = FindObjectOfType<ProceduralWaveGenerator>().skirmishSettings;
            }

            // Outbreak mode shows the second hub tree and the wall button and moves the hub button
            // 30 units left; other skirmish modes restore x 0 and hide the wall button.
            if (skirmishSettings.gameMode == SkirmishSettings.GameMode.outbreak)
            {
                hubTree1.SetActive(false);
                hubTree2.SetActive(true);
                btnWall.SetActive(true);
                btnHub.anchoredPosition3D = new Vector3(-30, 46, 0);

            }
            else
            {
                hubTree1.SetActive(true);
                hubTree2.SetActive(false);
                btnWall.SetActive(false);
                btnHub.anchoredPosition3D = new Vector3(0, 46, 0);
            }
        }
    }

    public override void CloseRing(bool _deactivate)
    {
        base.CloseRing(_deactivate);
    }

    public override void UpdateValues()
    {
        // Buttons are rechecked on every update, so changes in credits or in reinforcement state
        // show at once.
        CheckCrewButtons();

        // Runs after CheckCrewButtons, so while crew is on board the crew card stays active even
        // if a hovered crew button was just set deactive.
        if (building.currentCrewCount > 0 && selectedButton == SelectedButton.crew)
        {
            SetRingInfoActive();
        }

        switch (selectedButton)
        {
            case SelectedButton.crew:
                txtValue.text = building.currentCrewCount.ToString();
                break;

            case SelectedButton.shield:
                float tmpHealth = building.GetFloat("_ShieldHealth");
                float originalHealth = building.GetOriginalFloat("_ShieldHealth");
                int costs = (int)building.GetFloat("_ShieldCosts");
                string buttonTranslation = LocalizationManager.GetTranslation("Ringmenu/RMSHIELD");
                // Shield health is shown as a rounded-up percentage: 45 of 60 gives 75%.
                string translation = buttonTranslation + " " + Mathf.CeilToInt((tmpHealth * 100) / originalHealth).ToString() + "%";
                txtTitle.text = translation;
                // The cost text is rewritten only while the shield is damaged; at full health it
                // keeps its previous content.
                if (tmpHealth < originalHealth)
                    txtValue.text = "-" + building.GetShieldRepairCosts();

                // Each call raises a SubtractResourcesEvent: the repair cost while the shield is
                // up and damaged, or _ShieldCosts while it is down; an undamaged active shield
                // raises nothing.
                if (building.buildingHit.isShieldActive)
                {
                    if (tmpHealth < originalHealth)
                        EventManager.instance.Raise(new SubtractResourcesEvent(building.GetShieldRepairCosts()));
                }
                else
                {
                    EventManager.instance.Raise(new SubtractResourcesEvent(costs));
                }

                break;
        }

        if ((listenToReinforcementIncoming) && (UIManager.Instance.mainBldScript.reinforcementReady))
        {
            listenToReinforcementIncoming = false;
            HideDefaultReinforcementIncoming();
        }

        bool crew1ReadyToReinforce;
        bool crew2ReadyToReinforce;
        bool crew3ReadyToReinforce;

        // A crew button counts as ready only in the Active state; a locked, frozen or deactive
        // button hides both perk icons beside it.
        if (btnCrew1.buttonState == UIButton.ButtonStates.Active)
        {
            crew1ReadyToReinforce = true;
        }
        else
        {
            crew1ReadyToReinforce = false;
        }

        if (btnCrew2.buttonState == UIButton.ButtonStates.Active)
        {
            crew2ReadyToReinforce = true;
        }
        else
        {
            crew2ReadyToReinforce = false;
        }

        if (btnCrew3.buttonState == UIButton.ButtonStates.Active)
        {
            crew3ReadyToReinforce = true;
        }
        else
        {
            crew3ReadyToReinforce = false;
        }

        float cheapSupport = PerksManager.Instance.GetValue("CHEAPSUPPORT", string.Empty);

        // A perk value above -1 shows the icon next to every ready crew button; otherwise all
        // three icons are hidden.
        if (cheapSupport > -1)
        {
            perkCheapSupportIcon1.SetActive(crew1ReadyToReinforce);
            perkCheapSupportIcon2.SetActive(crew2ReadyToReinforce);
            perkCheapSupportIcon3.SetActive(crew3ReadyToReinforce);
        }
        else
        {
            perkCheapSupportIcon1.SetActive(false);
            perkCheapSupportIcon2.SetActive(false);
            perkCheapSupportIcon3.SetActive(false);
        }

        float reinforcement = PerksManager.Instance.GetValue("REINFORCEMENT", "_StartCrew");

        if (reinforcement > -1)
        {
            perkReinforcementIcon1.SetActive(crew1ReadyToReinforce);
            perkReinforcementIcon2.SetActive(crew2ReadyToReinforce);
            perkReinforcementIcon3.SetActive(crew3ReadyToReinforce);
        }
        else
        {
            perkReinforcementIcon1.SetActive(false);
            perkReinforcementIcon2.SetActive(false);
            perkReinforcementIcon3.SetActive(false);
        }
    }

    public override void OnOpenRingComplete()
    {
        if (!UIManager.Instance.mainBldScript.reinforcementReady)
        {
            listenToReinforcementIncoming = true;
            // reinforcementIncome is used one-based: 3 selects spCrewTimer[2], so it must lie
            // between 1 and the array length.
            ShowDefaultReinforcementIncoming(UIManager.Instance.mainBldScript.reinforcementIncome - 1);
            progressIcon.sprite = spCrewTimer[UIManager.Instance.mainBldScript.reinforcementIncome - 1];
        }
    }

    void CheckCrewButtons()
    {
        // While no reinforcement is active, each tier is locked unless its _TechAvailable equals
        // 1; an available tier is active when its cost is at most the current credits, and
        // deactive otherwise.
        if (!UIManager.Instance.reinforcementActive)
        {
            // The cost is read from the main building: with 300 credits, a cost of 300 makes the
            // button active and a cost of 301 makes it deactive.
            float crew1Costs = UIManager.Instance.mainBld.GetFloat("_ReinforcementCosts_1");
            if (DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", "REINFORCEMENT_1", "_TechAvailable") == 1)
            {
                if (crew1Costs <= ResourcesManager.Instance.prop.credits)
                {
                    btnCrew1.SetActive();
                    if (isOverButtonCrew1)
                    {
                        SetRingInfoActive();
                    }
                }
                else
                {
                    btnCrew1.SetDeactive();
                    if (isOverButtonCrew1)
                    {
                        SetRingInfoDeactive();
                    }
                }
            }
            else
            {
                btnCrew1.SetLocked();
            }

            float crew2Costs = UIManager.Instance.mainBld.GetFloat("_ReinforcementCosts_2");
            if (DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", "REINFORCEMENT_2", "_TechAvailable") == 1)
            {
                if (crew2Costs <= ResourcesManager.Instance.prop.credits)
                {
                    btnCrew2.SetActive();
                    if (isOverButtonCrew2)
                    {
                        SetRingInfoActive();
                    }
                }
                else
                {
                    btnCrew2.SetDeactive();
                    if (isOverButtonCrew2)
                    {
                        SetRingInfoDeactive();
                    }
                }
            }
            else
            {
                btnCrew2.SetLocked();
            }

            float crew3Costs = UIManager.Instance.mainBld.GetFloat("_ReinforcementCosts_3");
            if (DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", "REINFORCEMENT_3", "_TechAvailable") == 1)
            {
                if (crew3Costs <= ResourcesManager.Instance.prop.credits)
                {
                    btnCrew3.SetActive();
                    if (isOverButtonCrew3)
                    {
                        SetRingInfoActive();
                    }
                }
                else
                {
                    btnCrew3.SetDeactive();
                    if (isOverButtonCrew3)
                    {
                        SetRingInfoDeactive();
                    }
                }
            }
            else
            {
                btnCrew3.SetLocked();
            }
        }
        else
        {
            // While a reinforcement is active, credits are ignored: available tiers are frozen and
            // unavailable ones are locked.
            float crew1Avail = DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", "REINFORCEMENT_1", "_TechAvailable");
            float crew2Avail = DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", "REINFORCEMENT_2", "_TechAvailable");
            float crew3Avail = DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", "REINFORCEMENT_3", "_TechAvailable");

            
            if (crew1Avail == 1)
            {
                btnCrew1.SetFreezed();
            }
            else
            {
                btnCrew1.SetLocked();
            }
            if (crew2Avail == 1)
            {
                btnCrew2.SetFreezed();
            }
            else
            {
                btnCrew2.SetLocked();
            }
            if (crew3Avail == 1)
            {
                btnCrew3.SetFreezed();
            }
            else
            {
                btnCrew3.SetLocked();
            }
        }
    }
}
