// In-mission parts made in code (art is blank): the buttons of the in-game options window (back to the game, screenshot mode,
// back to the campaign map), screenshot mode (ScreenshotModeManager with its bloom and depth-of-field controls, its back button),
// the screenshot key (ScreenshotManager, kept across scenes), the F12 FlowReactor overlay and the mission's developer tools
// (resource-field painter, camera settings, mission-20 debug, the old data tables), which their own code gates behind -devmode.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>Call from the preload scene's build: F9 takes a screenshot in every scene but the menu and Marsform.</summary>
	static void ScreenshotKey(Builder s)
	{
		s.Add("OptionsManager/_ScreenshotManager", "ScreenshotManager");
	}

	/// <summary>Call from the mission scene's build (in a mission): the options window's buttons, screenshot mode, the F12 overlay.</summary>
	static void IngameOptions(Builder s)
	{
		const string O = "Canvas/OptionsWindow/", M = "Canvas/ScreenshotMode/";
		var ui = (UIManager)s.Object("UIManager").GetComponent("UIManager");
		var options = (UIIngameOptions)s.Object("Canvas/OptionsWindow").GetComponent("UIIngameOptions");
		options.masterMixer = ((AudioManager)s.Object("AudioManager").GetComponent("AudioManager")).masterMixer;
		(options.txtMusicValue, options.txtMusicValueGlow, options.txtSFXValue, options.txtSFXValueGlow) =
			((Text)UI(s, O + "txtMusicValue", "Text"), (Text)UI(s, O + "txtMusicValueGlow", "Text"), (Text)UI(s, O + "txtSFXValue", "Text"), (Text)UI(s, O + "txtSFXValueGlow", "Text"));
		GameObject mode = s.Inactive("Canvas/ScreenshotMode"); // UIManager.screenshotMode, shown by its button in the options window
		void Button(string path, UnityEngine.Events.UnityAction click)
		{
			((UIIngameOptionsBtnAnim)UI(s, path, "UIIngameOptionsBtnAnim")).rect = (RectTransform)s.Object(path).transform;
			((Button)s.Add(path, "Button")).onClick.AddListener(click);
		}
		Button(O + "BtnResume", ui.HideMenuGeneral);
		Button(O + "BtnScreenshotMode", () => { ui.HideMenuGeneral(); ui.PauseGame(); mode.SetActive(true); });
		Button(O + "BtnMissionMap", options.BackToMissionScene);

		// screenshot mode: bloom and depth of field of the main camera's post-processing, then back to the running game
		var manager = (ScreenshotModeManager)UI(s, "Canvas/ScreenshotMode", "ScreenshotModeManager");
		(manager.txtBloomIntensityValue, manager.txtBloomThresholdValue, manager.txtDOFFocusDistanceValue, manager.txtDOFFocalLengthValue) =
			((Text)UI(s, M + "txtBloomIntensity", "Text"), (Text)UI(s, M + "txtBloomThreshold", "Text"), (Text)UI(s, M + "txtDOFFocusDistance", "Text"), (Text)UI(s, M + "txtDOFFocalLength", "Text"));
		foreach (var (name, min, max, value, set) in new (string, float, float, float, UnityEngine.Events.UnityAction<float>)[] {
			("BloomIntensity", 0f, 5f, 0.8f, manager.UpdateBloomIntensity), ("BloomThreshold", 0f, 2f, 1f, manager.UpdateBloomThreshold),
			("DOFFocusDistance", 0.1f, 100f, 60.3f, manager.UpdateDOFFocusDistance), ("DOFFocalLength", 1f, 300f, 80f, manager.UpdateDOFFocalLength) })
		{
			var slider = (Slider)UI(s, M + name, "Slider");
			(slider.minValue, slider.maxValue, slider.value) = (min, max, value);
			slider.onValueChanged.AddListener(set);
		}
		manager.toggleDOF = (Toggle)UI(s, M + "DOF", "Toggle");
		manager.toggleDOF.onValueChanged.AddListener(manager.EnableDOF);
		var back = (UIBtnScreenshotModeBack)UI(s, M + "BtnBack", "UIBtnScreenshotModeBack");
		back.rect = (RectTransform)back.transform;
		back.clickEvent = new UnityEngine.Events.UnityEvent();
		back.clickEvent.AddListener(manager.Reset);
		back.clickEvent.AddListener(() => mode.SetActive(false));

		((FlowReactorRuntimeDebug)s.Add("FlowReactorDebug", "FlowReactorRuntimeDebug")).flowReactors = new List<FlowReactorRuntimeDebug.FlowReactors>();
		s.Add("UICanvas", "Canvas"); // the canvas the game finds by this name (the resource painter hides it, supply crates put texts on it)
	}

	// Once the mission is loaded (from MiscPrefabs): its developer tools, each beside what it edits.
	static void IngameDevTools(GameObject tools, CameraNavigation navigation)
	{
		var painter = tools.AddComponent<ResourcePainter>();
		painter.layerMask = Mask("Terrain");
		painter.paintObjects = new[] { ResourcesManager.Instance.resourcefieldObject };
		var top = new GameObject("ResourceEditorCamera");
		top.transform.SetParent(tools.transform, false);
		top.transform.rotation = Quaternion.Euler(90f, 0f, 0f); // looks down on the map
		painter.editorCamera = top.AddComponent<Camera>();
		top.SetActive(false);
		navigation.gameObject.AddComponent<CameraNavigationEditor>().cameraNavigation = navigation;
		var m20 = Object.FindObjectOfType<Mission20Debug>();
		if (m20 != null) m20.gameObject.AddComponent<Mission20DebugEditor>().manager = m20;
		var data = new GameObject("_DataManager");
		data.transform.SetParent(tools.transform, false);
		var dm = data.AddComponent<DataManager_old>();
		(dm.dataGlobalBuildings, dm.dataDefenceBuildings, dm.dataUnits, dm.dataUpgrades, dm.dataLevels) =
			(data.AddComponent<DataGlobalBuildings>(), data.AddComponent<DataDefenceBuildings>(), data.AddComponent<DataUnits>(), data.AddComponent<DataUpgrades>(), data.AddComponent<DataLevels>());
		dm.mainPath = System.IO.Path.Combine(Application.streamingAssetsPath, "Main");
		var tables = tools.AddComponent<DataManagerEditor>();
		(tables.dm, tables.perksEditor) = (dm, tools.AddComponent<PerksManagerEditor>());
		tables.perksEditor.manager = PerksManager.Instance;
	}
}
