/*
 * Saves the running level to a JSON file and rebuilds a level from one. SaveLevel gathers the
 * placed buildings, the resource counters and each wave spawner's current group into a LevelSave,
 * and SaveToFile writes it under StreamingAssets/SaveGame. Loading goes through the static flags:
 * F6 sets fileToLoad and loadSaveGame and restarts the game, and when OnGameInitSetupReady is
 * raised CheckLoadSaveGameIE waits two seconds and then either loads that file or raises
 * OnGameIsReady at once. LoadLevelIE creates one building per frame, then activates them all,
 * restores resources and shifts the spawners' first delays before it raises OnGameIsReady.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Steamworks;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Static, so the value set on F6 survives the restart that follows; CheckLoadSaveGameIE clears
    /// it before loading so the file is loaded only once.
    /// </summary>
    public static bool loadSaveGame;
    /// <summary>
    /// Set to true only at the very end of LoadLevelIE, and nothing here sets it back to false.
    /// </summary>
    public bool savepointLoaded;
    /// <summary>
    /// Holds the snapshot last built by SaveLevel; SaveToFile serializes whatever it holds at the
    /// time of the call.
    /// </summary>
    public LevelSave levelSave;

    private static string saveContent = string.Empty;
    /// <summary>
    /// Only the file name, without the folder; it stays empty until this instance has saved once,
    /// so F6 before any F5 leaves fileToLoad empty and the restart loads nothing.
    /// </summary>
    private string lastSavedFile = string.Empty;
    public string fileExtension = ".mrsave";
    /// <summary>
    /// A name relative to StreamingAssets/SaveGame; CheckLoadSaveGameIE adds the folder.
    /// </summary>
    public static string fileToLoad = string.Empty;


    private void OnEnable()
    {
        // The subscription made here is removed in OnDisable, so a disabled manager does not start
        // a load.
        EventManager.instance.AddListener<OnGameInitSetupReady>(CheckLoadSaveGame);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(CheckLoadSaveGame);
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.F5))
        {
            // F5 saves with spawner 0 as the one whose elapsed first wait is recorded.
            SaveLevel(0, 0);
        }
        //LOAD
        if (Input.GetKeyUp(KeyCode.F6))
        {
            fileToLoad = lastSavedFile;
            loadSaveGame = true;
            // The flags set above are read after the restart by CheckLoadSaveGameIE.
            StartCoroutine(LevelManager.Instance.RestartGame());
        }
    }

    public void SaveLevel(int _spawnerIndex, int _groupIndex)
    {
        List<LevelSave.BuildingSave> _buildings = new List<LevelSave.BuildingSave>();
        // Tracks the buildings already written, so a building listed twice in buildedBuildings is
        // saved once.
        List<Building> _saved = new List<Building>();
        for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
        {
            Building _building = BuildManager.Instance.buildedBuildings[i].building;
            if (_building == null || _building.isLander || _saved.Contains(_building))
            {
                continue; // the level brings its lander
            }
            _saved.Add(_building);
            // Only the first data ID is stored, and health is read from the "_Health" value;
            // LoadLevelIE writes it back the same way.
            _buildings.Add(new LevelSave.BuildingSave(_building.dataID[0], _building.transform.position, _building.currentLevel, _building.currentCrewCount, _building.GetFloat("_Health")));
        }

        ResourcesManager.Properties _prop = ResourcesManager.Instance.prop;
        // The level's startEnergy goes into maxEnergyNodes and the credits go into mass.
        LevelSave.ResourcesSave _resources = new LevelSave.ResourcesSave(LevelManager.Instance.levelProperties.startEnergy, BuildManager.Instance.buildedHubCount,
            _prop.credits, _prop.creditsProduction, _prop.crewPool, _prop.crewAvailable, _prop.crewInAction);

        List<int> _groups = new List<int>();
        int _savepointTime = 0;
        for (int i = 0; i < WaveManager.Instance.waves.spawners.Count; i++)
        {
            Wave.Spawner _spawner = WaveManager.Instance.waves.spawners[i];
            _groups.Add(_spawner.currentGroup);
            // The time is recorded only for the chosen spawner, and only while its current group
            // is in range, has slots, has not started on any slot yet and still has countdown
            // left.
            if (i == _spawnerIndex && _spawner.currentSlot == 0 && _spawner.countdown > 0 && _spawner.currentGroup < _spawner.groups.Count && _spawner.groups[_spawner.currentGroup].enemySlots.Count > 0)
            {
                // For example, a first delay of 30 with a countdown of 12 gives 18; the cast drops
                // any fraction.
                _savepointTime = (int)(_spawner.groups[_spawner.currentGroup].enemySlots[0].timeDelay - _spawner.countdown); // time gone of the group's first wait
            }
        }

        // The date text uses the current culture's format.
        levelSave = new LevelSave(_savepointTime, DateTime.Now.ToString(), LevelName.Instance.level, _buildings, _resources, new LevelSave.WaveSave(_groups));
        string _folder = Path.Combine(Application.streamingAssetsPath, "SaveGame");
        Directory.CreateDirectory(_folder);
        // The name is the level name, an underscore and a yyyyMMdd_HHmmss stamp; two saves in the
        // same second get the same name and the later one overwrites the file.
        lastSavedFile = LevelName.Instance.level + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + fileExtension;
        SaveToFile(Path.Combine(_folder, lastSavedFile));
    }

    public void LoadLevel(string _file)
    {
        Debug.Log("load savegame");
        StartCoroutine(LoadLevelIE(_file));
    }

    private IEnumerator LoadLevelIE(string _file)
    {
        LevelSave _tmpLoadLevelSave = LoadLevelFile(_file);
        List<Building> _buildingScriptList = new List<Building>();

        for (int i = 0; i < _tmpLoadLevelSave.buildings.Count; i++)
        {
            // The prefab is looked up in the pool by the saved ID, so an ID must match a pooled
            // object.
            GameObject _bld = DBSystemManager.Instance.ReturnGameObjectFromPool("DBGameObjects", _tmpLoadLevelSave.buildings[i].ID);
            Vector3 _pos = _tmpLoadLevelSave.buildings[i].position;
            GameObject _buildingInst = Instantiate(_bld, _pos, Quaternion.identity) as GameObject;
            Building _buildingScript = _buildingInst.GetComponentInChildren<Building>();
            BuildingHit _buildingHitScript = _buildingInst.GetComponentInChildren<BuildingHit>();
            // Crew is restored before activation; the saved level is written back only in the hub
            // branch below.
            _buildingScript.currentCrewCount = _tmpLoadLevelSave.buildings[i].crewCount;
            _buildingScriptList.Add(_buildingScript);
            if (_buildingScript.isLander)
            {
                BuildManager.Instance.buildedBuildings.Add(new BuildManager.BuildedBuildingsInfo(_buildingScript, null, _buildingScript.levels[_buildingScript.currentLevel].go[0], _buildingScript.dataID[0], false));
            }
            else if (_buildingScript.isHub)
            {
                _buildingScript.currentLevel = _tmpLoadLevelSave.buildings[i].level; // ActivateBuilding sets a hub's level up, as it does for a hub built at that level
                Hub _hub = _buildingScript.gameObject.GetComponent<Hub>();
                BuildManager.Instance.buildedBuildings.Add(new BuildManager.BuildedBuildingsInfo(_buildingScript, _hub, _buildingScript.levels[_buildingScript.currentLevel].go[0], _buildingScript.dataID[0], true));
            }
            else
            {
                BuildManager.Instance.buildedBuildings.Add(new BuildManager.BuildedBuildingsInfo(_buildingScript, null, _buildingScript.levels[_buildingScript.currentLevel].go[0], _buildingScript.dataID[0], false));
            }

            // An ID containing "MAIN" marks the main building, which UIManager and
            // landerBuildingInfo then point at; the playback time of its landing clip is set to
            // 5.5 seconds.
            if (_tmpLoadLevelSave.buildings[i].ID.Contains("MAIN"))
            {
                UIManager.Instance.mainBld = _buildingScript;
                UIManager.Instance.mainBldScript = _buildingInst.GetComponentInChildren<MainBld>();
                _buildingInst.GetComponentInChildren<Animation>()["LanderLanding_02"].time = 5.5f;
                BuildManager.Instance.landerBuildingInfo.building = _buildingScript;
                BuildManager.Instance.landerBuildingInfo.go = _buildingScript.levels[_buildingScript.currentLevel].go[0];
                BuildManager.Instance.landerBuildingInfo.id = _buildingScript.dataID[_buildingScript.currentLevel];
            }
            // This runs after the list entry above is made, so it does not change the hub flag or
            // level stored in that entry.
            if (_tmpLoadLevelSave.buildings[i].ID.Contains("HUB"))
            {
                _buildingScript.isHub = true;
            }
            _buildingInst.transform.parent = BuildManager.Instance.buildingsContainer.transform;
            // Waiting one frame per building spreads the instantiation over several frames.
            yield return null;
        }

        // The second pass starts once every building exists; the list is filled in save order, so
        // index i still matches the saved health at index i.
        for (int i = 0; i < _buildingScriptList.Count; i++)
        {
            EventManager.instance.Raise(new OnBuildEvent(_buildingScriptList[i].instanceIDINT, _buildingScriptList[i].dataID[0])); // placed, as BuildManager places a building
            _buildingScriptList[i].ActivateBuilding(true);
            // Health is written after ActivateBuilding, so it replaces any value the activation
            // set.
            _buildingScriptList[i].SetFloat("_Health", _tmpLoadLevelSave.buildings[i].health);
        }
        //set resources
        BuildManager.Instance.buildedHubCount = _tmpLoadLevelSave.resources.usedEnergyNodes;
        ResourcesManager.Instance.prop.credits = _tmpLoadLevelSave.resources.mass;
        ResourcesManager.Instance.prop.crewAvailable = _tmpLoadLevelSave.resources.crewAvailable;
        ResourcesManager.Instance.prop.crewPool = _tmpLoadLevelSave.resources.crewPool;
        ResourcesManager.Instance.prop.crewInAction = _tmpLoadLevelSave.resources.crewInAction;

        for (int i = 0; i < WaveManager.Instance.waves.spawners.Count; i++)
        {
            // Spawners are matched to the saved list by position, so the level must have at least
            // as many saved entries as spawners.
            WaveManager.Instance.waves.spawners[i].currentGroup = _tmpLoadLevelSave.wave.spawnersCurrentGroup[i];
            // When the saved group is a savepoint and another group follows, the loaded copy's
            // index moves on, so the delay change below applies to the next group while the
            // spawner keeps the saved group as currentGroup.
            if (WaveManager.Instance.waves.spawners[i].groups[_tmpLoadLevelSave.wave.spawnersCurrentGroup[i]].isSavepoint &&
                _tmpLoadLevelSave.wave.spawnersCurrentGroup[i] + 1 < WaveManager.Instance.waves.spawners[i].groups.Count)
            {
                _tmpLoadLevelSave.wave.spawnersCurrentGroup[i]++;
            }
            if (WaveManager.Instance.waves.spawners[i].groups[_tmpLoadLevelSave.wave.spawnersCurrentGroup[i]].enemySlots.Count > 0)
            {
                // For example, a first delay of 30 and a savepointTime of 18 give 12; a
                // savepointTime of 40 gives -10, which is clamped to 0. The new value is written
                // into the spawner's own wave data.
                int _timeDelay = WaveManager.Instance.waves.spawners[i].groups[_tmpLoadLevelSave.wave.spawnersCurrentGroup[i]].enemySlots[0].timeDelay - _tmpLoadLevelSave.savepointTime;
                if (_timeDelay < 0)
                {
                    _timeDelay = 0;
                }
                WaveManager.Instance.waves.spawners[i].groups[_tmpLoadLevelSave.wave.spawnersCurrentGroup[i]].enemySlots[0].timeDelay = _timeDelay;
            }
        }

        // On a load, OnGameIsReady is raised here, after everything has been restored, not in
        // CheckLoadSaveGameIE.
        EventManager.instance.Raise(new OnGameIsReady());
        Debug.Log("savegame loading done");
        savepointLoaded = true;
    }

    private void CheckLoadSaveGame(OnGameInitSetupReady _event)
    {
        StartCoroutine(CheckLoadSaveGameIE());
    }

    private IEnumerator CheckLoadSaveGameIE()
    {
        // The decision is made two seconds after the setup event, not at once.
        yield return new WaitForSeconds(2);
        if (loadSaveGame && fileToLoad != string.Empty)
        {
            loadSaveGame = false;
            string _pathF = Path.Combine(Path.Combine(Application.streamingAssetsPath, "SaveGame"), fileToLoad);
            LoadLevel(_pathF);
        }
        else
        {
            EventManager.instance.Raise(new OnGameIsReady());
        }
    }

    public void SaveToFile(string _path)
    {
        // Objects that refer back to one already being written are skipped, so the serialization
        // does not fail on them.
        saveContent = JsonConvert.SerializeObject(levelSave, Formatting.Indented, new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });
        File.WriteAllText(_path, saveContent);
        Debug.Log("Save done");
    }

    /// <summary>
    /// Returns null when the file does not exist; otherwise it reads the whole text and lets
    /// Json.NET build the LevelSave, which throws on malformed JSON.
    /// </summary>
    public static LevelSave LoadLevelFile(string _path)
    {
        if (!File.Exists(_path))
            return null;

        LevelSave _level = new LevelSave();
        StreamReader _streamReader = new StreamReader(_path);
        string _saveGame = _streamReader.ReadToEnd();
        _streamReader.Close();

        _level = JsonConvert.DeserializeObject<LevelSave>(_saveGame);
        return _level;
    }

    /// <summary>
    /// The JSON layout of a save; the empty constructors let the deserializer create each class
    /// before it fills the public fields.
    /// </summary>
    [Serializable]
    public class LevelSave
    {
        public string date;
        public string level;
        public int savepointTime;
        public List<BuildingSave> buildings = new List<BuildingSave>();
        public ResourcesSave resources;
        public WaveSave wave;

        public LevelSave()
        { }

        public LevelSave(int _savepointTime, string _date, string _level, List<BuildingSave> _buildings, ResourcesSave _resources, WaveSave _wave)
        {
            savepointTime = _savepointTime;
            date = _date;
            level = _level;
            // The building list is copied, so later changes to the caller's list do not reach the
            // save.
            buildings = new List<BuildingSave>(_buildings);
            resources = _resources;
            wave = _wave;
        }

        public class BuildingSave
        {
            public string ID;
            public Vector3 position;
            public int level;
            public int crewCount;
            public float health;

            public BuildingSave()
            { }

            public BuildingSave(string _id, Vector3 _position, int _level, int _crewCount, float _health)
            {
                ID = _id;
                position = _position;
                level = _level;
                crewCount = _crewCount;
                health = _health;
            }
        }

        public class ResourcesSave
        {
            /// <summary>
            /// Filled from the level's startEnergy when saving.
            /// </summary>
            public int maxEnergyNodes;
            public int usedEnergyNodes;
            /// <summary>
            /// Holds the player's credits.
            /// </summary>
            public int mass;
            public int massProduction;
            public int crewPool;
            public int crewAvailable;
            public int crewInAction;

            public ResourcesSave()
            { }

            public ResourcesSave(int _maxEnergyNodes, int _usedEnergyNodes, int _mass, int _massProduction, 
                                    int _crewPool, int _crewAvailable, int _crewInAction)
            {
                maxEnergyNodes = _maxEnergyNodes;
                usedEnergyNodes = _usedEnergyNodes;
                mass = _mass;
                massProduction = _massProduction;
                crewPool = _crewPool;
                crewAvailable = _crewAvailable;
                crewInAction = _crewInAction;
            }
        }

        public class WaveSave
        {
            public List<int> spawnersCurrentGroup;

            public WaveSave()
            {
            }

            public WaveSave(List<int> _currentSpawnerGroup)
            {
                // The list is kept as passed, not copied, and LoadLevelIE increments entries of
                // this same list.
                spawnersCurrentGroup = _currentSpawnerGroup;
            }
        }

        public class TechtreeSave
        {
            public TechtreeSave()
            { }
        }
    }
}
