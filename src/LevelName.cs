/*
 * Carries the selected level's identifiers and settings between scenes through a lazily created
 * singleton. Instance uses an existing LevelName in the scene or creates a new GameObject that
 * holds one. In dev mode the component can draw these values as a debug label, but only after a
 * DebugModeEvent turns the label on.
 */
using System;
using UnityEngine;

public class LevelName : MonoBehaviour
{
	public static LevelName Instance
	{
		get
		{
			if (LevelName.instance == null)
			{
				LevelName.instance = (UnityEngine.Object.FindObjectOfType(typeof(LevelName)) as LevelName);
				if (LevelName.instance == null)
				{
					LevelName.instance = new GameObject("LevelName").AddComponent<LevelName>();
				}
			}
			return LevelName.instance;
		}
	}

	public string level
	{
		get
		{
			// An empty value reads back as "01" and is stored so later reads skip the check; a
			// null value is returned unchanged.
			if (this.p_level == string.Empty)
			{
				this.p_level = "01";
			}
			return this.p_level;
		}
		set
		{
			this.p_level = value;
		}
	}

	private void OnEnable()
	{
		EventManager.instance.AddListener<DebugModeEvent>(new EventManager.EventDelegate<DebugModeEvent>(this.EnableEditor));
	}

	private void OnDisable()
	{
		EventManager.instance.RemoveListener<DebugModeEvent>(new EventManager.EventDelegate<DebugModeEvent>(this.EnableEditor));
	}

	private void Start()
	{
		// Outside dev mode the component disables itself. That stops OnGUI and also triggers
		// OnDisable, which removes the debug listener.
		if (!CommandLineReader.DevMode)
		{
			base.enabled = false;
		}
	}

	private void EnableEditor(DebugModeEvent _event)
	{
		this.isEnabled = _event.enabled;
	}

	private void OnGUI()
	{
		if (!this.isEnabled)
		{
			return;
		}
		GUI.Label(new Rect(40f, 0f, 400f, 30f), "Level name: " + this.level + " " + this.levelID + " Level Difficulty: " + LevelName.Instance.levelDifficultyID);
	}

	private static LevelName instance;

	public string p_level = "01";

	public string levelID = "BORDERZONE";

	public string levelIDLast = string.Empty;

	public string levelDifficultyID;

	public bool playedForFirstTime;

	public bool newPerkAvailable;

	public Texture2D previewImage;

	public string sceneToLoad;

	public int levelIndex = -1;

	public string dlcName = string.Empty;

	public string levelFilePath = string.Empty;

	[Header("Skirmish settings")]
	public bool skirmishMode;

	public SkirmishSettings.GameMode skirmishGameMode;

	public bool returnFromSkirmishMode;

	private bool isEnabled;
}
