/*
 * Places buildings in a strategy scene and runs the construction-site animation shown while they
 * go up. Hotkeys or drag-and-drop sources call SelectBuilding, which checks unlocks and credits,
 * raises a resource event and hands selection to the command system. Build then clones the cursor
 * at a position, records the copy in buildedBuildings, ties it to the hub chosen in UIManager and
 * decides whether build mode ends. Update selects a hub whenever the cursor comes within its build
 * radius, and a delayed flag decides when the direct upgrade, repair and sell keys act on
 * mouseHoverBuilding. CreateConstructionSiteIE assembles pillars, platforms, machines and a cube
 * and raises them with DOTween; HideCS lowers them and DestroyConstructionSite removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Commands;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = System.Random;


public class BuildManager : MonoBehaviour
{
    #region singelton
    /// <summary>
    /// Backing field for Instance; filled lazily on first access rather than in Awake.
    /// </summary>
    private static BuildManager instance;
    #endregion

    /// <summary>
    /// Groups inspector settings exposed through prop; Serializable lets Unity save them with the
    /// component.
    /// </summary>
    [Serializable]
    public class Properties
    {
        public bool mainBldReady = false;
        public float resourceBuildDistance = 2.0f;
    }

    //globals
    public LayerMask layerMask;
    /// <summary>
    /// Used by the downward raycast in CreateConstructionSiteIE that finds ground height; layerMask
    /// above serves the same purpose for BuildGhost.
    /// </summary>
    public LayerMask layerMaskPlaceBuilding;
    public bool superweaponActive = false;
    public bool gridOverride = false;
    public string gridOverrideID = string.Empty;
    public Properties prop = new Properties();
    float x = 0.0f, z = 0.0f;
    

    


    public bool isDragging = false;
    /// <summary>
    /// Update's hub proximity check runs only while this is true.
    /// </summary>
    public bool buildMode = false;

    /// <summary>
    /// Raw backing field read directly by LateUpdate; assigning it here skips the delayed-clear
    /// logic in the property below.
    /// </summary>
    public bool _listenTodirectRingMenuCommands = false;
    bool delayDirectRingMenu = false;
    float lastMouseHoverBuildingExitTime = 0.0f;

    /// <summary>
    /// Setting true takes effect at once and cancels any pending clear; setting false only stamps
    /// the time and arms delayDirectRingMenu, and LateUpdate clears the field and
    /// mouseHoverBuilding 0.2 s later. Example: leaving one building at t=5.0 and entering another
    /// at t=5.1 sets true again before the delay expires, so the direct hotkeys never go dead in
    /// between.
    /// </summary>
    public bool listenTodirectRingMenuCommands
    {
        get => _listenTodirectRingMenuCommands;

        set
        {
            //  setting to false needs to be delayed for better user experience!
            if (!value)
            {
                lastMouseHoverBuildingExitTime = Time.time;
                delayDirectRingMenu = true;
            }
            else
            {
                delayDirectRingMenu = false;
                _listenTodirectRingMenuCommands = value;
            }
        }
    }

    /// <summary>
    /// Target of DirectUpgrade, DirectRepair and DirectSell; LateUpdate sets it to null when the
    /// delayed clear expires.
    /// </summary>
    public Building mouseHoverBuilding;

    /// <summary>
    /// Construction-site roots keyed by building instance ID; appended in CreateConstructionSiteIE
    /// and searched by HideCS, ReturnConstructionSite and DestroyConstructionSite.
    /// </summary>
    public List<ConstructionSite> constructionSites = new List<ConstructionSite>();

    [Serializable]
    public class ConstructionSite
    {
        public int instanceID;
        public GameObject constructionSite;

        public ConstructionSite(GameObject _parent, int _instanceID)
        {
            constructionSite = _parent;
            instanceID = _instanceID;
        }
    }


    /// <summary>
    /// Object that Build and BuildGhost clone to make a placed building or a preview; both return
    /// without doing anything while it is null.
    /// </summary>
    public GameObject cursor = null;
    public Vector3 pointerOffset = new Vector3(10.0f, 0, 10.0f);
    public Building currentBuildingScript = null;
    public GameObject buildingsContainer;
    public string currentLinkID = string.Empty;
    /// <summary>
    /// Incremented by Build for each hub placed; Build compares it with the level's startEnergy to
    /// end build mode.
    /// </summary>
    public int buildedHubCount = 0;
    public Vector3 cursorSize = new Vector3(1, 0, 0);
    public bool isWall = false;
    Vector2 buildingSize = new Vector2(0, 0);
    /// <summary>
    /// Extractors placed since the last reset; when it reaches the number of resource fields, Build
    /// resets it to 0 and ends build mode.
    /// </summary>
    int tmpExtractorCount = 0;
    /// <summary>
    /// Filled when the lander itself is built; SelectBuilding reads this entry's HUD when a hub is
    /// chosen, so the lander has to be placed before any hub is selected.
    /// </summary>
    public BuildedBuildingsInfo landerBuildingInfo = new BuildedBuildingsInfo();
    /// <summary>
    /// While true, Build and BuildGhost return immediately.
    /// </summary>
    public bool isSpecialWeapon = false;
    /// <summary>
    /// Registry of placed buildings: Build and BuildInstant append, CheckBuild counts entries by
    /// id, and Update and the refresh coroutines drop entries whose go has been destroyed.
    /// </summary>
    public List<BuildedBuildingsInfo> buildedBuildings = new List<BuildedBuildingsInfo>();
    /// <summary>
    /// Instance ID of a building to sell once a new hub is placed; -1 means none. Build also uses
    /// it to choose which build-mode-ending rule applies.
    /// </summary>
    public int dismantleID = -1;
    /// <summary>
    /// Both counters are reset to zero by GameLoadingComplete.
    /// </summary>
    public int totalBuildings = 0;
    public int destroyedBuildings = 0;
    Camera mainCam;
    bool gameLoadingComplete = false;

    public bool active;

    /// <summary>
    /// Prefabs that CreateConstructionSiteIE instantiates to make the scaffolding.
    /// </summary>
    public GameObject csMainPillar, csPlatform, csSmallPillar, csBase, csCrane, csMachine, csCube, csTop, csGirder, csMachineA, flareLight, volumeLight;
    /// <summary>
    /// Read from the HUB_1 record in Start; Update compares it squared against squared distances.
    /// </summary>
    private float hubRadius;
    /// <summary>
    /// Written by CreateConstructionSiteIE and read by HideCS, so hiding a site uses the build time
    /// of the site created most recently.
    /// </summary>
    private float buildTime;

    [Serializable]
    public class BuildedBuildingsInfo
    {
        public Building building;
        public Hub hub;
        public GameObject go;
        public string id;
        public bool isHub;

        public BuildedBuildingsInfo()
        {
            
        }

        public BuildedBuildingsInfo(Building _building, Hub _hub, GameObject _go, string _id, bool _isHub)
        {
            building = _building;
            hub = _hub;
            go = _go;
            id = _id;
            isHub = _isHub;
        }
    }



    public enum buildingTypes
    {
        main,
        energy,
        mine,
        storage,
        tower,
    };


#region Accessors
    /// <summary>
    /// Finds an existing BuildManager in the scene, and if there is none creates a "_BuildManager"
    /// object with a new component whose inspector fields (prefabs, masks, containers) are left
    /// unset.
    /// </summary>
    public static BuildManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BuildManager)) as BuildManager;
            }

            if (instance == null)
            {
                instance = new GameObject("_BuildManager").AddComponent<BuildManager>();
            }

            return instance;
        }
    }
#endregion

#region event incl. enable/start/destroy
    /// <summary>
    /// Subscriptions added here are removed in OnDisable, so re-enabling the component does not
    /// register handlers twice.
    /// </summary>
    public void OnEnable()
    {
        EventManager.instance.AddListener<OnGameInitSetupReady>(GameLoadingComplete);
        EventManager.instance.AddListener<OnOptionsHotkeyUpdateEvent>(UpdateHotkeys);
        EventManager.instance.AddListener<LanderLandedEvent>(LanderLanded);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(GameLoadingComplete);
        EventManager.instance.RemoveListener<OnOptionsHotkeyUpdateEvent>(UpdateHotkeys);
        EventManager.instance.RemoveListener<LanderLandedEvent>(LanderLanded);
    }

    /// <summary>
    /// Set by the LanderLandedEvent handler; SelectBuilding refuses every selection until it is
    /// true.
    /// </summary>
    bool landerLanded = false;

    void LanderLanded(LanderLandedEvent _event)
    {
        landerLanded = true;
    }

    /// <summary>
    /// Key bindings built from option keys; Start creates them and UpdateHotkeys rebuilds them when
    /// options change.
    /// </summary>
    KeyInput machinegunKey, rocketKey, laserKey, teslaKey, dronesKey, hubKey, extractorKey, techcenterKey, armsfactoryKey, uplinkKey, upgradeDirectKey, repairDirectKey, sellDirectKey;

    /// <summary>
    /// hubRadius comes from the HUB_1 record, so every hub in Update uses the same radius.
    /// </summary>
    void Start()
    {
        hubRadius = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB_1", "_BuildRadius");


        machinegunKey = new KeyInput("MACHINEGUNKEY");
        rocketKey = new KeyInput("ROCKETKEY");
        laserKey = new KeyInput("LASERKEY");
        teslaKey = new KeyInput("TESLAKEY");
        dronesKey = new KeyInput("DRONESKEY");
        hubKey = new KeyInput("HUBKEY");
        extractorKey = new KeyInput("EXTRACTORKEY");
        techcenterKey = new KeyInput("TECHCENTERKEY");
        armsfactoryKey = new KeyInput("ARMORYKEY");
        uplinkKey = new KeyInput("UPLINKKEY");
        upgradeDirectKey = new KeyInput("UPGRADEDIRECTKEY");
        repairDirectKey = new KeyInput("REPAIRDIRECTKEY");
        sellDirectKey = new KeyInput("SELLDIRECTKEY");
    }

    /// <summary>
    /// Recreates every binding so a changed hotkey option takes effect without restarting; the set
    /// of keys matches Start.
    /// </summary>
    void UpdateHotkeys(OnOptionsHotkeyUpdateEvent _event)
    {
        machinegunKey = new KeyInput("MACHINEGUNKEY");
        rocketKey = new KeyInput("ROCKETKEY");
        laserKey = new KeyInput("LASERKEY");
        teslaKey = new KeyInput("TESLAKEY");
        dronesKey = new KeyInput("DRONESKEY");
        hubKey = new KeyInput("HUBKEY");
        extractorKey = new KeyInput("EXTRACTORKEY");
        techcenterKey = new KeyInput("TECHCENTERKEY");
        armsfactoryKey = new KeyInput("ARMORYKEY");
        uplinkKey = new KeyInput("UPLINKKEY");
        upgradeDirectKey = new KeyInput("UPGRADEDIRECTKEY");
        repairDirectKey = new KeyInput("REPAIRDIRECTKEY");
        sellDirectKey = new KeyInput("SELLDIRECTKEY");
    }

    /// <summary>
    /// Marks loading done and clears the building counters for the new game.
    /// </summary>
    void GameLoadingComplete(OnGameInitSetupReady _event)
    {
        gameLoadingComplete = true;
        totalBuildings = 0;
        destroyedBuildings = 0;
    }


    /// <summary>
    /// Runs in three stages: first it expires the delayed ring-menu clear, then it handles the
    /// direct upgrade, repair and sell keys, then the build hotkeys. Each build hotkey first aborts
    /// any current building mode, so even a refused selection leaves build mode off. SelectBuilding
    /// runs CheckBuild again on its own.
    /// </summary>
    void LateUpdate()
    {
        if (delayDirectRingMenu)
        {
            // The 0.2 s grace period after the pointer leaves a building keeps the direct keys
            // usable while the mouse crosses small gaps.
            if (Time.time > lastMouseHoverBuildingExitTime + 0.2f)
            {
                mouseHoverBuilding = null;
                delayDirectRingMenu = false;
                _listenTodirectRingMenuCommands = false;
            }
        }


        // Direct commands fire on key release, while building hotkeys below fire on key press.
        if (_listenTodirectRingMenuCommands)
        {
            if (upgradeDirectKey.CheckKeyUp())
            {
                DirectUpgrade();
            }


            if (repairDirectKey.CheckKeyUp())
            {
                DirectRepair();
            }


            if (sellDirectKey.CheckKeyUp())
            {
                DirectSell();
            }
        }

        if (machinegunKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();

            if (CheckBuild("DBDefence", "MACHINEGUN_1", false))
            {
                SelectBuilding("DBDefence", "MACHINEGUN_1", false);
            }
        }

        if (rocketKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            if (CheckBuild("DBDefence", "ROCKET_1", false))
            {
                SelectBuilding("DBDefence", "ROCKET_1", false);
            }
        }


        if (laserKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            if (CheckBuild("DBDefence", "LASER_1", false))
            {
                SelectBuilding("DBDefence", "LASER_1", false);
            }
        }


        if (teslaKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            if (CheckBuild("DBDefence", "TESLA_1", false))
            {
                SelectBuilding("DBDefence", "TESLA_1", false);
            }
        }


        if (dronesKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            if (CheckBuild("DBDefence", "DRONES_1", false))
            {
                SelectBuilding("DBDefence", "DRONES_1", false);
            }
        }


        if (hubKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            if (CheckBuild("DBGlobal", "HUB_1", false))
            {
                SelectBuilding("DBGlobal", "HUB_1", false);
            }
        }


        if (extractorKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            if (CheckBuild("DBGlobal", "EXTRACTOR_1", false))
            {
                SelectBuilding("DBGlobal", "EXTRACTOR_1", false);
            }
        }


        if (techcenterKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            // Techcenter, armory and uplink pass _buildOnce true, so CheckBuild refuses a second
            // one.
            if (CheckBuild("DBGlobal", "TECHCENTER", true))
            {
                SelectBuilding("DBGlobal", "TECHCENTER", true);
            }
        }


        if (armsfactoryKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            if (CheckBuild("DBGlobal", "ARMORY", true))
            {
                SelectBuilding("DBGlobal", "ARMORY", true);
            }
        }


        if (uplinkKey.CheckKeyDown())
        {
            UIManager.Instance.AbortBuildingMode();


            if (CheckBuild("DBGlobal", "UPLINK", true))
            {
                SelectBuilding("DBGlobal", "UPLINK", true);
            }
        }
    }


    /// <summary>
    /// For each hub entry whose object and the cursor both exist, the hub becomes UIManager's
    /// selected hub when the cursor is within hubRadius. If several hubs are in range, the one
    /// later in the list wins. Example: with hubRadius 5, an offset of (3,0,4) has sqrMagnitude 25,
    /// which is not above 25, so that hub is selected.
    /// </summary>
    void Update()
    {
        if (!buildMode)
        {
            return;
        }


        for (int i = 0; i < buildedBuildings.Count; i++)
        {
            if (buildedBuildings[i].id.Contains("HUB"))
            {
                if (buildedBuildings[i].go != null && cursor != null)
                {
                    Vector3 distance = buildedBuildings[i].go.transform.position - cursor.transform.position;
                    float sqrLen = distance.sqrMagnitude;


                    // Show hud for the hub if cursor (RPMLander) enters the hub build radius
                    //      I'm using squared radius to save calling Square Root Calculation
                    if (sqrLen <= hubRadius * hubRadius)
                    {
                        UIManager.Instance.selectedHubScript = buildedBuildings[i].hub;
                        UIManager.Instance.selectedHubBuildingScript = buildedBuildings[i].building;
                    }
                }
            }

            
            // Entries whose building object was destroyed are dropped here, after that entry's hub
            // check.
            if (buildedBuildings[i].go == null)
            {
                buildedBuildings.RemoveAt(i);
            }
        }
    }
#endregion
    
    #region Build
    /// <summary>
    /// Checks if can build. Plays PA.
    /// </summary>
    /// <param name="_id"></param>
    /// <param name="_buildOnce"></param>
    /// <returns></returns>
    bool CheckBuild(string _dbSystemID, string _id, bool _buildOnce)
    {
        // Runs three tests in turn: the single-build limit, the unlock state, then credits. The
        // not-enough-mass sound plays only when the earlier tests passed, and the error sound
        // plays on any failure. Example: cost 150 with 100 credits plays both sounds and returns
        // false.
        int maxBuildings = 1;
        int buildedBuildings = 0;
        bool retVal = true;

        if (_buildOnce)
        {
            for (int i = 0; i < Instance.buildedBuildings.Count; i++)
            {
                if (Instance.buildedBuildings[i].id == _id)
                {
                    buildedBuildings += 1;
                }
            }

            // maxBuildings is 1, so one existing building with the same id is enough to refuse a
            // build-once type.
            if (buildedBuildings == maxBuildings)
            {
                retVal = false;
            }
        }

        if (!CheckIsUnlocked(_id))
        {
            retVal = false;
        }

        // The cost is read even when an earlier test already failed; the && below keeps a failed
        // test from also playing the credit sound.
        int buildCredits = (int)DBSystemManager.Instance.ReturnFloatValue(_dbSystemID, _id, "_BuildCosts");

        if (retVal && buildCredits > ResourcesManager.Instance.prop.credits)
        {
            retVal = false;

            MasterAudio.PlaySoundAndForget("notenoughmass");
        }


        if (retVal)
        {
            return true;
        }
        else
        {
            MasterAudio.PlaySoundAndForget("buttonError01");

            return false;
        }
    }

    /// <summary>
    /// Checks if building is unlocked, either by level or technology.
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    bool CheckIsUnlocked(string _id)
    {
        // The level's techtreeOverride decides first: if a matching entry has isAvailable false,
        // the result is false. Otherwise the isResearched flag of the matching technology decides,
        // and an id found in no tech slot counts as unlocked. When several entries match, the last
        // one read wins in both loops.
        bool retVal = true;
        bool checkFurther = true;

        //First we check if the building is alreay unlocked via leveldefault
        //Second we check the researched technologies
        for (int i = 0; i < LevelManager.Instance.levelProperties.techtreeOverride.Count; i++)
        {
            if (LevelManager.Instance.levelProperties.techtreeOverride[i].id == _id)
            {
                checkFurther = LevelManager.Instance.levelProperties.techtreeOverride[i].isAvailable;
            }
        }

        if (checkFurther)
        {
            for (int i = 0; i < TechManager2.Instance.techslots.Count; i++)
            {
                for (int j = 0; j < TechManager2.Instance.techslots[i].technologies.Count; j++)
                {
                    if (TechManager2.Instance.techslots[i].technologies[j].id == _id)
                    {
                        retVal = TechManager2.Instance.techslots[i].technologies[j].isResearched;
                    }
                }
            }
        }
        else
        {
            // checkFurther is false on this branch, so this locks the building.
            retVal = checkFurther;
        }


        return retVal;
    }

    /// <summary>
    /// Directly upgrades a building if Ringmenu mouseHoverBuilding is valid.
    /// </summary>
    void DirectUpgrade()
    {
        // Quits while no building is hovered or one is already upgrading, repairing or selling, so
        // commands cannot stack.
        if (mouseHoverBuilding == null)
        {
            return;
        }

        if (mouseHoverBuilding.isUpgrading || mouseHoverBuilding.isRepairing || mouseHoverBuilding.isSelling)
        {
            return;
        }


        // dataID holds one data ID per level, so its last index is the top level. Example: three
        // entries at currentLevel 0 allow an upgrade to dataID[1].
        if (mouseHoverBuilding.currentLevel < mouseHoverBuilding.dataID.Length - 1)
        {
            // The price is the next level's upgrade cost plus the current repair cost. Example:
            // 200 + 50 needs at least 250 credits.
            int tmpCost = (int)DBSystemManager.Instance.ReturnFloatValue(mouseHoverBuilding.dbSystemID, mouseHoverBuilding.dataID[mouseHoverBuilding.currentLevel + 1], "_UpgradeCosts") + mouseHoverBuilding.GetRepairCosts();

            if (ResourcesManager.Instance.prop.credits >= tmpCost)
            {
                Command.CommandParams tmpCmd = new Command.CommandParams(mouseHoverBuilding);
                CommandManager.Instance.Execute(CommandManager.Instance.cmdUpgrade, tmpCmd);

                EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
            }
        }
    }

    /// <summary>
    /// Directly sell a building if Ringmenu mouseHoverBuilding is valid.
    /// </summary>
    void DirectSell()
    {
        // Same guards as DirectUpgrade, with the lander excluded as well, so it can never be sold
        // this way.
        if (mouseHoverBuilding == null)
        {
            return;
        }


        if (mouseHoverBuilding.isUpgrading || mouseHoverBuilding.isRepairing || mouseHoverBuilding.isSelling || mouseHoverBuilding.isLander)
        {
            return;
        }


        // Research tied to a techcenter or armory is aborted before the building is handled.
        if (mouseHoverBuilding.isTechcenter)
        {
            TechManager2.Instance.AbortResearch();
        }


        if (mouseHoverBuilding.isArmory)
        {
            SuperweaponManager.Instance.AbortResearch();
        }


        // Ordinary buildings go straight to the sell command. Hubs are sent to the select-building
        // command with their current level's data ID and instance ID.
        if (!mouseHoverBuilding.isHub)
        {
            Command.CommandParams tmpCmd = new Command.CommandParams(mouseHoverBuilding, true);
            CommandManager.Instance.Execute(CommandManager.Instance.cmdSell, tmpCmd);
        }
        else
        {
            Command.CommandParams tmpCmd = new Command.CommandParams(mouseHoverBuilding, mouseHoverBuilding.dataID[mouseHoverBuilding.currentLevel], mouseHoverBuilding.instanceIDINT, false);
            CommandManager.Instance.Execute(CommandManager.Instance.cmdSelectBuilding, tmpCmd);
        }
    }

    /// <summary>
    /// Directly repairs a building if Ringmenu mouseHoverBuilding is valid.
    /// </summary>
    void DirectRepair()
    {
        // Skips buildings that are busy and the lander.
        if (mouseHoverBuilding == null)
        {
            return;
        }


        if (mouseHoverBuilding.isUpgrading || mouseHoverBuilding.isRepairing || mouseHoverBuilding.isSelling || mouseHoverBuilding.isLander)
        {
            return;
        }

        int tmpCost = mouseHoverBuilding.GetRepairCosts();
        // Repairs only when the cost is positive and affordable; a cost of zero does nothing.
        if (tmpCost <= ResourcesManager.Instance.prop.credits && tmpCost > 0)
        {
            Command.CommandParams tmpCmd = new Command.CommandParams(mouseHoverBuilding);
            CommandManager.Instance.Execute(CommandManager.Instance.cmdRepair, tmpCmd);
        }
    }
    #endregion


    /// <summary>
    /// Function being called by any drag'n'drop entity (also called by "direct" methods via hotkeys), will set building cursor by the passed string as "id";
    /// And it will update the build costs
    /// </summary>
    /// <param name="id"></param>
    public void SelectBuilding(string _dbSystemID, string id, bool _buildOnce)
    {
        // No building can be selected until the LanderLandedEvent has arrived.
        if (!landerLanded)
        {
            return;
        }


        // A paused game blocks selection even when CheckBuild passes, but CheckBuild has already
        // played its sounds by then.
        if (CheckBuild(_dbSystemID, id, _buildOnce) && !UIManager.Instance.gamePause)
        {
            int _buildCosts = (int)DBSystemManager.Instance.ReturnFloatValue(_dbSystemID, id, "_BuildCosts");
            float _crewRequired = DBSystemManager.Instance.ReturnFloatValue(_dbSystemID, id, "_CrewRequired");

            // Reports the build cost and crew needed at selection time; Build later calls
            // BuyBuilding with the cost stored on the placed building.
            EventManager.instance.Raise(new SubtractResourcesEvent(_buildCosts, 0, (int)_crewRequired, 0));

            // No existing building and instance ID -1 mark this as a new placement rather than a
            // hub's own selection from DirectSell.
            Command.CommandParams tmpCmd = new Command.CommandParams(null, id, -1, false);
            CommandManager.Instance.Execute(CommandManager.Instance.cmdSelectBuilding, tmpCmd);

            if (id.Contains("HUB"))
            {
                // Hub placement shows a HUD mode on the lander building, which is why
                // landerBuildingInfo has to be filled first.
                Instance.landerBuildingInfo.building.buildingHUD.SetHUD(false, false, true, false);
            }
        }
    }

    /// <summary>
    /// Places a building at once without cursor, hub wiring or checks: it instantiates the pooled
    /// prefab, turns off its grid input handler, registers it and charges its build cost. It passes
    /// true to ActivateBuilding, where Build passes false, and does not parent the copy to
    /// buildingsContainer.
    /// </summary>
    public void BuildInstant(string _id, Vector3 _buildPosition)
    {
        GameObject prefabBuilding = DBSystemManager.Instance.ReturnGameObjectFromPool("DBGameObjects", _id);
        GameObject tmpBuilding = Instantiate(prefabBuilding);
        tmpBuilding.transform.position = _buildPosition;

        Building tmpBuildingScript = tmpBuilding.GetComponent<Building>();

        GridProjectionMouseInputHandler tmpGrid = tmpBuilding.GetComponentInChildren<GridProjectionMouseInputHandler>();
        tmpGrid.enabled = false;


        buildedBuildings.Add(new BuildedBuildingsInfo(tmpBuildingScript, null, tmpBuildingScript.levels[tmpBuildingScript.currentLevel].go[0], tmpBuildingScript.dataID[0], false));

        int buildCosts = (int)tmpBuildingScript.GetOriginalFloat("_BuildCosts");

        tmpBuildingScript.ActivateBuilding(true);

        ResourcesManager.Instance.BuyBuilding(buildCosts);
    }

    /// <summary>
    /// Checks the UI first, so clicks that land on UI elements do not place anything.
    /// </summary>
    public void Build(Vector3 _buildPosition)
    {
        // check if cursor is hovering ui
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (!isSpecialWeapon)
        {
            // The voice line plays before the cursor null check, so it is heard even when nothing
            // is built.
            AudioManager.Instance.PlaySystemVoice("building");

            if (cursor == null)
            {
                return;
            }


            // Moves the cursor to the target first because the clone is made from the cursor's
            // position.
            cursor.transform.position = _buildPosition;
            GameObject tmpBuilding = Instantiate(cursor, new Vector3(cursor.transform.position.x, cursor.transform.position.y, cursor.transform.position.z), Quaternion.identity);
            tmpBuilding.transform.parent = buildingsContainer.transform;
            Building tmpBuildingScript = tmpBuilding.GetComponent<Building>();
            Hub tmpHubScript;


            // A lander is recorded both in landerBuildingInfo and in the registry; hubs also store
            // their Hub component so Update can select them.
            if (!tmpBuildingScript.isLander)
            {
                if (tmpBuildingScript.isHub)
                {
                    tmpHubScript = tmpBuilding.GetComponent<Hub>();

                    buildedBuildings.Add(new BuildedBuildingsInfo(tmpBuildingScript, tmpHubScript, tmpBuildingScript.levels[tmpBuildingScript.currentLevel].go[0], tmpBuildingScript.dataID[0], true));
                }
                else
                {
                    buildedBuildings.Add(new BuildedBuildingsInfo(tmpBuildingScript, null, tmpBuildingScript.levels[tmpBuildingScript.currentLevel].go[0], tmpBuildingScript.dataID[0], false));
                }
            }
            else
            {
                landerBuildingInfo = new BuildedBuildingsInfo(tmpBuildingScript, null, tmpBuildingScript.levels[tmpBuildingScript.currentLevel].go[0], tmpBuildingScript.dataID[0], false);
                buildedBuildings.Add(new BuildedBuildingsInfo(tmpBuildingScript, null, tmpBuildingScript.levels[tmpBuildingScript.currentLevel].go[0], tmpBuildingScript.dataID[0], false));
            }

            int buildCosts = (int)tmpBuildingScript.GetOriginalFloat("_BuildCosts");
            float buildingSize = tmpBuildingScript.GetOriginalFloat("_Size");
            int energyConsumption = (int)tmpBuildingScript.GetOriginalFloat("_EnergyConsumption");

            // Non-hub, non-wall buildings join the hub that UIManager currently has selected,
            // which Update sets when the cursor enters a hub's radius, and they draw their energy
            // from it. Example: localEnergy 10 minus consumption 4 leaves 6.
            if (!tmpBuildingScript.isHub && !tmpBuildingScript.isWall)
            {
                Hub tmpHubScript2 = UIManager.Instance.selectedHubScript;
                tmpBuildingScript.connectedHub = tmpHubScript2;
                tmpHubScript2.buildingList.Add(tmpBuildingScript);
                tmpHubScript2.localEnergy -= energyConsumption;
            }
            else if (!tmpBuildingScript.isWall)
            {
                // Walls skip both branches, so they belong to no hub and are not counted as hubs.
                tmpBuildingScript.isHub = true;
                buildedHubCount += 1;
            }


            tmpBuildingScript.ActivateBuilding(false);


            //  Subtract Costs
            ResourcesManager.Instance.BuyBuilding(buildCosts);


            EventManager.instance.Raise(new CheckAvailableBuildings());
            EventManager.instance.Raise(new OnBuildEvent(tmpBuildingScript.instanceIDINT, tmpBuildingScript.dataID[0]));



            // The placement particles start at the cursor, offset by half the building size, with
            // a shape radius of a third of the size. Example: size 4 gives an offset of (+2, +0.5,
            // +2) and a radius of about 1.33.
            Vector3 spawnVector = new Vector3(cursor.transform.position.x + buildingSize / 2, cursor.transform.position.y + 0.5f, cursor.transform.position.z + buildingSize / 2);
            Transform tmpPS = PoolManager.Pools["Particles"].prefabs["psBuildingPlace"];
            Transform tmpInst = PoolManager.Pools["Particles"].Spawn(tmpPS, spawnVector, tmpPS.transform.rotation);

            ParticleSystem tempInstP = tmpInst.GetComponent<ParticleSystem>();
            ParticleSystem.EmissionModule tmpEmission = tempInstP.emission;
            ParticleSystem.ShapeModule tmpShape = tempInstP.shape;
            tmpEmission.enabled = true;
            tmpShape.radius = buildingSize / 3;

            // stop build mode after creation of building if you switched the hub
            if (UIManager.Instance.selectedHubScript != null && dismantleID != -1)
            {
                EventManager.instance.Raise(new BuildModeActiveEvent(-1));
            }

            // stop build mode after creation of building when not enough energy available at the selected hub
            if (UIManager.Instance.selectedHubScript != null && UIManager.Instance.selectedHubScript.localEnergy - energyConsumption < 0 && dismantleID == -1)
            {
                EventManager.instance.Raise(new BuildModeActiveEvent(-1));
            }

            // Build mode ends once the number of hubs equals the level's startEnergy value.
            if (tmpBuildingScript.isHub && buildedHubCount == LevelManager.Instance.levelProperties.startEnergy)
            {
                UIManager.Instance.AbortBuildingMode();
            }

            // When a new hub replaces an old one, the registry entry whose building has instance
            // ID dismantleID becomes UIManager's selection and is sold.
            if (tmpBuildingScript.isHub && dismantleID != -1)
            {
                UIManager.Instance.AbortBuildingMode();
                for (int i = 0; i < buildedBuildings.Count; i++)
                {
                    if (buildedBuildings[i].building.instanceIDINT == dismantleID)
                    {
                        UIManager.Instance.selectedScript = buildedBuildings[i].building;

                        Command.CommandParams tmpCmd = new Command.CommandParams(buildedBuildings[i].building, true);
                        CommandManager.Instance.Execute(CommandManager.Instance.cmdSell, tmpCmd);
                    }
                }
            }


            // Ends build mode if the remaining credits cannot pay for another copy of the same
            // building.
            if (ResourcesManager.Instance.prop.credits < buildCosts)
            {
                UIManager.Instance.AbortBuildingMode();
            }

            if (tmpBuildingScript.isTechcenter)
            {
                UIManager.Instance.AbortBuildingMode();
            }


            if (tmpBuildingScript.isArmory)
            {
                UIManager.Instance.AbortBuildingMode();
            }


            if (tmpBuildingScript.isUplink)
            {
                UIManager.Instance.AbortBuildingMode();
            }


            // Counts extractors so placement stops once their number matches the resource fields.
            // Example: with 3 fields, the third extractor resets the count and ends build mode.
            if (tmpBuildingScript.isExtractor)
            {
                tmpExtractorCount += 1;

                if (tmpExtractorCount >= ResourcesManager.Instance.resourceFields.fields.Count)
                {
                    tmpExtractorCount = 0;
                    UIManager.Instance.AbortBuildingMode();
                }
            }

            if (tmpBuildingScript.isArmory)
            {
                EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTARMORY", false));
            }

            if (tmpBuildingScript.isTechcenter)
            {
                EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTTECHCENTER", false));
            }

            // Each defence placement raises all three building achievement events with false.
            if (tmpBuildingScript.isDefence)
            {
                EventManager.instance.Raise(new AchievementEvent("ACH_CONSTRUCTOR", false));
                EventManager.instance.Raise(new AchievementEvent("ACH_ENGINEER", false));
                EventManager.instance.Raise(new AchievementEvent("ACH_ARCHITECT", false));
            }

        }
    }

    /// <summary>
    /// Preview Ghost for building for the RPMlanders drag'nDrop entity (basically this just tells the player where it would spawn in case he releases the mouse)
    /// </summary>
    /// <param name="_pos"></param>
    public void BuildGhost(Vector3 _pos)
    {
        // check if cursor is hovering ui
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        // Special-weapon placement and a missing cursor produce no preview.
        if (isSpecialWeapon)
        {
            return;
        }

        if (cursor == null)
        {
            return;
        }


        // Each call instantiates a new clone of the cursor under buildingsContainer.
        GameObject tmpBuilding = Instantiate(cursor, _pos, Quaternion.identity);
        tmpBuilding.transform.parent = buildingsContainer.transform;


        RaycastHit hit;
        Vector3 point = new Vector3(_pos.x, _pos.y + 10, _pos.z);
        Vector3 tmpPoint = new Vector3(0, 0, 0);

        // Casts down from 10 units above the point for up to 100 units on layerMask; with no hit
        // the preview is placed at the world origin.
        if (Physics.Raycast(point, -Vector3.up, out hit, 100, layerMask))
        {
            tmpPoint = hit.point;
        }

        tmpBuilding.transform.position = tmpPoint;
    }

    /// <summary>
    /// Defers pruning to a coroutine so it runs at end of frame.
    /// </summary>
    public void RefreshBuildedBuildingsList()
    {
        StartCoroutine(RefreshBuildedBuildingsListIE());
    }

    IEnumerator RefreshBuildedBuildingsListIE()
    {
        // Objects destroyed earlier in the frame compare equal to null only after the frame ends,
        // so waiting lets the null check find them.
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < buildedBuildings.Count; i++)
        {
            if (buildedBuildings[i].go == null)
            {
                buildedBuildings.RemoveAt(i);
            }
        }
    }

    public void RemoveFromBuildedBuildingList(string _id)
    {
        StartCoroutine(RemoveFromBuildedBuildingListIE(_id));
    }

    IEnumerator RemoveFromBuildedBuildingListIE(string _id)
    {
        yield return new WaitForEndOfFrame();
        // Removes only entries with this id whose object is already gone; entries for live
        // buildings with the same id stay.
        for (int i = 0; i < buildedBuildings.Count; i++)
        {
            if (buildedBuildings[i].id == _id)
            {
                if (buildedBuildings[i].go == null)
                {
                    buildedBuildings.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Trigger for RPMLander to detect resourcefields when close
    /// </summary>
    /// <param name="_col"></param>
    public void OnTriggerEnter(Collider _col)
    {
        // Only colliders tagged "resource" are logged; nothing else happens.
        if (_col.transform.tag == "resource")
        {
            Debug.Log("Resource field");
        }
    }

    /// <summary>
    /// Creating a constructionSite which basically is a scrollable construction frame above the basement of a building
    /// </summary>
    /// <param name="_instanceID"></param>
    /// <param name="_id"></param>
    /// <param name="_target"></param>
    /// <param name="_bounds"></param>
    /// <param name="_building"></param>
    public void CreateConstructionSite(int _instanceID, string _id, Transform _target, Bounds _bounds, Building _building)
    {
        // Announces the construction with the building's current-level data ID, then builds the
        // site from the building's own database system.
        EventManager.instance.Raise(new BuildBuildingEvent(_target.transform, _building.dataID[_building.currentLevel]));

        StartCoroutine(CreateConstructionSiteIE(_instanceID, _id, _building.dbSystemID, _target, _bounds, false, -1));
    }

    /// <summary>
    /// Same scaffolding without an announcement, reading size and build time from DBGlobal.
    /// </summary>
    public void CreateMonolithConstructionSite(int _instanceID, string _id, Transform _target, Bounds _bounds)
    {
        StartCoroutine(CreateConstructionSiteIE(_instanceID, _id, "DBGlobal", _target, _bounds, false, -1));
    }

    /// <summary>
    /// Uses the given size in place of the database _Size; build time still comes from DBGlobal.
    /// </summary>
    public void CreateGenericConstructionSite(int _instanceID, string _id, Transform _target, Bounds _bounds, float _size)
    {
        StartCoroutine(CreateConstructionSiteIE(_instanceID, _id, "DBGlobal", _target, _bounds, true, _size));
    }

    /// <summary>
    /// All the work happens before the single yield at the end, so the site exists as soon as
    /// StartCoroutine returns. Pieces go under three child roots (pillars, bases, machines) inside
    /// a main root, which are positioned and animated as groups.
    /// </summary>
    IEnumerator CreateConstructionSiteIE(int _instanceID, string _id, string _dbSystemID, Transform _target, Bounds _bounds, bool _useCustomSize, float _customSize)
    {
        float _size = 1;

        if (_useCustomSize)
        {
            _size = _customSize;
        }
        else
        {
            _size = DBSystemManager.Instance.ReturnFloatValue(_dbSystemID, _id, "_Size");
        }


        GameObject _parentMain = new GameObject("construction site_" + _id);
        GameObject _parentPillars = new GameObject("pillars");
        GameObject _parentBase = new GameObject("bases");
        GameObject _parentMachines = new GameObject("machines");

        SpawnPool _pool = PoolManager.Pools["Buildings"];

        Vector3 _groundPosition = Vector3.zero;
        // Casts from 100 above the target down up to 1000 units on layerMaskPlaceBuilding; with no
        // hit the ground height stays 0.
        Vector3 _from = new Vector3(_target.position.x, _target.position.y + 100, _target.position.z);

        RaycastHit _hit;
        if (Physics.Raycast(_from, -Vector3.up, out _hit, 1000, layerMaskPlaceBuilding))
        {
            _groundPosition = _hit.point;
        }

        Vector2 _offsetPos = new Vector2(_bounds.center.x - _size * 0.5f, _bounds.center.z - _size * 0.5f);
        // Scaffold height is the bounds height rounded up, with a minimum of 1. Example: 2.3 gives
        // 3, and 0.4 gives 1.
        int _height = Mathf.CeilToInt(_bounds.size.y);

        if (_height < 1)
        {
            _height = 1;
        }

        int _count = 0;

        // Walks the integer grid from 0 to _size on both axes and keeps only the four corners.
        // Example: size 3 gives (0,0), (3,0), (0,3), (3,3) in that order, so _count runs 0 to 3.
        for (int y = 0; y <= _size; y++)
        {
            for (int x = 0; x <= _size; x++)
            {
                if ((y == 0) || (y == _size) || (x == 0) || (x == _size))
                {
                    if (((y == 0) && (x == 0)) ||
                        ((y == _size) && (x == 0)) ||
                        ((y == 0) && (x == _size)) ||
                        ((x == _size) && (y == _size)))
                    {
                        Vector3 tmpVector = returnPosition(_bounds.center, _size, x, y);

                        //Creating the four main pillars and attach base and top to that
                        GameObject _mainPillarInstance = Instantiate(csMainPillar, new Vector3(x, 0, y), Quaternion.identity);
                        // Pillars are scaled to the scaffold height and get a top piece at that
                        // height, a base at ground level and a machine just below it.
                        _mainPillarInstance.transform.localScale = new Vector3(1, _height, 1);
                        _mainPillarInstance.transform.position = new Vector3(x, 0, y);
                        _mainPillarInstance.transform.parent = _parentPillars.transform;

                        GameObject _mainPillarInstanceTop = Instantiate(csTop, new Vector3(x, _height, y), Quaternion.identity);
                        _mainPillarInstanceTop.transform.position = new Vector3(x, _height, y);
                        _mainPillarInstanceTop.transform.parent = _parentPillars.transform;


                        GameObject _mainPillarInstance2 = Instantiate(csBase, new Vector3(x, 0, y), Quaternion.identity);
                        _mainPillarInstance2.transform.position = new Vector3(x, 0f, y);
                        _mainPillarInstance2.transform.parent = _parentBase.transform;


                        GameObject _mainMachineInstance = Instantiate(csMachineA, new Vector3(x, 0, y), Quaternion.identity);
                        _mainMachineInstance.transform.position = new Vector3(x, -0.5f, y);
                        _mainMachineInstance.transform.parent = _parentMachines.transform;
                        _mainMachineInstance.gameObject.name = "machines" + _count;


                        // Rotation follows visiting order: corner (0,0) turns 90, (size,0) turns
                        // 0, (0,size) turns 180 and (size,size) turns -90 degrees about Y.
                        switch (_count)
                        {
                            case 0:
                                _mainMachineInstance.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
                                break;
                            case 1:
                                _mainMachineInstance.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                                break;
                            case 2:
                                _mainMachineInstance.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                                break;
                            case 3:
                                _mainMachineInstance.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
                                break;
                            default:
                                break;
                        }


                        _count += 1;

                    }
                }

            }
        }


        // Two platforms are made, one at height 1 and one at the scaffold top, each scaled to size
        // by size.
        for (int i = 0; i < 2; i++)
        {
            float tmpPos = 1;

            if (i == 1)
            {
                tmpPos = _height;
            }

            Vector3 tmpVector2 = new Vector3(0, tmpPos, 0);
            GameObject _mainPlatform = Instantiate(csPlatform, tmpVector2, Quaternion.Euler(new Vector3(0, 90, 0)));
            _mainPlatform.transform.localScale = new Vector3(_size, 1, _size);
            _mainPlatform.transform.parent = _parentPillars.transform;
        }


        // The cube sits at the grid's centre in local space and is scaled to the site size.
        Vector3 _cubePos = new Vector3(_size / 2, 0.5f, _size / 2);
        GameObject _instCube = Instantiate(csCube, _cubePos, csCube.transform.rotation);
        _instCube.transform.position = new Vector3(_size / 2, 0f, _size / 2);
        _instCube.transform.localScale = new Vector3(_size, _size, _size);
        _instCube.transform.parent = _parentMachines.transform;

        constructionSites.Add(new ConstructionSite(_parentMain, _instanceID));

        _parentMain.transform.position = new Vector3(_bounds.center.x, _groundPosition.y, _bounds.center.z);
        // The site root is parented to a scene object named "_DB", so that object has to exist.
        _parentMain.transform.parent = GameObject.Find("_DB").transform;

        _parentPillars.transform.parent = _parentMain.transform;
        // Shifting each child root by minus half the size centres the 0..size grid on the bounds
        // centre.
        _parentPillars.transform.localPosition = new Vector3(-(_size / 2), 0, -(_size / 2));

        _parentBase.transform.parent = _parentMain.transform;
        _parentBase.transform.localPosition = new Vector3(-(_size / 2), 0, -(_size / 2));

        _parentMachines.transform.parent = _parentMain.transform;
        _parentMachines.transform.localPosition = new Vector3(-(_size / 2), 0, -(_size / 2));

        // Pillars start sunk by the full height so the tween can raise them into place.
        _parentPillars.transform.position = new Vector3(_parentPillars.transform.position.x, _parentPillars.transform.position.y - _height, _parentPillars.transform.position.z);


        buildTime = DBSystemManager.Instance.ReturnFloatValue(_dbSystemID, _id, "_BuildTime");

        // Pillars rise to local Y 0 over the first third of buildTime, then machines rise to
        // height - 1 over the second third. Example: buildTime 9 gives 3 s for each stage and 6 s
        // in all.
        Sequence _seq = DOTween.Sequence();
        _seq.Append(_parentPillars.transform.DOLocalMoveY(0, buildTime * 1 / 3));
        _seq.Append(_parentMachines.transform.DOLocalMoveY(_height - 1, buildTime * 1 / 3));
        _seq.Play();

        yield return null;
    }

    /// <summary>
    /// Offsets a grid corner from the centre by half the size, adding 1 on the axis or axes that
    /// are not zero. Example: centre (10,0,10), size 4, x 4, y 0 gives (13, 0, 8).
    /// </summary>
    Vector3 returnPosition(Vector3 _center, float _size, int _x, int _y)
    {
        Vector3 _vect = new Vector3(0, 0, 0);

        if (_y == 0 || _x == 0)
        {
            if (_y > 0)
            {
                _vect = new Vector3(_center.x - _size * 0.5f + _x, 0, _center.z - _size * 0.5f + (_y + 1));
            }
            else if (_x > 0)
            {
                _vect = new Vector3(_center.x - _size * 0.5f + (_x + 1), 0, _center.z - _size * 0.5f + _y);
            }
            else
            {
                _vect = new Vector3(_center.x - _size * 0.5f + _x, 0, _center.z - _size * 0.5f + _y);
            }
        }
        else
        {
            _vect = new Vector3(_center.x - _size * 0.5f + (_x + 1f), 0, _center.z - _size * 0.5f + (_y + 1f));
        }


        return _vect;
    }

    public void HideMonolithConstructionSite(int _instanceID, Transform _target, Bounds _bounds)
    {
        // Passing null skips the completion sound and voice in HideCS, and no completion event is
        // raised.
        HideCS(_instanceID, _target, _bounds, null);
    }

    public void HideConstructionSite(int _instanceID, Transform _target, Bounds _bounds, Building _building)
    {
        // Raises the completion event before the scaffolding animation starts, using the
        // current-level data ID and instance ID.
        EventManager.instance.Raise(new BuildBuildingCompleteEvent(_target, _building.dataID[_building.currentLevel], _building.instanceIDINT));

        HideCS(_instanceID, _target, _bounds, _building);
    }

    void HideCS(int _instanceID, Transform _target, Bounds _bounds, Building _building)
    {
        // Drops entries whose root object has already been destroyed.
        for (int i = 0; i < constructionSites.Count; i++)
        {
            if (constructionSites[i].constructionSite == null)
            {
                constructionSites.RemoveAt(i);
            }
        }

        for (int i = 0; i < constructionSites.Count; i++)
        {
            if (constructionSites[i].instanceID == _instanceID)
            {
                if (constructionSites[i].constructionSite != null)
                {
                    Transform _parentPillars = constructionSites[i].constructionSite.transform.Find("pillars");
                    Transform _parentMachines = constructionSites[i].constructionSite.transform.Find("machines");

                    Sequence _seq = DOTween.Sequence();
                    // Machines sink to local Y -1 during the first third of buildTime; from that
                    // point on the pillars move down in world Y to just below the bounds height
                    // over another third. The tween ID lets DestroyConstructionSite kill the
                    // sequence.
                    _seq.Append(_parentMachines.transform.DOLocalMoveY(-1, buildTime * 1 / 3));
                    _seq.Insert(buildTime * 1 / 3, _parentPillars.transform.DOMoveY(-_bounds.size.y - 1, buildTime * 1 / 3));
                    _seq.OnComplete(() => { DestroyConstructionSite(i, _instanceID); });
                    _seq.SetId("tweenHidePillars" + _instanceID);
                    _seq.Play();
                }
            }
        }

        // Unity's implicit bool on the component is false for null or destroyed buildings, so
        // monolith sites get no sound.
        if (_building)
        {
            MasterAudio.PlaySound3DAtTransformAndForget("BuildComplete", _building.transform);

            // The "construction complete" voice is used only for new buildings, not after a repair
            // or upgrade.
            if (!_building.isRepairing && !_building.isUpgrading)
            {
                AudioManager.Instance.PlaySystemVoice("constructionComplete");
            }
        }
    }


    /// <summary>
    /// Returns the first site root with this instance ID, or null when none is found.
    /// </summary>
    public GameObject ReturnConstructionSite(int _instanceID)
    {
        for (int i = 0; i < constructionSites.Count; i++)
        {
            if (constructionSites[i].instanceID == _instanceID)
            {
                return constructionSites[i].constructionSite;
            }
        }

        return null;
    }

    void DestroyConstructionSite(int _index, int _instanceID)
    {
        // Kills the hide tween before destroying so no tween keeps working on objects that are
        // gone; every root with a matching ID is destroyed, and the list entries go once HideCS
        // next prunes null roots.
        DOTween.Kill("tweenHidePillars" + _instanceID);
        for (int i = 0; i < constructionSites.Count; i++)
        {
            if (constructionSites[i].instanceID == _instanceID)
            {
                Destroy(constructionSites[i].constructionSite);
            }
        }
    }
}
