// Job 4 (options and hotkeys) on the main menu's options screen, a level's start values from its data, the dev-mode switch.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : IDisposable
{
	/// <summary>
	/// Every test shares this folder under the temp path: the game's persistent data goes here
	/// through MARS_PERSISTENT, and the option and hotkey tests read options.json back from it.
	/// </summary>
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-settings-tests");

	public SettingsTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		// The folder is deleted after the reset, so the first start of every test finds no
		// options.json and uses the defaults; a missing folder is skipped.
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
	}

	/// <summary>
	/// Restores the 1920 x 1080 full screen that the options test switches to 1280 x 720.
	/// </summary>
	public void Dispose() { Screen.SetResolution(1920, 1080, true); } // the screen outlives a reset

	/// <summary>
	/// A bare object with just this component, so its start-up at AddComponent (reading level data,
	/// listening for events) runs outside any scene, and the tests read its state right after.
	/// </summary>
	static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	/// <summary>
	/// All keys go down in the same frame before any frame runs, so LeftShift and K arrive as one
	/// chord rather than two separate presses.
	/// </summary>
	static void Press(params KeyCode[] keys)
	{
		foreach (KeyCode k in keys) Input.SimulateKeyDown(k);
		Engine.RunFrames(2);
	}

	// From the preload scene to the main menu, its options screen opened by its button.
	static void OptionsScreen()
	{
		Scenes.Register();
		// Scene 1 is the main menu.
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Click("Canvas/MainScreen/BtnOPTIONS");
	}

	static void Click(string path) { Click(GameObject.Find(path)); }
	static void Click(GameObject go)
	{
		// A wrong path fails here by name rather than as a null reference inside the click.
		Assert.NotNull(go);
		PointerInput.Click(go);
		Engine.RunSeconds(0.5f);
	}

	static string Shown(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

	static float Mixer(string name) { AudioManager.Instance.masterMixer.GetFloat(name, out float v); return v; }

	[Fact]
	public void OptionsSetOnTheScreenAreAppliedSavedByApplyAndReadAtTheNextStart()
	{
		SteamManager.Instance.gameIsValid = true;
		OptionsScreen();
		const string O = "Canvas/OptionsScreen/";
		Click(O + "bloom");
		Assert.False(Camera.main.GetComponent<PostProcessingBehaviour>().profile.bloom.enabled);
		Assert.Equal("OFF", Shown(O + "bloom/Text"));
		Click(O + "Quality");
		Click(O + "Quality/List/LOW");
		Assert.Equal((1, "LOW"), (QualitySettings.GetQualityLevel(), Shown(O + "Quality/Value")));
		Click(O + "Resolution");
		Click(GameObject.Find(O + "Resolution/List").GetComponentsInChildren<UIBtnMainMenuOptionsSetResolution>().Single(r => r.txtCurrentResolution.text == "1280 x 720 @ 60").gameObject);
		Assert.Equal((1280, "1280 x 720"), (Screen.width, Shown(O + "Resolution/Value")));
		Click(O + "Music");
		// -30 on the slider sets the mixer to -30 and is shown as 50%.
		GameObject.Find(O + "Music/Slider").GetComponent<Slider>().Enter("-30");
		Assert.Equal((-30f, "50%"), (Mixer("MusicVolume"), Shown(O + "Music/Value")));
		Click(O + "BtnApply");
		JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(persistent, "options.json")));
		// Preset 1 is the LOW quality chosen, selectedResolution 0 is the list entry for 1280 x
		// 720, and bloom and music keep what was set.
		Assert.Equal((1, 0, false, -30f), ((int)saved["options"]["preset"], (int)saved["options"]["selectedResolution"], (bool)saved["options"]["bloom"], (float)saved["options"]["musicVolume"]));

		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		// Quality 4 and 1920 x 1080 are forced before the second start, so the 1 and 1280 asserted
		// next can only come from the saved file.
		QualitySettings.SetQualityLevel(4);
		Screen.SetResolution(1920, 1080, true);
		OptionsScreen();
		Assert.Equal((1, 1280), (QualitySettings.GetQualityLevel(), Screen.width));
		Assert.False(Camera.main.GetComponent<PostProcessingBehaviour>().profile.bloom.enabled);
		Assert.Equal(("OFF", "LOW", "50%", -30f), (Shown(O + "bloom/Text"), Shown(O + "Quality/Value"), Shown(O + "Music/Value"), Mixer("MusicVolume")));
	}

	[Fact]
	public void AHotkeySetOnTheScreenMovesTheActionToTheNewKeysAndIsRemovedOrResetThere()
	{
		SteamManager.Instance.gameIsValid = true;
		OptionsScreen();
		int pressed = 0;
		UIKeyBinding binding = Add<UIKeyBinding>("ScreenshotBinding"); // what listens to the hotkey in a mission
		binding.id = "SCREENSHOTKEY";
		binding.OnKeyPress = new UnityEvent();
		binding.OnKeyPress.AddListener(() => pressed++);
		// One frame lets the new binding start before the hotkey screen is opened.
		Engine.Frame();
		const string H = "Canvas/OptionsScreen/Hotkeys/SCREENSHOTKEY";
		Click("Canvas/OptionsScreen/BtnHotkeys");
		Assert.Equal("F9", Shown(H + "/Label"));
		Click(H);
		Press(KeyCode.LeftShift, KeyCode.K);
		Assert.Equal("LEFT SHIFT + K", Shown(H + "/Label"));
		pressed = 0; // the keys just set count as a press
		// The old key F9 and each half of the chord alone must not fire the action.
		Press(KeyCode.F9);
		Press(KeyCode.K);
		Press(KeyCode.LeftShift);
		Assert.Equal(0, pressed);
		Press(KeyCode.LeftShift, KeyCode.K);
		Assert.Equal(1, pressed);
		Click(H + "/Remove");
		Assert.Equal("NONE", Shown(H + "/Label"));
		// After Remove the label reads NONE and the chord no longer fires, so pressed stays at 1.
		Press(KeyCode.LeftShift, KeyCode.K);
		Assert.Equal(1, pressed);
		Click("Canvas/OptionsScreen/Hotkeys/BtnReset");
		Click("Canvas/OptionsScreen/Hotkeys/BtnBack");
		// After Reset and Back, F9 fires again (pressed goes to 2) and options.json holds F9 as
		// the first keycode, so leaving the screen saved the reset.
		Press(KeyCode.F9);
		Assert.Equal(("F9", 2), (Shown(H + "/Label"), pressed));
		Assert.Equal(KeyCode.F9, (KeyCode)(int)JObject.Parse(File.ReadAllText(Path.Combine(persistent, "options.json")))["hotkeys"]["SCREENSHOTKEY"]["firstKeycode"]);
	}

	[Fact]
	public void AShiftCombinationIsApartFromItsSingleKey()
	{
		Add<OptionsManager>("OptionsManager");
		KeyInput assign = new KeyInput("GROUPASSIGN1KEY"), select = new KeyInput("GROUPSELECT1KEY");
		Input.SimulateKeyDown(KeyCode.Alpha5);
		Engine.Frame();
		// Alpha5 alone is the select action, never the assign one.
		Assert.True(select.CheckKeyDown());
		Assert.False(assign.CheckKeyDown());
		Input.SimulateKeyDown(KeyCode.LeftShift);
		Engine.Frame();
		Assert.False(assign.CheckKeyDown());
		// An empty frame first, so shift and Alpha5 go down fresh in the same frame for the
		// combination.
		Engine.Frame();
		Input.SimulateKeyDown(KeyCode.LeftShift);
		Input.SimulateKeyDown(KeyCode.Alpha5);
		Engine.Frame();
		Assert.True(assign.CheckKeyDown());
	}

	[Fact]
	public void ALevelsStartValuesComeFromItsShippedSettings()
	{
		LevelName.Instance.dlcName = "Campaign";
		LevelName.Instance.level = "02";
		LevelName.Instance.skirmishMode = false;
		// The shipped file for level 02 is read directly, and the manager's start values must
		// equal it.
		JObject file = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "DLC", "Campaign", "Levels", "02", "settings", "levelsettings.json")));
		LevelManager level = Add<LevelManager>("LevelManager");
		Assert.Equal((int)file["startMass"], level.levelProperties.startMass);
		Assert.Equal((int)file["startEnergy"], level.levelProperties.startEnergy);
		Assert.Equal((int)file["startCrewPool"], level.levelProperties.startCrewPool);
		// All three must be positive, so the test cannot pass on two matching zeros.
		Assert.True(level.levelProperties.startMass > 0 && level.levelProperties.startEnergy > 0 && level.levelProperties.startCrewPool > 0);
	}

	[Fact]
	public void ASkirmishStartsWithTheMassCrewAndHubsOfItsLastSetup()
	{
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Skirmish"));
		SkirmishSettings setup = new SkirmishSettings(SkirmishSettings.GameMode.wave, 7, 2750, 9, 1, 4, 10, 5, 60, new System.Collections.Generic.List<SkirmishSettings.Weights>(), 0, "Campaign", "01", 0, false);
		// The setup is saved before the manager is added, since the manager reads it at start-up
		// in skirmish mode; 2750 mass, 9 crew and 5 energy are the values checked below.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Skirmish", "Last Game.json"), JsonConvert.SerializeObject(setup));
		LevelName.Instance.dlcName = "Campaign";
		LevelName.Instance.level = "01";
		LevelName.Instance.skirmishMode = true;
		LevelManager level = Add<LevelManager>("LevelManager");
		// Skirmish mode is switched back off once read.
		LevelName.Instance.skirmishMode = false;
		Assert.Equal(2750, level.levelProperties.startMass);
		Assert.Equal(9, level.levelProperties.startCrewPool);
		Assert.Equal(5, level.levelProperties.startEnergy);
	}

	[Fact]
	public void TheLanderHealthIsKeptInPercentAndLossesMarkTheMission()
	{
		LevelManager level = Add<LevelManager>("LevelManager");
		// 300 of 1200 health is kept as 25 percent.
		EventManager.instance.Raise(new OnLanderSetHealth(300, 1200));
		EventManager.instance.Raise(new OnCrewNotOK());
		Assert.Equal(25, level.landerHealth);
		Assert.False(level.crewOK);
		Assert.True(level.buildingsOK);
	}

	[Fact]
	public void F11TurnsTheDebugModeOnOnlyInDevMode()
	{
		bool? raised = null;
		EventManager.EventDelegate<DebugModeEvent> listen = e => raised = e.enabled;
		EventManager.instance.AddListener(listen);
		Add<DebugManager>("DebugManager");
		Engine.Frame();
		Press(KeyCode.F11);
		// Without dev mode, F11 raises no event and raised stays null.
		Assert.Null(raised);
		CommandLineReader.DevMode = true;
		Press(KeyCode.F11);
		// Dev mode and the debug flag are static, so both are cleared here for the following
		// tests.
		CommandLineReader.DevMode = false;
		EventManager.instance.RemoveListener(listen);
		Assert.True(raised);
		Assert.True(DebugManager.isDebugModeEnabled);
		DebugManager.isDebugModeEnabled = false;
	}
}
