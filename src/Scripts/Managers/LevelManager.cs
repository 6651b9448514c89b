/*
 * Fills levelProperties in Awake from the level's settings JSON, lays skirmish values over it, and
 * makes its own transform the landing point when none is set. While enabled it listens for lander
 * health and the crew and buildings failure events, keeping a health percent and two flags for the
 * mission result. The two coroutines reset the time scale and load a loading scene, RestartGame
 * after announcing the restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

// The running level: its start values from StreamingAssets/DLC/<dlc>/Levels/<level>/settings/levelsettings.json
// (a skirmish takes mass, crew and hubs from its last setup), the landing point and how the mission went.
public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Read by Json.NET: fields missing from the settings JSON keep the initializers here, and JSON
	/// members with no matching field are ignored.
	/// </summary>
	[Serializable]
	public class LevelProperties
	{
		[Serializable]
		public class TechtreeOverride
		{
			public string id;
			public bool isAvailable;
		}

		public int startEnergy;
		public int startMass;
		public int startCrewPool;
		public int minLanderHealth;
		public bool manualStart;
		public bool manualGameOver;
		public Vector2 levelSize;
		public bool enableLights;
		public bool alwaysShowCameraTutorial;
		public string techtreeStartID = string.Empty;
		public List<TechtreeOverride> techtreeOverride = new List<TechtreeOverride>();
	}

	public LevelProperties levelProperties = new LevelProperties();
	public Transform landingPoint;
	public bool monolithOK;
	/// <summary>
	/// Both flags start true; the handlers below clear them, and nothing here sets them back.
	/// </summary>
	public bool crewOK = true;
	public bool buildingsOK = true;
	/// <summary>
	/// A percentage of the original health, computed by SetLanderHealth.
	/// </summary>
	public int landerHealth = 100;
	public int additionalCrew;
	public string genericLoadingScene = "XX_loadingGeneric";
	public string levelLoadingScene = "XX_loadingScene";

	private static LevelManager instance;

	public static LevelManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<LevelManager>();
				if (instance == null)
				{
					instance = new GameObject("LevelManager").AddComponent<LevelManager>();
				}
			}
			return instance;
		}
	}

	private void Awake()
	{
		// Claims the singleton unconditionally, so the last LevelManager to wake replaces any
		// earlier one, and Instance then returns it without a scene search.
		instance = this;
		if (landingPoint == null)
		{
			landingPoint = transform;
		}
		// Runs in Awake, so levelProperties is filled before any Start in the same scene load
		// reads it.
		LoadLevelProperties();
	}

	private void OnEnable()
	{
		// Paired with OnDisable, so a disabled manager receives none of these events.
		EventManager.instance.AddListener<OnLanderSetHealth>(SetLanderHealth);
		EventManager.instance.AddListener<OnCrewNotOK>(CrewNotOK);
		EventManager.instance.AddListener<OnBuildingsNotOK>(BuildingsNotOK);
	}

	private void OnDisable()
	{
		EventManager.instance.RemoveListener<OnLanderSetHealth>(SetLanderHealth);
		EventManager.instance.RemoveListener<OnCrewNotOK>(CrewNotOK);
		EventManager.instance.RemoveListener<OnBuildingsNotOK>(BuildingsNotOK);
	}

	public void LoadLevelProperties()
	{
		// Built from LevelName's dlcName and level; if no file exists there, levelProperties keeps
		// whatever it already held.
		string _path = Path.Combine(Application.streamingAssetsPath, "DLC", LevelName.Instance.dlcName, "Levels", LevelName.Instance.level, "settings", "levelsettings.json");
		if (File.Exists(_path))
		{
			levelProperties = JsonConvert.DeserializeObject<LevelProperties>(File.ReadAllText(_path));
		}
		string _skirmishPath = Path.Combine(Application.persistentDataPath, "Skirmish", "Last Game.json");
		// Applied after the level file, so the skirmish mass, crew and hub count override it; the
		// hub count is written into startEnergy.
		if (LevelName.Instance.skirmishMode && File.Exists(_skirmishPath))
		{
			SkirmishSettings _skirmish = JsonConvert.DeserializeObject<SkirmishSettings>(File.ReadAllText(_skirmishPath));
			levelProperties.startMass = _skirmish.mass;
			levelProperties.startCrewPool = _skirmish.crew;
			levelProperties.startEnergy = _skirmish.hubCount;
		}
	}

	private void SetLanderHealth(OnLanderSetHealth _event)
	{
		// Multiplies before dividing so integer math keeps the percent: 37 of 50 gives 3700 / 50 =
		// 74, while 37 / 50 * 100 would give 0. An originalHealth of 0 throws, and
		// EventManager.Raise logs it.
		landerHealth = _event.currentHealth * 100 / _event.originalHealth;
	}

	private void CrewNotOK(OnCrewNotOK _event)
	{
		crewOK = false;
	}

	private void BuildingsNotOK(OnBuildingsNotOK _event)
	{
		buildingsOK = false;
	}

	/// <summary>
	/// Has to be started with StartCoroutine; nothing happens until the enumerator is first
	/// advanced.
	/// </summary>
	public IEnumerator LoadGenericLoadingScene()
	{
		// Time.timeScale carries over scene loads, so a paused game would stay frozen in the next
		// scene without this reset.
		Time.timeScale = 1f;
		yield return Application.LoadLevelAsync(genericLoadingScene);
	}

	public IEnumerator RestartGame()
	{
		// Raise calls listeners synchronously, so they run while the current scene's objects still
		// exist, before the load replaces them.
		EventManager.instance.Raise(new OnGameRestartEvent());
		Time.timeScale = 1f;
		yield return Application.LoadLevelAsync(levelLoadingScene);
	}
}
