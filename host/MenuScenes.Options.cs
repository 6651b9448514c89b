// The main menu's options screen as its inspector holds it: the lists to pick resolution, quality, vsync and language from, the
// sliders (brightness, volumes, scroll speed), the mouse and send-crew controls, Apply and Reset, and the hotkey
// panel (a row per hotkey: set, remove; reset all). The captions of the menu's buttons; the audio mixer the scenes share.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static UnityEngine.Audio.AudioMixer mixer;

	/// <summary>The one mixer asset every scene's AudioManager plays through (a new start of the game gets it afresh).</summary>
	static UnityEngine.Audio.AudioMixer Mixer
	{
		get
		{
			if (mixer != null) return mixer;
			Engine.OnReset -= ForgetMixer;
			Engine.OnReset += ForgetMixer;
			return mixer = new UnityEngine.Audio.AudioMixer { name = "MasterMixer" };
		}
	}

	static void ForgetMixer() { mixer = null; }

	static readonly string[] hotkeys = "MACHINEGUN ROCKET LASER TESLA DRONES HUB EXTRACTOR TECHCENTER ARMORY UPLINK UPGRADEDIRECT REPAIRDIRECT SELLDIRECT CREWTOOL CAMERAUP CAMERADOWN CAMERALEFT CAMERARIGHT CAMERAROTATELEFT CAMERAROTATERIGHT RESETCAMERA SCREENSHOT GROUPSELECT1 GROUPSELECT2 GROUPSELECT3 GROUPSELECT4 GROUPSELECT5 GROUPASSIGN1 GROUPASSIGN2 GROUPASSIGN3 GROUPASSIGN4 GROUPASSIGN5"
		.Split(' ').Select(k => k + "KEY").ToArray();

	/// <summary>The options screen's controls besides its toggles: "Canvas/OptionsScreen/&lt;Control&gt;" (Value = its current value,
	/// List/&lt;entry&gt; the entries to pick, Slider the slider it opens), the Hotkeys panel, BtnApply and BtnReset.</summary>
	static void OptionsControls(Builder s, Component node)
	{
		const string O = "Canvas/OptionsScreen/";
		GameObject blocker = s.Inactive(O + "RaycastBlocker"); // a click beside an open list or slider closes it
		UI(s, O + "RaycastBlocker", "UIBtnMainMenuOptionsHideOverlay");
		var lines = (RectTransform)UI(s, O + "Lines", "RectTransform");
		Text Value(string control) { return s.Object(O + control + "/Value").GetComponent<Text>() ?? (Text)UI(s, O + control + "/Value", "Text"); }
		RectTransform List(string control) { return (RectTransform)UI(s, O + control + "/List", "RectTransform"); }

		// resolution and language: their entries are made from the templates when the screen opens
		var resolution = (UIBtnMainMenuOptionsSelectResolution)UI(s, O + "Resolution", "UIBtnMainMenuOptionsSelectResolution");
		(resolution.resolutionPanel, resolution.raycastBlocker) = (List("Resolution"), blocker);
		s.Set(node, "currentResolution", Value("Resolution"));
		s.Set(node, "resolutionParentPanel", resolution.resolutionPanel);
		s.Set(node, "resolutionSelectPanel", resolution.resolutionPanel);
		var resolutionBtn = (UIBtnMainMenuOptionsSetResolution)s.Object(O + "Templates/Resolution").GetComponent("UIBtnMainMenuOptionsSetResolution");
		(resolutionBtn.txtCurrentResolution, resolutionBtn.txtSelectedResolution, resolutionBtn.resolutionPanel) = ((Text)UI(s, O + "Templates/Resolution/Text", "Text"), Value("Resolution"), resolution.resolutionPanel);
		(resolutionBtn.rect, resolutionBtn.lines, resolutionBtn.raycastBlocker) = ((RectTransform)resolutionBtn.transform, lines, blocker);
		var language = (UIBtnMainMenuOptionsSelectLanguage)UI(s, O + "Language", "UIBtnMainMenuOptionsSelectLanguage");
		(language.languagesDropdown, language.raycastBlocker) = (List("Language"), blocker);
		s.Set(node, "currentLanguage", Value("Language"));
		s.Set(node, "languageParentPanel", language.languagesDropdown);
		var languageBtn = (UIBtnMainMenuOptionsSetLanguage)s.Object(O + "Templates/Language").GetComponent("UIBtnMainMenuOptionsSetLanguage");
		(languageBtn.txtSelectedLanguage, languageBtn.languageDropdown, languageBtn.rect, languageBtn.lines, languageBtn.raycastBlocker) =
			(Value("Language"), language.languagesDropdown, (RectTransform)languageBtn.transform, lines, blocker);

		// quality and vsync: a list of fixed entries, each showing its localized name
		foreach (string control in new[] { "Quality", "VSync" })
		{
			string[] entries = control == "Quality" ? QualitySettings.names.Select(n => n.ToUpper()).ToArray() : new[] { "VSYNC1", "VSYNC2", "VSYNC3" };
			var open = (UIBtnMainMenuOptionsDropdown)UI(s, O + control, "UIBtnMainMenuOptionsDropdown");
			(open.panel, open.raycastBlocker, open.openHeight) = (List(control), blocker, entries.Length * 40 + 30);
			s.Set(node, "txtCurrent" + control, Value(control));
			for (int i = 0; i < entries.Length; i++)
			{
				string path = O + control + "/List/" + entries[i];
				Component entry = UI(s, path, "UIBtnMainMenuOptionsSet" + control);
				s.Add(path, "Text", "Localize");
				s.Set(s.Object(path).GetComponent("Localize"), "mTerm", "Options/" + entries[i]);
				foreach (var f in new (string, object)[] { (control == "Quality" ? "index" : "vsync", i), ("txtCurrent" + control, Value(control)), ("txt", s.Object(path).GetComponent("Text")),
					("rect", entry.transform), ("panel", open.panel), ("lines", lines), ("raycastBlocker", blocker) })
					s.Set(entry, f.Item1, f.Item2);
			}
		}

		// the sliders: a click on the value opens its slider; moving it sets the option (volumes in dB down to the mixer's floor)
		int floor = ((AudioManager)s.Object("AudioManager").GetComponent("AudioManager")).minVolumeDB;
		foreach (var (control, type, max) in new (string, UIBtnMainMenuOptionsSetSliderValue.SliderType, float)[] { ("Brightness", UIBtnMainMenuOptionsSetSliderValue.SliderType.brightness, 100f),
			("Master", UIBtnMainMenuOptionsSetSliderValue.SliderType.master, 0f), ("Music", UIBtnMainMenuOptionsSetSliderValue.SliderType.music, 0f),
			("SoundFX", UIBtnMainMenuOptionsSetSliderValue.SliderType.soundfx, 0f), ("Voice", UIBtnMainMenuOptionsSetSliderValue.SliderType.voice, 10f),
			("UI", UIBtnMainMenuOptionsSetSliderValue.SliderType.ui, 0f), ("ScrollSpeed", UIBtnMainMenuOptionsSetSliderValue.SliderType.scrollspeed, 100f) })
		{
			bool volume = max <= 10f;
			var open = (UIBtnMainMenuOptionsSlider)UI(s, O + control, "UIBtnMainMenuOptionsSlider");
			var slider = (Slider)UI(s, O + control + "/Slider", "Slider");
			(slider.maxValue, slider.minValue) = (max, volume ? floor : 0f);
			var set = (UIBtnMainMenuOptionsSetSliderValue)s.Add(O + control + "/Slider", "UIBtnMainMenuOptionsSetSliderValue");
			(set.txt, set.btnOpenSlider, set.raycastBlocker, set.sliderType) = (Value(control), open, blocker, type);
			slider.onValueChanged.AddListener(set.SetValue);
			(open.sliderValue, open.min, open.max, open.raycastBlock, open.slider) = (slider, 0f, volume ? floor : max, blocker, s.Inactive(O + control + "/Slider"));
			string name = control == "SoundFX" ? "soundFX" : control == "UI" ? "ui" : char.ToLower(control[0]) + control.Substring(1);
			s.Set(node, name + "Slider", slider);
			if (control != "ScrollSpeed") s.Set(node, control == "Brightness" ? "txtBrightness" : "txt" + (control == "SoundFX" ? "Sound" : control) + "Volume", Value(control));
		}

		// the mouse controls show the button each uses; send crew switches left and right mouse button
		var rotate = (UIBtnMainMenuOptionsSetControl)s.Object(O + "MouseRotate").GetComponent("UIBtnMainMenuOptionsSetControl");
		var pan = (UIBtnMainMenuOptionsSetControl)s.Object(O + "MousePan").GetComponent("UIBtnMainMenuOptionsSetControl");
		(rotate.txtCurrentControl, pan.txtCurrentControl) = (Value("MouseRotate"), Value("MousePan"));
		(rotate.txtOtherControl, pan.txtOtherControl) = (pan.txtCurrentControl, rotate.txtCurrentControl);
		s.Set(node, "txtCameraRotation", rotate.txtCurrentControl);
		s.Set(node, "txtCameraPan", pan.txtCurrentControl);
		((UIBtnMainMenuOptionsSetSendCrew)UI(s, O + "SendCrew", "UIBtnMainMenuOptionsSetSendCrew")).txtCurrentControl = Value("SendCrew");
		s.Set(node, "txtSendCrew", Value("SendCrew"));

		// Apply saves and applies; Reset restores the defaults
		var apply = (UIBtnMainMenuOptionsApply)UI(s, O + "BtnApply", "UIBtnMainMenuOptionsApply");
		apply.rect = (RectTransform)apply.transform;
		var reset = (UIBtnMainMenuOptionsReset)UI(s, O + "BtnReset", "UIBtnMainMenuOptionsReset");
		(reset.rect, reset.optionsScreen) = ((RectTransform)reset.transform, (calnelio.FlowReactor.OptionsScreen)node);

		// the hotkeys: a panel over the screen's three columns, a row per hotkey (click: the next key pressed; X: none), reset, back
		var config = (UIBtnMainMenuOpenHotkeyConfigurator)UI(s, O + "BtnHotkeys", "UIBtnMainMenuOpenHotkeyConfigurator");
		(config.panel, config.raycastBlocker) = (Group(s, O + "Hotkeys"), blocker);
		(config.columPanel1, config.columPanel2, config.columPanel3) = (Group(s, O + "Column1", 1f), Group(s, O + "Column2", 1f), Group(s, O + "Column3", 1f));
		config.btnsToHide = new[] { apply.gameObject, reset.gameObject, s.Object(O + "BtnBack") };
		foreach (string id in hotkeys)
		{
			var row = (UIBtnMainMenuOptionsSetHotkey)UI(s, O + "Hotkeys/" + id, "UIBtnMainMenuOptionsSetHotkey");
			(row.id, row.label) = (id, (Text)UI(s, O + "Hotkeys/" + id + "/Label", "Text"));
			var remove = (UIBtnMainMenuOptionsRemoveHotkey)UI(s, O + "Hotkeys/" + id + "/Remove", "UIBtnMainMenuOptionsRemoveHotkey");
			(remove.id, remove.label, remove.xLabel) = (id, row.label, (Text)s.Add(O + "Hotkeys/" + id + "/Remove", "Text"));
		}
		var resetKeys = (UIBtnMainMenuOptionsResetHotkeys)UI(s, O + "Hotkeys/BtnReset", "UIBtnMainMenuOptionsResetHotkeys");
		resetKeys.rect = (RectTransform)resetKeys.transform;
		var back = (UIBtnMainMenuOptionsBackHotkeys)UI(s, O + "Hotkeys/BtnBack", "UIBtnMainMenuOptionsBackHotkeys");
		(back.rect, back.config) = ((RectTransform)back.transform, config);
	}

	/// <summary>The menu buttons' captions: a Localize with the button's term on its text.</summary>
	static void MenuCaptions(Builder s)
	{
		foreach (var (button, term) in new[] { ("MainScreen/BtnCAMPAIGN", "MainMenu/CAMPAIGN"), ("MainScreen/BtnSKIRMISH", "MainMenu/SKIRMISH"), ("MainScreen/BtnOPTIONS", "MainMenu/OPTIONS"),
			("MainScreen/BtnCREDITS", "MainMenu/CREDITS"), ("MainScreen/BtnQUIT", "MainMenu/QUIT"), ("MainScreen/BtnMARSFORM", "MainMenu/MARSFORM"), ("CampaignScreen/BtnCONTINUE", "Global/CONTINUE"),
			("CampaignScreen/BtnNEWGAME", "MainMenu/NEWGAME"), ("CampaignScreen/BtnLOADGAME", "MainMenu/LOADGAME"), ("OptionsScreen/BtnApply", "Global/APPLY"),
			("OptionsScreen/BtnReset", "Options/RESET"), ("OptionsScreen/BtnHotkeys", "Options/HOTKEYS") }
			.Concat(new[] { "Campaign", "NewGame", "Load", "Credits", "Quit", "Demo", "Skirmish", "Options" }.Select(n => (n + "Screen/BtnBack", "Global/BACK"))))
		{
			if (s.Object("Canvas/" + button + "/Text").GetComponent<Text>() == null) UI(s, "Canvas/" + button + "/Text", "Text");
			s.Set(s.Add("Canvas/" + button + "/Text", "Localize"), "mTerm", term);
		}
	}
}
