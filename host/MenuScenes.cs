// The menu side of the scene table: the persistent managers, the main menu (01_main), the campaign map, the loading scenes and
// the level scene "Init". The menus are FlowReactor graphs: a node per screen, its outputs, and event listeners that hand the
// buttons' events to the screen showing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>A FlowReactor with one sequence; the first node added is where it starts.</summary>
	sealed class Flow
	{
		readonly Builder s;
		readonly string path;
		readonly Component fr, sq;

		public Flow(Builder s, string path)
		{
			this.s = s;
			this.path = path;
			this.fr = s.Add(path, "FlowReactor");
			this.sq = s.Add(path + "/Main", "Sequence");
			s.Set(this.sq, "sqname", "Main");
			Append(this.fr, "sequences", this.sq);
		}

		public Component Node(string name, string type = null)
		{
			Component n = this.s.Add(this.path + "/Main/" + name, type ?? name);
			this.s.Set(n, "flowReactor", this.fr);
			this.s.Set(n, "ID", n.gameObject.GetInstanceID());
			this.s.Set(n, "nextNode", new List<calnelio.FlowReactor.Node>()); // as Unity keeps it (an end node has no outputs)
			Append(this.sq, "nodes", n);
			return n;
		}

		/// <summary>The node's outputs, in slot order.</summary>
		public void Next(Component from, params Component[] to) { foreach (Component t in to) Append(from, "nextNode", t); }

		/// <summary>An event listener handing these events to the node while it is the current one.</summary>
		public void Listen(Component node, params string[] events)
		{
			Component l = this.Node(node.name + "Events", "EventListener");
			foreach (string e in events) { Append(l, "events", e); Append(l, "nextNode", node); }
		}
	}

	static void Append(Component c, string field, object item)
	{
		var f = c.GetType().GetField(field);
		var list = (IList)f.GetValue(c) ?? (IList)Activator.CreateInstance(f.FieldType);
		list.Add(item);
		f.SetValue(c, list);
	}

	/// <summary>A UI object (RectTransform) with the component.</summary>
	static Component UI(Builder s, string path, string type)
	{
		GameObject g = s.Object(path);
		if (!(g.transform is RectTransform)) g.AddComponent<RectTransform>();
		return type == "RectTransform" ? g.transform : s.Add(path, type);
	}

	static CanvasGroup Group(Builder s, string path, float alpha = 0f)
	{
		var g = (CanvasGroup)UI(s, path, "CanvasGroup");
		g.alpha = alpha;
		g.blocksRaycasts = alpha > 0f;
		return g;
	}

	/// <summary>The managers that live through every scene, kept on load with the options: profiles and the chosen level.</summary>
	static void Managers(Builder s)
	{
		s.Add("OptionsManager/_ProfileManager", "ProfileManager", "Profile");
		s.Add("OptionsManager/LevelName", "LevelName");
	}

	/// <summary>01_main: the main menu and its screens.</summary>
	static void MainMenu(Builder s)
	{
		s.Add("Main Camera", "GaussianBlur");
		s.Set(s.Add("PlaylistController", "PlaylistController"), "startPlaylistName", "Music"); // the menu's music, from the arrival on
		s.Add("Canvas", "Canvas", "CanvasScaler");
		CanvasGroup main = Group(s, "Canvas/MainScreen"), logo = Group(s, "Canvas/Logo");
		var screens = new Dictionary<string, CanvasGroup>();
		foreach (string n in new[] { "Campaign", "NewGame", "Load", "Delete", "Loading", "Credits", "Quit", "Demo", "Skirmish", "Options" })
			screens[n] = Group(s, "Canvas/" + n + "Screen");
		var flow = new Flow(s, "MenuFlow");
		Component enter = flow.Node("SkirmishEnterTest"), mainNode = flow.Node("MainScreen"), campaign = flow.Node("CampaignScreen"), newGame = flow.Node("NewGameScreen"),
			load = flow.Node("LoadScreen"), delete = flow.Node("DeleteProfileScreen"), loading = flow.Node("LoadingScreen"),
			credits = flow.Node("CreditsScreen"), quit = flow.Node("QuitScreen"), demo = flow.Node("DemoScreen"),
			skirmish = flow.Node("SkirmishScreen"), options = flow.Node("OptionsScreen");
		string[] items = { "CAMPAIGN", "SKIRMISH", "OPTIONS", "CREDITS", "QUIT", "MARSFORM" };
		s.Set(mainNode, "menuItems", new List<string>(items));
		flow.Next(enter, mainNode, skirmish); // back from a skirmish the menu opens its setup again
		flow.Next(mainNode, campaign, skirmish, options, credits, quit, loading);
		flow.Next(campaign, loading, newGame, load, mainNode);
		flow.Next(newGame, campaign, loading);
		flow.Next(load, campaign, loading, delete);
		flow.Next(delete, load);
		foreach (Component n in new[] { credits, quit, skirmish, options, demo }) flow.Next(n, mainNode);
		flow.Next(quit, demo);
		flow.Listen(mainNode, items);
		flow.Listen(campaign, "CONTINUE", "NEWGAME", "LOADGAME", "BACK");
		flow.Listen(newGame, "BACK", "STARTGAME");
		flow.Listen(load, "BACK", "LOADPROFILE", "DELETE");
		flow.Listen(delete, "YES", "NO");
		flow.Listen(quit, "BACK", "QUITAPPLICATION");
		foreach (Component n in new[] { credits, skirmish, options, demo }) flow.Listen(n, "BACK");

		// what the screens share: the main screen, logo, lines, camera
		GameObject cam = s.Object("Main Camera");
		s.Set(mainNode, "mainCam", cam);
		s.Set(mainNode, "cameraBlur", cam.GetComponent("GaussianBlur"));
		Component lines = UI(s, "Canvas/Lines", "RectTransform"), lineL = UI(s, "Canvas/Lines/L", "RectTransform"), lineR = UI(s, "Canvas/Lines/R", "RectTransform");
		foreach (Component n in new[] { mainNode, campaign, newGame, load, loading, credits, quit, demo, skirmish, options })
		{
			foreach (var f in new (string, object)[] { ("mainScreen", main), ("logo", logo), ("lines", lines), ("lineL", lineL), ("lineR", lineR), ("scaler", s.Object("Canvas").GetComponent("CanvasScaler")) })
				if (n.GetType().GetField(f.Item1) != null) s.Set(n, f.Item1, f.Item2);
		}
		// campaign, new game and load screens follow the campaign screen, not the main one
		foreach (Component n in new[] { newGame, load }) s.Set(n, "mainScreen", screens["Campaign"]);
		s.Set(campaign, "campaignScreen", screens["Campaign"]);
		s.Set(newGame, "newGameScreen", screens["NewGame"]);
		s.Set(load, "loadScreen", screens["Load"]);
		s.Set(delete, "loadScreen", screens["Load"]);
		s.Set(delete, "deleteScreen", screens["Delete"]);
		s.Set(loading, "loadingScreen", screens["Loading"]);
		s.Set(credits, "creditsScreen", screens["Credits"]);
		s.Set(quit, "quitScreen", screens["Quit"]);
		s.Set(demo, "demoScreen", screens["Demo"]);
		s.Set(options, "optionsScreen", screens["Options"]);
		var video = (UniversalMediaPlayer)s.Add("Canvas/DemoScreen/Video", "UniversalMediaPlayer");
		video.Length = 30000; // the demo's closing video is not shipped: it stands for 30 s
		s.Set(demo, "ump", video);

		// the buttons: each raises its event; Escape raises QUIT on the main screen and BACK on the others
		Component Button(string path, string type, string evt, CanvasGroup group)
		{
			Component b = UI(s, path, type);
			foreach (var f in new (string, object)[] { ("onClickEvent", evt), ("canvasGrp", group), ("rect", b.GetComponent<RectTransform>()), ("lines", lines) })
				if (f.Item2 != null && b.GetType().GetField(f.Item1) != null) s.Set(b, f.Item1, f.Item2);
			return b;
		}
		foreach (string item in items)
		{
			Component b = Button("Canvas/MainScreen/Btn" + item, "UIBtnMainMenu", item, main);
			s.Set(b, "textRect", UI(s, "Canvas/MainScreen/Btn" + item + "/Text", "Text").transform);
			s.Set(b, "onDemoLocked", item == "SKIRMISH" || item == "MARSFORM");
			s.Set(b, "enableEscapKey", item == "QUIT");
		}
		s.Set(mainNode, "skirmishButtonText", s.Object("Canvas/MainScreen/BtnSKIRMISH/Text").GetComponent("Text"));
		s.Set(mainNode, "marsformButtonText", s.Object("Canvas/MainScreen/BtnMARSFORM/Text").GetComponent("Text"));
		foreach (string item in new[] { "CONTINUE", "NEWGAME", "LOADGAME" })
			s.Set(campaign, "btnRect" + (item == "CONTINUE" ? "continueGame" : item == "NEWGAME" ? "NewGame" : "LoadGame"),
				Button("Canvas/CampaignScreen/Btn" + item, "UIBtnMainMenu", item, screens["Campaign"]).GetComponent<RectTransform>());
		foreach (string n in new[] { "Campaign", "NewGame", "Load", "Credits", "Quit", "Demo", "Skirmish", "Options" })
			Button("Canvas/" + n + "Screen/BtnBack", "UIBtnMainMenuBack", null, screens[n]);
		Button("Canvas/QuitScreen/BtnQuit", "UIBtnMainMenuContinueQuit", "QUITAPPLICATION", null);
		s.Set(delete, "txtProfileTitle", UI(s, "Canvas/DeleteScreen/Title", "Text"));
		s.Set(delete, "txtProfileDate", UI(s, "Canvas/DeleteScreen/Date", "Text"));
		Button("Canvas/DeleteScreen/BtnYes", "UIBtnMainMenuDeleteYes", null, null);
		Button("Canvas/DeleteScreen/BtnNo", "UIBtnMainMenuDeleteNo", null, null);
		Button("Canvas/LoadScreen/BtnDelete", "UIBtnMainMenuDeleteProfile", null, null);
		var input = (InputField)s.Add("Canvas/NewGameScreen/ProfileName", "InputField");
		s.Set(newGame, "inputField", input);
		s.Set(Button("Canvas/NewGameScreen/BtnStart", "UIBtnMainMenuStartGame", "STARTGAME", null), "inputField", input);

		// the load screen's list: an entry per profile (name, a toggle that selects it, a delete mark), load and delete buttons
		s.Set(load, "menuParent", UI(s, "Canvas/LoadScreen/List/Content", "RectTransform"));
		s.Set(load, "listGroup", Group(s, "Canvas/LoadScreen/List", 1f));
		s.Set(load, "deleteGroup", Group(s, "Canvas/LoadScreen/Confirm"));
		UI(s, "Canvas/LoadScreen/Profile", "Toggle");
		UI(s, "Canvas/LoadScreen/Profile/Name", "Text");
		UI(s, "Canvas/LoadScreen/Profile/Delete", "EventTrigger");
		s.Set(load, "profileBtn", s.Inactive("Canvas/LoadScreen/Profile"));
		foreach (var b in new[] { ("List/BtnLoad", "LoadGame"), ("Confirm/BtnYes", "ConfirmDeletion"), ("Confirm/BtnNo", "HideDeleteProfile") })
			((Button)UI(s, "Canvas/LoadScreen/" + b.Item1, "Button")).onClick.AddListener(() => load.SendMessage(b.Item2));
		s.Set(skirmish, "skirmishUI", Skirmish(s, screens["Skirmish"]));
		Options(s, options);
		MenuCaptions(s);
	}

	/// <summary>The options screen's parts its node fills in: a toggle per on/off option, the mouse controls, the resolution and
	/// language lists (from templates), and the audio manager whose range the volumes are shown in.</summary>
	static void Options(Builder s, Component node)
	{
		const string O = "Canvas/OptionsScreen/";
		s.Set(s.Add("AudioManager", "AudioManager"), "masterMixer", Mixer);
		string[] toggles = { "fullscreen", "antialiasing", "ambientOcclusion", "bloom", "shadows", "volumetricLights", "screendEdgePan", "invertRotation", "invertPanning", "infoboxes", "dof", "twitch" };
		string[] kinds = { "fullscreen", "antialiasing", "ambientocclusion", "bloom", "shadows", "volumetricLights", "edgepan", "invertrotation", "invertpanning", "infoboxes", "dof", "twitchMode" };
		string[] clicks = { "ToggleFullscreen", "ToggleAntiAliasing", "ToggleAmbienOcclusion", "ToggleBloom", "ToggleShadows", "ToggleVolumetricLights", "ToggleEdgePan", "ToggleInvertRotation", "ToggleInverPanning", "ToggleInfoboxes", "ToggleDOF", "ToggleTwitchMode" };
		for (int i = 0; i < toggles.Length; i++)
		{
			var toggle = (UIBtnMainMenuOptionsToggle)UI(s, O + toggles[i], "UIBtnMainMenuOptionsToggle");
			toggle.toggle = Enum.Parse<UIBtnMainMenuOptionsToggle.OptionsToggle>(kinds[i]);
			s.Set(node, toggles[i] + "Toggle", toggle);
			(toggle.txtBtn, toggle.onClickEvent) = ((Text)UI(s, O + toggles[i] + "/Text", "Text"), new UnityEngine.Events.UnityEvent()); // its on/off text; a click calls its toggle
			string click = clicks[i];
			toggle.onClickEvent.AddListener(() => toggle.SendMessage(click));
		}
		var rotate = (UIBtnMainMenuOptionsSetControl)UI(s, O + "MouseRotate", "UIBtnMainMenuOptionsSetControl");
		var pan = (UIBtnMainMenuOptionsSetControl)UI(s, O + "MousePan", "UIBtnMainMenuOptionsSetControl");
		(rotate.toggleType, pan.toggleType, rotate.control2, pan.control2) = (UIBtnMainMenuOptionsSetControl.ToggleOptions.rotation, UIBtnMainMenuOptionsSetControl.ToggleOptions.pan, pan, rotate);
		s.Set(node, "cameraMouseRotateControlToggle", rotate);
		s.Set(node, "cameraMousePanControlToggle", pan);
		s.Inactive(O + "Templates");
		s.Set(node, "resolutionBtn", UI(s, O + "Templates/Resolution", "UIBtnMainMenuOptionsSetResolution").gameObject);
		s.Set(UI(s, O + "Templates/Language", "UIBtnMainMenuOptionsSetLanguage"), "txtCurrentLanguage", UI(s, O + "Templates/Language/Text", "Text"));
		s.Add(O + "Templates/Language/Text", "Localize");
		s.Set(node, "languageBtn", s.Object(O + "Templates/Language"));
		TwitchOptions(s, node); // host/Twitch.cs
		OptionsControls(s, node); // lists, sliders, controls, Apply/Reset, hotkeys (host/MenuScenes.Options.cs)
	}

	/// <summary>The skirmish setup of the main menu: maps of the DLC folders, enemy mix (a slider per enemy), seed, mass, crew, hubs, presets.</summary>
	static SkirmishUI Skirmish(Builder s, CanvasGroup screen)
	{
		const string K = "Canvas/SkirmishScreen/";
		var ui = (SkirmishUI)s.Add("Canvas/SkirmishScreen", "SkirmishUI");
		(ui.skirmishScreen, ui.enemyPool, ui.enemySetcards) = (screen, EnemyPoolData(), ScriptableObject.CreateInstance<DataSetcards>());
		(ui.dlcDropdown, ui.difficultyDropdown, ui.gameModeDropdown) = ((UIDifficultyDropdownExtension)UI(s, K + "DLC", "UIDifficultyDropdownExtension"),
			(UIDifficultyDropdownExtension)UI(s, K + "Difficulty", "UIDifficultyDropdownExtension"), (UIDifficultyDropdownExtension)UI(s, K + "GameMode", "UIDifficultyDropdownExtension"));
		ui.gameModeDropdown.AddOptions(new List<string> { "WAVES", "OUTBREAK" });
		ui.dlcDropdown.onValueChanged.AddListener(ui.SelectDLC);
		ui.gameModeDropdown.onValueChanged.AddListener(ui.SetGameMode);
		// the difficulty: its handler lists the data folders and loads the chosen one
		var difficulty = (UIDifficultySelection)s.Add(K + "Difficulty", "UIDifficultySelection");
		(difficulty.dropdown, difficulty.mouseOver) = (ui.difficultyDropdown, (Image)UI(s, K + "Difficulty/MouseOver", "Image"));
		ui.difficultyDropdown.onValueChanged.AddListener(difficulty.SetDropdownValue);
		foreach (string f in new[] { "txtSeed", "txtMass", "txtCrew", "txtHubs", "txtPresetName" }) typeof(SkirmishUI).GetField(f).SetValue(ui, UI(s, K + f, "InputField"));
		foreach (string f in new[] { "mapListContent", "contentStandard", "contentSpecial", "contentBoss", "presetListContent" }) typeof(SkirmishUI).GetField(f).SetValue(ui, UI(s, K + f, "RectTransform"));
		s.Inactive(K + "Templates");
		ui.mapElement = UI(s, K + "Templates/Map", "Toggle").gameObject;
		UI(s, K + "Templates/Map/Text", "Text");
		ui.weightElementPortrait = UI(s, K + "Templates/Weight", "RawImage").gameObject;
		s.Add(K + "Templates/Weight", "CanvasGroup");
		foreach (string f in new[] { "txtEnemy", "txtPercent", "txtMultiplier" }) UI(s, K + "Templates/Weight/" + f, "Text");
		UI(s, K + "Templates/Weight/Slider", "Slider");
		ui.presetElement = UI(s, K + "Templates/Preset", "Toggle").gameObject;
		UI(s, K + "Templates/Preset/Text", "Text");
		UI(s, K + "Templates/Preset/Delete", "EventTrigger");
		ui.btnPlay = (CanvasGroup)UI(s, K + "BtnPlay", "CanvasGroup");
		// how the seed spreads a mix over the standard, special and boss enemies (ordered by strength)
		EnemyWeights(ui.normalEnemyWeightsModel, new[] { 30, 25, 20, 10, 10, 5 }, new[] { 10, 15, 20, 25, 15, 15 });
		EnemyWeights(ui.specialEnemyWeightsModel, new[] { 30, 25, 20, 15, 10 }, new[] { 10, 15, 25, 25, 25 });
		EnemyWeights(ui.bossEnemyWeightsModel, new[] { 50, 30, 20 }, new[] { 20, 30, 50 });
		ui.txtSeed.onValueChanged.AddListener(ui.SetSeed);
		// a toggle per enemy class: off leaves that class out of the mix (its sliders' group faded)
		foreach (var t in new (string, string, string, UnityEngine.Events.UnityAction<bool>)[] { ("Standard", "useStanardEnemiesToggle", "standardEnemiesGroup", ui.SetUseNormalEnemies),
			("Special", "useSpecialEnemiesToggle", "specialEnemiesGroup", ui.SetUseSpecialEnemies), ("Boss", "useBossEnemiesToggle", "bossEnemiesGroup", ui.SetUseBossEnemies) })
		{
			var toggle = (Toggle)UI(s, K + "Use" + t.Item1, "Toggle");
			toggle.isOn = true;
			toggle.onValueChanged.AddListener(t.Item4);
			s.Set(ui, t.Item2, toggle);
			s.Set(ui, t.Item3, UI(s, K + "content" + t.Item1, "CanvasGroup"));
		}
		// the preset's delete confirmation
		ui.deletePresetGroup = Group(s, K + "DeletePreset");
		ui.txtDeletePreset = (Text)UI(s, K + "DeletePreset/Name", "Text");
		foreach (var b in new[] { ("BtnPlay", "StartSkirmishGame"), ("BtnGenerate", "GenerateBasedOnSeed"), ("BtnPresets", "ShowPresetsList"), ("BtnLoadPreset", "LoadPreset"),
			("DeletePreset/BtnYes", "ConfirmDeletePreset"), ("DeletePreset/BtnNo", "CloseDeletePreset") })
			((Button)UI(s, K + b.Item1, "Button")).onClick.AddListener(() => ui.SendMessage(b.Item2));
		return ui;
	}

	static void EnemyWeights(List<SkirmishUI.EnemyWeightsDistributionModel> models, params int[][] weights)
	{
		foreach (int[] w in weights) models.Add(new SkirmishUI.EnemyWeightsDistributionModel { enemyWeights = new List<int>(w) });
	}

	static readonly string[] missions = { "BORDERZONE", "DUSTATTWINCRATERS", "BROKENPLAINS", "DEPTHSOFHOLLOWLAKE", "SCARCANYON", "IMPACTSITE", "WASTELAND",
		"THEABYSS", "COLDHAZE", "BLACKGORGE", "DEADEND", "VALLEYOFTHESHADOW", "HALLTHATWHISPERS", "PHANTOM", "SANGUINEMESA", "NOMANSLAND", "SILENTRIDGE",
		"THEASCENT", "TERMINALVELOCITY", "THERISING" };

	/// <summary>02_missionScene loaded by itself: the campaign map (a point per mission), the mission panel and the perks.</summary>
	static void CampaignMap(Builder s)
	{
		const string M = "MissionMap/", C = "MissionCanvas/";
		GameObject cam = s.Add(M + "Camera", "Camera", "PostProcessingBehaviour", "SetCameraOptions").gameObject;
		s.Set(s.Add(M + "DLCManager", "DLCManager"), "dlcFolder", "DLC");
		var manager = (MissionMenuManager)s.Add(M + "MissionMenuManager", "MissionMenuManager");
		manager.mappointFX = (Image)UI(s, C + "MapPointFX", "Image");
		manager.outroButton = s.Object(C + "LevelSelectPanel/Outro");
		var flow = new Flow(s, "MissionFlow");
		Component enter = flow.Node("MissionScreenEnter"), select = flow.Node("MissionSelectScreen"), perks = flow.Node("MissionPerkScreen"), leave = flow.Node("MissionLoadMainMenu");
		flow.Next(enter, select);
		flow.Next(select, leave, perks, leave, leave);
		flow.Next(perks, select);
		flow.Listen(select, "MISSION", "PREVMISSION", "NEXTMISSION", "STARTMISSION", "BACK", "MAIN", "PERKS", "QUIT");
		flow.Listen(perks, "BACK");
		for (int i = 0; i < missions.Length; i++)
		{
			string b = C + "LevelSelectPanel/" + missions[i];
			Component button = UI(s, b, "UILevelSelectButton");
			s.Set(button, "levelID", missions[i]);
			s.Set(button, "levelWorldPosition", s.Object(M + "Points/" + missions[i]));
			manager.levels.Add(new MissionMenuManager.LevelInformations { ID = missions[i], mapPosition = s.Object(M + "Points/" + missions[i]), uiButton = button.gameObject,
				gfxMonolith = s.Object(b + "/Monolith"), levelScene = (i + 1).ToString("00"), uiDifficultyFlags = new List<GameObject> { s.Object(b + "/Flag0"), s.Object(b + "/Flag1"), s.Object(b + "/Flag2") } });
		}

		var black = (Image)UI(s, C + "BlackOverlay", "Image");
		s.Set(enter, "blackPlane", black);
		s.Set(enter, "cam", cam);
		s.Set(enter, "cameraMovementTime", 1f);
		var fields = new Dictionary<string, object>
		{
			{ "cam", cam }, { "terrainFXGrid", new Material((Shader)null) { name = "TerrainFXGrid" } }, { "blackOverlay", black }, { "missionScene", s.Object("MissionMap") },
			{ "uiBar", UI(s, C + "UIBar", "RectTransform") }, { "levelSelectPanel", s.Object(C + "LevelSelectPanel") }, { "levelSelectPanelCanvasGroup", s.Add(C + "LevelSelectPanel", "CanvasGroup") },
			{ "projector", s.Object(M + "Projector") }, { "missionPanelGroup", Group(s, C + "MissionPanel") }, { "missionPanelChildGroup", Group(s, C + "MissionPanel/Content", 1f) },
			{ "missionTitleTxt", UI(s, C + "MissionPanel/Content/Title", "Text") }, { "missionThumbnail", UI(s, C + "MissionPanel/Content/Thumbnail", "RawImage") },
			{ "difficultyDropdown", UI(s, C + "MissionPanel/Content/Difficulty", "UIDifficultyDropdownExtension") }, { "difficultyPanel", UI(s, C + "MissionPanel/Content/DifficultyPanel", "RectTransform") },
			{ "uiScrollSnap", UI(s, C + "MissionPanel/Content/DifficultyPanel", "UIScrollSnap") }, { "difficultyBadge", UI(s, C + "MissionPanel/Content/Badge/Badge", "Image") },
			{ "badgeSprites", new[] { new Sprite(), new Sprite(), new Sprite() } }, { "badgeEmptySprites", new[] { new Sprite(), new Sprite(), new Sprite() } },
			{ "btnCutscenePlay", UI(s, C + "MissionPanel/Content/BtnCutscene", "UIBtnPlayIntroOutro") }, { "perksScreen", perks },
			{ "missionQuestUIObjects", new List<GameObject> { s.Object(C + "MissionPanel/Content/QuestLander"), s.Object(C + "MissionPanel/Content/QuestCrew"), s.Object(C + "MissionPanel/Content/QuestBuildings") } },
		};
		foreach (var f in fields) s.Set(select, f.Key, f.Value);
		s.Set(UI(s, C + "MissionPanel/Content/Badge/Shine", "UIGradientFX"), "gradient", UI(s, C + "MissionPanel/Content/Badge/Shine/Gradient", "Image"));
		((Dropdown)fields["difficultyDropdown"]).AddOptions(new List<string> { "02", "03", "04" });
		foreach (var b in new[] { ("PREVMISSION", "btnPrevMission"), ("NEXTMISSION", "btnNextMission"), ("STARTMISSION", null), ("BACK", null) })
		{
			Component button = UI(s, C + "MissionPanel/Content/Btn" + b.Item1, "UIBtnMissionMainScreen");
			s.Set(button, "clickEventID", b.Item1);
			s.Set(button, "rect", button.GetComponent<RectTransform>());
			s.Set(button, "enableEscapKey", b.Item1 == "BACK");
			if (b.Item2 != null) s.Set(select, b.Item2, button.gameObject);
		}
		UI(s, C + "MissionPanel/Content/BtnPerks", "UIOpenPerksButton");
		Component main = UI(s, C + "UIBar/BtnMainMenu", "UIBtnMissionMainScreen");
		s.Set(main, "clickEventID", "MAIN");
		s.Set(main, "rect", main.GetComponent<RectTransform>());
		foreach (string f in new[] { "mainScreen", "loadingScreen" }) s.Set(leave, f, Group(s, C + "Leave" + f, 1f));
		s.Set(leave, "blackOverlay", black);

		// the perks: a button per perk of the database, made from the template; the mission panel shows the chosen one
		s.Set(perks, "perksScreen", Group(s, C + "PerksScreen"));
		s.Set(perks, "perksScreenRect", s.Object(C + "PerksScreen").GetComponent<RectTransform>());
		s.Set(perks, "missionPanelChildGroup", fields["missionPanelChildGroup"]);
		s.Set(perks, "perksLayoutPanel", UI(s, C + "PerksScreen/Layout", "RectTransform"));
		s.Set(perks, "txtPerkCount", UI(s, C + "PerksScreen/Count", "Text"));
		s.Set(perks, "btnApplyText", UI(s, C + "PerksScreen/BtnApply/Text", "Text"));
		s.Inactive(C + "Templates");
		s.Add(C + "Templates/Perk", "RectTransform", "UIButton");
		UI(s, C + "Templates/Perk", "UIPerkButton");
		UI(s, C + "Templates/Perk/txtTitle", "Text");
		UI(s, C + "Templates/Perk/txtDesc", "Text");
		s.Set(perks, "perkButton", s.Object(C + "Templates/Perk"));
		for (int i = 1; i <= 3; i++) s.Set(perks, "btnSelectedPerkDifficulty0" + i, UI(s, C + "MissionPanel/Content/SelectedPerk" + i, "UIButton"));
		foreach (string b in new[] { "BtnApply", "BtnBack" })
		{
			Component button = UI(s, C + "PerksScreen/" + b, "UIBtnMissionMainScreen");
			s.Set(button, "clickEventID", "BACK");
			s.Set(button, "rect", button.GetComponent<RectTransform>());
		}
	}

	/// <summary>XX_loadingScene: the mission's loading screen and briefing. Its root is kept on load (Singleton) until the mission starts.</summary>
	static void MissionLoading(Builder s)
	{
		const string R = "XX_loadingScreen/";
		s.Set(s.Add("XX_loadingScreen", "Singleton"), "id", "XX_loadingScreen");
		var manager = (MonoBehaviour)s.Add(R + "LoadingMissionSceneManager", "LoadingMissionSceneManager", "LoadingUIAnimationEvents");
		s.Set(manager, "loadingSceneContainer", s.Object("XX_loadingScreen"));
		s.Set(manager, "camera", s.Add(R + "Camera", "Camera", "AudioListener").gameObject);
		s.Set(manager, "btnBack", s.Inactive(R + "Canvas/BtnBack"));
		((Button)UI(s, R + "Canvas/BtnBack", "Button")).onClick.AddListener(((LoadingMissionSceneManager)manager).QuitGame); // back to the map, the mission aborted
		foreach (string t in new[] { "txtContinue", "txtBriefing", "txtProgress", "txtResourceFields", "txtMass", "txtPowerStations", "txtCrewMembers", "txtWaves" })
			s.Set(manager, t, UI(s, R + "Canvas/" + t, "Text"));
		s.Set(manager, "imageBlack", UI(s, R + "Canvas/Black", "Image"));
		manager.Invoke("StartLoading", 2f); // the screen's opening animation (not rebuilt) ends with its StartLoading event
	}

	/// <summary>XX_loadingGeneric: the black screen between a mission and the map or menu. Kept on load (Singleton) until faded.</summary>
	static void GenericLoading(Builder s)
	{
		s.Set(s.Add("XX_loadingGeneric", "Singleton"), "id", "XX_loadingGeneric");
		Component manager = s.Add("XX_loadingGeneric/LoadingGenericManager", "LoadingGenericManager");
		s.Set(manager, "sceneContainer", s.Object("XX_loadingGeneric"));
		s.Set(manager, "imageBlack", UI(s, "XX_loadingGeneric/Canvas/Black", "Image"));
	}

	/// <summary>Init: a mission. Its loader brings in the mission scene's objects (02_missionScene loaded additively, which then leaves
	/// out the campaign map), the level's environment and the path-finding grid.</summary>
	static void Level(Builder s)
	{
		s.Set(s.Add("_SceneLoader", "SceneLoaderInit"), "scenes", new List<string> { "02_missionScene" });
	}

	/// <summary>In-game parts of the mission scene: the perks and their effects, the window that changes the perk, the end screen.</summary>
	static void MissionEnd(Builder s)
	{
		// the meteorite shower of "duck and cover"
		var meteor = (PerkMeteorite)s.Add("_PerksManager", "PerksManager", "PerkMeteorite", "SupplycratesManager").GetComponent("PerkMeteorite");
		(meteor.spawnHeight, meteor.radius) = (60f, 10f);
		s.Inactive("_PerkPrefabs");
		var rock = (Meteorite)s.Add("_PerkPrefabs/Meteorite", "Meteorite");
		(rock.speed, rock.rigid, rock.destructionDecal) = (40f, (Rigidbody)s.Add("_PerkPrefabs/Meteorite", "Rigidbody"), s.Object("_PerkPrefabs/Crater"));
		s.Add("_PerkPrefabs/Meteorite", "SphereCollider");
		meteor.meteorites = new[] { rock.gameObject };
		// the supply crate of "no worries": dropped on the global build grid (where the crew goes), not on a building; a crew member beside
		// it opens it for its mass
		var supply = (SupplycratesManager)meteor.GetComponent("SupplycratesManager");
		supply.gridLayerMask = Mask("GridGlobal", "Buildings", "Hub", "Lander"); // the global build grid, not its buildings
		const string C = "_PerkPrefabs/Supplycrate";
		s.Add(C, "Animation");
		var crate = (Supplycrate)s.Add(C + "/Crate", "Supplycrate");
		(crate.supplycrateMesh, crate.supplycrateCollider) = ((MeshRenderer)s.Add(C + "/Crate", "MeshRenderer"), (Collider)s.Add(C + "/Crate", "BoxCollider"));
		(crate.supplycrateOpenMesh, crate.supplycrateOpenAnim) = (s.Object(C + "/Crate/Open"), (Animation)s.Add(C + "/Crate/Open", "Animation"));
		(crate.psFX, crate.psLocation, crate.unitLayerMask) = ((ParticleSystem)s.Add(C + "/Crate/FX", "ParticleSystem"), (ParticleSystem)s.Add(C + "/Crate/Location", "ParticleSystem"), Mask("Unit"));
		supply.supplyCrate = s.Inactive(C); // shown once it has landed

		// the in-game perks window: its button opens it once the perk countdown after landing has run
		const string W = "PerksCanvas/";
		var window = (UIPerksWindow)s.Add(W + "PerksWindow", "UIPerksWindow");
		window.perksWindow = (RectTransform)UI(s, W + "PerksWindow/Window", "RectTransform");
		window.perksWindow.gameObject.SetActive(false);
		window.perksLayoutPanel = (RectTransform)UI(s, W + "PerksWindow/Window/Layout", "RectTransform");
		window.btnPerk = (UIButton)UI(s, W + "BtnPerk", "UIButton");
		window.btnSelectedPerk = (UIButton)UI(s, W + "BtnPerk/Selected", "UIButton");
		s.Inactive(W + "Templates");
		s.Add(W + "Templates/Perk", "RectTransform", "UIButton");
		UI(s, W + "Templates/Perk", "UIPerkButton");
		UI(s, W + "Templates/Perk/txtTitle", "Text");
		UI(s, W + "Templates/Perk/txtDesc", "Text");
		window.perkButton = s.Object(W + "Templates/Perk");
		foreach (var b in new[] { ("BtnPerk", "ShowPerksWindow"), ("PerksWindow/Window/BtnApply", "ClosePerksWindow") })
		{
			var click = new UnityEngine.EventSystems.EventTrigger.Entry();
			click.callback.AddListener(_ => window.SendMessage(b.Item2));
			((UnityEngine.EventSystems.EventTrigger)UI(s, W + b.Item1, "EventTrigger")).triggers.Add(click);
		}

		// the end screen (UIManager shows it on game over): quests, badge, unlocks; continue goes back to the map
		const string E = "EndCanvas/EndScreen/";
		var end = (UIEndscreen2)UI(s, "EndCanvas/EndScreen", "UIEndscreen2");
		end.badgeSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
		end.badgeEmptySprites = new[] { new Sprite(), new Sprite(), new Sprite() };
		end.enemies = new Texture[] { new Texture2D(2, 2) };
		end.uiScrollSnap = (UIScrollSnap)UI(s, E + "Difficulties", "UIScrollSnap");
		end.difficultyBadge = (Image)UI(s, E + "Badge", "Image");
		end.difficultyBadge.gameObject.SetActive(false);
		foreach (string m in new[] { "Easy", "Normal", "Hard" }) typeof(UIEndscreen2).GetField("iconMonolith" + m).SetValue(end, UI(s, E + "Monolith" + m, "Image").gameObject);
		foreach (string b in new[] { "btnContinue", "btnReplay", "btnSkip" }) typeof(UIEndscreen2).GetField(b).SetValue(end, UI(s, E + b, "RectTransform"));
		var back = (UIButtonBackToMissionMenu)s.Add(E + "btnContinue", "UIButtonBackToMissionMenu");
		(back.rect, back.endscreen) = (end.btnContinue, end);
		end.btnContinue.gameObject.SetActive(false);
		((UIButtonRestart)s.Add(E + "btnReplay", "UIButtonRestart")).rect = end.btnReplay;
		((Button)s.Add(E + "btnSkip", "Button")).onClick.AddListener(end.Skip);
		end.btnSkip.gameObject.SetActive(false); // shown while a victory's outro plays
		// the outro's text boxes (Tobin's and Sasha's), made in the mission panel as the outro's lines come
		s.Inactive(E + "Templates");
		foreach (string c in new[] { "tobin", "sasha" })
		{
			typeof(UIEndscreen2).GetField(c + "TextBox").SetValue(end, UI(s, E + "Templates/" + c, "CanvasGroup").gameObject);
			UI(s, E + "Templates/" + c + "/Text", "Text");
		}
		end.missionPanel = UI(s, E + "MissionPanel", "RectTransform").gameObject;
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "02_missionScene") return; // the campaign map has no outro

		// the mission's outro: the victory screen's EnableOutroEvent starts its dialog, whose lines (terms "<level>/OUTRO") the end screen
		// shows; when they have played the dialog raises SkipOutroEvent and the end screen goes on to the badge and unlocks
		s.Object("CanvasDialog").tag = "canvasDialog";
		s.Add("CanvasDialog", "Canvas", "CanvasDialog");
		var outro = new Flow(s, "OutroFlow");
		var dialog = (calnelio.FlowReactor.Dialog)outro.Node("Outro", "Dialog");
		(dialog.isOutro, dialog.waitForEvent, dialog.playlist) = (true, true, LevelName.Instance.levelID);
		dialog.dialogKeys.Add(new calnelio.FlowReactor.Dialog.DialogKeys { key = "OUTRO", character = calnelio.FlowReactor.Dialog.Character.tobin });
		DarkTonic.MasterAudio.MasterAudio.ClipLengths["OUTRO"] = 8f; // its voice line (silent): the player can skip it while it plays
		outro.Next(outro.Node("OnOutro", "OnEnableOutroEventListener"), dialog);
		outro.Next(dialog, outro.Node("End", "Node"));
	}

	/// <summary>The environment bundles of the levels (art not shipped): the navigation volume the grid covers and the lights. The Marsform
	/// base environment (DLC/Marsform/Base, "_Environment_Base") that a user map shapes is one of them.</summary>
	static Func<string, UnityEngine.Object> Environment(string path)
	{
		bool marsformBase = path.EndsWith(System.IO.Path.Combine("DLC", "Marsform", "Base", "environment.mrlb"));
		if (System.IO.Path.GetFileName(path) != "environment.mrlb" || !marsformBase && !System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path))) return null;
		return name =>
		{
			var holder = new GameObject("_Bundle");
			holder.SetActive(false);
			var env = new GameObject(name);
			env.transform.SetParent(holder.transform, false);
			var volume = new GameObject("_NavigationVolume").AddComponent<Apex.WorldGeometry.NavigationVolume>();
			volume.transform.SetParent(env.transform, false);
			volume.transform.position = new Vector3(-100f, 0f, -100f);
			volume.sc = new Vector3(200f, 20f, 200f);
			new GameObject("_World").transform.SetParent(env.transform, false);
			new GameObject("_Lights").transform.SetParent(env.transform.Find("_World"), false);
			return env;
		};
	}
}
