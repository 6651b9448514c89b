/*
 * Sets up a level at run time. It keeps one loader object, loads the listed scenes additively, and
 * loads the level's environment prefab from an asset bundle under streaming assets. It also tags
 * and layers the terrain and obstacle children, then builds a pathfinding grid. When the grid's
 * message bus reports Initialized, it raises the readiness events, turns the environment lights
 * back on, schedules a delayed memory cleanup, and may auto-start the game after three seconds.
 * The subscriptions made in OnEnable are removed in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using Apex.Services;
using Apex.WorldGeometry;
using Apex.Messages;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class SceneLoaderInit : MonoBehaviour, Apex.Services.IHandleMessage<GridStatusMessage> {

    /// <summary>
    /// Scene names, loaded additively in list order by Start. Each load finishes before the next
    /// begins. An empty list goes straight to the bundle load.
    /// </summary>
    public List<string> scenes = new List<string>();
    public GridComponent pathfindingGrid;
    /// <summary>
    /// Disabled while loading and re-enabled by GameIsReady. Stays null if the lookup path finds
    /// nothing.
    /// </summary>
    GameObject lights;
    /// <summary>
    /// Set by StartGame. StartGameCheck reads it so it does not raise a second start event.
    /// </summary>
    bool gameStarted = false;
    MapMagic.ProceduralTerrainGenerator proceduralGenerator;

    void OnEnable()
    {
        // Routes GridStatusMessage into Handle. The event listeners drive grid creation and the
        // start flag.
        GameServices.messageBus.Subscribe<GridStatusMessage>(this);
        EventManager.instance.AddListener<OnStartGameEvent>(StartGame);
        EventManager.instance.AddListener<OnProceduralTerrainComplete>(ProceduralMapGenerationComplete);
        EventManager.instance.AddListener<OnWaveReadyEvent>(WaveReady);
        EventManager.instance.AddListener<OnGridGenerationComplete>(PathfindinGridGenerationUGC);
    }

    void OnDisable()
    {
        GameServices.messageBus.Unsubscribe<GridStatusMessage>(this);
        EventManager.instance.RemoveListener<OnStartGameEvent>(StartGame);
        EventManager.instance.RemoveListener<OnProceduralTerrainComplete>(ProceduralMapGenerationComplete);
        EventManager.instance.RemoveListener<OnWaveReadyEvent>(WaveReady);
        EventManager.instance.RemoveListener<OnGridGenerationComplete>(PathfindinGridGenerationUGC);
    }

    void Awake () {
        // If another object named _SceneLoader already exists, this copy destroys itself. With no
        // such object, or when it is this object, the loader stays.
        GameObject _loader = GameObject.Find("_SceneLoader");
        if (_loader != null)
        {
            if (_loader != this.gameObject)
                Destroy(this.gameObject);
        }
    }
	
	IEnumerator Start () {
        string _lvlName = string.Empty;

        _lvlName = LevelName.Instance.level;
        LevelName.Instance.levelIDLast = LevelName.Instance.levelID;

        Caching.ClearCache();
        for (int i = 0; i < scenes.Count; i++)
        {
            AsyncOperation async = Application.LoadLevelAdditiveAsync(scenes[i]);
            yield return async;
        }

        string _path = string.Empty;
        bool _userGenerated = false;
        // With dlcName "Campaign" the bundle path is level-specific
        // (DLC/Campaign/Levels/<level>/environment.mrlb). Any other dlcName uses the shared
        // Marsform/Base bundle and marks the map as user-generated.
        if (LevelName.Instance.dlcName == "Campaign" && LevelName.Instance.dlcName != "Workshop" && LevelName.Instance.dlcName != "Marsform")
        {
            _userGenerated = false;
            _path = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), _lvlName), "environment.mrlb");
        }
        else
        {
            _userGenerated = true;
            _path = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), "Marsform"), "Base"), "environment.mrlb");
        }

        Debug.Log(_path);

        AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(_path);
        // Polls once per frame until the bundle finishes loading.
        while (!bundleLoadRequest.isDone)
        {
            yield return null;
        }

        AssetBundle _loadedAssetBundle = bundleLoadRequest.assetBundle;
        // On failure the coroutine ends, so no environment, grid or readiness events follow.
        if (_loadedAssetBundle == null)
        {
            Debug.LogError("Failed to load AssetBundle");
            yield break;
        }
    
        // For example, level "Canyon" gives "_Environment_Canyon". User-generated maps always use
        // "_Environment_Base".
        string _envName = "_Environment_" + _lvlName;

        if (_userGenerated)
        {
            _envName = "_Environment_Base";
        }

        AssetBundleRequest _envAsset = _loadedAssetBundle.LoadAssetAsync<GameObject>(_envName);
        while (!_envAsset.isDone)
        {
            yield return null;
        }

        GameObject _env = Instantiate(_envAsset.asset) as GameObject;
        // The fixed name lets later lookups such as "_Environment/_World/_Lights" work whichever
        // asset was loaded.
        _env.name = "_Environment";

        GameObject _terrain = GameObject.Find("_Terrain");
        if (_terrain != null)
        {
            // GetComponentsInChildren includes the root itself, so _Terrain also gets the tag and
            // layer.
            Transform[] _terrainTrans = _terrain.GetComponentsInChildren<Transform>();
            for (int _k = 0; _k < _terrainTrans.Length; _k++)
            {
                _terrainTrans[_k].transform.tag = "terrain";
                _terrainTrans[_k].transform.gameObject.layer = LayerMask.NameToLayer("Terrain");
            }
        }

        GameObject _obstacle = GameObject.Find("_Obstacles");
        if (_obstacle != null)
        {
            Transform[] _obstacles = _obstacle.GetComponentsInChildren<Transform>();
            foreach (Transform _k in _obstacles)
            {
                _k.transform.gameObject.layer = LayerMask.NameToLayer("Obstacles");
            }
        }

        GameObject _gridObstaclesGO = GameObject.Find("_GridObstacles");
        if (_gridObstaclesGO != null)
        {
            Transform[] _obstacles = _gridObstaclesGO.GetComponentsInChildren<Transform>();
            foreach (Transform _k in _obstacles)
            {
                _k.transform.gameObject.layer = LayerMask.NameToLayer("GridObstacles");
            }
        }

        lights = GameObject.Find("_Environment/_World/_Lights");
        if (lights != null)
        {
            lights.SetActive(false);
        }

        // Unload(false) releases the bundle but keeps the instantiated environment alive.
        _loadedAssetBundle.Unload(false);

        GameObject _camera = GameObject.Find("_Environment/UIGameCamera");
        if (_camera)
        {
            Destroy(_camera);
        }

        // Campaign levels build the grid now. Other maps wait for OnProceduralTerrainComplete or
        // OnGridGenerationComplete.
        if (LevelName.Instance.dlcName == "Campaign")
        {
            PathfindingGridGeneration();
        }
    }

    void ProceduralSetup()
    {
        proceduralGenerator.LoadSkirmishSettings();
    }

    void ProceduralMapGenerationComplete(OnProceduralTerrainComplete _event)
    {
        PathfindingGridGeneration();
    }

    /// <summary>
    /// Builds the grid for user-generated maps at the world origin, sized from the build grid. For
    /// example, gridSize (64, y, 48) gives a 64 by 48 grid with origin (0.5, 0, 0.5), half of the
    /// 1-unit cell in on x and z, and fixed boundaries of 4.
    /// </summary>
    void PathfindinGridGenerationUGC(OnGridGenerationComplete _event)
    {
        Debug.Log("generate grid");

        // Throws if no _BuildGrid object with a GridProjectionSystem exists.
        GridProjectionSystem _gridSystem = GameObject.Find("_BuildGrid").GetComponent<GridProjectionSystem>();
        GameObject pgGO = new GameObject("GridHost");
        pgGO.transform.position = new Vector3(0, 0, 0);

        GridConfig _config = new GridConfig
        {
            cellSize = 1,
            sizeX = (int)_gridSystem.gridSize.x,
            sizeZ = (int)_gridSystem.gridSize.z,
            lowerBoundary = 4,
            upperBoundary = 4,
            origin = new Vector3(pgGO.gameObject.transform.position.x + 0.5f, pgGO.gameObject.transform.position.y, pgGO.gameObject.transform.position.z + 0.5f)
        };

        GridComponent _grid = GridComponent.Create(pgGO.gameObject, _config);
        // The callback only logs. Readiness arrives separately through the GridStatusMessage
        // handled in Handle.
        _grid.Initialize(50, delegate(GridComponent g)
        {
            Debug.Log("grid initialized");
        });
    }

    /// <summary>
    /// Builds the grid at the navigation volume's position, sized from its sc vector. For example,
    /// sc (100, 21.7, 80) gives sizeX 100 and sizeZ 80. The cast runs before the integer division,
    /// so 21.7 becomes 21, and 21 / 2 gives 10 for each boundary.
    /// </summary>
    void PathfindingGridGeneration()
    {
        // Throws if _Environment/_NavigationVolume is missing. Start therefore has to create the
        // environment before a Campaign grid is built.
        NavigationVolume _navVolume = GameObject.Find("_Environment/_NavigationVolume").GetComponent<NavigationVolume>();

        Debug.Log("generate grid");

        GridProjectionSystem _gridSystem = GameObject.Find("_BuildGrid").GetComponent<GridProjectionSystem>();
        GameObject pgGO = new GameObject("GridHost");
        pgGO.transform.position = new Vector3(_navVolume.transform.position.x, _navVolume.transform.position.y, _navVolume.transform.position.z);
        
        GridConfig _config = new GridConfig
        {
            cellSize = 1,
            sizeX = (int)_navVolume.sc.x,
            sizeZ = (int)_navVolume.sc.z,
            lowerBoundary = (int)_navVolume.sc.y / 2,
            upperBoundary = (int)_navVolume.sc.y / 2,
            origin = new Vector3(pgGO.gameObject.transform.position.x + 0.5f, pgGO.gameObject.transform.position.y, pgGO.gameObject.transform.position.z + 0.5f)
        };
        
        GridComponent _grid = GridComponent.Create(pgGO.gameObject, _config);
        _grid.Initialize(50, delegate(GridComponent g)
        {
            Debug.Log("grid initialized");
        });
    }

    public void Handle(GridStatusMessage message)
    {
        // Only the Initialized status acts, and each such message runs GameIsReady again.
        switch (message.status)
        {
            case GridStatusMessage.StatusCode.Initialized:
                GameIsReady();
            break;
        }
    }

    private void GameIsReady()
    {
        Debug.Log("Game is ready");

        // OnGameInitSetupReady is always raised. In skirmish, OnGameIsReady is instead raised by
        // WaveReady.
        EventManager.instance.Raise(new OnGameInitSetupReady());
        if (!LevelName.Instance.skirmishMode)
        {
            EventManager.instance.Raise(new OnGameIsReady());
        }

        TriggerCleanup();

        if (lights != null)
        {
            lights.SetActive(true);
        }

        // Auto-start is scheduled only when neither loading-screen object exists and skirmish mode
        // is off.
        if (!GameObject.Find("XX_loadingScreen") && !GameObject.Find("XX_loadingScreenReplay") && !LevelName.Instance.skirmishMode)
        {
            StartCoroutine(StartGameCheck());
        }
    }

    void WaveReady(OnWaveReadyEvent _event)
    {
        // Outside skirmish, wave events are ignored here because GameIsReady already raised
        // OnGameIsReady.
        if (!LevelName.Instance.skirmishMode)
        {
            return;
        }

        EventManager.instance.Raise(new OnGameIsReady());
    }

    IEnumerator StartGameCheck()
    {
        // Waits three seconds so another source can start the game first. Raising OnStartGameEvent
        // here also reaches StartGame on this object.
        yield return new WaitForSeconds(3f);

        if (!gameStarted)
        {
            Debug.Log("start game");
            EventManager.instance.Raise(new OnStartGameEvent());
        }
    }

    void StartGame(OnStartGameEvent _event)
    {
        gameStarted = true;
    }

    public void TriggerCleanup()
    {
        StartCoroutine(CleanUp());
    }
    
    IEnumerator CleanUp()
    {
        // Waits 12 seconds after readiness before cleaning up. UnloadUnusedAssets is yielded so
        // the second GC.Collect runs only after unloading completes.
        yield return new WaitForSeconds(12);

        Debug.Log("Cleanup");
        GC.Collect();
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();
    }

}
