// Job 4 (options and hotkeys) through the menu's own handlers, a level's start values from its data, the dev-mode switch.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;

public class SettingsTests
{
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-settings-tests");
	static Action build;

	public SettingsTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Engine.RegisterScene(90, "SettingsTest", () => build());
	}

	// Loads a scene made of the given objects, with the inspector fields filled as the engine does for scenes.
	static void Load(Action _build)
	{
		build = _build;
		Engine.LoadScene("SettingsTest");
	}

	static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	static PointerEventData LeftClick() { return new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }; }

	static void Press(params KeyCode[] keys)
	{
		foreach (KeyCode k in keys) Input.SimulateKeyDown(k);
		Engine.RunFrames(2);
	}

	[Fact]
	public void QualityChosenInTheMenuIsAppliedSavedAndLoadedBack()
	{
		UIBtnMainMenuOptionsSetQuality quality = null;
		UIBtnMainMenuOptionsApply apply = null;
		Load(() =>
		{
			Add<OptionsManager>("OptionsManager");
			quality = Add<UIBtnMainMenuOptionsSetQuality>("Low");
			apply = Add<UIBtnMainMenuOptionsApply>("Apply");
		});
		quality.index = 1;
		quality.OnPointerDown(LeftClick());
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		apply.OnPointerDown(LeftClick());

		Engine.Reset();
		QualitySettings.SetQualityLevel(4);
		OptionsManager options = Add<OptionsManager>("OptionsManager");
		Assert.Equal(1, options.options.preset);
		Assert.Equal(1, QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void AHotkeyRebindInTheMenuMovesTheActionToTheNewKeys()
	{
		UIKeyBinding binding = null;
		UIBtnMainMenuOptionsSetHotkey button = null;
		int pressed = 0;
		Load(() =>
		{
			Add<OptionsManager>("OptionsManager");
			binding = Add<UIKeyBinding>("ScreenshotBinding");
			binding.id = "SCREENSHOTKEY";
			binding.OnKeyPress = new UnityEvent();
			binding.OnKeyPress.AddListener(() => pressed++);
			button = Add<UIBtnMainMenuOptionsSetHotkey>("ScreenshotHotkey");
			button.id = "SCREENSHOTKEY";
		});
		Engine.Frame();
		Press(KeyCode.F9);
		Assert.Equal(1, pressed);

		button.OnPointerClick(LeftClick());
		Press(KeyCode.LeftShift, KeyCode.K);
		Assert.Equal(KeyCode.LeftShift, OptionsManager.Instance.hotkeysDict["SCREENSHOTKEY"].firstKeycode);
		Assert.Equal(KeyCode.K, OptionsManager.Instance.hotkeysDict["SCREENSHOTKEY"].secondKeycode);
		Assert.Equal("LEFT SHIFT + K", button.label.text);
		pressed = 0;
		Press(KeyCode.F9);
		Press(KeyCode.K);
		Press(KeyCode.LeftShift);
		Assert.Equal(0, pressed);
		Press(KeyCode.LeftShift, KeyCode.K);
		Assert.Equal(1, pressed);
	}

	[Fact]
	public void AShiftCombinationIsApartFromItsSingleKey()
	{
		Add<OptionsManager>("OptionsManager");
		KeyInput assign = new KeyInput("GROUPASSIGN1KEY"), select = new KeyInput("GROUPSELECT1KEY");
		Input.SimulateKeyDown(KeyCode.Alpha5);
		Engine.Frame();
		Assert.True(select.CheckKeyDown());
		Assert.False(assign.CheckKeyDown());
		Input.SimulateKeyDown(KeyCode.LeftShift);
		Engine.Frame();
		Assert.False(assign.CheckKeyDown());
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
		JObject file = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "DLC", "Campaign", "Levels", "02", "settings", "levelsettings.json")));
		LevelManager level = Add<LevelManager>("LevelManager");
		Assert.Equal((int)file["startMass"], level.levelProperties.startMass);
		Assert.Equal((int)file["startEnergy"], level.levelProperties.startEnergy);
		Assert.Equal((int)file["startCrewPool"], level.levelProperties.startCrewPool);
		Assert.True(level.levelProperties.startMass > 0 && level.levelProperties.startEnergy > 0 && level.levelProperties.startCrewPool > 0);
	}

	[Fact]
	public void ASkirmishStartsWithTheMassCrewAndHubsOfItsLastSetup()
	{
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Skirmish"));
		SkirmishSettings setup = new SkirmishSettings(SkirmishSettings.GameMode.wave, 7, 2750, 9, 1, 4, 10, 5, 60, new System.Collections.Generic.List<SkirmishSettings.Weights>(), 0, "Campaign", "01", 0, false);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Skirmish", "Last Game.json"), JsonConvert.SerializeObject(setup));
		LevelName.Instance.dlcName = "Campaign";
		LevelName.Instance.level = "01";
		LevelName.Instance.skirmishMode = true;
		LevelManager level = Add<LevelManager>("LevelManager");
		LevelName.Instance.skirmishMode = false;
		Assert.Equal(2750, level.levelProperties.startMass);
		Assert.Equal(9, level.levelProperties.startCrewPool);
		Assert.Equal(5, level.levelProperties.startEnergy);
	}

	[Fact]
	public void TheLanderHealthIsKeptInPercentAndLossesMarkTheMission()
	{
		LevelManager level = Add<LevelManager>("LevelManager");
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
		Assert.Null(raised);
		CommandLineReader.DevMode = true;
		Press(KeyCode.F11);
		CommandLineReader.DevMode = false;
		EventManager.instance.RemoveListener(listen);
		Assert.True(raised);
		Assert.True(DebugManager.isDebugModeEnabled);
		DebugManager.isDebugModeEnabled = false;
	}
}
