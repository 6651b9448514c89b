/*
 * Keeps one persistent options object and a table of hotkeys by id, fills them from defaults and
 * then from options.json, and pushes them to Screen, QualitySettings, the audio manager and event
 * listeners through Apply. A binding is captured by calling ListenToHotkey, after which Update
 * takes the next key press, with a held modifier if any, and raises OnOptionsHotkeyUpdateEvent.
 * Changes reach the file only when SaveOptions is called. Every Apply rebuilds the four mouse
 * hotkeys from option indices instead of keeping them from the table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The player's options and hotkeys: kept in options.json under the persistent data path, applied to screen, quality, audio and camera (the language is I2's own setting).
public class OptionsManager : MonoBehaviour
{
	[Serializable]
	public class Options
	{
		/// <summary>
		/// Index into resolutions; SetDefaults points it at the last entry.
		/// </summary>
		public int selectedResolution;
		public bool fullscreen = true;
		public int preset;
		/// <summary>
		/// Copied into QualitySettings.vSyncCount by Apply.
		/// </summary>
		public int vsync = 1;
		public bool antialiasing = true;
		public bool ambientocclusion = true;
		public bool bloom = true;
		public bool shadows = true;
		public bool volumetricLights = true;
		public bool dof = true;
		public float brightness = 50f;
		public float masterVolume;
		public float musicVolume = -6f;
		public float soundFXVolume;
		public float voiceVolume;
		public float uiVolume;
		public float scrollSpeed = 50f;
		public bool screenEdgePan = true;
		public bool invertRotation;
		public bool invertPanning;
		public bool infoboxes = true;
		/// <summary>
		/// These four are indices into mouseKeys, 0 to 2 for Mouse0 to Mouse2: the defaults give
		/// rotate Mouse2, pan Mouse1, send Mouse0 and abort Mouse1. A value outside 0 to 2 throws
		/// in SetMouseHotkeys.
		/// </summary>
		public int cameraRotation = 2;
		public int cameraPan = 1;
		public int sendCrew;
		public int abortSendCrew = 1;
		public bool twitchModeActive;
		public string twitchChannelName = string.Empty;
		public string twitchOAuth = string.Empty;
		public bool twitchAllowMultipleVotes = true;
		public int twitchWavePollCountdown = 30;
		public int twitchWavePollWaitCountdown = 60;
		public int twitchHelpPollCountdown = 30;
		public int twitchHelpButtonCountdown = 60;
		public int twitchMaxBossSpawn = 3;
		public int twitchMaxSpecialSpawn = 30;
		public int twitchMaxNormalSpawn = -1;
		public int twitchResearchSpeedUp = 1;
		public int twitchSuperweaponProduceSpeedUp = 1;
		public int twitchReinforceSpeedUp = 1;
		public int twitchAnalyzeSpeedUp = 1;
	}

	[Serializable]
	public class Hotkeys
	{
		public KeyCode firstKeycode;
		/// <summary>
		/// A one-key hotkey stores the same code in both fields; new Hotkeys() leaves both at None,
		/// which is how RemoveHotkey clears an entry.
		/// </summary>
		public KeyCode secondKeycode;
	}

	public static OptionsManager instance;

	public Options options = new Options();
	public Resolution[] resolutions;
	/// <summary>
	/// Keyed by hotkey id; KeyInput copies its entry when constructed, so a KeyInput made earlier
	/// keeps its old codes after a change here.
	/// </summary>
	public Dictionary<string, Hotkeys> hotkeysDict = new Dictionary<string, Hotkeys>();
	/// <summary>
	/// While true, Update binds the next key press to listenID.
	/// </summary>
	public bool listenToKey;

	private string listenID;
	private static readonly KeyCode[] mouseKeys = { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2 };
	/// <summary>
	/// Never bound on their own: Update skips them as the pressed key and uses a held one as the
	/// first key of a pair.
	/// </summary>
	private static readonly KeyCode[] modifierKeys = { KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftAlt, KeyCode.RightAlt };

	public static OptionsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<OptionsManager>();
				if (instance == null)
				{
					instance = new GameObject("OptionsManager").AddComponent<OptionsManager>();
				}
			}
			return instance;
		}
	}

	private string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "options.json"); }
	}

	private void Awake()
	{
		// Keeps the first OptionsManager, which survives scene loads through DontDestroyOnLoad; a
		// later copy destroys its own GameObject before touching any state.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		// Read before SetDefaults, which needs its length.
		resolutions = Screen.resolutions;
		SetDefaults();
		// Defaults go in first and LoadOptions merges the file over them, so ids absent from an
		// older file keep their default keys.
		ResetHotkeys();
		LoadOptions();
		// Apply rebuilds the four mouse hotkeys from options, replacing whatever the file held for
		// them.
		Apply();
	}

	private void Update()
	{
		if (!listenToKey)
		{
			return;
		}
		// Scans every KeyCode each frame while listening; the first non-modifier key pressed this
		// frame ends the scan, and a mouse click counts as a key too.
		foreach (KeyCode _key in Enum.GetValues(typeof(KeyCode)))
		{
			if (_key == KeyCode.None || Array.IndexOf(modifierKeys, _key) >= 0 || !Input.GetKeyDown(_key))
			{
				continue;
			}
			KeyCode _first = _key;
			// With several modifiers held, the last held one in modifierKeys order wins: LeftShift
			// and LeftControl with K gives LeftControl + K. With none held, both codes are the key
			// itself, a plain one-key binding.
			foreach (KeyCode _modifier in modifierKeys)
			{
				if (Input.GetKey(_modifier))
				{
					_first = _modifier;
				}
			}
			SetHotkey(listenID, _first, _key);
			listenToKey = false;
			// Raised after listenToKey is cleared, so a listener that calls ListenToHotkey starts
			// a fresh capture that this return does not undo.
			EventManager.instance.Raise(new OnOptionsHotkeyUpdateEvent(listenID));
			return;
		}
	}

	private void SetDefaults()
	{
		options = new Options();
		// Last resolution and last quality level; an empty Screen.resolutions makes this -1, which
		// Apply's range check skips. Hotkeys are not touched here.
		options.selectedResolution = resolutions.Length - 1;
		options.preset = QualitySettings.names.Length - 1;
	}

	private void SetHotkey(string _id, KeyCode _first, KeyCode _second = KeyCode.None)
	{
		// A missing second key repeats the first, so KeyInput treats the entry as a one-key hotkey
		// rather than a pair with None.
		hotkeysDict[_id] = new Hotkeys { firstKeycode = _first, secondKeycode = _second == KeyCode.None ? _first : _second };
	}

	private void SetMouseHotkeys()
	{
		// Overwrites these four ids from the option indices on each call, so the mouse bindings
		// follow options rather than the hotkey table.
		SetHotkey("PANCAMERAKEY", mouseKeys[options.cameraPan]);
		SetHotkey("ROTATECAMERAKEY", mouseKeys[options.cameraRotation]);
		SetHotkey("CREWMOVETOKEY", mouseKeys[options.sendCrew]);
		SetHotkey("CREWABORTKEY", mouseKeys[options.abortSendCrew]);
	}

	public void Apply()
	{
		// An index out of range, such as one saved on a machine with more resolutions, leaves the
		// resolution unchanged.
		if (options.selectedResolution >= 0 && options.selectedResolution < resolutions.Length)
		{
			Screen.SetResolution(resolutions[options.selectedResolution].width, resolutions[options.selectedResolution].height, options.fullscreen);
		}
		// The true argument also applies the level's expensive changes, such as anti-aliasing,
		// right away.
		QualitySettings.SetQualityLevel(options.preset, true);
		QualitySettings.vSyncCount = options.vsync;
		SetMouseHotkeys();
		// Skipped when AudioManager.Instance returns null; the volumes then stay only in options.
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.UpdateVolume();
		}
		EventManager.instance.Raise(new OnSetCameraOptions(options.antialiasing, options.ambientocclusion, options.bloom, options.shadows, options.volumetricLights));
		EventManager.instance.Raise(new OnSetCameraBrightness(options.brightness));
		// Sent with "ALL" rather than one id, since SetMouseHotkeys above may have changed several
		// bindings.
		EventManager.instance.Raise(new OnOptionsHotkeyUpdateEvent("ALL"));
	}

	public void SaveOptions()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		// Writes an object with options and hotkeys members, the two names LoadOptions reads back;
		// Json.NET writes KeyCode values as numbers by default.
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(new { options = options, hotkeys = hotkeysDict }, Formatting.Indented));
	}

	public void LoadOptions()
	{
		if (!File.Exists(FilePath))
		{
			// Without a file, the values set earlier in Awake stay as they are.
			return;
		}
		JObject _data = JObject.Parse(File.ReadAllText(FilePath));
		// Options is replaced whole, so a field missing from the file takes the class initializer,
		// e.g. selectedResolution 0 rather than SetDefaults' last entry; hotkeys below are merged
		// id by id.
		options = _data["options"].ToObject<Options>();
		foreach (KeyValuePair<string, Hotkeys> _hotkey in _data["hotkeys"].ToObject<Dictionary<string, Hotkeys>>())
		{
			hotkeysDict[_hotkey.Key] = _hotkey.Value;
		}
	}

	public void ResetToDefault()
	{
		// Resets options only; hotkeys keep their bindings except the four mouse ones, which Apply
		// rebuilds from the default indices.
		SetDefaults();
		Apply();
		SaveOptions();
		// Raised last, once the new values are applied and written.
		EventManager.instance.Raise(new UpdateOptionsEvent());
	}

	public void ResetHotkeys()
	{
		// Overwrites only the ids listed here; other entries in hotkeysDict stay as they are.
		SetHotkey("MACHINEGUNKEY", KeyCode.Alpha1);
		SetHotkey("ROCKETKEY", KeyCode.Alpha2);
		SetHotkey("LASERKEY", KeyCode.Alpha3);
		SetHotkey("TESLAKEY", KeyCode.Alpha4);
		SetHotkey("DRONESKEY", KeyCode.G);
		SetHotkey("HUBKEY", KeyCode.H);
		SetHotkey("EXTRACTORKEY", KeyCode.M);
		SetHotkey("TECHCENTERKEY", KeyCode.T);
		SetHotkey("ARMORYKEY", KeyCode.Y);
		SetHotkey("UPLINKKEY", KeyCode.L);
		SetHotkey("UPGRADEDIRECTKEY", KeyCode.U);
		SetHotkey("REPAIRDIRECTKEY", KeyCode.R);
		SetHotkey("SELLDIRECTKEY", KeyCode.X);
		SetHotkey("CREWTOOLKEY", KeyCode.F);
		SetHotkey("CAMERAUPKEY", KeyCode.W);
		SetHotkey("CAMERADOWNKEY", KeyCode.S);
		SetHotkey("CAMERALEFTKEY", KeyCode.A);
		SetHotkey("CAMERARIGHTKEY", KeyCode.D);
		SetHotkey("CAMERAROTATELEFTKEY", KeyCode.Q);
		SetHotkey("CAMERAROTATERIGHTKEY", KeyCode.E);
		SetHotkey("RESETCAMERAKEY", KeyCode.V);
		SetHotkey("SCREENSHOTKEY", KeyCode.F9);
		// Alpha0 to Alpha9 are consecutive KeyCodes, so Alpha4 + i runs from Alpha5 to Alpha9: i =
		// 1 puts GROUPSELECT1KEY on Alpha5 and GROUPASSIGN1KEY on LeftShift + Alpha5. A KeyInput
		// for GROUPSELECT1KEY still fires while LeftShift is held, since one-key checks ignore
		// modifiers.
		for (int i = 1; i <= 5; i++)
		{
			SetHotkey("GROUPASSIGN" + i + "KEY", KeyCode.LeftShift, KeyCode.Alpha4 + i);
			SetHotkey("GROUPSELECT" + i + "KEY", KeyCode.Alpha4 + i);
		}
		SetMouseHotkeys();
		EventManager.instance.Raise(new OnOptionsHotkeyUpdateEvent("ALL"));
	}

	public void RemoveHotkey(string _id)
	{
		// Both codes become None, so every KeyInput check built from this entry returns false.
		hotkeysDict[_id] = new Hotkeys();
		EventManager.instance.Raise(new OnOptionsHotkeyUpdateEvent(_id));
	}

	public void ListenToHotkey(string _id)
	{
		// Arms Update; a later call before any key press just retargets the capture, and nothing
		// here cancels it.
		listenID = _id;
		listenToKey = true;
	}
}
