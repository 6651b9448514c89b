// Scene parts of research, achievements, audio, developer tools, analytics and savegame, made in code (art is blank): the
// persistent achievement and analytics managers; the menu's developer tools; in a mission the tech tree (the slots the
// techcenter researches in order, their buttons on its ring menu), the uplink's research button and its link to the uplink
// building, the music streamer, the wind ambience, the colour correction, the savegame manager and the mission's developer tools.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	// The tech tree: one building type a slot; a researched slot opens its neighbours.
	static readonly string[] techtree = { "MACHINEGUN_1", "ROCKET_1", "LASER_1", "TESLA_1", "DRONES_1" };

	/// <summary>Call from the preload scene's build: managers kept across scenes with the others (under OptionsManager).</summary>
	static void MiscManagers(Builder s)
	{
		s.Add("OptionsManager/_AchievementManager", "AchievementManager");
		s.Set(s.Add("OptionsManager/_AnalyticsManager", "AnalyticsManager"), "isEnabled", true); // the stand-ins record what is sent
		ScreenshotKey(s); // F9 (host/Prefabs.Ingame.cs)
	}

	/// <summary>Call from the main menu's build: its developer tools (shown in dev mode after F11; the DLC window on F12).</summary>
	static void MiscMenu(Builder s)
	{
		s.Set(s.Add("DevTools", "Console"), "debugManager", s.Object("DebugManager").GetComponent("DebugManager"));
		s.Add("DevTools", "ModLoader");
		Component dlc = s.Add("DevTools", "DLCManager");
		s.Set(dlc, "dlcFolder", "DLC");
		Component window = s.Add("DevTools", "DLCManagerEditor");
		s.Set(window, "manager", dlc);
		s.Set(window, "windowWidth", 300);
		s.Set(window, "windowHeight", 400);
		s.Set(s.Add("DevTools", "MainDataUploaderDownloader"), "dlcManager", dlc);
	}

	/// <summary>Call from the mission scene's build (its parts of a mission, which loads the scene additively).</summary>
	static void MiscMission(Builder s)
	{
		if (SceneManager.GetActiveScene().name == "02_missionScene") return; // loaded by itself it is the campaign map
		var tech = (TechManager2)s.Add("_TechManager", "TechManager2");
		foreach (string id in techtree) tech.techslots.Add(new TechManager2.TechtreeSlot(false, id, false));
		var cards = (RingCardManager)s.Add("Canvas/RingCards", "RingCardManager");
		var ring = (RingMenu)s.Object("Canvas/RingMenuTechcenter").GetComponent("RingMenuTechcenter");
		var tree = (UIManagerTechtree)s.Add("Canvas/RingMenuTechcenter/Techtree", "UIManagerTechtree");
		tree.ringMenuTechtree = ring;
		s.Set(ring, "techtree", tree.gameObject);
		foreach (string id in techtree)
		{
			string path = "Canvas/RingMenuTechcenter/Techtree/Btn" + id;
			var button = (UIButton)s.Add(path, "UIButton");
			tree.treeButtons.Add(new UIManagerTechtree.TechtreeButtons { button = button, id = id, dbSystemID = "DBDefence" });
			var b = (UITechtreeButton)s.Add(path, "UITechtreeButton");
			(b.ID, b.dbSystemID, b.button, b.ringMenu, b.ringCardManager) = (id, "DBDefence", button, ring, cards);
		}
		ring = (RingMenu)s.Object("Canvas/RingMenuUplink").GetComponent("RingMenuUplink");
		var research = (UIButton)s.Add("Canvas/RingMenuUplink/BtnResearch", "UIButton");
		s.Set(ring, "btnUplinkResearch", research);
		var uplink = (UIUplinkButton)s.Add("Canvas/RingMenuUplink/BtnResearch", "UIUplinkButton");
		(uplink.ID, uplink.dbSystemID, uplink.button, uplink.ringMenu, uplink.ringCardManager) = ("UPLINK", "DBGlobal", research, ring, cards);
		// the music streamer: the soundtrack's tracks (Resources/Audio/Music/Soundtrack/Music<n>, not shipped) through one source
		var music = (AudioMusicStreamer)s.Add("Audio/MusicStreamer", "AudioMusicStreamer");
		music.musicSource = (AudioSource)s.Add("Audio/MusicStreamer", "AudioSource");
		for (int i = 0; i < 4; i++) music.musicTracks.Add(new AudioMusicStreamer.MusicTracks("Music" + i, i < 2 ? AudioMusicStreamer.MusicType.normal : AudioMusicStreamer.MusicType.intense));
		s.Add("_SaveManager", "SaveManager"); // F6 reloads the level; LoadLevel reads a .mrsave
		foreach (var (window, type) in new[] { ("ResearchWindow", "UIResearchWindow"), ("ProductionWindow", "UIResearchWindow"), ("AchievementWindow", "UIAchievementWindow") })
			s.Set(s.Object("Canvas/" + window).GetComponent(type), "timeToWait", 3f); // shown 3 s before they fade
		IngameOptions(s); // the options window's buttons, screenshot mode, the F12 overlay (host/Prefabs.Ingame.cs)
		SceneManager.sceneLoaded -= MiscPrefabs;
		SceneManager.sceneLoaded += MiscPrefabs;
	}

	// After the mission's prefabs are made (host/Prefabs.cs): the uplink building's link to the uplink research.
	static void MiscPrefabs(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != "02_missionScene" || SceneManager.GetActiveScene().name == scene.name || Prefab("UPLINK") == null) return;
		Building center = Prefab("TECHCENTER").GetComponent<Building>(); // its crew's rank shortens the research
		if (center.rankingSystem == null)
		{
			center.rankingSystem = center.gameObject.AddComponent<RankingSystem>();
			center.rankingSystem.building = center;
			center.rankingSystem.rankingData.Add(new RankingData(0, 0, 0f, 0f));
		}
		// the ambience on the camera: wind, louder the farther out the camera is zoomed (made inactive, wired, then woken)
		var ambience = new GameObject("Ambience");
		ambience.SetActive(false);
		var wind = ambience.AddComponent<AudioAmbientVolume>();
		wind.ambientSource = ambience.AddComponent<AudioSource>();
		wind.navigation = Object.FindObjectOfType<CameraNavigation>();
		wind.cameraPos = wind.navigation.mainCam.transform;
		wind.windClip = new AudioClip { name = "Wind", length = float.PositiveInfinity }; // looped in the scene (the stand-in source has no loop)
		wind.storageRoomClip = new AudioClip { name = "StorageRoom", length = 60f };
		wind.ambientSource.clip = wind.windClip; // the source holds the wind and plays on awake; AudioAmbientVolume raises its volume once landed
		ambience.transform.SetParent(wind.cameraPos, false);
		ambience.SetActive(true);
		wind.ambientSource.Play();
		// the level's colour correction on the camera, and the developer tools of a mission (shown in dev mode after F11); a Marsform
		// map has no level folder to keep one in, so it plays with the camera's own grading
		GameObject cam = wind.navigation.mainCam.gameObject;
		bool levelFolder = System.IO.Directory.Exists(System.IO.Path.Combine(Application.streamingAssetsPath, "DLC", LevelName.Instance.dlcName, "Levels", LevelName.Instance.level));
		var grading = levelFolder ? cam.AddComponent<ColorCorrectionManager>() : null; // its file is read at Start
		if (levelFolder) (grading.cc, grading.bcg) = (cam.AddComponent<Colorful.SCurveContrast>(), cam.AddComponent<Colorful.BrightnessContrastGamma>());
		var tools = new GameObject("DevTools");
		var waves = tools.AddComponent<WaveEditor>();
		(waves.manager, waves.spawnerPool, waves.waveUploader) = (Object.FindObjectOfType<WaveManager>(), Object.FindObjectOfType<SpawnerPool>(), tools.AddComponent<WaveDataUploaderDownloader>());
		waves.columnColors = new[] { Color.cyan, Color.yellow, Color.green, Color.white, Color.grey, Color.red };
		if (levelFolder) tools.AddComponent<ColorCorrectionEditor>().manager = grading;
		IngameDevTools(tools, wind.navigation); // resource painter, camera settings, mission-20 debug, data tables (host/Prefabs.Ingame.cs)
		GameObject uplink = Prefab("UPLINK");
		var link = uplink.AddComponent<ConnectUplinkBuilding>();
		link.building = uplink.GetComponent<Building>();
		ParticleSystem Particles(string name)
		{
			var g = new GameObject(name);
			g.transform.SetParent(uplink.transform, false);
			return g.AddComponent<ParticleSystem>();
		}
		(link.uplinkParticles1, link.uplinkParticles2) = (Particles("Particles1"), Particles("Particles2"));
	}
}
