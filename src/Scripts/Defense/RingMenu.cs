/*
 * Drives a circular context menu that appears over a selected building. OpenRing stores the
 * building, its BuildingHit and its anchor transform. A coroutine then waits for any running close
 * tween, pins the menu to the building, grows it, and starts ButtonChecker, which re-evaluates
 * every button, bar and ring graphic about every 0.1 s while isOpen stays true. The public Show
 * methods fill a shared info panel with a title, a cost and an icon and record selectedButton,
 * which ButtonChecker reads to keep that panel's colouring in step with current credits. Status
 * panels are remembered in defaultInfoState so HideInfo can bring them back. CloseRing shrinks the
 * menu, and CloseComplete hides every panel, clears isOpen and pushes the building's status icons
 * back to UIManager.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Hover.Common.Util;
using I2.Loc;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Subclasses extend this menu through the virtual OpenRing, CloseRing, UpdateValues,
/// ShowAdditionalInfo, HideAdditionalInfo and OnOpenRingComplete members, which are empty hooks or
/// overridable entry points here.
/// </summary>
public class RingMenu : MonoBehaviour
{
    [Header("Ring Card Manager")]
    public RingCardManager ringCardManager;

    /// <summary>
    /// Records which info view is on screen. ButtonChecker recolours the shared info panel for a
    /// button only when this value matches that button, and HideInfo, ShowValueInfo and
    /// ShowCrewRequestValueInfo reset it to general.
    /// </summary>
    public SelectedButton selectedButton = SelectedButton.general;
    /// <summary>
    /// OpenRingIE points this at the building's offset position and transform, so the menu tracks
    /// the building on screen.
    /// </summary>
    public UIFollowWorldObject followObject;
    [HideInInspector]
    public Building building;
    /// <summary>
    /// Transform passed to OpenRing; its position plus half the building's _Size on x and z becomes
    /// the follow point.
    /// </summary>
    private Transform target;
    [HideInInspector]
    public BuildingHit buildingHit;
    [Header("Ring menu info default")]
    public RectTransform ringInfo;
    public Image ringInfoBg;
    public Text txtValue;
    public Text txtTitle;
    /// <summary>
    /// Background sprite for the info panel when the shown action is affordable;
    /// SetRingInfoDeactive and SetRingInfoGrey use ringInfoDeactive instead.
    /// </summary>
    public Sprite ringInfoActive;
    public Sprite ringInfoDeactive;
    public Image massIcon;
    /// <summary>
    /// Colour scheme for the info panel: colActive for affordable values, colError for the value
    /// and icon when credits are short, colDeactive for greyed titles, and colSpecial for the sell
    /// title when the REFUND perk is present. SetRingInfoActive leaves a colSpecial title
    /// untouched.
    /// </summary>
    public Color colActive;
    public Color colDeactive;
    public Color colError;
    public Color colSpecial;
    public Image valueIcon;
    /// <summary>
    /// Icons put into valueIcon: spMass beside credit costs, spCrew beside crew counts and spEnergy
    /// beside the count of hubs still buildable.
    /// </summary>
    public Sprite spMass;
    public Sprite spCrew;
    public Sprite spEnergy;
    [Header("Ring menu info locked")]
    public RectTransform ringLocked;
    [Header("Ring menu info no crew")]
    public RectTransform ringNoCrew;
    [Header("Ring menu info no energy")]
    public RectTransform ringNoEnergy;
    [Header("Ring menu info all hubs in use")]
    public RectTransform ringHubAllInUse;
    [Header("Ring menu reinforcement")]
    public RectTransform ringReinforcementIncoming;
    /// <summary>
    /// One fill image shared by the reinforcement, research and production panels. Each Show method
    /// kills its own tween id before it starts a new linear fill toward 1.
    /// </summary>
    public Image progressBar;
    public Image progressIcon;
    [Header("Ring menu crew ont the way")]
    public RectTransform ringCrewOnTheWay;
    [Header("Ring menu Hub capacity full")]
    public RectTransform ringCapacityFull;
    [Header("Ring menu Hub not enough energy")]
    public RectTransform ringHubNotEnoughEnergy;
    [Header("Ring menu no more res fields available")]
    public RectTransform ringNoResourcefieldsAvailable;
    [Header("Ring menu only build once")]
    public RectTransform ringOnlyOnce;
    [Header("Ring menu tech researching")]
    public RectTransform ringResearching;
    public Image ringResearchingSprite;
    public Text txtResearch1;
    public Text txtResearch2;
    [Header("Ring menu Perk Info icons")]
    public GameObject perkUpgradeIcon;
    public GameObject perkRepairIcon;
    public GameObject perkSellIcon;
    [Header("Ring menu health")]
    public GameObject healthbar;
    /// <summary>
    /// Its width is set each pass to 84 times the health fraction, so full health gives 84 and zero
    /// or less gives 0.
    /// </summary>
    public RectTransform rtHealthbar;
    [Header("Ring menu shield bar")]
    public GameObject shieldbar;
    /// <summary>
    /// Its width is set to 66 times the shield fraction, clamped at 0.
    /// </summary>
    public RectTransform rtShieldbar;
    [Space]
    public Image gfxRing;
    public Sprite spRing0;
    public Sprite spRing1;
    public Sprite spRing2Corner;
    public Sprite spRing2;
    public Sprite spRing3;
    public Sprite spRing4;
    [Space]
    public UIButton btnCrewTool;
    public UIButton btnCrewRequest;

    public UIButton btnSell;
    public UIButton btnRepair;
    public UIButton btnUpgrade;

    public UIButton btnHubConstruction;

    public UIButton btnShield;
    public UIButton btnInfirmary;

    public UIButton btnSpecialUpgrade;
    public UIButton btnRepairDrone;

    public GameObject specialUpgradeTree;

    /// <summary>
    /// When set, OpenComplete asks UIManager to show building info for UIManager.selectedScript
    /// once the open tween ends.
    /// </summary>
    public bool showRadius;

    /// <summary>
    /// Menu rect received in OpenRing. It is tweened between 50x50 and 240x240 and is the parent
    /// for every info and status panel. If it is still null, CloseRing only clears isOpen.
    /// </summary>
    private RectTransform ringMenuRect;

    /// <summary>
    /// Indexed by building.currentLevel when an upgrade is possible, so each array needs an entry
    /// for every level below the last upgradable one.
    /// </summary>
    public Sprite[] spUpgradeNormal;
    public Sprite[] spUpgradeDeactive;
    public Sprite[] spUpgradeOver;

    private RingMenu lastRingMenu;

    /// <summary>
    /// Controls the ButtonChecker loop and the wait in OpenRingIE. It is set just before the
    /// checker starts and cleared in CloseComplete, or directly in CloseRing when no rect exists.
    /// </summary>
    public bool isOpen;
    private bool reOpen;
    /// <summary>
    /// Time.time after which the next checker pass may run; ButtonChecker sets it to 0 on start so
    /// the first pass runs at once.
    /// </summary>
    private float nextCheck;
    private float checkInterval = 0.1f;

    /// <summary>
    /// Costs refreshed by ButtonChecker and read by the Show methods. upgradePrice already includes
    /// repairCosts, and OpenRing zeroes only upgradePrice and repairCosts.
    /// </summary>
    public int upgradePrice = 0;
    public int repairCosts = 0;
    public int sellPrice = 0;
    public int shieldPrice = 0;

    public float reinforcementCountdown;

    /// <summary>
    /// Cost last passed to ShowValueInfo. UpdateValueInfo compares it with credits on every checker
    /// pass. Its starting value of 0 counts as affordable.
    /// </summary>
    private float value = 0;
	
	/// <summary>
	/// Status panel to restore when HideInfo runs. The Show...Default methods set it and their Hide
	/// counterparts return it to none.
	/// </summary>
	private DefaultInfoState defaultInfoState = DefaultInfoState.none;
	
	/// <summary>
	/// Status panel kinds. reinforcementIncoming, isProducing and onlyOnce make HideInfo clear all
	/// panels rather than re-show one.
	/// </summary>
	private enum DefaultInfoState{
		none,
		noCrew,
		noEnergy,
		reinforcementIncoming,
		crewOnTheWay,
		hubCapacityFull,
		noResourcefieldsAvailable,
		researching,
		isProducing,
		onlyOnce
	}

    /// <summary>
    /// Values written to selectedButton by the Show methods. general means no button-specific
    /// recolouring happens in ButtonChecker.
    /// </summary>
    public enum SelectedButton
    {
        sell,
        repair,
        upgrade,
        generatorBuild,
        crew,
        general,
        shield,
        infirmary
    }
    /// <summary>
    /// Stores the building, hit, target and rect and resets defaultInfoState, upgradePrice and
    /// repairCosts. It plays the open sound and hands the rest to OpenRingIE. sellPrice and
    /// shieldPrice keep their old values until the first checker pass recomputes them.
    /// </summary>
    public virtual void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
		defaultInfoState = DefaultInfoState.none;
        building = _building;
        target = _target;
        buildingHit = _bldHit;
        ringMenuRect = _ringMenu;
        upgradePrice = 0;
        repairCosts = 0;
        MasterAudio.PlaySoundAndForget("ringmenuOpen"); 


        Timing.RunCoroutine(OpenRingIE(_ringMenu, _building, _bldHit, _target));
    }

    IEnumerator<float> OpenRingIE(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        // If a close tween is still running when opening begins, this waits frame by frame until
        // CloseComplete clears isOpen at the end of that tween. Without the wait, the shrink
        // callback would hide panels and clear isOpen after the new open had started.
        if (DOTween.IsTweening("ringMenuTweenClose"))
        {
            while (isOpen)
            {
                yield return 0f;
            }
        }
        // Example: _Size 2 with the target at (10, 0, 4) gives a follow point of (11, 0, 5), half
        // the size along x and z.
        float _targetSize = building.GetFloat("_Size");
        Vector3 _targetPos;
        _targetPos = new Vector3(target.transform.position.x + _targetSize / 2, target.transform.position.y, target.transform.position.z + _targetSize / 2);
        followObject.target = _targetPos;
        followObject.targetGO = target;

        // isOpen must be true before ButtonChecker starts, because its while loop would otherwise
        // exit on its first test. CancelWith ties the checker to this GameObject.
        isOpen = true;
        Timing.RunCoroutine(ButtonChecker().CancelWith(gameObject));

        Sequence _seq = DOTween.Sequence();
        // Grows the menu from its closed 50x50 to 240x240 over 0.2 s, then calls OpenComplete.
        _seq.Append(ringMenuRect.DOSizeDelta(new Vector2(240, 240), 0.2f, false));
        _seq.AppendCallback(() =>
        {
            OpenComplete();
        });
        // SetUpdate(true) runs the tween independent of Time.timeScale, so the menu still opens
        // while the game is paused.
        _seq.SetUpdate(true);
        _seq.SetEase(Ease.OutQuad);
        _seq.SetId("ringMenuTweenOpen");
        _seq.Play();

    }

    /// <summary>
    /// Runs when the open tween ends: optionally shows building info, records this menu in
    /// lastRingMenu and calls the OnOpenRingComplete hook.
    /// </summary>
    void OpenComplete()
    {
        if (showRadius)
        {
            UIManager.Instance.ShowBuildingInfo(true, UIManager.Instance.selectedScript, building.transform);
        }
        lastRingMenu = this;

        OnOpenRingComplete();
    }

    /// <summary>
    /// With _deactivate true, it plays the close sound, tweens the rect to 50x50 on unscaled time
    /// under the id OpenRingIE waits on, then disables the GameObject in CloseComplete. With false,
    /// it snaps to 50x50 and finishes at once while the object stays active; ButtonChecker uses
    /// this path when the building's health reaches zero.
    /// </summary>
    public virtual void CloseRing(bool _deactivate)
    {
		if (ringMenuRect != null)
        {
            UIManager.Instance.HideBuildingInfo();
            if (_deactivate)
            {
                MasterAudio.PlaySoundAndForget("ringmenuClose");
                Sequence _seq = DOTween.Sequence();
                _seq.Append(ringMenuRect.DOSizeDelta(new Vector2(50, 50), 0.2f, false)); ;
                _seq.AppendCallback(() =>
                {
                    CloseComplete(_deactivate);
                });
                _seq.SetUpdate(true);
                _seq.SetEase(Ease.InOutQuad);
                _seq.SetId("ringMenuTweenClose");
                _seq.Play();
            }
            else
            {
                ringMenuRect.sizeDelta = new Vector2(50, 50);
                CloseComplete(_deactivate);
            }
        }
        else
        {
            isOpen = false;
        }
        
    }

    /// <summary>
    /// Final close step. It hides every panel, clears isOpen, then rebuilds the building's HUD and
    /// status icons from its current flags.
    /// </summary>
    void CloseComplete(bool _deactivate)
    {
        HideInfoCompletely();
        isOpen = false;
        if (_deactivate)
        {
            gameObject.SetActive(false);
        }

        bool crewIsAvailable = false;
        bool showHealth = false;
        bool noEnergy = false;

        // True only for a building with zero crew that is not a lander, hub, selling, awaiting
        // crew, upgrading or repairing. The else-if below then shows the noCrew icon unless the
        // building is selling or a wall.
        if (building.currentCrewCount == 0 && 
            !building.isLander && 
            !building.isHub && 
            !building.isSelling && 
            !building.crewIncoming &&
            !building.isUpgrading &&
            !building.isRepairing)
        {
            crewIsAvailable = true;
        }
        // Health is shown on the HUD whenever current health differs from its original value,
        // except for hubs or buildings that are repairing or selling.
        if (building.GetFloat("_Health") != building.GetOriginalFloat("_Health") && 
            !building.isHub && 
            !building.isRepairing && 
            !building.isSelling)
        {
            showHealth = true;
        }
        // A non-hub building without a connected hub is flagged, and the noEnergy icon below
        // follows unless it is a lander, selling or a wall.
        if (!building.isHub && building.connectedHub == null)
        {
            noEnergy = true;
        }
        if (building.buildingHUD != null)
        {
            building.buildingHUD.SetHUD(showHealth, false, false, false);
        }

        // Buildings failing the idle-without-crew test get research icons instead: a tech centre
        // or uplink that is researching, or an armory.
        if (!crewIsAvailable)
        {
            if (building.isTechcenter && TechManager2.Instance.isResearching)
            {
                UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.research, TechManager2.Instance.researchTime);
            }
            if (building.isUplink && UplinkManager.Instance.isResearching)
            {
                UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.uplinkResearch, UplinkManager.Instance.researchTime);
            }
            if (building.isArmory)
            {
                // Walks the whole superweapon queue and sets an icon on each researching entry's
                // own building. Entries may belong to buildings other than this one.
                for (int i = 0; i < SuperweaponManager.Instance.researchQueue.Count; i++)
                {
                    if (SuperweaponManager.Instance.researchQueue[i].isResearching)
                    {
                        UIManager.Instance.SetInfoIcon(
                            SuperweaponManager.Instance.researchQueue[i].building,
                            UIBuildingInfoIcons.CurrentStatus.researchSuperweapon,
                            SuperweaponManager.Instance.researchQueue[i].researchTime
                            );
                    }
                }
            }
        }
        else if (!building.isSelling && !building.isWall)
        {
            UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.noCrew,0f);
        }

        if (!building.isLander)
        {
            if (noEnergy &&
                !building.isSelling &&
                !building.isWall)
            {
                UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.noEnergy, 0f);
            }
        }

        // Landers show the reinforcement icon with the main building's countdown while UIManager
        // reports reinforcements active.
        if (building.isLander && UIManager.Instance.reinforcementActive)
        {
            UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.reinforcement, UIManager.Instance.mainBldScript.reinforcementCountdown);
        }

        // Raises a SubtractResourcesEvent of all zeros, the counterpart of the one
        // ShowInfirmaryInfo raises with the infirmary price.
        building.ringMenuOpen = false;
        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));

    }
    
    /// <summary>
    /// Polling loop that yields every frame but does real work only when Time.time passes
    /// nextCheck. Each pass refreshes prices, sets every button to active, deactive, locked or
    /// freezed, sizes the health and shield bars, and picks the ring sprite. It stops once isOpen
    /// is false or MEC cancels it with the GameObject.
    /// </summary>
    public IEnumerator<float> ButtonChecker()
    {
        nextCheck = 0f;
        while (isOpen)
        {
            if (Time.time > nextCheck)
            {

                // The interval is scaled by timeScale, and Time.time is scaled too. At timeScale 1
                // a pass runs every 0.1 s. At 2, the gap is 0.2 game seconds, still 0.1 real
                // seconds. At 0, nextCheck equals the frozen Time.time, so no pass runs while
                // paused.
                nextCheck = Time.time + checkInterval * Time.timeScale;
                // A destroyed non-hub building closes the menu without animation. The rest of this
                // pass still runs, and the loop ends on its next test because CloseComplete
                // cleared isOpen.
                if (building.GetFloat("_Health") <= 0 && !building.isHub)
                {
                    CloseRing(false);
                }

                // UpdateValues is the subclass hook. UpdateValueInfo recolours the info panel
                // against the stored value before the button checks below, which may recolour it
                // again for the selected button.
                UpdateValues();
                UpdateValueInfo();
                

                // These flags track which ring segments are visible; the sprite chooser at the end
                // of the pass reads them.
                bool showHP = false;
                bool showEnergy = false;
                bool showSell = false;
                bool showUpgrade = false;
                bool showCrew = false;
                bool showShield = false;

                // repair button / health bar
                if (btnRepair != null)
                {
                    // repairCosts must be refreshed before the upgrade block, because upgradePrice
                    // adds it on top of the upgrade cost.
                    repairCosts = building.GetRepairCosts();

                    if (building.GetFloat("_Health") < building.GetOriginalFloat("_Health"))
                    {
                        btnRepair.gameObject.SetActive(true);
                        showHP = true;
                        if (ResourcesManager.Instance.prop.credits >= repairCosts)
                        {
                            btnRepair.SetActive();
                            if (selectedButton == SelectedButton.repair)
                            {
                                SetRingInfoActive();
                            }
                        }
                        else
                        {
                            btnRepair.SetDeactive();
                            if (selectedButton == SelectedButton.repair)
                            {
                                SetRingInfoDeactive();
                            }
                        }
                        // Checked after the active/deactive choice so the lock override wins over
                        // affordability.
                        if (UIManager.Instance.ringMenuLockOverride)
                        {
                            btnRepair.SetLocked();
                        }
                    }
                    else
                    {
                        btnRepair.gameObject.SetActive(false);
                    }

                }

                // Sell Button
                if (btnSell != null)
                {
                    showSell = true;
                    // Kept current for ShowSellInfo. The sell segment counts as visible whenever a
                    // sell button exists, locked or not.
                    sellPrice = building.GetSellPrice(buildingHit);
                    if (UIManager.Instance.ringMenuLockOverride)
                    {
                        btnSell.SetLocked();
                    }
                    else
                    {
                        btnSell.SetActive();
                    }
                }

                // Upgrade button
                if (btnUpgrade != null)
                {
                    // Highest upgradable level index. Three data IDs give 2. Four give 3, reduced
                    // to 2. With four IDs and currentLevel 1, 1 < 2 passes, the level-1 sprites
                    // are used and dataID[2] is checked for tech availability.
                    int _lastLevel = UIManager.Instance.selectedScript.dataID.Length - 1; // total level - 1 / -2 for startlevel 1 ( start must be 1)
                    if(UIManager.Instance.selectedScript.dataID.Length == 4)
                    {
                        _lastLevel--;
                    }
                    // Note that _lastLevel and the availability check use
                    // UIManager.selectedScript, while the level comparison and sprite index use
                    // building.
                    if (building.currentLevel < _lastLevel)
                    {
                        btnUpgrade.setNormalSprite = spUpgradeNormal[building.currentLevel];
                        btnUpgrade.setOverSprite = spUpgradeOver[building.currentLevel];
                        btnUpgrade.setDeactiveSprite = spUpgradeDeactive[building.currentLevel];
                        if (UIManager.Instance.selectedScript.currentLevel + 1 <= _lastLevel)
                        {
                            // Only a _TechAvailable value of exactly 1 makes the upgrade buyable;
                            // any other value locks the button but still counts the segment as
                            // visible.
                            if (DBSystemManager.Instance.ReturnFloatValue("DBTechAvailability", UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_TechAvailable") == 1)
                            {
                                // Example: next-level _UpgradeCosts 300 with repairCosts 50 gives
                                // upgradePrice 350, so a damaged building's upgrade also pays for
                                // its repair.
                                upgradePrice = (int)DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel + 1], "_UpgradeCosts") + repairCosts;
                                btnUpgrade.gameObject.SetActive(true);

                                showUpgrade = true;

                                if (ResourcesManager.Instance.prop.credits >= upgradePrice)
                                {
                                    btnUpgrade.SetActive();
                                    if (selectedButton == SelectedButton.upgrade)
                                    {
                                        SetRingInfoActive();
                                    }
                                }
                                else
                                {
                                    btnUpgrade.SetDeactive();
                                    if (selectedButton == SelectedButton.upgrade)
                                    {
                                        SetRingInfoDeactive();
                                    }
                                }
                            }
                            else
                            {
                                btnUpgrade.SetLocked();
                                showUpgrade = true;
                            }
                        }
                        else
                        {
                            // Reached when selectedScript's next level lies beyond _lastLevel. The
                            // button is freezed and showUpgrade stays false, unlike the max-level
                            // branch below.
                            btnUpgrade.SetFreezed();
                        }
                    }
                    else
                    {
                        // At or past the last level, the button stays visible but freezed and
                        // still counts as an upgrade segment.
                        btnUpgrade.SetFreezed();
                        showUpgrade = true;
                    }
                }

                // uplink always counts as having an upgrade slot
                if (building.isUplink)
                {
                    showUpgrade = true;
                }

                // crew
                if (btnCrewTool != null)
                {
                    // With crew present, the crew tool is active unless a lock override with an ID
                    // other than "CREW" is set. It also hides the no-crew status panel. Without
                    // crew, it stays visible but deactive.
                    if (building.currentCrewCount > 0)
                    {
                        btnCrewTool.gameObject.SetActive(true);
                        if (UIManager.Instance.ringMenuLockOverride && UIManager.Instance.ringMenuLockOverrideID != "CREW")
                        {
                            btnCrewTool.SetLocked();
                        }
                        else
                        {
                            btnCrewTool.SetActive();
                            if (selectedButton == SelectedButton.crew)
                            {
                                ShowCrewInfo(false, true);
                            }
                        }
                        showCrew = true;
                        ringNoCrew.gameObject.SetActive(false);
                    }
                    else
                    {
                        btnCrewTool.gameObject.SetActive(true);
                        btnCrewTool.SetDeactive();
                        showCrew = true;
                    }
                }

                // build hub (energy)       
                if (btnHubConstruction != null)
                {
                    // When the number of built hubs equals the level's startEnergy, no hub is left
                    // to build, so the energy segment is hidden and a selected generator view
                    // turns deactive.
                    if (BuildManager.Instance.buildedHubCount == LevelManager.Instance.levelProperties.startEnergy )
                    {
                        showEnergy = false;
                        if(selectedButton == SelectedButton.generatorBuild)
                        {
                            SetRingInfoDeactive();
                        }
                    }
                    else
                    {
                        showEnergy = true;
                        if (selectedButton == SelectedButton.generatorBuild)
                        {
                            SetRingInfoActive();
                        }
                    }
                }

                // shield
                if (btnShield != null)
                {
                    showShield = true;
                    // A _ShieldLocked value above 0 only locks the button. The remaining logic
                    // runs only for exactly 0, so a negative value leaves the button's state
                    // unchanged.
                    shieldPrice = (int)building.GetFloat("_ShieldCosts");
                    float _locked = building.GetFloat("_ShieldLocked");
                    if (_locked > 0)
                    {
                        btnShield.SetLocked();
                    }
                    if (_locked == 0)
                    {
                        // An active shield offers repair when damaged, priced by
                        // GetShieldRepairCosts; at full health the button is freezed while a
                        // selected shield view stays active.
                        if (building.buildingHit.isShieldActive)
                        {
                            float _hp = building.GetFloat("_ShieldHealth");
                            float _maxHp = building.GetOriginalFloat("_ShieldHealth");
                            if (_hp < _maxHp)
                            {
                                int _repairCosts = building.GetShieldRepairCosts();
                                if (_repairCosts <= ResourcesManager.Instance.prop.credits)
                                {
                                    btnShield.SetActive();
                                    if (selectedButton == SelectedButton.shield)
                                    {
                                        SetRingInfoActive();
                                    }
                                }
                                else
                                {
                                    btnShield.SetDeactive();
                                    if (selectedButton == SelectedButton.shield)
                                    {
                                        SetRingInfoDeactive();
                                    }
                                }
                            }
                            else
                            {
                                if (selectedButton == SelectedButton.shield)
                                {
                                    SetRingInfoActive();
                                }
                                btnShield.SetFreezed();
                            }
                        }
                        else
                        {
                            // An inactive shield can be bought only when affordable and neither
                            // repairing nor busy. Here the lock override still applies last.
                            if (shieldPrice <= ResourcesManager.Instance.prop.credits && !building.buildingHit.shieldIsRepairing && !building.buildingHit.isShieldBusy)
                            {
                                if (selectedButton == SelectedButton.shield)
                                {
                                    SetRingInfoActive();
                                }
                                btnShield.SetActive();
                            }
                            else
                            {
                                if (selectedButton == SelectedButton.shield)
                                {
                                    SetRingInfoDeactive();
                                }
                                btnShield.SetDeactive();
                            }
                            if (UIManager.Instance.ringMenuLockOverride)
                            {
                                btnShield.SetLocked();
                            }
                        }
                    }
                }

                // infirmary
                if (btnInfirmary != null)
                {
                    // The infirmary is buyable only when affordable and neither present nor being
                    // built. If one is present or being built, the button is freezed and a
                    // selected infirmary view switches to the only-once panel. The lock override
                    // is applied last.
                    float _price = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "INFIRMARY", "_BuildCosts");
                    if (_price <= ResourcesManager.Instance.prop.credits && !building.isInfirmary && !building.infirmaryBuilding)
                    {
                        btnInfirmary.SetActive();
                        if (selectedButton == SelectedButton.infirmary)
                        {
                            SetRingInfoActive();
                        }
                    }
                    else if (!building.isInfirmary && !building.infirmaryBuilding)
                    {
                        btnInfirmary.SetDeactive();
                        if (selectedButton == SelectedButton.infirmary)
                        {
                            SetRingInfoDeactive();
                        }
                    }
                    else
                    {
                        btnInfirmary.SetFreezed();
                        if (selectedButton == SelectedButton.infirmary)
                        {
                            ShowOnlyOnce();
                        }
                    }
                    if (UIManager.Instance.ringMenuLockOverride)
                    {
                        btnInfirmary.SetLocked();
                    }
                }


                // special upgrade
                if (btnSpecialUpgrade != null)
                {
                    int _price;

                    // Each of the five sender IDs follows one pattern with its own DBDefence key.
                    // If its upgrade is not installed and the uplink is ready for research, the
                    // button is active or deactive by price. If installed and ready, it is
                    // freezed. Otherwise it is locked. Other IDs leave the button as it was.
                    switch (building.senderID)
                    {
                        // minigun
                        case HitEvent.SenderID.machinegun:
                            {
                                if (!building.isMinigunInstalled && UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    _price = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_BuildCosts");
                                    if (ResourcesManager.Instance.prop.credits >= _price)
                                    {
                                        btnSpecialUpgrade.SetActive();
                                    }
                                    else
                                    {
                                        btnSpecialUpgrade.SetDeactive();
                                    }
                                }
                                else if( UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    btnSpecialUpgrade.SetFreezed();
                                }
                                else
                                {
                                    btnSpecialUpgrade.SetLocked();
                                }
                                break;
                            }

                        // mortar
                        case HitEvent.SenderID.rocket:
                            {
                                if (!building.isMortarInstalled && UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    _price = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_BuildCosts");
                                    if (ResourcesManager.Instance.prop.credits >= _price)
                                    {
                                        btnSpecialUpgrade.SetActive();
                                    }
                                    else
                                    {
                                        btnSpecialUpgrade.SetDeactive();
                                    }
                                }
                                else if (UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    btnSpecialUpgrade.SetFreezed();
                                }
                                else
                                {
                                    btnSpecialUpgrade.SetLocked();
                                }
                                break;
                            }

                        // prisma
                        case HitEvent.SenderID.laser:
                            {
                                if (!building.isPrismaInstalled && UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    _price = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_BuildCosts");
                                    if (ResourcesManager.Instance.prop.credits >= _price)
                                    {
                                        btnSpecialUpgrade.SetActive();
                                    }
                                    else
                                    {
                                        btnSpecialUpgrade.SetDeactive();
                                    }
                                }
                                else if (UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    btnSpecialUpgrade.SetFreezed();
                                }
                                else
                                {
                                    btnSpecialUpgrade.SetLocked();
                                }
                                break;
                            }

                        // teleport
                        case HitEvent.SenderID.tesla:
                            {
                                if (!building.isTeleportInstalled && UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    _price = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "TELEPORT", "_BuildCosts");
                                    if (ResourcesManager.Instance.prop.credits >= _price)
                                    {
                                        btnSpecialUpgrade.SetActive();
                                    }
                                    else
                                    {
                                        btnSpecialUpgrade.SetDeactive();
                                    }
                                }
                                else if (UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    btnSpecialUpgrade.SetFreezed();
                                }
                                else
                                {
                                    btnSpecialUpgrade.SetLocked();
                                }
                                break;
                            }

                        // mines
                        case HitEvent.SenderID.drones:
                            {
                                if (!building.isMinesInstalled && UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    _price = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINES", "_BuildCosts");
                                    if (ResourcesManager.Instance.prop.credits >= _price)
                                    {
                                        btnSpecialUpgrade.SetActive();
                                    }
                                    else
                                    {
                                        btnSpecialUpgrade.SetDeactive();
                                    }
                                }
                                else if (UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                                {
                                    btnSpecialUpgrade.SetFreezed();
                                }
                                else
                                {
                                    btnSpecialUpgrade.SetLocked();
                                }
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }


                    
                }

                // repair drone
                if (btnRepairDrone != null)
                {
                    // The repair drone follows the same uplink gate: locked until the uplink is
                    // ready for research, freezed once active on this building, otherwise active
                    // or deactive by price.
                    if (UplinkManager.Instance.uplinkReady && UplinkManager.Instance.readyForResearch)
                    {
                        if (!building.isRepairDoneActive)
                        {
                            int _price = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "REPAIRDRONE", "_BuildCosts");
                            if (ResourcesManager.Instance.prop.credits >= _price)
                            {
                                btnRepairDrone.SetActive();
                            }
                            else
                            {
                                btnRepairDrone.SetDeactive();
                            }
                        }
                        else
                        {
                            btnRepairDrone.SetFreezed();
                        }
                    }
                    else
                    {
                        btnRepairDrone.SetLocked();
                    }
                }

                // perk icons
                // perkrepairicon
                if (perkRepairIcon != null)
                {   
                    // Each perk icon is shown when PerksManager returns any value above -1 for
                    // that perk key and hidden otherwise.
                    float _value = PerksManager.Instance.GetValue("ICANFIXTHAT", "_RepairCosts");
                    if (_value > -1)
                    {
                        perkRepairIcon.SetActive(true);
                    } else
                    {
                        perkRepairIcon.SetActive(false);
                    }
                }

                // perksellicon
                if (perkSellIcon != null)
                {
                    float _value = PerksManager.Instance.GetValue("REFUND", string.Empty);
                    if (_value > -1)
                    {
                        perkSellIcon.SetActive(true);
                    }
                    else
                    {
                        perkSellIcon.SetActive(false);
                    }
                }

                // perkupgradeicon
                if (perkUpgradeIcon != null)
                {
                    float _value = PerksManager.Instance.GetValue("POWERUP", "_UpgradeCosts");
                    if (_value > -1)
                    {
                        perkUpgradeIcon.SetActive(true);
                    }
                    else
                    {
                        perkUpgradeIcon.SetActive(false);
                    }
                }


                // health bar
                if(healthbar != null && btnRepair != null)
                {
                    // The health bar follows the repair button's visibility, which appears only
                    // when health is below original. Example: 30 of 120 health gives a width of 84
                    // * 0.25 = 21; negative health clamps to 0.
                    if (btnRepair.gameObject.activeSelf)
                    {
                        healthbar.gameObject.SetActive(true);
                        float _posX = 84 * building.GetFloat("_Health") / building.GetOriginalFloat("_Health");
                        if (_posX <= 0)
                        {
                            _posX = 0;
                        }
                        Vector2 _posY = new Vector2(_posX, 8);
                        rtHealthbar.sizeDelta = _posY;
                    }
                    else
                    {
                        healthbar.gameObject.SetActive(false);
                    }
                }

                // shield bar 
                if(shieldbar != null)
                {
                    // The shield bar is visible only while an active shield is damaged, but its
                    // width is updated either way. Example: 50 of 100 gives 66 * 0.5 = 33.
                    if (building.buildingHit.isShieldActive)
                    {
                        float _hp = building.GetFloat("_ShieldHealth");
                        float _maxHp = building.GetOriginalFloat("_ShieldHealth");
                        if (_hp < _maxHp)
                        {
                            shieldbar.gameObject.SetActive(true);
                        }
                        else
                        {
                            shieldbar.gameObject.SetActive(false);
                        }

                        float _posX = 66 * _hp / _maxHp;
                        if (_posX <= 0)
                        {
                            _posX = 0;
                            Vector2 _posY = new Vector2(_posX, 8);
                            rtShieldbar.sizeDelta = _posY;
                        }
                        else
                        {
                            Vector2 _posY = new Vector2(_posX, 8);
                            rtShieldbar.sizeDelta = _posY;
                        }
                    }
                    else
                    {
                        shieldbar.gameObject.SetActive(false);
                    }
                }

                // The first matching combination of segments picks the sprite, and the rotation
                // turns it so its arcs line up with the visible buttons. Example: sell and crew
                // without health or upgrade give spRing2 rotated 90. A combination that matches no
                // branch keeps the previous sprite and rotation. The first branch never sets a
                // rotation.
                if (showSell && showHP && showUpgrade && showCrew)
                {
                    gfxRing.sprite = spRing4;
                }
                else if (showSell && showHP && !showUpgrade && showCrew)
                {
                    gfxRing.sprite = spRing3;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
                }
                else if (showSell && !showHP && showUpgrade && showCrew)
                {
                    gfxRing.sprite = spRing3;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                }
                else if (showSell && !showHP && !showUpgrade && showCrew)
                {
                    gfxRing.sprite = spRing2;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                }
                else if (!showSell && !showHP && !showUpgrade && showCrew && showEnergy)
                {
                    gfxRing.sprite = spRing1;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
                }
                else if (showSell && showHP && !showUpgrade && !showCrew)
                {
                    gfxRing.sprite = spRing2Corner;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
                }
                else if (showSell && !showHP && showUpgrade && !showCrew)
                {
                    gfxRing.sprite = spRing2Corner;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                }
                else if (showSell && !showHP && !showUpgrade && !showCrew)
                {
                    gfxRing.sprite = spRing1;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                }
                else if (!showSell && !showHP && !showUpgrade && !showCrew && !showEnergy && showShield)
                {
                    gfxRing.sprite = spRing0;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                }
                else if (!showSell && !showHP && !showUpgrade && !showCrew && showEnergy && showShield)
                {
                    gfxRing.sprite = spRing1;
                    gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
                }
                else if (!showSell && !showHP && !showUpgrade)
                {
                    if (showCrew && !showEnergy)
                    {
                        if (showShield)
                        {
                            gfxRing.sprite = spRing1;
                            gfxRing.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
                        }
                    }
                }
            }
            // Yields one frame whether or not a pass ran, so the interval test is repeated every
            // frame.
            yield return 0f;
        }
    }

    /// <summary>
    /// Per-pass hook for subclasses, called before the button checks so it can refresh derived
    /// values.
    /// </summary>
    public virtual void UpdateValues()
    {

    }
    public virtual void ShowAdditionalInfo(string _info)
    {

    }

    public virtual void HideAdditionalInfo()
    {

    }

    /// <summary>
    /// Called from OpenComplete after the open tween finishes and lastRingMenu is set.
    /// </summary>
    public virtual void OnOpenRingComplete()
    {

    }

    /// <summary>
    /// Colours are set before HideInfoCompletely, which only toggles panels, so they survive. The
    /// title colour is then overwritten directly: colSpecial with a 100% label when the REFUND perk
    /// is present, colActive with 80% otherwise. SetRingInfoActive later keeps colSpecial.
    /// </summary>
    public void ShowSellInfo()
    {
        selectedButton = SelectedButton.sell;
        if (btnSell.buttonState == UIButton.ButtonStates.Locked)
        {
            SetRingInfoDeactive();
        }
        else
        {
            SetRingInfoActive();
        }
        HideInfoCompletely();

        ringInfo.gameObject.SetActive(true);
        ringInfo.SetParent(ringMenuRect, false);
        float _value = PerksManager.Instance.GetValue("REFUND", string.Empty);
        if (_value > -1)
        {
            txtTitle.color = colSpecial;
            txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMSELL") + " 100%";
        }
        else
        {
            txtTitle.color = colActive;
            txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMSELL") + " 80%";
        }
        // Shown with a plus sign because sellPrice is credited, not spent.
        txtValue.text = "+" + sellPrice;
        valueIcon.sprite = spMass;
    }

    /// <summary>
    /// Uses the sell selection and the locked-state colouring but shows a value of 0 and leaves
    /// valueIcon as it was.
    /// </summary>
    public void ShowDismantleInfo()
    {
        selectedButton = SelectedButton.sell;
        if (btnSell.buttonState == UIButton.ButtonStates.Locked)
        {
            SetRingInfoDeactive();
        }
        else
        {
            SetRingInfoActive();
        }
        HideInfoCompletely();

        ringInfo.gameObject.SetActive(true);
        ringInfo.SetParent(ringMenuRect, false);
        txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMDISMANTLE");
        txtValue.text = "0";
    }

    public void ShowRepairInfo()
    {
        selectedButton = SelectedButton.repair;
        // The health percentage rounds up. Example: 45 of 120 is 37.5, shown as 38%.
        string _health = LocalizationManager.GetTranslation("Ringmenu/RMREPAIR") + " " + Mathf.CeilToInt(building.GetFloat("_Health") * 100 / building.GetOriginalFloat("_Health")) + "%";

        if (repairCosts <= ResourcesManager.Instance.prop.credits)
        {
            SetRingInfoActive();
        }
        else
        {
            SetRingInfoDeactive();
        }
        HideInfoCompletely();

        ringInfo.gameObject.SetActive(true);
        ringInfo.SetParent(ringMenuRect, false);
        txtValue.text = "-" + repairCosts;
        txtTitle.text = _health;
        valueIcon.sprite = spMass;
    }

    /// <summary>
    /// _locked picks which panel shows: ringLocked when true, ringInfo otherwise. The cost is
    /// stored in value so UpdateValueInfo can recolour it as credits change. The title depends on
    /// the type of UIManager.selectedScript: research for tech centres and uplinks, produce for
    /// armories, build for anything else.
    /// </summary>
    public void ShowValueInfo(int _value, bool _locked)
    {
        selectedButton = SelectedButton.general;
        HideInfoCompletely();

        ringLocked.gameObject.SetActive(_locked);
        ringLocked.SetParent(ringMenuRect, false);
        ringInfo.gameObject.SetActive(!_locked);
        ringInfo.SetParent(ringMenuRect, false);
        value = _value;
        if (_value <= ResourcesManager.Instance.prop.credits)
        {
            SetRingInfoActive();
        }
        else
        {
            SetRingInfoDeactive();
        }
        txtValue.text = "-" + _value;
        if (UIManager.Instance.selectedScript.isTechcenter)
        {
            txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMRESEARCH");
        }
        else if(UIManager.Instance.selectedScript.isUplink)
        {
            txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMRESEARCH");
        }
        else if (UIManager.Instance.selectedScript.isArmory)
        {
            txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMPRODUCE");
        }
        else
        {
            txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMBUILD");
        }
        valueIcon.sprite = spMass;

    }

    /// <summary>
    /// Runs on every checker pass whatever selectedButton is, using the last ShowValueInfo cost, or
    /// 0 if none was set.
    /// </summary>
    void UpdateValueInfo()
    {
        if (value <= ResourcesManager.Instance.prop.credits)
        {
            SetRingInfoActive();
        }
        else
        {
            SetRingInfoDeactive();
        }
    }

    /// <summary>
    /// Like ShowValueInfo with the request title, but it does not store the cost in value, so later
    /// checker passes recolour against the previous value.
    /// </summary>
    public void ShowCrewRequestValueInfo(int _value, bool _locked = false)
    {
        selectedButton = SelectedButton.general;
        HideInfoCompletely();

        ringLocked.gameObject.SetActive(_locked);
        ringLocked.SetParent(ringMenuRect, false);
        ringInfo.gameObject.SetActive(!_locked);
        ringInfo.SetParent(ringMenuRect, false);
        if (_value <= ResourcesManager.Instance.prop.credits)
        {
            SetRingInfoActive();
        }
        else
        {
            SetRingInfoDeactive();
        }
        txtValue.text = "-" + _value;

        txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMREQUEST");
        valueIcon.sprite = spMass;
    }
    /// <summary>
    /// _active false greys the panel instead of showing the error colours. Non-lander buildings
    /// show the current crew count, or "+1" for a request; landers always show the count.
    /// </summary>
    public void ShowCrewInfo(bool _isRequest, bool _active)
    {
        selectedButton = SelectedButton.crew;
        HideInfoCompletely();
        if (_active)
        {
            SetRingInfoActive();
        }
        else
        {
            SetRingInfoGrey();
        }
        ringInfo.gameObject.SetActive(true);
        ringInfo.SetParent(ringMenuRect, false);

        txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMSENDCREW");
        if (!building.isLander)
        {
            if (!_isRequest)
            {
                txtValue.text = building.currentCrewCount.ToString();
            }
            else
            {
                txtValue.text = "+1";
            }
        }
        else
        {
            txtValue.text = building.currentCrewCount.ToString();
        }

        valueIcon.sprite = spCrew;
    }
    /// <summary>
    /// Shows the upgrade cost computed by ButtonChecker, which includes any repair cost. For an
    /// unlocked defence building it also asks UIManager for building info and the new radius;
    /// HideInfo later calls HideNewRadius.
    /// </summary>
    public void ShowUpgradeInfo(bool _locked = false)
    {
        selectedButton = SelectedButton.upgrade;
        HideInfoCompletely();

        ringLocked.gameObject.SetActive(_locked);
        if (ringMenuRect == null)
        {
            Debug.Log("ring menu rect is null");
        }
        ringLocked.SetParent(ringMenuRect, false);
        ringInfo.gameObject.SetActive(!_locked);
        ringInfo.SetParent(ringMenuRect, false);

        txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMUPGRADE");
        txtValue.text = "-" + upgradePrice;

        if (upgradePrice <= ResourcesManager.Instance.prop.credits)
        {
            SetRingInfoActive();
        }
        else
        {
            SetRingInfoDeactive();
        }

        if (building.isDefence && !_locked)
        {
            UIManager.Instance.ShowBuildingInfo(true, building, building.transform);
            UIManager.Instance.ShowNewRadius(building);
        }
        

        valueIcon.sprite = spMass;

    }

    /// <summary>
    /// The title shows the shield percentage rounded up. The value shows the repair cost while an
    /// active shield is damaged, and shieldPrice otherwise. The panel is active-coloured only when
    /// shieldPrice is affordable and no shield is active, so a repair view is always deactive here
    /// until the checker recolours it.
    /// </summary>
    public void ShowShieldInfo(bool _locked = false)
    {
		selectedButton = SelectedButton.shield;
        HideInfoCompletely();

        ringLocked.gameObject.SetActive(_locked);
        ringLocked.SetParent(ringMenuRect, false);
        ringInfo.gameObject.SetActive(!_locked);
        ringInfo.SetParent(ringMenuRect, false);

        float _shieldHp =  building.GetFloat("_ShieldHealth");
        float _shieldMaxHp = building.GetOriginalFloat("_ShieldHealth");
        txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMSHIELD") + " " + Mathf.CeilToInt(_shieldHp * 100 / _shieldMaxHp) + "%";
        if (building.buildingHit.isShieldActive && _shieldHp < _shieldMaxHp)
        {
            txtValue.text = "-" + building.GetShieldRepairCosts();
        }
        else
        {
            txtValue.text = shieldPrice.ToString();
        }

        if (shieldPrice <= ResourcesManager.Instance.prop.credits && !building.buildingHit.isShieldActive)
        {
            
            SetRingInfoActive();
        }
        else
        {
            
            SetRingInfoDeactive();
        }


        valueIcon.sprite = spMass;
    }


    /// <summary>
    /// Reads the infirmary price from the database rather than a stored field. If the building
    /// already is an infirmary and the price is affordable, the panel just shown is hidden again.
    /// The raised SubtractResourcesEvent carries the price; CloseComplete raises zeros.
    /// </summary>
    public void ShowInfirmaryInfo(bool _locked)
    {
        selectedButton = SelectedButton.infirmary;
        HideInfoCompletely();

        ringLocked.gameObject.SetActive(_locked);
        ringLocked.SetParent(ringMenuRect, false);
        ringInfo.gameObject.SetActive(!_locked);
        ringInfo.SetParent(ringMenuRect, false);

        txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMINFIRMARY");
        int _price = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "INFIRMARY", "_BuildCosts");
        txtValue.text = "-" + _price;

        if (_price <= ResourcesManager.Instance.prop.credits && !building.isInfirmary)
        {
            SetRingInfoActive();
        }
        else if(_price > ResourcesManager.Instance.prop.credits)
        {
            SetRingInfoDeactive();
        }
        else if(building.isInfirmary)
        {
            HideInfoCompletely();
        }

        EventManager.instance.Raise(new SubtractResourcesEvent(_price, 0, 0, 0));

        valueIcon.sprite = spMass;
    }

    /// <summary>
    /// Shows the hubs still buildable. Example: startEnergy 3 with 1 built shows 2 in active
    /// colours; 3 built shows 0 and turns deactive.
    /// </summary>
    public void ShowEnergyInfo()
    {
		selectedButton = SelectedButton.generatorBuild;
        HideInfoCompletely();

        ringInfo.gameObject.SetActive(true);
        ringInfo.SetParent(ringMenuRect, false);

        txtValue.text = (LevelManager.Instance.levelProperties.startEnergy - BuildManager.Instance.buildedHubCount).ToString();
        txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMBUILD");
        if (LevelManager.Instance.levelProperties.startEnergy - BuildManager.Instance.buildedHubCount == 0)
        {
            SetRingInfoDeactive();
        }
        else
        {
            SetRingInfoActive();
        }

        valueIcon.sprite = spEnergy;
    }

    /// <summary>
    /// Switches to the all-hubs-in-use panel while keeping the generator selection, so the checker
    /// can still recolour the info panel.
    /// </summary>
    public void ShowEnergyInfoAllInUse()
    {
        selectedButton = SelectedButton.generatorBuild;
        HideInfoCompletely();

        ringHubAllInUse.gameObject.SetActive(true);
        ringHubAllInUse.SetParent(ringMenuRect, false);

    }

    public void ShowHubNotEnoughEnergy()
    {
        selectedButton = SelectedButton.general;
        HideInfoCompletely();

        ringHubNotEnoughEnergy.gameObject.SetActive(true);
        ringHubNotEnoughEnergy.SetParent(ringMenuRect, false);
    }

    /// <summary>
    /// Unaffordable look: the deactive background, error colour on the value and mass icon, and the
    /// greyed colour on the title.
    /// </summary>
    public void SetRingInfoDeactive()
    {
        ringInfoBg.sprite = ringInfoDeactive;
        txtValue.color = colError;
        txtTitle.color = colDeactive;
        massIcon.color = colError;
    }
    /// <summary>
    /// Neutral greyed look used by ShowCrewInfo when the crew action is unavailable; unlike the
    /// deactive look, it uses no error colour.
    /// </summary>
    public void SetRingInfoGrey()
    {
        ringInfoBg.sprite = ringInfoDeactive;
        txtValue.color = colDeactive;
        txtTitle.color = colDeactive;
        massIcon.color = colDeactive;
    }
    /// <summary>
    /// Affordable look. A title already in colSpecial, the refund marker from ShowSellInfo, is left
    /// as it is.
    /// </summary>
    public void SetRingInfoActive()
    {
        ringInfoBg.sprite = ringInfoActive;
        if (txtTitle.color != colSpecial)
        {
            txtTitle.color = colActive;
        }
        txtValue.color = colActive;
        massIcon.color = colActive;
    }

    public void ShowSuperweaponInfo(string _id)
    {

    }
	
	/// <summary>
	/// Each ShowDefault method records its state before showing its panel, so HideInfo can restore
	/// the panel after a button view replaces it.
	/// </summary>
	public void ShowDefaultInfoStateNoCrew(){
		defaultInfoState = DefaultInfoState.noCrew;
        ringNoCrew.gameObject.SetActive(true);
		ringNoCrew.SetParent(ringMenuRect, false);
	}
	
	public void ShowDefaultInfoStateNoEnergy(){
		defaultInfoState = DefaultInfoState.noEnergy;
        ringNoEnergy.gameObject.SetActive(true);
		ringNoEnergy.SetParent(ringMenuRect, false);
	}
	
	public void ShowDefaultHubCapacityFull(){
		defaultInfoState = DefaultInfoState.hubCapacityFull;
        ringCapacityFull.gameObject.SetActive(true);
		ringCapacityFull.SetParent(ringMenuRect, false);
	}

    /// <summary>
    /// The maximum time is read from the building key for the next level. Example: _level 0 reads
    /// _ReinforcementCountdown_1. A maximum of 60 with 20 remaining starts the fill at 40/60 ≈ 0.67
    /// and tweens it linearly to 1 over the remaining 20 s. The local value hides the field of the
    /// same name.
    /// </summary>
    public void ShowDefaultReinforcementIncoming(int _level)
    {
        defaultInfoState = DefaultInfoState.reinforcementIncoming;
        ringReinforcementIncoming.gameObject.SetActive(true);
        ringReinforcementIncoming.SetParent(ringMenuRect, false);
		DOTween.Kill("reinforcementProgressTween");

        float maxValue = building.GetFloat("_ReinforcementCountdown_" + (_level + 1));
        float value = UIManager.Instance.mainBldScript.incomingTime;
		progressBar.fillAmount = (maxValue - value)/maxValue;
		progressBar.DOFillAmount(1,value)
			.SetEase(Ease.Linear)
			.SetId("reinforcementProgressTween");
    }
	
	/// <summary>
	/// Clears the state so HideInfo will not bring the panel back; the progress tween is killed
	/// separately by HideInfoCompletely.
	/// </summary>
	public void HideDefaultReinforcementIncoming(){
		defaultInfoState = DefaultInfoState.none;
		ringReinforcementIncoming.gameObject.SetActive(false);

	}

	/// <summary>
	/// Shows the current tech's icon and fills progressBar from elapsed research time in the same
	/// way as the reinforcement panel. This shares the ringResearching panel with production.
	/// </summary>
	public void ShowDefaultResearch(){
		defaultInfoState = DefaultInfoState.researching;
        ringResearching.gameObject.SetActive(true);
		ringResearching.SetParent(ringMenuRect, false);
		ringResearchingSprite.sprite = UIManagerTechtree.Instance.GetCurrentIcon2(TechManager2.Instance.currentResearchID);
		txtResearch1.text = LocalizationManager.GetTranslation("Ringmenu/RMRESEARCHINPROGRESS1");
		txtResearch2.text = LocalizationManager.GetTranslation("Ringmenu/RMRESEARCHINPROGRESS2");
		
		DOTween.Kill("researchRingProgressTween");
		float maxValue = TechManager2.Instance.originalResearchTime;
		float value = TechManager2.Instance.researchTime;
		progressBar.fillAmount = (maxValue - value)/maxValue;
		progressBar.DOFillAmount(1,value)
			.SetEase(Ease.Linear)
			.SetId("researchRingProgressTween");
	}
	
	public void HideDefaultResearch(){
		defaultInfoState = DefaultInfoState.none;
		ringResearching.gameObject.SetActive(false);
	}

    /// <summary>
    /// Same panel and fill as research, but taken from the superweapon queue entry at _index, which
    /// must be a valid queue index. Its tween uses its own id, which HideInfoCompletely does not
    /// kill.
    /// </summary>
    public void ShowDefaultInProduction(int _index)
    {
        defaultInfoState = DefaultInfoState.isProducing;
        ringResearching.gameObject.SetActive(true);
        ringResearching.SetParent(ringMenuRect, false);
        ringResearchingSprite.sprite = UIManagerSuperweapons.Instance.GetReadyIcon(SuperweaponManager.Instance.researchQueue[_index].researchID);
        txtResearch1.text = LocalizationManager.GetTranslation("Ringmenu/RMPRODUCTIONINPROGRESS1");
        txtResearch2.text = LocalizationManager.GetTranslation("Ringmenu/RMPRODUCTIONINPROGRESS2");

        DOTween.Kill("productionRingProgressTween");
        float maxValue = SuperweaponManager.Instance.researchQueue[_index].originalResearchTime;
        float value = SuperweaponManager.Instance.researchQueue[_index].researchTime;
        progressBar.fillAmount = (maxValue - value) / maxValue;
        progressBar.DOFillAmount(1, value)
            .SetEase(Ease.Linear)
            .SetId("productionRingProgressTween");
    }

    public void HideDefaultInProduction()
    {
        defaultInfoState = DefaultInfoState.none;
        ringResearching.gameObject.SetActive(false);
    }

    public void ShowDefaultCrewOnTheWay()
    {
        defaultInfoState = DefaultInfoState.crewOnTheWay;
        ringCrewOnTheWay.gameObject.SetActive(true);
        ringCrewOnTheWay.SetParent(ringMenuRect, false);
    }

    public void HideDefaultCrewOnTheWay()
    {
        defaultInfoState = DefaultInfoState.none;
        ringCrewOnTheWay.gameObject.SetActive(false);
    }

    public void ShowNoResourcefieldsAvailable()
    {
        defaultInfoState = DefaultInfoState.noResourcefieldsAvailable;
        ringNoResourcefieldsAvailable.gameObject.SetActive(true);
        ringNoResourcefieldsAvailable.SetParent(ringMenuRect, false);
    }

    public void HideNoResourcefieldsAvailable()
    {
        defaultInfoState = DefaultInfoState.none;
        ringNoResourcefieldsAvailable.gameObject.SetActive(false);
    }

    public void ShowOnlyOnce()
    {
        defaultInfoState = DefaultInfoState.onlyOnce;
        ringOnlyOnce.gameObject.SetActive(true);
        ringOnlyOnce.SetParent(ringMenuRect, false);
    }

    public void HideOnlyOnce()
    {
        defaultInfoState = DefaultInfoState.none;
        ringOnlyOnce.gameObject.SetActive(false);
    }
	
	/// <summary>
	/// Ends a button view. It hides the info, locked and hub panels, resets the selection, removes
	/// any radius preview and restores the status panel for defaultInfoState. For
	/// reinforcementIncoming, isProducing and onlyOnce it clears all status panels instead, and
	/// none restores nothing. Finally it resets the title colour to colActive, which removes the
	/// refund highlight.
	/// </summary>
	public void HideInfo(){
        ringInfo.gameObject.SetActive(false);
        ringLocked.gameObject.SetActive(false);
        if (ringHubNotEnoughEnergy != null)
        {
            ringHubNotEnoughEnergy.gameObject.SetActive(false);
        }
        if (ringHubAllInUse != null)
        {
            ringHubAllInUse.gameObject.SetActive(false);
        }
		selectedButton = SelectedButton.general;
        UIManager.Instance.HideNewRadius();
        switch (defaultInfoState)
        {
            case DefaultInfoState.noCrew:
                {
                    ShowDefaultInfoStateNoCrew();
                    break;
                }
            case DefaultInfoState.noEnergy:
                {
                    ShowDefaultInfoStateNoEnergy();
                    break;
                }
            case DefaultInfoState.reinforcementIncoming:
                {
                    HideInfoCompletely();
                    break;
                }
            case DefaultInfoState.crewOnTheWay:
                {
                    ShowDefaultCrewOnTheWay();
                    break;
                }
            case DefaultInfoState.hubCapacityFull:
                {
                    ShowDefaultHubCapacityFull();
                    break;
                }
            case DefaultInfoState.researching:
                {
                    ShowDefaultResearch();
                    break;
                }
            case DefaultInfoState.isProducing:
                {
                    HideInfoCompletely();
                    break;
                }
            case DefaultInfoState.onlyOnce:
                {
                    HideInfoCompletely();
                    break;
                }
        }
        
        
        txtTitle.color = colActive;
    }

    /// <summary>
    /// Hides every info and status panel and kills the reinforcement and research fill tweens.
    /// ringInfo and ringLocked are always expected, while the other panels may be unassigned and
    /// are null-checked. defaultInfoState is not touched, so HideInfo can still restore the
    /// remembered panel.
    /// </summary>
    void HideInfoCompletely()
    {
		DOTween.Kill("reinforcementProgressTween");
		DOTween.Kill("researchRingProgressTween");
		ringInfo.gameObject.SetActive(false);
        ringLocked.gameObject.SetActive(false);
        if (ringNoCrew != null)
        {
            ringNoCrew.gameObject.SetActive(false);
        }
        if (ringNoEnergy != null)
        {
            ringNoEnergy.gameObject.SetActive(false);
        }
        if (ringReinforcementIncoming != null)
        {
            ringReinforcementIncoming.gameObject.SetActive(false);
        }

        if (ringCrewOnTheWay != null)
        {
            ringCrewOnTheWay.gameObject.SetActive(false);
        }
        if (ringCapacityFull != null)
        {
            ringCapacityFull.gameObject.SetActive(false);
        }
        if (ringOnlyOnce != null)
        {
            ringOnlyOnce.gameObject.SetActive(false);
        }
        if (ringNoResourcefieldsAvailable != null)
        {
            ringNoResourcefieldsAvailable.gameObject.SetActive(false);
        }
        if (ringResearching != null)
        {
            ringResearching.gameObject.SetActive(false);
        }
    }

}
