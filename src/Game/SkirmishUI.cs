/*
 * Drives the skirmish setup screen: it finds the level folders on disk, lets the player pick a
 * map, set how many of each enemy spawn and choose a game mode, then saves the choice as JSON and
 * loads the loading scene. Setup must run first. It fills dlcs and availablePresets, builds the
 * enemy sliders once, and then either restores the newest saved settings or rolls random ones.
 * tmpWeights, a list of enemy id and count pairs, holds the real enemy counts. The sliders mirror
 * it, and each slider's GameObject name is the enemy ID, which is the only link between a slider
 * and its entry. selectedDLC and selectedMap index into dlcs[selectedDLC].levels.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using I2.Loc;
using UnityEngine.EventSystems;
using Steamworks;

public class SkirmishUI : MonoBehaviour {

    /// <summary>
    /// Settings being shown; LoadSkirmishSettings also overwrites it, so loading a preview or a
    /// preset replaces it.
    /// </summary>
    public SkirmishSettings skirmishSettings;
    /// <summary>
    /// Source of enemy IDs and types; tmpWeights is built from it in pool order, and
    /// RandomizeWeights2 and GetEnemyType rely on that order.
    /// </summary>
    public WaveEnemyPool enemyPool;
    public DataSetcards enemySetcards;
    public MarsformSteamWorkshop steamworkshop;

    [HeaderAttribute("UI")]
    public CanvasGroup skirmishScreen;
    /// <summary>
    /// Dropdown whose options are built in BuildMapList, one per entry of dlcs, in the same order,
    /// so option index equals DLC index.
    /// </summary>
    public UIDifficultyDropdownExtension dlcDropdown;
    public UIDifficultyDropdownExtension difficultyDropdown;
    public UIDifficultyDropdownExtension gameModeDropdown;
    public GameObject mapElement;
    public RectTransform mapListContent;
    public RectTransform mapList;
    public ToggleGroup mapToggleGroup;
    public GameObject btnOpenWorkshop;
    public RawImage previewImage;
    public RawImage presetPreviewImage;
    /// <summary>
    /// Templates are activated while clones are made so the clones start active, then hidden again.
    /// </summary>
    public GameObject weightElementList;
    public RectTransform weightContentList;
    public GameObject weightElementPortrait;
    public RectTransform weightContentPortrait;
    public RectTransform contentStandard;
    public RectTransform contentSpecial;
    public RectTransform contentBoss;
    public Text txtStandardTotal;
    public Text txtSpecialTotal;
    public Text txtBossTotal;
    public Text txtTotalEnemies;
    public Image dangerLevelBar;
    public CanvasGroup standardEnemiesGroup;
    public CanvasGroup specialEnemiesGroup;
    public CanvasGroup bossEnemiesGroup;
    public Toggle useStanardEnemiesToggle;
    public Toggle useSpecialEnemiesToggle;
    public Toggle useBossEnemiesToggle;
    public CanvasGroup btnPlay;
    public ScrollRect weightScrollView;
    public InputField txtSeed;
    public InputField txtMass;
    public InputField txtCrew;
    public InputField txtHubs;
    public InputField txtPresetName;
    public Slider zombieMassslider;
    public Slider timeBetweenWavesSlider;
    public CanvasGroup mapGroup;
    public CanvasGroup enemiesGroup;
    public CanvasGroup settingsGroup;
    public CanvasGroup presetsGroup;
    public CanvasGroup deletePresetGroup;
    public Text txtGameModeInfo;
    public CanvasGroup timeBetweenWavesGroup;
    public Text txtSelectedPreset;
    public GameObject presetElement;
    public RectTransform presetListContent;
    public Text txtDeletePreset;

    /// <summary>
    /// Indexed by difficulty in Rand; each curve maps a position along the health-sorted enemy list
    /// to a fraction of the remaining budget.
    /// </summary>
    public AnimationCurve[] difficultyCurves;
    /// <summary>
    /// Preset file names without ".json", newest write first; selectedPreset and the closures in
    /// BuildPresetsList index into it.
    /// </summary>
    public List<string> availablePresets = new List<string>();
    public List<DLC> dlcs = new List<DLC>();
    /// <summary>
    /// Working copy of per-enemy counts that the sliders show and that is saved as the game's
    /// weights.
    /// </summary>
    public List<SkirmishSettings.Weights> tmpWeights = new List<SkirmishSettings.Weights>();

    /// <summary>
    /// Enemy sliders and the first map list are built only on the first Setup call; later calls
    /// reuse them.
    /// </summary>
    private bool isUIbuilded;
    private int selectedPreset;
    public string dlcFolder = "DLC";
    public string skirmishFolder = "Skirmish";
    /// <summary>
    /// Stays -1 until Setup sets it to 0; BuildMapList builds elements only for the entry at this
    /// index.
    /// </summary>
    private int selectedDLC = -1;
    private int selectedMap = -1;
    private bool listView;
    /// <summary>
    /// seed is what the seed text field holds; lastSeed is the seed used for the last roll, and
    /// GenerateBasedOnSeed compares the two.
    /// </summary>
    private int seed;
    private int lastSeed;
    private int minGroupCount;
    private int maxGroupCount;
    private int enemyCount;
    private int maxTimeBetweenWaves;
    private int currentStandardEnemies;
    private int currentSpecialEnemies;
    private int currentBossEnemies;
    private int totalEnemies;
    /// <summary>
    /// These caps are replaced in Setup by values read from the DBGlobal table, so the initial
    /// numbers only apply before that.
    /// </summary>
    private int maxStandardEnemies = 1000;
    private int maxSpecialEnemies = 500;
    private int maxBossEnemies = 10;
    /// <summary>
    /// Divisor of the danger-bar formula; assigned in BuildEnemyWeights.
    /// </summary>
    private int totalEnemyHealths;
    private int currentTotalEnemyHealths;
    /// <summary>
    /// Current starting mass; CalculateMass starts from it when no rule below applies, so the value
    /// carries over between calls.
    /// </summary>
    private int mass = 2500;
    /// <summary>
    /// Upper bounds that Update clamps the crew and hub fields to every frame.
    /// </summary>
    private int maxCrew = 25;
    private int maxHubs = 10;
    private bool useNormalEnemies;
    private bool useSpecialEnemies;
    private bool useBossEnemies;
    private SkirmishSettings.GameMode gameMode;
    private List<GameObject> maplistElements = new List<GameObject>();
    private List<GameObject> presetListElements = new List<GameObject>();
    private Texture2D previewTex;
    /// <summary>
    /// Both lists are matched by position to the campaign level list, which Setup sorts by
    /// directory path; entry i gives the title key and the spawner count of level i, 20 entries
    /// each.
    /// </summary>
    private List<string> campaignMapID = new List<string> { "BORDERZONE", "DUSTATTWINCRATERS", "BROKENPLAINS", "DEPTHSOFHOLLOWLAKE", "SCARCANYON", "IMPACTSITE", "WASTELAND", "THEABYSS", "COLDHAZE", "BLACKGORGE", "DEADEND", "VALLEYOFTHESHADOW", "HALLTHATWHISPERS", "PHANTOM", "SANGUINEMESA", "NOMANSLAND", "SILENTRIDGE", "THEASCENT", "TERMINALVELOCITY", "THERISING" };
    private List<int> campaignSpawnerCount = new List<int> { 2, 2, 4, 4, 3, 2, 5, 2, 1, 2, 3, 4, 6, 6, 6, 5, 6, 4, 10, 10 };
    private LevelManager.LevelProperties levelSettings;
    /// <summary>
    /// CalculateMass recomputes the campaign mass only when LevelName's level differs from this;
    /// SetGameMode clears it to force a recompute.
    /// </summary>
    private string lastSelectedLevel;
    /// <summary>
    /// RandNEW picks one model per group at random and reads enemyWeights[i] for the i-th slider in
    /// that group, so each model needs at least as many entries as the group has sliders.
    /// </summary>
    public List<EnemyWeightsDistributionModel> normalEnemyWeightsModel = new List<EnemyWeightsDistributionModel>();
    public List<EnemyWeightsDistributionModel> specialEnemyWeightsModel = new List<EnemyWeightsDistributionModel>();
    public List<EnemyWeightsDistributionModel> bossEnemyWeightsModel = new List<EnemyWeightsDistributionModel>();
    public List<Steamworks.PublishedFileId_t> subscribedItemList;
    private bool subscribedItemsLoaded;

    void OnEnable() {
    }

    void Update() {
        // A left click while some UI object is selected marks the settings as edited by showing
        // the NEW label.
        if (Input.GetMouseButtonDown(0)) {
            if (EventSystem.current.currentSelectedGameObject != null) {
                SetNewPreset();
            }
        }
        // A failed parse leaves 0, so text that is not a number is replaced by "0" on the next
        // frame; values above the cap snap back to it.
        int tmpCrew = 0;
        int.TryParse(txtCrew.text, out tmpCrew);
        txtCrew.text = Mathf.Clamp(tmpCrew, 0, maxCrew).ToString();

        int tmpHubs = 0;
        int.TryParse(txtHubs.text, out tmpHubs);
        txtHubs.text = Mathf.Clamp(tmpHubs, 0, maxHubs).ToString();
    }

    public void Hide() {
        skirmishScreen.blocksRaycasts = false;
        skirmishScreen.DOFade(0f, 0.2f);
    }

    /// <summary>
    /// Rebuilds the DLC and preset lists from disk, then restores the newest saved settings or
    /// falls back to random defaults, and finally localizes the dropdowns and reads the group caps
    /// from the database.
    /// </summary>
    public void Setup() {

        useNormalEnemies = true;
        useSpecialEnemies = true;
        useBossEnemies = true;

        selectedDLC = 0;

        dlcs = new List<DLC>();

        string dlcPath = Path.Combine(Application.streamingAssetsPath, dlcFolder);

        // Each subfolder of StreamingAssets/DLC becomes one entry named after the folder.
        string[] dlcDirectories = Directory.GetDirectories(dlcPath);

        for (int i = 0; i < dlcDirectories.Length; i++) {
            // Folders whose path contains this id are skipped, so the entry added below from
            // persistentDataPath is the only one with that id.
            if (dlcDirectories[i].Contains("Marsform") == false) {
                dlcs.Add(new DLC(Path.GetFileName(dlcDirectories[i]), dlcDirectories[i]));
            }
        }

        //marsform dlc
        string marsformPath = Path.Combine(Application.persistentDataPath, "Marsform");
        if (Directory.Exists(marsformPath)) {
            Debug.Log("Directory exists " + marsformPath);
        }
        // Added even when the folder is missing; the scan below then finds neither Levels nor Maps
        // and the entry stays without levels.
        dlcs.Add(new DLC("Marsform", marsformPath));

        //workshop dlc
        if(SteamManager.Initialized) {
            // The Workshop entry has no path; its levels are filled by BuildMapList from the Steam
            // install folder each time it is selected.
            dlcs.Add(new DLC("Workshop", string.Empty));
        }

        //scan map directories
        for (int d = 0; d < dlcs.Count; d++) {
            // A Levels folder is used in preference to Maps; each subfolder becomes one level
            // whose id is the folder name.
            if (Directory.Exists(Path.Combine(dlcs[d].path, "Levels"))) {
                string[] mapDirectories = Directory.GetDirectories(Path.Combine(dlcs[d].path, "Levels"));
                // Sorting gives a stable order, which the map toggles, saved levelIndex values and
                // the campaign lists all index by.
                Array.Sort(mapDirectories);
                for (int m = 0; m < mapDirectories.Length; m++) {
                    dlcs[d].levels.Add(new DLC.DLCLevelInfo(Path.GetFileName(mapDirectories[m]), mapDirectories[m]));
                }
            } else if (Directory.Exists(Path.Combine(dlcs[d].path, "Maps"))) {
                string[] mapDirectories = Directory.GetDirectories(Path.Combine(dlcs[d].path, "Maps"));
                Array.Sort(mapDirectories);
                for (int m = 0; m < mapDirectories.Length; m++) {
                    dlcs[d].levels.Add(new DLC.DLCLevelInfo(Path.GetFileName(mapDirectories[m]), mapDirectories[m]));
                }
            } else {
                //workshop item
                Debug.Log("workshop");
            }
        }

        availablePresets = new List<string>();
        string presetsPath = Path.Combine(Application.persistentDataPath, this.skirmishFolder);

        if (Directory.Exists(presetsPath)) {
            DirectoryInfo dir = new DirectoryInfo(presetsPath);
            var fileInfo = dir.GetFiles("*.json");

            // Newest first: StartSkirmishGameIE writes "Last Game.json" after any named preset, so
            // after a game index 0 is the last game and the LoadSkirmishSettings(0) call below
            // restores it.
            var orderedFileNames = fileInfo.OrderByDescending(f => f.LastWriteTime).ToArray();

            fileInfo = orderedFileNames;

            for (int i = 0; i < fileInfo.Length; i++) {
                availablePresets.Add(Path.GetFileNameWithoutExtension(fileInfo[i].Name));
            }
        } else {
            // Created so that later preset saves have a folder to write into.
            Directory.CreateDirectory(presetsPath);
        }

        Debug.Log("load skirimish settings");
        skirmishSettings = LoadSkirmishSettings(0);

        // The difficulty dropdown shows which database data folder is loaded.
        difficultyDropdown.value = DBSystemManager.Instance.loadedDataFolder;

        if (isUIbuilded == false) {
            // Runs synchronously up to its first yield, so for a non-Workshop entry the map list
            // exists before the code below continues.
            StartCoroutine(BuildMapList());

            BuildEnemyWeights();

            isUIbuilded = true;
        }


        selectedPreset = 0;
        txtSelectedPreset.text = LocalizationManager.GetTranslation("Skirmish/LASTGAME");

        if (skirmishSettings != null) {
            // AssignValues runs only once the fade-in completes, so the restored values appear
            // after the screen is visible.
            skirmishScreen.DOFade(1f, 0.2f).OnComplete(() => AssignValues());

        } else {
            // No saved settings: every pool enemy starts at zero before the random roll fills the
            // counts.
            tmpWeights = new List<SkirmishSettings.Weights>();

            for (int i = 0; i < enemyPool.enemies.Count; i++) {
                tmpWeights.Add(new SkirmishSettings.Weights(enemyPool.enemies[i].ID, 0));
            }

            // lastSeed is zero at this point, so GenerateBasedOnSeed compares it with the new seed
            // and reuses that seed rather than rolling another.
            GenerateSeed();
            GenerateBasedOnSeed();

            txtMass.text = "3000";
            txtCrew.text = "4";
            txtHubs.text = "4";

            SetZombiemasses(17f);
            zombieMassslider.value = 17f;
            SetMaxTimeBetweenWaves(10f);
            timeBetweenWavesSlider.value = 20f;

            // SetGameMode(0) computes the mass before SelectMap; SelectMap then replaces the mass,
            // hub and crew text for campaign and persistentDataPath levels.
            SetGameMode(0);
            SelectDLC(0);
            // Assumes the first DLC entry has at least one level, since SelectMap indexes
            // levels[0] directly.
            SelectMap(0);

            txtSelectedPreset.text = LocalizationManager.GetTranslation("Skirmish/NEW");

            skirmishScreen.DOFade(1f, 0.2f);
        }

        skirmishScreen.blocksRaycasts = true;

        // The difficulty dropdown must have three options and the game-mode dropdown two, or these
        // writes go out of range.
        difficultyDropdown.options[0].text = LocalizationManager.GetTranslation("Global/02_WALKING ON MARS");
        difficultyDropdown.options[1].text = LocalizationManager.GetTranslation("Global/03_CHALLENGING");
        difficultyDropdown.options[2].text = LocalizationManager.GetTranslation("Global/04_NERVES OF STEEL");

        gameModeDropdown.options[0].text = LocalizationManager.GetTranslation("Skirmish/WAVES");
        gameModeDropdown.options[1].text = LocalizationManager.GetTranslation("Skirmish/OUTBREAK");

        // The database values are truncated to int; the "MAX" labels below show these caps.
        maxStandardEnemies = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MaxStandard");
        maxSpecialEnemies = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MaxSpecial");
        maxBossEnemies = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MaxBoss");

        txtStandardTotal.text = "MAX " + maxStandardEnemies.ToString();
        txtSpecialTotal.text = "MAX " + maxSpecialEnemies.ToString();
        txtBossTotal.text = "MAX " + maxBossEnemies.ToString();
    }

    /// <summary>
    /// Rebuilds the map toggles for the selected DLC and the DLC dropdown options. Only the
    /// selected entry gets list rows, but every entry gets a dropdown option.
    /// </summary>
    public IEnumerator BuildMapList() {

        mapElement.SetActive(true);

        // Old rows are destroyed before new ones are made, so switching DLCs never stacks two
        // lists.
        for (int i = 0; i < maplistElements.Count; i++) {
            Destroy(maplistElements[i]);
        }

        maplistElements = new List<GameObject>();

        List<Dropdown.OptionData> _dropdownData = new List<Dropdown.OptionData>();
        dlcDropdown.ClearOptions();

        for (int d = 0; d < dlcs.Count; d++) {

            if (d == selectedDLC) {

                int tmp = 0;

                #region steamworks

                // For Workshop the level list is rebuilt each time from the install folder; the
                // list is shortened at the bottom to make room for the workshop button.
                if (dlcs[selectedDLC].id == "Workshop") {

                    dlcs[d].levels = new List<DLC.DLCLevelInfo>();
                    mapList.offsetMin = new Vector2(25f, 75f);
                    btnOpenWorkshop.SetActive(true);

                    CoroutineWithData cd = new CoroutineWithData(this, GetWorkshopItemInstallLocation());
                    // Waits for the lookup coroutine; CoroutineWithData exposes the last value it
                    // yielded, which is the install folder or an empty string.
                    yield return cd.coroutine;
                    string workshopPath = cd.result as string;
                    Debug.Log("Workshop path " + workshopPath);

                    if (!string.IsNullOrEmpty(workshopPath)) {
                        // Each subfolder is one installed item; the level id is the name of its
                        // first .mform file and the level path is the subfolder.
                        string[] directoryPaths = Directory.GetDirectories(workshopPath);

                        for (int i = 0; i < directoryPaths.Length; i++) {
                            Debug.Log(directoryPaths[i] + " " + Path.GetFileName(directoryPaths[i]));
                            string[] filePaths = Directory.GetFiles(directoryPaths[i], "*.mform", SearchOption.TopDirectoryOnly);
                            dlcs[d].levels.Add(new DLC.DLCLevelInfo(Path.GetFileNameWithoutExtension(filePaths[0]), directoryPaths[i]));
                        }
                    }
                }

                #endregion Steamworks

                else {
                    mapList.offsetMin = new Vector2(25f, 5f);
                    btnOpenWorkshop.SetActive(false);
                }

                //assign new
                for (int l = 0; l < dlcs[d].levels.Count; l++) {
                    // The for variable l is a single variable shared by every iteration, so the
                    // lambda below captures this per-iteration copy; otherwise every toggle would
                    // call SelectMap with the final count.
                    int t = tmp;
                    GameObject newCheckpoint = Instantiate(mapElement, Vector3.zero, Quaternion.identity);
                    newCheckpoint.transform.SetParent(mapListContent, false);
                    string _levelName = string.Empty;
                    // Campaign titles come from the translation table by position in
                    // campaignMapID; other levels show their folder or file name.
                    if (dlcs[d].id == "Campaign") {
                        _levelName = LocalizationManager.GetTranslation(campaignMapID[l] + "/TITLE").ToUpper();
                    } else {
                        _levelName = dlcs[d].levels[l].id;
                    }
                    newCheckpoint.GetComponentInChildren<Text>().text = _levelName;

                    maplistElements.Add(newCheckpoint);

                    Toggle _toggle = newCheckpoint.GetComponent<Toggle>();
                    // The toggle's bool is ignored, so SelectMap(t) also runs when a toggle turns
                    // off.
                    _toggle.onValueChanged.AddListener((a) => SelectMap(t));

                    // The last campaign level, index 19, gets a row but it is hidden, so it cannot
                    // be picked from the list.
                    if (dlcs[d].id == "Campaign" && l == campaignMapID.Count - 1) {
                        newCheckpoint.gameObject.SetActive(false);
                    }

                    tmp++;
                }

                // Rows are 70 units tall; 20 campaign levels give a content height of 1400.
                mapListContent.sizeDelta = new Vector2(0f, 70 * dlcs[d].levels.Count);

                mapElement.SetActive(false);
            }

            string _dlcName = LocalizationManager.GetTranslation("Skirmish/" + dlcs[d].id.ToUpper());
            // If the translation comes back empty, the uppercased id is shown instead.
            if (_dlcName != string.Empty) {
                _dropdownData.Add(new Dropdown.OptionData(_dlcName));
            } else {
                _dropdownData.Add(new Dropdown.OptionData(dlcs[d].id.ToUpper()));
            }

        }

        dlcDropdown.AddOptions(_dropdownData);
        // Sets the shown option without raising the dropdown's change event, so no listener on it
        // fires during the rebuild.
        dlcDropdown.SetValueWithoutNotify(selectedDLC);

        yield return null;
    }

    /// <summary>
    /// Yields the folder that contains the first subscribed item's install folder, or an empty
    /// string when there are no subscriptions or Steam reports no location. The caller scans that
    /// parent folder, so other items count only if they are installed beside the first one.
    /// </summary>
    public IEnumerator GetWorkshopItemInstallLocation() {
        uint subscribedCount = SteamUGC.GetNumSubscribedItems();
        PublishedFileId_t[] subscribedFiles = new PublishedFileId_t[subscribedCount];
        SteamUGC.GetSubscribedItems(subscribedFiles, (uint)subscribedFiles.Length);

        ulong sizeOnDisk = 0;
        string installLocation = string.Empty;
        uint timeStamp = 0;

        if (subscribedFiles.Length > 0) {
            // 1024 is the buffer size Steam may use for the returned folder path.
            SteamUGC.GetItemInstallInfo(subscribedFiles[0], out sizeOnDisk, out installLocation, 1024, out timeStamp);
        }
        if (!string.IsNullOrEmpty(installLocation)) {
            yield return Directory.GetParent(installLocation).ToString();
        } else {
            yield return string.Empty;
        }
    }

    /// <summary>
    /// Comparison for List.Sort, ascending by database health, plus shield for every enemy except
    /// the PARASITE and CRYOFATWALKER ids. It queries the database on each comparison.
    /// </summary>
    private int SortByHealth(WaveEnemyPool.Enemy e1, WaveEnemyPool.Enemy e2) {
        float health1 = DBSystemManager.Instance.ReturnFloatValue("DBUnits", e1.ID, "_Health");
        float health2 = DBSystemManager.Instance.ReturnFloatValue("DBUnits", e2.ID, "_Health");
        if (!e1.ID.Contains("PARASITE") && !e1.ID.Contains("CRYOFATWALKER")) {
            health1 += DBSystemManager.Instance.ReturnFloatValue("DBUnits", e1.ID, "_Shield");
        }

        if (!e2.ID.Contains("PARASITE") && !e2.ID.Contains("CRYOFATWALKER")) {
            health2 += DBSystemManager.Instance.ReturnFloatValue("DBUnits", e2.ID, "_Shield");
        }
        return health1.CompareTo(health2);
    }

    /// <summary>
    /// Makes one slider card per pool enemy except CREWINFECTED, sorted by health and placed in the
    /// standard, special or boss container by type. Slider order in each container therefore
    /// follows health, which RandNEW's weight models rely on.
    /// </summary>
    public void BuildEnemyWeights() {
        weightElementList.SetActive(true);
        weightElementPortrait.SetActive(true);

        List<WaveEnemyPool.Enemy> _enemies = new List<WaveEnemyPool.Enemy>();

        //minus crewinfected
        for (int i = 0; i < enemyPool.enemies.Count; i++) {
            if (enemyPool.enemies[i].ID == "CREWINFECTED") {
                continue;
            }
            _enemies.Add(enemyPool.enemies[i]);
        }

        _enemies.Sort(SortByHealth);

        int tmp = 0;

        for (int i = 0; i < _enemies.Count; i++) {
            int t = tmp;

            //Portrait,
            GameObject newSliderPortrait = Instantiate(weightElementPortrait, Vector3.zero, Quaternion.identity);
            // weak and normal both go to the standard group; a type not listed here keeps the card
            // under the template's own parent.
            if (_enemies[i].type == WaveEnemyPool.enemyType.weak || _enemies[i].type == WaveEnemyPool.enemyType.normal) {
                newSliderPortrait.transform.SetParent(contentStandard, false);
            } else if (_enemies[i].type == WaveEnemyPool.enemyType.special) {
                newSliderPortrait.transform.SetParent(contentSpecial, false);
            } else if (_enemies[i].type == WaveEnemyPool.enemyType.boss) {
                newSliderPortrait.transform.SetParent(contentBoss, false);
            }

            Text _txtEnemyPortrait = newSliderPortrait.transform.Find("txtEnemy").GetComponent<Text>();
            _txtEnemyPortrait.text = LocalizationManager.GetTranslation("Enemies/" + _enemies[i].ID.ToUpper());

            Text _txtPercentPortrait = newSliderPortrait.transform.Find("txtPercent").GetComponent<Text>();
            _txtPercentPortrait.text = "0";

            // These two ids show the multiplier label; UpdateWeightView counts each of them seven
            // times in the total.
            if (_enemies[i].ID.Contains("PARASITE") || _enemies[i].ID.Contains("CRYOFATWALKER")) {
                Text _txtMultiplierPortraitt = newSliderPortrait.transform.Find("txtMultiplier").GetComponent<Text>();
                _txtMultiplierPortraitt.gameObject.SetActive(true);
            }

            RawImage _setcard = newSliderPortrait.transform.GetComponentInChildren<RawImage>();
            // The first setcard image of the matching ID is used; if several setcards match, the
            // last one wins.
            for (int s = 0; s < enemySetcards.setcards.Count; s++) {
                if (enemySetcards.setcards[s].ID == _enemies[i].ID) {
                    _setcard.texture = enemySetcards.setcards[s].image[0];
                    _setcard.SetNativeSize();
                }
            }
            float _health = DBSystemManager.Instance.ReturnFloatValue("DBUnits", _enemies[i].ID, "_Health");

            Slider _sliderPortrait = newSliderPortrait.GetComponentInChildren<Slider>();

            // Captures t, this card's slider, label and health, so each slider reports its own
            // enemy to SetWeight whenever its value changes.
            _sliderPortrait.onValueChanged.AddListener((a) => SetWeight(t, _sliderPortrait.value, _txtPercentPortrait, _enemies[t].type, _enemies[t].ID, _health));
            // The slider's name becomes the enemy ID; SetWeight, UpdateWeightView and RandNEW find
            // sliders and tmpWeights entries by this name.
            _sliderPortrait.name = _enemies[t].ID;

            // The 10th to 12th enemies by health get a max of 10; UpdateWeightView later resets
            // every slider's max to its group cap.
            if (i == 9 || i == 10 || i == 11) {
                _sliderPortrait.maxValue = 10f;
            }

            tmp++;
        }

        weightContentList.sizeDelta = new Vector2(0f, 60 * _enemies.Count);
        // The portrait content has a fixed height of 870, unlike the list view, which grows by 60
        // per enemy.
        weightContentPortrait.sizeDelta = new Vector2(0f, 870f);

        weightElementList.SetActive(false);
        weightElementPortrait.SetActive(false);

        float fatwalkerHealth = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "FATWALKER", "_Health");
        float fireHealth = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "FIRE", "_Health");
        float shockerHealth = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "SHOCKER", "_Health");
        // With this divisor the danger bar is full at 500 when total health reaches 47000: (47000
        // - 2000) * 500 / 45000 = 500, while 24500 gives 250.
        totalEnemyHealths = 45000;
    }

    /// <summary>
    /// Switches the scroll view between the list and portrait layouts; listView starts false, so
    /// the first call shows the list.
    /// </summary>
    public void ChangeWeightView() {
        listView = !listView;

        if (listView == true) {
            weightContentList.gameObject.SetActive(true);
            weightScrollView.content = weightContentList;
            weightContentPortrait.gameObject.SetActive(false);
        } else {
            weightContentPortrait.gameObject.SetActive(true);
            weightScrollView.content = weightContentPortrait;
            weightContentList.gameObject.SetActive(false);
        }

        UpdateWeightView();
    }

    /// <summary>
    /// Copies tmpWeights into the sliders, recounts the enemy total and summed health, and
    /// refreshes the mass, the play button and the danger bar. Each value assignment raises the
    /// slider's change event, so SetWeight also runs for it and may cap the value to its group's
    /// remaining room.
    /// </summary>
    public void UpdateWeightView() {
        Slider[] _slidersStandard = contentStandard.GetComponentsInChildren<Slider>();
        Slider[] _slidersSpecial = contentSpecial.GetComponentsInChildren<Slider>();
        Slider[] _slidersBoss = contentBoss.GetComponentsInChildren<Slider>();

        int tmpTotal = 0;
        currentTotalEnemyHealths = 0;

        for (int i = 0; i < _slidersStandard.Length; i++) {
            // The max is set before the value so a count above the old max is not clamped when
            // assigned.
            _slidersStandard[i].maxValue = maxStandardEnemies;

            for (int s = 0; s < tmpWeights.Count; s++) {
                if (_slidersStandard[i].name == tmpWeights[s].id) {
                    _slidersStandard[i].value = tmpWeights[s].weight;
                    tmpTotal += tmpWeights[s].weight;
                }
            }

            // Health is multiplied by the slider value after any capping, so the bar reflects what
            // the slider shows rather than the raw tmpWeights entry.
            currentTotalEnemyHealths += (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", _slidersStandard[i].name, "_Health") * (int)_slidersStandard[i].value;
        }

        for (int i = 0; i < _slidersSpecial.Length; i++) {
            _slidersSpecial[i].maxValue = maxSpecialEnemies;

            for (int s = 0; s < tmpWeights.Count; s++) {
                if (_slidersSpecial[i].name == tmpWeights[s].id) {
                    _slidersSpecial[i].value = tmpWeights[s].weight;
                    int tmp = 1;
                    if (tmpWeights[s].id.Contains("PARASITE") || tmpWeights[s].id.Contains("CRYOFATWALKER")) {
                        // Each of these counts seven times in the total: 3 parasites add 21.
                        tmp = 7;
                    }
                    tmpTotal += tmpWeights[s].weight * tmp;
                }
            }

            currentTotalEnemyHealths += (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", _slidersSpecial[i].name, "_Health") * (int)_slidersSpecial[i].value;
        }

        for (int i = 0; i < _slidersBoss.Length; i++) {
            _slidersBoss[i].maxValue = maxBossEnemies;

            for (int s = 0; s < tmpWeights.Count; s++) {
                if (_slidersBoss[i].name == tmpWeights[s].id) {
                    _slidersBoss[i].value = tmpWeights[s].weight;
                    tmpTotal += tmpWeights[s].weight;
                }
            }

            currentTotalEnemyHealths += (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", _slidersBoss[i].name, "_Health") * (int)_slidersBoss[i].value;
        }

        mass = CalculateMass();

        txtTotalEnemies.text = tmpTotal.ToString();
        txtMass.text = mass.ToString();

        // With nothing to spawn the play button is faded out and blocks no clicks.
        if (tmpTotal <= 0) {
            btnPlay.alpha = 0.01f;
            btnPlay.interactable = false;
            btnPlay.blocksRaycasts = false;
        } else {
            btnPlay.alpha = 1f;
            btnPlay.interactable = true;
            btnPlay.blocksRaycasts = true;
        }

        // Integer math: 12000 total health gives (10000 * 500) / 45000 = 111; only the upper end
        // is capped.
        int barVal = ((currentTotalEnemyHealths - 2000) * 500) / totalEnemyHealths;

        if (barVal > 500) {
            barVal = 500;
        }

        dangerLevelBar.rectTransform.sizeDelta = new Vector2(barVal, 10f);
    }

    /// <summary>
    /// Group sizes span four values, for example 17 gives 17 to 20.
    /// </summary>
    public void SetZombiemasses(float _value) {
        minGroupCount = (int)_value;
        maxGroupCount = (int)_value + 3;
    }

    public void SetEnemyCount(float _value) {
        enemyCount = (int)_value;
    }

    public void SetMaxTimeBetweenWaves(float _value) {
        maxTimeBetweenWaves = (int)_value;
    }

    /// <summary>
    /// Slider callback: caps the new count so its group's sum stays within the group cap, stores it
    /// in tmpWeights and refreshes totals, mass, play button and danger bar. Example: cap 1000,
    /// other standard sliders at 900, request 250, stored value 100.
    /// </summary>
    public void SetWeight(int _index, float _value, Text _txtPercent, WaveEnemyPool.enemyType _enemyType, string _ID, float _health) {
        int tmp = (int)_value;
        int parasite = 0;
        int tmpTotal = 0;
        int total = 0;
        Slider[] _slidersStandard = contentStandard.GetComponentsInChildren<Slider>();
        Slider[] _slidersSpecial = contentSpecial.GetComponentsInChildren<Slider>();
        Slider[] _slidersBoss = contentBoss.GetComponentsInChildren<Slider>();

        switch (_enemyType) {
            case WaveEnemyPool.enemyType.weak:
            case WaveEnemyPool.enemyType.normal:
                total = maxStandardEnemies;
                
                // Sum of every other slider in the group; the changed one is found by its name,
                // the enemy ID.
                for (int i = 0; i < _slidersStandard.Length; i++) {
                    if (_slidersStandard[i].name != _ID) {
                        tmpTotal += (int)_slidersStandard[i].value;
                    }
                }

                for (int i = 0; i < _slidersStandard.Length; i++) {
                    if (_slidersStandard[i].name == _ID) {

                        if (tmpTotal + tmp > total) {
                            tmp = total - tmpTotal;
                        }

                        // Writing the capped value raises the change event again; the second call
                        // sees the same value, so it stops there.
                        _slidersStandard[i].value = tmp;
                    }
                }

                int _weightCountStandard = 0;

                for (int i = 0; i < _slidersStandard.Length; i++) {
                    for (int t = 0; t < enemyPool.enemies.Count; t++) {
                        if (_slidersStandard[i].name == enemyPool.enemies[t].ID) {
                            _weightCountStandard += (int)_slidersStandard[i].value;
                        }
                    }
                }

                for (int i = 0; i < _slidersStandard.Length; i++) {
                    // When the group is exactly full, every slider still at zero is faded and
                    // stops taking clicks; any other state restores them.
                    if (_weightCountStandard == maxStandardEnemies && _slidersStandard[i].value == 0f) {
                        CanvasGroup _group = _slidersStandard[i].transform.parent.GetComponent<CanvasGroup>();
                        _group.alpha = 0.1f;
                        _group.blocksRaycasts = false;
                    } else {
                        CanvasGroup _group = _slidersStandard[i].transform.parent.GetComponent<CanvasGroup>();
                        _group.alpha = 1f;
                        _group.blocksRaycasts = true;
                    }
                }

                // Kept in fields so later calls for other groups can add this group's last total.
                currentStandardEnemies = tmpTotal + tmp;
                break;

            case WaveEnemyPool.enemyType.special:
                total = maxSpecialEnemies;

                for (int i = 0; i < _slidersSpecial.Length; i++) {
                    if (_slidersSpecial[i].name != _ID) {
                        tmpTotal += (int)_slidersSpecial[i].value;
                    }
                }

                for (int i = 0; i < _slidersSpecial.Length; i++) {
                    if (_slidersSpecial[i].name == _ID) {

                        if (tmpTotal + tmp > total) {
                            tmp = total - tmpTotal;
                        }

                        _slidersSpecial[i].value = tmp;

                        // parasite holds this slider's count only when it is one of these two ids;
                        // the display adds six more per unit, giving the same seven-fold count as
                        // UpdateWeightView.
                        if (_slidersSpecial[i].name.Contains("PARASITE") || _slidersSpecial[i].name.Contains("CRYOFATWALKER")) {
                            parasite += tmp;
                        }
                    }
                }

                int _weightCountSpecial = 0;

                for (int i = 0; i < _slidersSpecial.Length; i++) {
                    for (int t = 0; t < enemyPool.enemies.Count; t++) {
                        if (_slidersSpecial[i].name == enemyPool.enemies[t].ID) {
                            _weightCountSpecial += (int)_slidersSpecial[i].value;
                        }
                    }
                }

                for (int i = 0; i < _slidersSpecial.Length; i++) {
                    if (_weightCountSpecial == maxSpecialEnemies && _slidersSpecial[i].value == 0f) {
                        CanvasGroup _group = _slidersSpecial[i].transform.parent.GetComponent<CanvasGroup>();
                        _group.alpha = 0.1f;
                        _group.blocksRaycasts = false;
                    } else {
                        CanvasGroup _group = _slidersSpecial[i].transform.parent.GetComponent<CanvasGroup>();
                        _group.alpha = 1f;
                        _group.blocksRaycasts = true;
                    }
                }

                currentSpecialEnemies = tmpTotal + tmp;
                break;

            case WaveEnemyPool.enemyType.boss:
                total = maxBossEnemies;


                for (int i = 0; i < _slidersBoss.Length; i++) {
                    if (_slidersBoss[i].name != _ID) {
                        tmpTotal += (int)_slidersBoss[i].value;
                    }
                }

                for (int i = 0; i < _slidersBoss.Length; i++) {
                    if (_slidersBoss[i].name == _ID) {
                        if (tmpTotal + tmp > total) {
                            tmp = total - tmpTotal;
                        }
                        _slidersBoss[i].value = tmp;
                    }
                }

                int _weightCountBoss = 0;

                for (int i = 0; i < _slidersBoss.Length; i++) {
                    for (int t = 0; t < enemyPool.enemies.Count; t++) {
                        if (_slidersBoss[i].name == enemyPool.enemies[t].ID) {
                            _weightCountBoss += (int)_slidersBoss[i].value;
                        }
                    }
                }

                for (int i = 0; i < _slidersBoss.Length; i++) {
                    if (_weightCountBoss == maxBossEnemies && _slidersBoss[i].value == 0f) {
                        CanvasGroup _group = _slidersBoss[i].transform.parent.GetComponent<CanvasGroup>();
                        _group.alpha = 0.1f;
                        _group.blocksRaycasts = false;
                    } else {
                        CanvasGroup _group = _slidersBoss[i].transform.parent.GetComponent<CanvasGroup>();
                        _group.alpha = 1f;
                        _group.blocksRaycasts = true;
                    }
                }

                currentBossEnemies = tmpTotal + tmp;
                break;

        }
        //check health

        currentTotalEnemyHealths = 0;

        // Health is recomputed from every tmpWeights entry, not just the group changed, after
        // writing the new count for this ID.
        for (int i = 0; i < tmpWeights.Count; i++) {
            if (tmpWeights[i].id == _ID) {
                tmpWeights[i].weight = tmp;
            }
            currentTotalEnemyHealths += (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", tmpWeights[i].id, "_Health") * tmpWeights[i].weight;
        }

        _txtPercent.text = tmp.ToString();

        txtTotalEnemies.text = (currentStandardEnemies + currentSpecialEnemies + parasite * 6 + currentBossEnemies).ToString();
        // totalEnemies counts each enemy once, without the parasite multiplier used in the label.
        totalEnemies = currentStandardEnemies + currentSpecialEnemies + currentBossEnemies;

        mass = CalculateMass();
        txtMass.text = mass.ToString();

        if (currentStandardEnemies + currentSpecialEnemies + currentBossEnemies <= 0) {
            btnPlay.alpha = 0.01f;
            btnPlay.interactable = false;
            btnPlay.blocksRaycasts = false;
        } else {
            btnPlay.alpha = 1f;
            btnPlay.interactable = true;
            btnPlay.blocksRaycasts = true;
        }
        int barVal = ((currentTotalEnemyHealths - 2000) * 500) / totalEnemyHealths;

        if (barVal > 500) {
            barVal = 500;
        }

        dangerLevelBar.rectTransform.sizeDelta = new Vector2(barVal, 10f);
    }

    /// <summary>
    /// Rebuilding the map list also rebuilds the DLC dropdown options.
    /// </summary>
    public void SelectDLC(int _index) {
        selectedDLC = _index;

        StartCoroutine(BuildMapList());
    }

    /// <summary>
    /// Turns on the toggle at the index, which through its listener calls SelectMap, and indents
    /// its label. An index past the list turns every toggle off and resets the labels.
    /// </summary>
    private void SetMaplistToggle(int _index) {
        if (_index < maplistElements.Count) {
            maplistElements[_index].GetComponent<Toggle>().isOn = true;
            maplistElements[_index].GetComponentInChildren<Text>().rectTransform.anchoredPosition3D = new Vector3(30f, -2.0f, 0f);
        } else {
            for (int i = 0; i < maplistElements.Count; i++) {
                maplistElements[i].GetComponent<Toggle>().isOn = false;
                maplistElements[i].GetComponentInChildren<Text>().rectTransform.anchoredPosition3D = new Vector3(0f, -2.0f, 0f);
            }
        }
    }

    /// <summary>
    /// Publishes the chosen level to LevelName, loads its preview and, for campaign and
    /// persistentDataPath levels, fills mass, hubs and crew. Expects the index to be valid for the
    /// selected DLC.
    /// </summary>
    public void SelectMap(int _index) {
        selectedMap = _index;

        LevelName.Instance.level = dlcs[selectedDLC].levels[selectedMap].id;
        LevelName.Instance.dlcName = dlcs[selectedDLC].id;

        //load preview
        string previewPath = string.Empty;
        previewPath = Path.Combine(dlcs[selectedDLC].levels[selectedMap].path, "preview.png");


        // Without a preview.png the last loaded texture stays in place.
        if (File.Exists(previewPath)) {

            byte[] bytes = File.ReadAllBytes(previewPath);
            previewTex = new Texture2D(2, 2);
            previewTex.LoadImage(bytes);
        }

        previewImage.texture = previewTex;

        LevelName.Instance.previewImage = previewTex;

        //load campaign level settings
        LevelName.Instance.levelFilePath = Path.Combine(dlcs[selectedDLC].levels[selectedMap].path, dlcs[selectedDLC].levels[selectedMap].id + ".mform");

        if (dlcs[selectedDLC].id == "Campaign") {
            // Campaign levels must have settings/levelsettings.json; its start energy and start
            // crew fill the hub and crew fields.
            string levelSettingsFile = Path.Combine(Path.Combine(dlcs[selectedDLC].levels[selectedMap].path, "settings"), "levelsettings.json");
            StreamReader sr = new StreamReader(levelSettingsFile);
            string inputString = sr.ReadToEnd();
            sr.Close();

            levelSettings = JsonConvert.DeserializeObject<LevelManager.LevelProperties>(inputString);

            // LevelName's level was set above, so CalculateMass sees a new campaign level and
            // recomputes.
            mass = CalculateMass();

            txtMass.text = mass.ToString();
            txtHubs.text = levelSettings.startEnergy.ToString();
            txtCrew.text = levelSettings.startCrewPool.ToString();
        }

        if (dlcs[selectedDLC].id == "Marsform") {

            txtMass.text = CalculateMass().ToString();
            txtHubs.text = "4";
            txtCrew.text = "6";
        }
    }

    /// <summary>
    /// Returns the starting mass. For a campaign level that changed since the last call: 2000 minus
    /// 250 per resource field beyond the first, at most 1000, plus 2000 in outbreak, plus 250 per
    /// spawner beyond the first, at most 1000. Example: 3 fields, 5 spawners, wave mode gives 2000
    /// - 500 + 1000 = 2500. Calls for the same level return the current mass.
    /// </summary>
    private int CalculateMass() {
        ResourcesManager.ResourceFields rf = null;

        int fields = 0;
        int gameModeMass = mass;
        int addedMass = 0;
        int normalEnemiesMass = 0;

        if (dlcs[selectedDLC].id == "Campaign" && lastSelectedLevel != LevelName.Instance.level) {
            gameModeMass = 2000;

            lastSelectedLevel = LevelName.Instance.level;
            // The resource field map comes from
            // StreamingAssets/DLC/<dlc>/Levels/<level>/settings/resfieldmap.map; without it no
            // field deduction is made.
            string _resourceFieldsPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), "resfieldmap.map");
            if (File.Exists(_resourceFieldsPath)) {
                StreamReader sr = new StreamReader(_resourceFieldsPath);
                string input = sr.ReadToEnd();
                sr.Close();

                rf = JsonConvert.DeserializeObject<ResourcesManager.ResourceFields>(input);
            }

            if (rf != null) {
                fields = 250 * (rf.fields.Count - 1);
                if (fields > 1000) {
                    fields = 1000;
                }
            }

            if (gameMode == SkirmishSettings.GameMode.outbreak) {
                addedMass = 2000;
            }

            // campaignSpawnerCount is indexed by the selected map, so the campaign map order must
            // match that list.
            if (selectedMap > -1) {
                int spawnerCount = campaignSpawnerCount[selectedMap];
                normalEnemiesMass = (spawnerCount - 1) * 250;
                if (normalEnemiesMass > 1000) {
                    normalEnemiesMass = 1000;
                }
            }
        } else if (dlcs[selectedDLC].id == "Marsform") {
            if (gameMode == SkirmishSettings.GameMode.wave) {
                gameModeMass = 2000;
            } else {
                gameModeMass = 3000;
            }
        }

        int _mass = gameModeMass - fields + addedMass + normalEnemiesMass;

        return _mass;
    }

    /// <summary>
    /// Sets the mode from the dropdown index; outbreak fades and locks the time-between-waves
    /// control, and survival leaves that control as it was.
    /// </summary>
    public void SetGameMode(int _index) {
        switch (_index) {
            case 0:
                gameMode = SkirmishSettings.GameMode.wave;
                timeBetweenWavesGroup.alpha = 1f;
                timeBetweenWavesGroup.interactable = true;
                break;

            case 1:
                gameMode = SkirmishSettings.GameMode.outbreak;
                timeBetweenWavesGroup.alpha = 0.1f;
                timeBetweenWavesGroup.interactable = false;
                break;

            case 2:
                gameMode = SkirmishSettings.GameMode.survival;

                break;
        }

        // Clearing this forces CalculateMass to redo the campaign formula, since the outbreak
        // bonus depends on the mode.
        lastSelectedLevel = string.Empty;
        mass = CalculateMass();
        txtMass.text = mass.ToString();

        ShowGameModeInfo(_index);
    }

    /// <summary>
    /// Index 2 leaves the previous info text in place.
    /// </summary>
    public void ShowGameModeInfo(int _index) {
        switch (_index) {
            case 0:
                txtGameModeInfo.text = LocalizationManager.GetTranslation("Skirmish/WAVEINFO");
                break;

            case 1:
                txtGameModeInfo.text = LocalizationManager.GetTranslation("Skirmish/OUTBREAKINFO");
                break;

            case 2:

                break;
        }
    }

    /// <summary>
    /// Called with the seed field's text; text that fails to parse sets the seed to 0.
    /// </summary>
    public void SetSeed(string _seed) {
        int.TryParse(_seed, out seed);
    }

    public void GenerateSeed() {
        // TickCount is milliseconds since system start; seeding Unity's global generator makes the
        // following Random calls repeat for the same seed.
        seed = Environment.TickCount;
        txtSeed.text = seed.ToString();
        UnityEngine.Random.seed = seed;
        lastSeed = seed;
    }

    /// <summary>
    /// Rolls enemy counts. If the seed field still holds the seed of the last roll, a new seed is
    /// made; if the player typed a different one, that seed is reused, so the same typed seed
    /// repeats the same counts.
    /// </summary>
    public void GenerateBasedOnSeed() {
        if (seed == lastSeed) {
            GenerateSeed();
        } else {
            lastSeed = seed;
            UnityEngine.Random.seed = seed;
        }

        //random difficulty
        int diff = UnityEngine.Random.Range(0, 3);

        RandomizeWeights(diff);

        SetNewPreset();
    }

    public void RandomizeWeights(int _difficulty) {
        // RandNEW has no yield before its last line, so all its random draws happen inside this
        // call, right after the seed is set.
        StartCoroutine(RandNEW(0));
    }

    /// <summary>
    /// Fills tmpWeights by seeded weighted draws. For each group it picks a total count from a
    /// fixed list and a weight model, then assigns that many enemies one at a time to sliders
    /// chosen by weight. The count and model draws happen even for a disabled group; only the
    /// per-enemy draws are skipped.
    /// </summary>
    private IEnumerator RandNEW(int _difficulty) {
        //standart enemies
        Slider[] _slidersStandard = contentStandard.GetComponentsInChildren<Slider>();
        Slider[] _slidersSpecial = contentSpecial.GetComponentsInChildren<Slider>();
        Slider[] _slidersBoss = contentBoss.GetComponentsInChildren<Slider>();

        int[] possibleNormalEnemiesCount = new int[] { 310, 400, 500, 600, 700 };
        List<int> selectedNormalEnemies = new List<int>();
        List<int> normalEnemiesWeights = new List<int>();

        int selectedNormalEnemiesCountIndex = UnityEngine.Random.Range(0, possibleNormalEnemiesCount.Length);
        int maxNormalEnemies = possibleNormalEnemiesCount[selectedNormalEnemiesCountIndex];

        int selectedNormalEnemyDistModel = UnityEngine.Random.Range(0, normalEnemyWeightsModel.Count);

        for (int i = 0; i < _slidersStandard.Length; i++) {
            selectedNormalEnemies.Add(0);
            // Weights are read by slider position, which follows the health sort from
            // BuildEnemyWeights.
            normalEnemiesWeights.Add(normalEnemyWeightsModel[selectedNormalEnemyDistModel].enemyWeights[i]);
        }

        if (useNormalEnemies) {
            for (int s = 0; s < maxNormalEnemies; s++) {
                int _selectedIndex = ReturnEnemyIndexByWeight(normalEnemiesWeights);

                if (_selectedIndex != -1) {
                    selectedNormalEnemies[_selectedIndex]++;
                }
            }
        }

        //special enemies
        int[] possibleSpecialEnemiesCount = new int[] { 40, 60, 80, 120, 160, 200, 250, 295 };
        List<int> selectedSpecialEnemies = new List<int>();
        List<int> specialEnemiesWeights = new List<int>();

        // Local cap for this roll; it shadows the field, and the field's cap still limits these
        // counts when SetWeight runs.
        int maxSpecialEnemies = possibleSpecialEnemiesCount[UnityEngine.Random.Range(0, possibleSpecialEnemiesCount.Length)];

        int selectedSpecialEnemyDistModel = UnityEngine.Random.Range(0, specialEnemyWeightsModel.Count);

        for (int i = 0; i < _slidersSpecial.Length; i++) {
            selectedSpecialEnemies.Add(0);
            specialEnemiesWeights.Add(specialEnemyWeightsModel[selectedSpecialEnemyDistModel].enemyWeights[i]);
        }

        if (useSpecialEnemies) {
            for (int s = 0; s < maxSpecialEnemies; s++) {
                int _selectedIndex = ReturnEnemyIndexByWeight(specialEnemiesWeights);

                if (_selectedIndex != -1) {
                    selectedSpecialEnemies[_selectedIndex]++;
                }
            }
        }

        int[] possibleBossEnemiesCount;

        // The boss count depends on the standard count: the smallest, 310, allows 0 or 1 bosses;
        // any larger one allows 1, 3, 4 or 5.
        if (selectedNormalEnemiesCountIndex > 0) {
            possibleBossEnemiesCount = new int[] { 1, 3, 4, 5 };
        } else {
            possibleBossEnemiesCount = new int[] { 0, 1 };
        }

        List<int> selectedBossEnemies = new List<int>();
        List<int> bossEnemiesWeights = new List<int>();

        int maxBossEnemies = possibleBossEnemiesCount[UnityEngine.Random.Range(0, possibleBossEnemiesCount.Length)];

        int selectedBossEnemyDistModel = UnityEngine.Random.Range(0, bossEnemyWeightsModel.Count);

        for (int i = 0; i < _slidersBoss.Length; i++) {
            selectedBossEnemies.Add(0);
            bossEnemiesWeights.Add(bossEnemyWeightsModel[selectedBossEnemyDistModel].enemyWeights[i]);
        }

        if (useBossEnemies) {
            for (int s = 0; s < maxBossEnemies; s++) {
                int _selectedIndex = ReturnEnemyIndexByWeight(bossEnemiesWeights);

                if (_selectedIndex != -1) {
                    selectedBossEnemies[_selectedIndex]++;
                }
            }
        }

        // Counts are written back by matching slider names to tmpWeights ids; entries with no
        // slider, such as CREWINFECTED, keep their old count.
        for (int i = 0; i < tmpWeights.Count; i++) {
            for (int s = 0; s < _slidersStandard.Length; s++) {
                if (tmpWeights[i].id == _slidersStandard[s].name) {
                    tmpWeights[i].weight = selectedNormalEnemies[s];
                }
            }

            for (int s = 0; s < _slidersSpecial.Length; s++) {
                if (tmpWeights[i].id == _slidersSpecial[s].name) {
                    tmpWeights[i].weight = selectedSpecialEnemies[s];
                }
            }

            for (int s = 0; s < _slidersBoss.Length; s++) {
                if (tmpWeights[i].id == _slidersBoss[s].name) {
                    tmpWeights[i].weight = selectedBossEnemies[s];
                }
            }
        }

        // Pushes the new counts into the sliders, which also runs SetWeight for each and applies
        // the group caps.
        UpdateWeightView();

        yield return null;
    }

    /// <summary>
    /// Weighted pick: a random number below the total weight is walked down the list. Example:
    /// weights [5, 0, 3], draw 6: 6 is not below 5, leaving 1; not below 0; below 3, so index 2. A
    /// zero total or an empty list returns -1.
    /// </summary>
    private int ReturnEnemyIndexByWeight(List<int> _weights) {
        int selectedEnemyIndex = -1;

        int _totalWeight = _weights.Sum(t => t);
        int _selectedWeight = UnityEngine.Random.Range(0, _totalWeight);

        for (int w = 0; w < _weights.Count; w++) {
            if (_selectedWeight < _weights[w]) {
                selectedEnemyIndex = w;
                break;
            }
            _selectedWeight -= _weights[w];
        }

        return selectedEnemyIndex;
    }

    /// <summary>
    /// Curve-based roll: clears every slider and count, then gives each health-sorted enemy except
    /// the last a random share of its type's remaining budget (800 standard, 150 special, 10 boss),
    /// scaled by the difficulty curve.
    /// </summary>
    private IEnumerator Rand(int _difficulty) {

        float _sample = 1f / (enemyPool.enemies.Count - 1);

        Slider[] _slidersStandard = contentStandard.GetComponentsInChildren<Slider>();
        Slider[] _slidersSpecial = contentSpecial.GetComponentsInChildren<Slider>();
        Slider[] _slidersBoss = contentBoss.GetComponentsInChildren<Slider>();

        for (int i = 0; i < _slidersStandard.Length; i++) {
            _slidersStandard[i].value = 0;
        }

        for (int i = 0; i < _slidersSpecial.Length; i++) {
            _slidersSpecial[i].value = 0;
        }

        for (int i = 0; i < _slidersBoss.Length; i++) {
            _slidersBoss[i].value = 0;
        }

        for (int i = 0; i < tmpWeights.Count; i++) {
            tmpWeights[i].weight = 0;
        }

        int _currentMaxStandardEnemies = 800;
        int _currentMaxSpecialEnemies = 150;
        int _currentMaxBossEnemies = 10;

        List<WaveEnemyPool.Enemy> _enemies = new List<WaveEnemyPool.Enemy>();

        //minus crewinfected
        for (int i = 0; i < enemyPool.enemies.Count; i++) {
            if (enemyPool.enemies[i].ID == "CREWINFECTED") {
                continue;
            }
            _enemies.Add(enemyPool.enemies[i]);
        }

        _enemies.Sort(SortByHealth);

        for (int a = 0; a < _enemies.Count - 1; a++) {
            int _selectedWeight = 0;
            float _tmpRandomLength = 0f;

            WaveEnemyPool.enemyType _typeToCreate = _enemies[a].type;

            switch (_typeToCreate) {
                case WaveEnemyPool.enemyType.weak:
                case WaveEnemyPool.enemyType.normal:
                    if (useNormalEnemies == false) {
                        break;
                    }
                    _sample = 1f / 4f;
                    // The curve input is the enemy's position across all types times the type's
                    // step, so it can pass 1: the 6th enemy at step 1/4 reads the curve at 1.5.
                    _tmpRandomLength = difficultyCurves[_difficulty].Evaluate(_sample * (a + 1));
                    // Random.Range with ints excludes the upper bound, and each pick is subtracted
                    // so later enemies of the type draw from what is left.
                    _selectedWeight = UnityEngine.Random.Range(0, (int)(_currentMaxStandardEnemies * _tmpRandomLength));
                    _currentMaxStandardEnemies -= _selectedWeight;
                    break;

                case WaveEnemyPool.enemyType.special:
                    if (useSpecialEnemies == false) {
                        break;
                    }
                    _sample = 1f / 7f;
                    _tmpRandomLength = difficultyCurves[_difficulty].Evaluate(_sample * (a + 1));
                    _selectedWeight = UnityEngine.Random.Range(0, (int)(_currentMaxSpecialEnemies * _tmpRandomLength));
                    _currentMaxSpecialEnemies -= _selectedWeight;
                    break;

                case WaveEnemyPool.enemyType.boss:
                    if (useBossEnemies == false) {
                        break;
                    }
                    _sample = 1f / 3f;
                    _tmpRandomLength = difficultyCurves[_difficulty].Evaluate(_sample * (a + 1));
                    _selectedWeight = UnityEngine.Random.Range(0, (int)(_currentMaxBossEnemies * _tmpRandomLength));
                    _currentMaxBossEnemies -= _selectedWeight;
                    break;

            }

            for (int w = 0; w < tmpWeights.Count; w++) {
                if (tmpWeights[w].id == _enemies[a].ID) {
                    tmpWeights[w].weight = _selectedWeight;
                }
            }
        }

        // One frame passes before the sliders are refreshed from tmpWeights.
        yield return null;

        UpdateWeightView();
    }

    /// <summary>
    /// Point-budget roll: picks random pool enemies until their procedural points use up the
    /// difficulty's budget, then gives each picked enemy a random count that shrinks as its points
    /// grow. Writes tmpWeights by pool index, so tmpWeights must be in pool order.
    /// </summary>
    public void RandomizeWeights2(int _difficulty) {
        int _maxPoints = 120;
        int _enemyCount = 150;

        // One quota per type slot from GetEnemyType; -1 means unlimited.
        int[] _enemyTypeBalancing = new int[] { -1, -1, -1 };

        switch (_difficulty) {
            case 0:
                _maxPoints = 110;
                _enemyCount = 125;
                _enemyTypeBalancing = new int[3] { -1, 3, 0 };
                break;

            case 1:
                _maxPoints = 125;
                _enemyCount = 150;
                _enemyTypeBalancing = new int[3] { -1, 4, 2 };
                break;

            case 2:
                _maxPoints = 140;
                _enemyCount = 200;
                _enemyTypeBalancing = new int[3] { -1, -1, -1 };
                break;
        }

        List<int> _selectedEnemiesIndex = new List<int>();

        for (int i = 0; i < enemyPool.enemies.Count; i++) {
            tmpWeights[i].weight = 0;
        }

        // Counts rejected picks, whether repeats or over quota; after 10 the loop stops even if
        // budget remains.
        int _guardCounter = 10;
        while (_enemyCount > 0) {
            int _enemyIndex = UnityEngine.Random.Range(0, enemyPool.enemies.Count);

            int _enemyPoints = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", enemyPool.enemies[_enemyIndex].ID, "_ProceduralPoints");
            bool _alreadySelected = false;

            for (int _e = 0; _e < _selectedEnemiesIndex.Count; _e++) {
                if (_enemyIndex == _selectedEnemiesIndex[_e]) {
                    _alreadySelected = true;
                }
            }

            int _index = GetEnemyType(_enemyIndex);
            if (_enemyTypeBalancing[_index] == -1) {

            } else {
                // A quota of n admits n-1 picks: 3 drops to 2, then 1, and at 1 further picks of
                // that type are rejected. The quota also drops when the picked enemy is a repeat.
                if (_enemyTypeBalancing[_index] - 1 > 0) {
                    _enemyTypeBalancing[_index] -= 1;
                } else {
                    _alreadySelected = true;
                }
            }

            if (!_alreadySelected) {
                _enemyCount -= _enemyPoints;
                _selectedEnemiesIndex.Add(_enemyIndex);
            } else {
                _guardCounter -= 1;
                if (_guardCounter <= 0) {
                    _enemyCount = 0;
                }
            }
        }

        for (int i = 0; i < enemyPool.enemies.Count; i++) {
            for (int s = 0; s < _selectedEnemiesIndex.Count; s++) {
                if (i == _selectedEnemiesIndex[s]) {
                    int _enemyPoints = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", enemyPool.enemies[i].ID, "_ProceduralPoints");
                    // Example: 10 points with a 125-point cap gives a limit of 100 - 8 = 92, so
                    // the count is drawn from 10 to 91.
                    int _enemySpawnWeightLimit = 100 - ((_enemyPoints * 100) / _maxPoints);
                    tmpWeights[i].weight = UnityEngine.Random.Range(100 / _enemyPoints, _enemySpawnWeightLimit);
                }
            }

            // The last enemy in the pool always ends with zero.
            if (i == enemyPool.enemies.Count - 1) {
                tmpWeights[i].weight = 0;
            }
        }

        UpdateWeightView();
        SetNewPreset();
    }

    /// <summary>
    /// Maps a pool index to a quota slot: 0 to 3 give 0, 4 to 8 and 12 to 14 give 1, 9 to 11 give
    /// 2, and any other index gives 0.
    /// </summary>
    private int GetEnemyType(int _selected) {
        switch (_selected) {
            case 0:
                return 0;
            case 1:
                return 0;

            case 2:
                return 0;

            case 3:
                return 0;

            case 4:
                return 1;

            case 5:
                return 1;

            case 6:
                return 1;

            case 7:
                return 1;

            case 8:
                return 1;

            case 9:
                return 2;

            case 10:
                return 2;

            case 11:
                return 2;

            case 12:
                return 1;

            case 13:
                return 1;

            case 14:
                return 1;
        }

        return 0;
    }

    public void StartSkirmishGame() {
        StartCoroutine(StartSkirmishGameIE());
    }

    /// <summary>
    /// Reads the fields into a SkirmishSettings, saves it as a named preset if a name is entered
    /// and always as "Last Game", fills LevelName for the next scene and starts loading. Fields
    /// that fail to parse become 0.
    /// </summary>
    private IEnumerator StartSkirmishGameIE() {
        //get info parameters from ui
        int _mass = 0;
        int _crew = 0;
        int _hubCount = 0;
        bool _userGenerated = false;
        int _numberOfPaths = 0;

        int.TryParse(txtMass.text, out _mass);
        int.TryParse(txtCrew.text, out _crew);
        int.TryParse(txtHubs.text, out _hubCount);

        // Workshop levels and persistentDataPath levels are flagged as user-generated.
        if (dlcs[selectedDLC].id == "Workshop" || dlcs[selectedDLC].id == "Marsform") {
            _userGenerated = true;
        }

        // tmpWeights is handed over as the weights list; _numberOfPaths is always 0 here.
        skirmishSettings = new SkirmishSettings(gameMode, seed, _mass, _crew, minGroupCount, maxGroupCount, enemyCount, _hubCount, maxTimeBetweenWaves, tmpWeights, _numberOfPaths, dlcs[selectedDLC].id, dlcs[selectedDLC].levels[selectedMap].id, selectedMap, _userGenerated);

        if (txtPresetName.text != string.Empty) {
            SaveSkirmishPreset(txtPresetName.text);
        }

        //give some time to delete needed files
        float _startTime = Time.time;
        while (Time.time < _startTime + 0.1f) {
            yield return null;
        }

        SaveSkirmishSettings();

        LevelName.Instance.level = dlcs[selectedDLC].levels[selectedMap].id;
        LevelName.Instance.levelID = dlcs[selectedDLC].levels[selectedMap].id;
        LevelName.Instance.dlcName = dlcs[selectedDLC].id;
        LevelName.Instance.levelIndex = selectedMap;
        LevelName.Instance.skirmishMode = true;
        LevelName.Instance.skirmishGameMode = skirmishSettings.gameMode;

        StartCoroutine(LoadSceneIE());
    }

    /// <summary>
    /// Waits a frame, then loads the loading scene asynchronously; with activation allowed, Unity
    /// switches to it once loading finishes.
    /// </summary>
    private IEnumerator LoadSceneIE() {
        yield return null;
        AsyncOperation _aop = Application.LoadLevelAsync("XX_loadingScene");
        _aop.allowSceneActivation = true;

        while (_aop.progress < 0.9f) {
            yield return null;
        }

        _aop.allowSceneActivation = true;
    }

    /// <summary>
    /// Fades the preset panel in and the three setup panels out; interactivity and raycast blocking
    /// change only when each fade completes.
    /// </summary>
    public void ShowPresetsList() {
        presetsGroup.DOFade(1f, 0.2f).OnComplete(() => SetCanvasGroupValues(presetsGroup, true, true));
        mapGroup.DOFade(0f, 0.2f).OnComplete(() => SetCanvasGroupValues(mapGroup, false, false));
        enemiesGroup.DOFade(0f, 0.2f).OnComplete(() => SetCanvasGroupValues(enemiesGroup, false, false));
        settingsGroup.DOFade(0f, 0.2f).OnComplete(() => SetCanvasGroupValues(settingsGroup, false, false));
        BuildPresetsList();
    }

    public void HidePresetsList() {
        presetsGroup.DOFade(0f, 0.2f).OnComplete(() => SetCanvasGroupValues(presetsGroup, false, false));
        mapGroup.DOFade(1f, 0.2f).OnComplete(() => SetCanvasGroupValues(mapGroup, true, true));
        enemiesGroup.DOFade(1f, 0.2f).OnComplete(() => SetCanvasGroupValues(enemiesGroup, true, true));
        settingsGroup.DOFade(1f, 0.2f).OnComplete(() => SetCanvasGroupValues(settingsGroup, true, true));
    }

    private void SetCanvasGroupValues(CanvasGroup _group, bool _interactable, bool _blockRaycasts) {
        _group.interactable = _interactable;
        _group.blocksRaycasts = _blockRaycasts;
    }

    /// <summary>
    /// Recreates one row per preset, each toggle previewing and each click trigger opening the
    /// delete prompt for its index. "Last Game" gets a hidden row so row indices stay equal to
    /// availablePresets indices.
    /// </summary>
    private void BuildPresetsList() {

        presetElement.SetActive(true);

        for (int i = 0; i < presetListElements.Count; i++) {
            Destroy(presetListElements[i]);
        }

        int tmp = 0;
        int firstEntryTmp = -1;

        for (int p = 0; p < availablePresets.Count; p++) {
            // Per-iteration copy so each row's callbacks keep their own index.
            int t = tmp;


            GameObject newPreset = Instantiate(presetElement, Vector3.zero, Quaternion.identity);
            newPreset.transform.SetParent(presetListContent, false);

            string _presetName = availablePresets[p];
            newPreset.GetComponentInChildren<Text>().text = _presetName;

            presetListElements.Add(newPreset);

            Toggle _toggle = newPreset.GetComponentInChildren<Toggle>();
            _toggle.onValueChanged.AddListener((a) => LoadPresetPreview(t));

            EventTrigger _trigger = newPreset.GetComponentInChildren<EventTrigger>();
            EventTrigger.Entry _entry = new EventTrigger.Entry();
            _entry.eventID = EventTriggerType.PointerClick;
            _entry.callback.AddListener((eventData) => DeletePreset(t));

            _trigger.triggers.Add(_entry);


            if (availablePresets[p] == "Last Game") {
                newPreset.gameObject.SetActive(false);
            } else if (firstEntryTmp == -1) {
                firstEntryTmp = p;
            }

            tmp++;
        }

        presetListContent.sizeDelta = new Vector2(0f, 70 * availablePresets.Count);

        presetElement.SetActive(false);

        // With a single preset nothing is previewed; otherwise the first visible row is previewed.
        if (availablePresets.Count > 1) {
            LoadPresetPreview(firstEntryTmp);
        }
    }

    /// <summary>
    /// Loads the preset at the index into skirmishSettings and shows its level preview. A preset
    /// naming an unknown DLC falls back to entry 0, and an out-of-range level index keeps the
    /// current preview.
    /// </summary>
    public void LoadPresetPreview(int _index) {
        selectedPreset = _index;

        SkirmishSettings _preset = LoadSkirmishSettings(selectedPreset);

        if (_preset == null) {
            return;
        }

        int _dlcIndex = 0;

        for (int i = 0; i < dlcs.Count; i++) {
            if (dlcs[i].id == _preset.dlc) {
                _dlcIndex = i;
            }
        }

        string previewPath = string.Empty;
        if (_preset.levelIndex >= 0 && _preset.levelIndex < dlcs[_dlcIndex].levels.Count) {
            previewPath = Path.Combine(dlcs[_dlcIndex].levels[_preset.levelIndex].path, "preview.png");
        }


        if (File.Exists(previewPath)) {

            byte[] bytes = File.ReadAllBytes(previewPath);
            previewTex = new Texture2D(2, 2);
            previewTex.LoadImage(bytes);
        }

        previewImage.texture = previewTex;
        presetPreviewImage.texture = previewTex;

        LevelName.Instance.previewImage = previewTex;
    }

    /// <summary>
    /// Relies on LoadSkirmishSettings having put the preset into skirmishSettings, which
    /// AssignValues reads.
    /// </summary>
    public void LoadPreset() {
        SkirmishSettings _preset = LoadSkirmishSettings(selectedPreset);

        if (_preset != null) {
            AssignValues();
        }

        HidePresetsList();
    }

    /// <summary>
    /// Steps forward through every preset, "Last Game" included, wrapping to 0 after the last.
    /// </summary>
    public void NextPreset() {
        if (selectedPreset + 1 < availablePresets.Count) {
            selectedPreset += 1;
        } else {
            selectedPreset = 0;
        }

        SkirmishSettings _preset = LoadSkirmishSettings(selectedPreset);

        if (_preset != null) {
            AssignValues();
        }
    }

    /// <summary>
    /// Steps back, wrapping from 0 to the last index; with 3 presets, 0 goes to 2.
    /// </summary>
    public void PreviousPreset() {
        if (selectedPreset - 1 > -1) {
            selectedPreset -= 1;
        } else {
            selectedPreset = availablePresets.Count - 1;
        }

        SkirmishSettings _preset = LoadSkirmishSettings(selectedPreset);

        if (_preset != null) {
            AssignValues();
        }
    }

    /// <summary>
    /// Shows the delete prompt with the preset's name; nothing is removed until ConfirmDeletePreset
    /// runs.
    /// </summary>
    public void DeletePreset(int _index) {
        txtDeletePreset.text = availablePresets[_index];
        selectedPreset = _index;

        presetsGroup.DOFade(0f, 0.2f).OnComplete(() => SetCanvasGroupValues(presetsGroup, false, false));
        deletePresetGroup.DOFade(1f, 0.2f).OnComplete(() => SetCanvasGroupValues(deletePresetGroup, true, true));
    }
    
    /// <summary>
    /// Deletes the file of the remembered preset, removes it from the list and rebuilds the rows,
    /// since every row's callback holds an index that has now shifted.
    /// </summary>
    public void ConfirmDeletePreset() {
        //delete file
        string filePath = Path.Combine(Path.Combine(Application.persistentDataPath, skirmishFolder), availablePresets[selectedPreset] + ".json");

        File.Delete(filePath);

        //refresh presetlist
        availablePresets.RemoveAt(selectedPreset);
        selectedPreset = 0;
        BuildPresetsList();
        CloseDeletePreset();
    }

    public void CloseDeletePreset() {
        deletePresetGroup.DOFade(0f, 0.2f).OnComplete(() => SetCanvasGroupValues(deletePresetGroup, false, false));
        presetsGroup.DOFade(1f, 0.2f).OnComplete(() => SetCanvasGroupValues(presetsGroup, true, true));
    }
    
    /// <summary>
    /// Writes skirmishSettings as indented JSON to "Last Game.json", replacing the file from the
    /// previous game.
    /// </summary>
    private void SaveSkirmishSettings() {
        string output = JsonConvert.SerializeObject(skirmishSettings, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        string FilePath = Path.Combine(Path.Combine(Application.persistentDataPath, skirmishFolder), "Last Game.json");
        File.WriteAllText(FilePath, output);
    }

    /// <summary>
    /// The preset name is used as the file name, so saving under an existing name replaces that
    /// preset.
    /// </summary>
    private void SaveSkirmishPreset(string _presetName) {
        string output = JsonConvert.SerializeObject(skirmishSettings, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        string FilePath = Path.Combine(Path.Combine(Application.persistentDataPath, skirmishFolder), _presetName + ".json");
        File.WriteAllText(FilePath, output);
    }

    /// <summary>
    /// Reads preset file N into skirmishSettings and returns it; returns null when there are no
    /// presets, the file is missing or the JSON fails to parse. The index is used outside the try
    /// block, so it must be within availablePresets.
    /// </summary>
    private SkirmishSettings LoadSkirmishSettings(int _presetIndex) {
        if (availablePresets.Count > 0) {

            string path = Path.Combine(Path.Combine(Application.persistentDataPath, skirmishFolder), availablePresets[_presetIndex] + ".json");

            if (File.Exists(path)) {

                try {
                    StreamReader sr = new StreamReader(path);
                    string inputString = sr.ReadToEnd();
                    sr.Close();

                    skirmishSettings = JsonConvert.DeserializeObject<SkirmishSettings>(inputString);

                    return skirmishSettings;
                } catch {
                    //faild to load skirmish setttings
                    Debug.Log("error loading skirmish settings");

                    return null;
                }
            } else {
                Debug.Log("file does not exist: " + path);
                return null;
            }
        } else {
            return null;
        }
    }
    /// <summary>
    /// One source of levels: the id is shown in the dropdown and compared against "Campaign" and
    /// "Workshop", and path is the root searched for Levels or Maps.
    /// </summary>
    [Serializable]
    public class DLC {
        public string id;
        public string path;

        public List<DLCLevelInfo> levels = new List<DLCLevelInfo>();

        public DLC(string _id, string _path) {
            id = _id;
            path = _path;
        }

        [Serializable]
        public class DLCLevelInfo {
            public string id;
            public string path;

            public DLCLevelInfo(string _id, string _path) {
                id = _id;
                path = _path;
            }
        }

    }
    [Serializable]
    public class EnemyWeightsDistributionModel {
        public List<int> enemyWeights = new List<int>();
    }

    /// <summary>
    /// Shows the NEW label once the settings no longer match a loaded preset.
    /// </summary>
    public void SetNewPreset() {
        txtSelectedPreset.text = LocalizationManager.GetTranslation("Skirmish/NEW");
    }

    /// <summary>
    /// Turning a group off fades and locks it and zeroes its counts in tmpWeights; turning it back
    /// on only unlocks it, so the counts stay at zero until edited or rolled.
    /// </summary>
    public void SetUseNormalEnemies(bool _result) {
        useNormalEnemies = _result;

        if (_result == false) {
            standardEnemiesGroup.alpha = 0.09f;
            standardEnemiesGroup.blocksRaycasts = false;
            standardEnemiesGroup.interactable = false;
            Slider[] _sliders = contentStandard.GetComponentsInChildren<Slider>();
            for (int i = 0; i < tmpWeights.Count; i++) {
                for (int s = 0; s < _sliders.Length; s++) {
                    if (tmpWeights[i].id == _sliders[s].name) {
                        tmpWeights[i].weight = 0;
                    }
                }
            }


            UpdateWeightView();
        } else {
            standardEnemiesGroup.alpha = 1f;
            standardEnemiesGroup.blocksRaycasts = true;
            standardEnemiesGroup.interactable = true;
        }
    }

    public void SetUseSpecialEnemies(bool _result) {
        useSpecialEnemies = _result;

        if (_result == false) {
            specialEnemiesGroup.alpha = 0.09f;
            specialEnemiesGroup.blocksRaycasts = false;
            specialEnemiesGroup.interactable = false;
            Slider[] _sliders = contentSpecial.GetComponentsInChildren<Slider>();
            for (int i = 0; i < tmpWeights.Count; i++) {
                for (int s = 0; s < _sliders.Length; s++) {
                    if (tmpWeights[i].id == _sliders[s].name) {
                        tmpWeights[i].weight = 0;
                    }
                }
            }

            UpdateWeightView();
        } else {
            specialEnemiesGroup.alpha = 1f;
            specialEnemiesGroup.blocksRaycasts = true;
            specialEnemiesGroup.interactable = true;
        }
    }

    public void SetUseBossEnemies(bool _result) {
        useBossEnemies = _result;

        if (_result == false) {
            bossEnemiesGroup.alpha = 0.09f;
            bossEnemiesGroup.blocksRaycasts = false;
            bossEnemiesGroup.interactable = false;
            Slider[] _sliders = contentBoss.GetComponentsInChildren<Slider>();
            for (int i = 0; i < tmpWeights.Count; i++) {
                for (int s = 0; s < _sliders.Length; s++) {
                    if (tmpWeights[i].id == _sliders[s].name) {
                        tmpWeights[i].weight = 0;
                    }
                }
            }

            UpdateWeightView();
        } else {
            bossEnemiesGroup.alpha = 1f;
            bossEnemiesGroup.blocksRaycasts = true;
            bossEnemiesGroup.interactable = true;
        }
    }

    /// <summary>
    /// Pushes skirmishSettings into the UI: seed, DLC and map, enemy counts, game mode, then mass,
    /// hubs and crew. Those three are written last, so the saved values replace what SelectMap and
    /// SetGameMode computed.
    /// </summary>
    private void AssignValues() {
        seed = skirmishSettings.seed;
        txtSeed.text = seed.ToString();

        for (int i = 0; i < dlcs.Count; i++) {
            if (dlcs[i].id == skirmishSettings.dlc) {
                // Setting the dropdown value may raise its change event; SelectDLC is called
                // directly as well so the map list is rebuilt either way.
                dlcDropdown.value = i;
                SelectDLC(i);
            }
        }

        // Turning the toggle on calls SelectMap through its listener; this needs the map list
        // rebuilt by SelectDLC above, which happens within that call except for Workshop.
        SetMaplistToggle(skirmishSettings.levelIndex);


        // Copies each entry so later slider edits do not change the loaded settings object.
        tmpWeights = new List<SkirmishSettings.Weights>();

        for (int i = 0; i < skirmishSettings.weights.Count; i++) {
            tmpWeights.Add(new SkirmishSettings.Weights(skirmishSettings.weights[i].id, skirmishSettings.weights[i].weight));
        }

        // Settings without weights get a zero count for every pool enemy, so the sliders still
        // have entries to match.
        if (tmpWeights.Count == 0) {
            for (int i = 0; i < enemyPool.enemies.Count; i++) {
                tmpWeights.Add(new SkirmishSettings.Weights(enemyPool.enemies[i].ID, 0));
            }
        }

        UpdateWeightView();

        SkirmishSettings.GameMode _mode = skirmishSettings.gameMode;
        switch (_mode) {
            case SkirmishSettings.GameMode.wave:
                gameModeDropdown.value = 0;
                SetGameMode(0);
                break;
            case SkirmishSettings.GameMode.outbreak:
                gameModeDropdown.value = 1;
                SetGameMode(1);
                break;
            case SkirmishSettings.GameMode.survival:
                gameModeDropdown.value = 2;
                SetGameMode(2);
                break;
        }
        txtMass.text = skirmishSettings.mass.ToString();
        txtHubs.text = skirmishSettings.hubCount.ToString();
        txtCrew.text = skirmishSettings.crew.ToString();

        // Needs a valid selectedPreset; Setup reaches here only after a preset file was loaded, so
        // the list is not empty.
        if (availablePresets[selectedPreset] == "Last Game") {
            txtSelectedPreset.text = LocalizationManager.GetTranslation("Skirmish/LASTGAME");
        } else {
            txtSelectedPreset.text = availablePresets[selectedPreset].ToUpper();
        }
    }
}
