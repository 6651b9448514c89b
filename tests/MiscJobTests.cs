// Jobs 18 (research), 23 (achievements), 27 (audio), 28 (leave the mission, screenshots), 29 (developer tools), 32 (analytics) and 33 (savegame).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MiscJobTests : IDisposable
{
	/// <summary>
	/// One temp directory per test process: the process ID in its name keeps parallel runs from
	/// sharing profiles, saves or copied data, and the static field gives every test in the class
	/// the same path.
	/// </summary>
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-misc-tests-" + Environment.ProcessId);
	/// <summary>
	/// The MARS_STREAMING value as it was before the test; StreamingCopy redirects that variable,
	/// and Dispose puts this value back so the next test reads the game's own data again.
	/// </summary>
	readonly string streaming = Environment.GetEnvironmentVariable("MARS_STREAMING");

	public MiscJobTests()
	{
		// The game's persistent data goes into the per-test directory, which is emptied below, so
		// each test starts with no profile, savegame or screenshot left by an earlier one.
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Scenes.Register();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("MARS_STREAMING", this.streaming);
		// Dev-mode tests set these static flags, and the pause and screenshot tests set the time
		// scale to 0. They are put back here because static state outlives the test instance.
		CommandLineReader.DevMode = DebugManager.isDebugModeEnabled = false;
		Time.timeScale = 1f;
		Engine.Reset();
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
	}

	// A copy of the game's data the developer tools may write to, in use from now on.
	static string StreamingCopy()
	{
		// The copy goes under the persistent directory, so the constructor and Dispose delete it
		// with everything else. Because that directory is wiped first, File.Copy never meets an
		// existing file.
		string from = Application.streamingAssetsPath, to = Path.Combine(persistent, "StreamingAssets");
		foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(to, Path.GetRelativePath(from, f));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(f, copy);
		}
		// From here on the game reads and writes the copy, so saves, screenshots and data
		// downloads never touch the real StreamingAssets.
		Environment.SetEnvironmentVariable("MARS_STREAMING", to);
		return to;
	}

	/// <summary>
	/// The key goes down, then two frames run so the scripts that poll input in Update see it.
	/// </summary>
	static void Press(KeyCode key) { Input.SimulateKeyDown(key); Engine.RunFrames(2); }
	/// <summary>
	/// One frame runs after each label so the window the button opens is drawn before the next
	/// label is pressed; for example, Gui("Campaign", "1", "Play") walks three nested windows.
	/// </summary>
	static void Gui(params string[] labels) { foreach (string l in labels) { GUI.PressButton(l); Engine.Frame(); } }

	// From the preload scene to the main menu with a new profile (and what else is done there), then into the first campaign
	// mission (Init), ready to play; the loader starts the game 3 s later.
	static void Mission(Action inMenu = null)
	{
		// Build index 1 is the first scene after preload; one second lets it reach the main menu.
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		ProfileManager.Instance.CreateNewProfile("Misc");
		// Runs with the profile already created but before the mission loads, so options set here,
		// such as the mixer volumes, are in force when Init starts.
		inMenu?.Invoke();
		// The campaign must be chosen before Init loads, because the level is loaded from that DLC
		// name.
		LevelName.Instance.dlcName = "Campaign";
		Engine.LoadScene("Init");
		Engine.RunSeconds(1f);
	}

	// A built building of the prefab with its crew member, on a built hub.
	static Building Built(string id)
	{
		// The hub is instantiated and given a frame to initialise before it is activated. The
		// building only gets its crew and hub link after that, so it is activated already manned
		// and connected.
		Building hub = UnityEngine.Object.Instantiate(Scenes.Prefab("HUB_1")).GetComponent<Building>();
		Engine.Frame();
		hub.ActivateBuilding(true);
		// The building stands 6 units along x from the hub at the origin.
		Building b = UnityEngine.Object.Instantiate(Scenes.Prefab(id), new Vector3(6f, 0f, 0f), Quaternion.identity).GetComponent<Building>();
		b.currentCrewCount = 1;
		b.connectedHub = hub.GetComponent<Hub>();
		Engine.Frame();
		b.ActivateBuilding(true);
		Engine.Frame();
		return b;
	}

	// The player clicks the building's model: its ring menu opens.
	static void Open(Building b)
	{
		// Mouse button 0 clicks the screen point of the centre of the first level model's
		// collider. The 20 frames let the ring menu open before the selection is checked.
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(b.levels[0].go[0].GetComponent<Collider>().bounds.center), 0);
		Engine.RunFrames(20);
		Assert.Same(b, UIManager.Instance.selectedScript);
	}

	/// <summary>
	/// The object is found by its full hierarchy path, so a renamed or moved button makes
	/// GameObject.Find return null and the click fails.
	/// </summary>
	static void Click(string path) { PointerInput.Click(GameObject.Find(path)); Engine.Frame(); }

	// The techcenter built by its hotkey and manned by the one member the crew tool (F + click) sends from the lander.
	[Fact]
	public void TheTechcenterResearchesTheNextTowerOfTheTree()
	{
		Mission();
		// The test fails unless Until reports the lander's landing within 30 s.
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
		TechManager2 tech = TechManager2.Instance;
		// Manned is called with the techcenter's hotkey T; the asserts then check that
		// TechManager2 adopted that building and that it is enabled with one crew member.
		Building center = CombatJobTests.Manned(KeyCode.T);
		Assert.Same(center, tech.techcenterBuilding);
		Assert.True(center.isEnabled && center.currentCrewCount == 1);
		Press(KeyCode.F); // the crew tool off
		ResourcesManager.Instance.prop.credits = 1000;
		Open(center);
		// The tree's starting state: the machine gun is researched, the rocket is open to research
		// and the laser stays locked until the rocket is done.
		Assert.True(tech.isResearched("MACHINEGUN_1") && tech.isUnlocked("ROCKET_1") && !tech.isUnlocked("LASER_1"));
		Click("Canvas/RingMenuTechcenter/Techtree/BtnROCKET_1");
		// Research is paid up front: 1000 - 200 = 800 credits are left for ROCKET_1.
		Assert.Equal(800, ResourcesManager.Instance.prop.credits);
		Assert.True(tech.isResearching);
		Assert.Equal("ROCKET_1", tech.currentResearchID);
		// The research takes about 20 s: still unfinished at 19 s, done by 20.5 s.
		Engine.RunSeconds(19f);
		Assert.False(tech.isResearched("ROCKET_1"));
		Engine.RunSeconds(1.5f);
		Assert.True(tech.isResearched("ROCKET_1") && tech.isUnlocked("LASER_1"));
		UIResearchWindow window = UIManager.Instance.researchWindow;
		Assert.True(window.window.gameObject.activeSelf);
		Assert.Equal("Research complete", window.txt.text);
	}

	[Fact]
	public void ResearchWaitsWithoutCrewAndALockedTechIsNotResearched()
	{
		Mission();
		TechManager2 tech = TechManager2.Instance;
		Building center = Built("TECHCENTER");
		ResourcesManager.Instance.prop.credits = 1000;
		Open(center);
		// LASER_1 is still locked, so the click must neither start research nor take credits.
		Click("Canvas/RingMenuTechcenter/Techtree/BtnLASER_1");
		Assert.False(tech.isResearching);
		Assert.Equal(1000, ResourcesManager.Instance.prop.credits);
		Open(center);
		Click("Canvas/RingMenuTechcenter/Techtree/BtnROCKET_1");
		// The crew leaves after the research has started. For 30 s the research stays active but
		// its 20 s researchTime is unchanged, so it does not advance unmanned.
		center.currentCrewCount = 0;
		Engine.RunSeconds(30f);
		Assert.True(tech.isResearching);
		Assert.Equal(20f, tech.researchTime, 1);
		center.currentCrewCount = 1;
		// With the crew back, the full 20 s run in 21 s.
		Engine.RunSeconds(21f);
		Assert.True(tech.isResearched("ROCKET_1"));
	}

	[Fact]
	public void TheUplinkResearchReadiesTheTowerSpecialisations()
	{
		Mission();
		// Built alone is enough for the UplinkManager to adopt the building and be ready for
		// research.
		Building uplink = Built("UPLINK");
		UplinkManager manager = UplinkManager.Instance;
		Assert.True(manager.readyForResearch);
		Assert.Same(uplink, manager.building);
		ResourcesManager.Instance.prop.credits = 1500;
		Open(uplink);
		Click("Canvas/RingMenuUplink/BtnResearch");
		// The uplink research costs 1500 - 500 = 1000 credits, taken on the click.
		Assert.Equal(500, ResourcesManager.Instance.prop.credits);
		Assert.True(manager.isResearching);
		// The research completes within 61 s and leaves no research running.
		Engine.RunSeconds(61f);
		Assert.True(manager.uplinkReady && !manager.isResearching);
		Assert.Equal("Unlocked", UIManager.Instance.researchWindow.txt.text);
	}

	[Fact]
	public void AnAchievementIsUnlockedShownAndSavedToTheProfile()
	{
		Mission();
		// Raising the event is enough for the achievement to move from the profile's locked list
		// to its unlocked list, and for the window to show its title within a second.
		EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTKILL"));
		Engine.RunSeconds(1f);
		Profile.Data profile = ProfileManager.Instance.GetCurrentProfile();
		Assert.Contains(profile.achievementsUnlocked, a => a.ID == "ACH_FIRSTKILL");
		Assert.DoesNotContain(profile.achievementsLocked, a => a.ID == "ACH_FIRSTKILL");
		Assert.Equal("FIRST KILL", UIManager.Instance.achievementWindow.txtTitle.text);
		// Single also proves that exactly one profile file was written under Save/Profiles.
		string file = Directory.GetFiles(Path.Combine(persistent, "Save", "Profiles"), "*", SearchOption.AllDirectories).Single();
		Assert.Contains("ACH_FIRSTKILL", File.ReadAllText(file));
	}

	[Fact]
	public void CountedAchievementsKeepTheirScoreAfterTheMissionButMissionCountsStartAgain()
	{
		Mission();
		Engine.RunSeconds(2f); // the savegame check (none to load) readies the game again 2 s after the set-up
		EventManager.instance.Raise(new AchievementEvent("ACH_2500KILLS"));
		// ACH_CONSTRUCTOR is raised with the second argument true, while the kill achievement is
		// raised without one.
		EventManager.instance.Raise(new AchievementEvent("ACH_CONSTRUCTOR", true));
		Engine.RunSeconds(1.5f);
		// The game over is what separates the two kinds of count: the kill count keeps its 1 in
		// the profile, while the construction count goes back to 0 in score and tempScore
		// together.
		EventManager.instance.Raise(new GameOverEvent(false));
		Engine.Frame();
		Profile.Data profile = ProfileManager.Instance.GetCurrentProfile();
		// A single kill is far from 2500, so nothing is unlocked.
		Assert.Empty(profile.achievementsUnlocked);
		Assert.Equal(1, profile.achievementsLocked.Single(a => a.ID == "ACH_2500KILLS").score);
		Profile.AchievementProfile constructor = profile.achievementsLocked.Single(a => a.ID == "ACH_CONSTRUCTOR");
		Assert.Equal(0, constructor.score + constructor.tempScore);
		string file = Directory.GetFiles(Path.Combine(persistent, "Save", "Profiles"), "*", SearchOption.AllDirectories).Single();
		// The saved JSON must hold the ID followed by "score": 1, whatever whitespace lies between
		// them.
		Assert.Matches("\"ACH_2500KILLS\",\\s*\"score\": 1", File.ReadAllText(file));
	}

	/// <summary>
	/// Reads an exposed parameter of the master mixer; the success flag GetFloat returns is not
	/// checked.
	/// </summary>
	static float Mixer(string name) { AudioManager.Instance.masterMixer.GetFloat(name, out float v); return v; }

	[Fact]
	public void TheMixerTakesTheOptionVolumesAndDucksTheSoundWhilePaused()
	{
		Mission(() =>
		{
			Click("Canvas/MainScreen/BtnOPTIONS");
			Engine.RunSeconds(1f);
			// The option names differ from the mixer parameter names, and the values are distinct
			// so that each mapping can be told apart.
			foreach (var (volume, value) in new[] { ("Master", "-3"), ("Music", "-9"), ("SoundFX", "-12"), ("Voice", "-4"), ("UI", "-5") })
			{
				Click("Canvas/OptionsScreen/" + volume); // opens its slider
				GameObject.Find("Canvas/OptionsScreen/" + volume + "/Slider").GetComponent<UnityEngine.UI.Slider>().Enter(value);
			}
		});
		// The mapping traced: Master -3 to MasterVolume, Music -9 to MusicVolume, SoundFX -12 to
		// SFXVolume, UI -5 to UIVolume, and Voice -4 to both VoiceVolume and SystemVoiceVolume.
		Assert.Equal(new[] { -3f, -9f, -12f, -5f, -4f, -4f }, new[] { "MasterVolume", "MusicVolume", "SFXVolume", "UIVolume", "VoiceVolume", "SystemVoiceVolume" }.Select(Mixer));
		Click("Canvas/TimeControl/btnPause");
		// Seventy frames give the sound effects time to duck to -60 dB while paused.
		Engine.RunFrames(70);
		Assert.Equal(-60f, Mixer("SFXVolume"));
		Click("Canvas/TimeControl/btnPlay");
		// Only the single frame in Click runs after Play, so the option level of -12 dB comes back
		// at once rather than fading in.
		Assert.Equal(-12f, Mixer("SFXVolume"));
	}

	[Fact]
	public void TheMusicStartsWithTheMissionAndFadesOutAfterGameOver()
	{
		Mission();
		var music = UnityEngine.Object.FindObjectOfType<AudioMusicStreamer>();
		// Track -1 means no music before the loader starts the game.
		Assert.Equal(-1, music.currentTrack);
		Engine.RunSeconds(3f); // the loader starts the game
		// Track index 0 plays the clip Music0 at full volume.
		Assert.Equal((0, "Music0", true), (music.currentTrack, music.musicSource.clip.name, music.musicSource.isPlaying));
		Assert.Equal(1f, music.musicSource.volume);
		// After 60 s, index 1 plays Music2, not Music1, so the next track is not simply the next
		// clip in name order.
		Engine.RunSeconds(60f); // the track ends: the next one of those left plays
		Assert.Equal((1, "Music2", true), (music.currentTrack, music.musicSource.clip.name, music.musicSource.isPlaying));
		foreach (string track in new[] { "Music1", "Music3" })
		{
			Input.SimulateKeyDown(KeyCode.Period); // the next track
			Engine.RunFrames(2);
			Assert.Equal((track, true), (music.musicSource.clip.name, music.musicSource.isPlaying));
		}
		EventManager.instance.Raise(new GameOverEvent(true));
		// The volume is still 1 at 2.9 s after the game over but 0 by 4.1 s, so the fade-out falls
		// inside that window.
		Engine.RunSeconds(2.9f);
		Assert.Equal(1f, music.musicSource.volume);
		Engine.RunSeconds(1.2f);
		Assert.Equal(0f, music.musicSource.volume);
	}

	[Fact]
	public void TheWindGetsLouderAsTheCameraZoomsOutOnceLanded()
	{
		Mission();
		var wind = UnityEngine.Object.FindObjectOfType<AudioAmbientVolume>();
		// The wind clip already plays at volume 0 before landing.
		Assert.Equal(("Wind", true, 0f), (wind.ambientSource.clip.name, wind.ambientSource.isPlaying, wind.ambientSource.volume));
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(40f));
		Engine.RunFrames(2);
		float landed = wind.ambientSource.volume;
		// Thirty frames of the scroll wheel at -1 each zoom the camera out.
		for (int i = 0; i < 30; i++) { Input.SimulateAxis("Mouse ScrollWheel", -1f); Engine.Frame(); } // zoom out
		Engine.RunSeconds(1f);
		Assert.True(wind.ambientSource.volume > landed + 0.1f, wind.ambientSource.volume + " after " + landed);
		// The volume follows the camera height: (y - 30) / 60 - 0.2. For example, at y = 60 this
		// gives 0.5 - 0.2 = 0.3, checked to three decimals.
		Assert.Equal((wind.cameraPos.localPosition.y - 30f) / 60f - 0.2f, wind.ambientSource.volume, 3);
		// A room event swaps the ambient clip for StorageRoom and keeps it playing.
		EventManager.instance.Raise(new ChangeAmbientClipEvent(ChangeAmbientClipEvent.Type.room));
		Assert.Equal("StorageRoom", wind.ambientSource.clip.name);
		Assert.True(wind.ambientSource.isPlaying);
	}

	[Fact]
	public void AnalyticsReportTheMissionStartItsEndAndTheQuitAndSendNothing()
	{
		Mission();
		// Both lists record what would have gone out, so the test can check the payloads without
		// any network traffic.
		var sent = UnityEngine.Analytics.Analytics.sent;
		var hits = Strobotnik.GUA.Analytics.gua.sentHits;
		Assert.DoesNotContain(sent, e => e.Key == "StartApplication"); // the location lookup gets no answer here
		Engine.RunSeconds(3f);
		// StartGame is reported once, when the loader starts the game 3 s after Mission returns.
		var start = sent.Single(e => e.Key == "StartGame").Value;
		// A fresh profile reports level "01" of the Campaign with a play count of 0.
		Assert.Equal(("Campaign", "01", 0, "English"), (start["dlc"], start["level"], start["playCount"], start["language"]));
		Assert.Contains(hits, h => (string)h["eventCategory"] == "StartGame" && (string)h["eventLabel"] == "01");
		EventManager.instance.Raise(new GameOverEvent(false));
		// GameOverEvent(false) must produce a single GameOver report, with victory true and the
		// lander at "100%".
		var over = sent.Single(e => e.Key == "GameOver").Value;
		Assert.Equal((true, "100%"), (over["victory"], over["landerHealth"]));
		Assert.Contains(hits, h => (string)h["eventCategory"] == "Victory" && (string)h["eventAction"] == "Level");
		Application.Quit();
		// Quitting sends ExitApplication with progress 1, and the last Google Analytics hit names
		// the "Quit" screen.
		Assert.Equal(1, sent.Single(e => e.Key == "ExitApplication").Value["progress"]);
		Assert.Equal("Quit", hits.Last()["screenName"]);
	}

	// F5 saves the level into StreamingAssets/SaveGame; F6 restarts it through the loading screen and loads that save once ready:
	// the saved buildings stand built where they stood (the mouse moves them no more, a gun goes on the loaded hub's grid), with
	// the hub's level and the extractor's health, and
	// the saved credits, production and crew stay after the briefing.
	[Fact]
	public void F5SavesTheLevelAndF6RestartsItWithTheSavedHubCreditsAndWaveTime()
	{
		string data = StreamingCopy();
		Mission();
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
		// The same hub and extractor spots as MissionJobTests: the hub at (21, 0, 9) and the
		// extractor on the resource field at (30, 10).
		Building hub = CombatJobTests.Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Building extractor = CombatJobTests.Place(KeyCode.M, new Vector3(30f, 0f, 10f)); // on a resource field
		Press(KeyCode.F); // the crew tool: a crew member walks from the lander to man it
		CombatJobTests.Point(extractor.prop.centerObject.transform.position + Vector3.up);
		CombatJobTests.Click();
		Engine.RunSeconds(25f);
		Press(KeyCode.F); // the crew tool closed
		MissionJobTests.OpenRing(hub); // the hub upgraded from its ring, the extractor hit by an enemy
		PointerInput.Click(GameObject.Find("Canvas/RingMenuHub/btnUpgrade"));
		// Waits for the HUB_2 build time read from the data, plus 1.5 s.
		Engine.RunSeconds(DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB_2", "_BuildTime") + 1.5f);
		// The extractor's reduced health is recorded so the loaded one can be checked for the same
		// value.
		extractor.buildingHit.Hit(30f, null);
		float health = extractor.GetFloat("_Health");
		CombatJobTests.Point(new Vector3(-20f, 0f, -20f)); // the pointer off the buildings
		Vector3 at = hub.transform.position, extractorAt = extractor.transform.position;
		// Pausing freezes credits, crew and the wave countdown between reading them here and
		// saving with F5.
		Click("Canvas/TimeControl/btnPause");
		ResourcesManager.Properties prop = ResourcesManager.Instance.prop;
		// The expected credits include one production step. For example, 1000 credits with 5
		// production are expected as 1005 when the game starts after the load.
		var kept = (prop.credits + prop.creditsProduction, prop.creditsProduction, prop.crewPool, prop.crewAvailable, prop.crewInAction);
		Assert.Equal((5, 1), (prop.creditsProduction, extractor.currentCrewCount));
		int group = WaveManager.Instance.waves.spawners[0].currentGroup;
		float left = WaveManager.Instance.waves.spawners[0].countdown;
		Assert.True(left > 0f);
		Press(KeyCode.F5);
		// One save file for level 01 in the copied data's SaveGame folder.
		Assert.Single(Directory.GetFiles(Path.Combine(data, "SaveGame"), "01_*.mrsave"));
		// The credits are zeroed so that any credits after the load can only come from the save.
		ResourcesManager.Instance.prop.credits = 0;
		Press(KeyCode.F6);
		Assert.Equal("XX_loadingScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.True(CombatJobTests.Until<OnGameInitSetupReady>(20f));
		var logged = new System.Collections.Generic.List<string>();
		// The handler is added after the restart and collects only exceptions; the last assert
		// checks that none of them involves GridProjection.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) logged.Add(text + stack); };
		var save = UnityEngine.Object.FindObjectOfType<SaveManager>();
		// Waits frame by frame for the savepoint, for at most 5 s of game time.
		for (float end = Time.time + 5f; !save.savepointLoaded && Time.time < end; ) Engine.Frame();
		Assert.True(save.savepointLoaded);
		Building[] loaded = BuildManager.Instance.buildingsContainer.GetComponentsInChildren<Building>();
		// Only the hub and the extractor are loaded, in that order, at their saved positions.
		// dataID[0] is the first level's ID, so the upgraded hub still reads HUB_1 here.
		Assert.Equal(new[] { ("HUB_1", at), ("EXTRACTOR_1", extractorAt) }, loaded.Select(b => (b.dataID[0], b.transform.position)));
		// The loaded hub is counted once.
		Assert.Equal(1, BuildManager.Instance.buildedHubCount);
		// Through its current level, the loaded hub is HUB_2.
		Assert.Equal(("HUB_2", health), (loaded[0].dataID[loaded[0].currentLevel], loaded[1].GetFloat("_Health")));
		Wave.Spawner spawner = WaveManager.Instance.waves.spawners[0];
		Assert.Equal(group, spawner.currentGroup);
		// The loaded group's first enemy waits within 1 s of the countdown that was left at
		// saving.
		Assert.InRange(spawner.groups[group].enemySlots[0].timeDelay, left - 1f, left + 1f); // the wave waits what was left
		prop = ResourcesManager.Instance.prop;
		(int, int, int, int, int) started = default;
		// The values are captured at the moment the game starts, after the briefing, so a reset
		// applied then would show up as a mismatch.
		EventManager.EventDelegate<OnStartGameEvent> start = e => started = (prop.credits, prop.creditsProduction, prop.crewPool, prop.crewAvailable, prop.crewInAction);
		EventManager.instance.AddListener(start);
		Press(KeyCode.Space); // the briefing's "continue"
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(15f));
		EventManager.instance.RemoveListener(start);
		Assert.Equal(kept, started); // the saved ones (and the credit tick's first step), not the level's start
		CombatJobTests.Point(new Vector3(10f, 0f, -30f)); // the mouse moves on
		Engine.RunFrames(5);
		// The loaded buildings must not follow the pointer as a ghost would.
		Assert.Equal((at, extractorAt), (loaded[0].transform.position, loaded[1].transform.position));
		Building gun = CombatJobTests.Place(KeyCode.Alpha1, new Vector3(21f, 0f, 3f)); // on the loaded hub's grid
		// The gun is built and connected to the loaded hub, so the loaded hub's grid accepts new
		// buildings.
		Assert.True(gun.isBuilded && gun.connectedHub == loaded[0].GetComponent<Hub>());
		Assert.DoesNotContain(logged, l => l.Contains("GridProjection"));
	}

	// Escape opens the options window once landed; its screenshot mode pauses the game, F9 writes the picture (hiding the mode
	// meanwhile) into StreamingAssets/Screenshots, and the mode's back button resumes the game.
	[Fact]
	public void TheOptionsWindowOpensScreenshotModeWhereF9WritesAPicture()
	{
		string data = StreamingCopy();
		Mission();
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
		Press(KeyCode.Escape);
		Click("Canvas/OptionsWindow/BtnScreenshotMode");
		GameObject mode = UIManager.Instance.screenshotMode;
		Assert.True(mode.activeSelf && !UIManager.Instance.optionsWindow.activeSelf);
		// Screenshot mode pauses the game by setting the time scale to 0.
		Assert.Equal(0f, Time.timeScale);
		Input.SimulateKeyDown(KeyCode.F9);
		// Within one frame of F9 the mode's UI is hidden, so it stays out of the picture.
		Engine.RunFrames(1);
		Assert.False(mode.activeSelf);
		Engine.RunFrames(2);
		string shot = Assert.Single(Directory.GetFiles(Path.Combine(data, "Screenshots"), "*.png"));
		// The file starts with the first four bytes of the PNG signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));
		// Within 0.6 s of the shot the mode's UI comes back.
		Engine.RunSeconds(0.6f);
		Assert.True(mode.activeSelf);
		Click("Canvas/ScreenshotMode/BtnBack");
		Assert.False(mode.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	// The options window's button back to the campaign map saves the profile and goes there through the generic loading screen.
	[Fact]
	public void LeavingTheMissionFromTheOptionsWindowReturnsToTheCampaignMap()
	{
		Mission();
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
		Press(KeyCode.Escape);
		Click("Canvas/OptionsWindow/BtnMissionMap");
		Engine.RunSeconds(5f);
		Assert.Equal("02_missionScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<MissionMenuManager>());
		// The mission's loader is gone, so nothing from the level survived the switch to the map.
		Assert.Null(UnityEngine.Object.FindObjectOfType<SceneLoaderInit>());
	}

	[Fact]
	public void ASavegamePlacesItsBuildingsAndSetsResourcesAndWaves()
	{
		Mission();
		string file = Path.Combine(persistent, "test.mrsave");
		// The save lists two buildings, the resources and the current group of each spawner. The
		// mass value goes into credits, and production is rebuilt from the placed buildings.
		File.WriteAllText(file, @"{""level"":""01"",""savepointTime"":10,
			""buildings"":[{""ID"":""HUB_1"",""position"":{""x"":10,""y"":0,""z"":10},""crewCount"":0,""health"":400},{""ID"":""TECHCENTER"",""position"":{""x"":16,""y"":0,""z"":10},""crewCount"":1,""health"":800}],
			""resources"":{""usedEnergyNodes"":1,""mass"":1234,""massProduction"":5,""crewPool"":8,""crewAvailable"":7,""crewInAction"":1},
			""wave"":{""spawnersCurrentGroup"":[1,0]}}");
		var save = UnityEngine.Object.FindObjectOfType<SaveManager>();
		int ready = 0;
		EventManager.EventDelegate<OnGameIsReady> onReady = e => ready++;
		EventManager.instance.AddListener(onReady);
		// A load with no loading screen; five frames are enough for it.
		save.LoadLevel(file);
		Engine.RunFrames(5);
		EventManager.instance.RemoveListener(onReady);
		Assert.True(save.savepointLoaded);
		// The load raises OnGameIsReady exactly once.
		Assert.Equal(1, ready);
		Building[] placed = BuildManager.Instance.buildingsContainer.GetComponentsInChildren<Building>();
		Assert.Equal(new[] { "HUB_1", "TECHCENTER" }, placed.Select(b => b.dataID[0]));
		Assert.Equal(new Vector3(16f, 0f, 10f), placed[1].transform.position);
		Assert.True(placed[0].isHub && placed[1].isBuilded && placed[1].currentCrewCount == 1);
		// The loaded techcenter is adopted for research, as a placed one would be.
		Assert.Same(placed[1], TechManager2.Instance.techcenterBuilding);
		ResourcesManager.Properties r = ResourcesManager.Instance.prop;
		Assert.Equal((1234, 0, 8, 7, 1), (r.credits, r.creditsProduction, r.crewPool, r.crewAvailable, r.crewInAction)); // production comes from the loaded producers (none here)
		// spawnersCurrentGroup [1, 0] puts spawner 0 at group 1.
		Assert.Equal(1, WaveManager.Instance.waves.spawners[0].currentGroup);
		Assert.Equal(50, WaveManager.Instance.waves.spawners[0].groups[1].enemySlots[0].timeDelay);
	}

	[Fact]
	public void TheDevModeSwitchTurnsOnTheDeveloperToolsAndTheDlcWindowStartsALevel()
	{
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		// Without the dev-mode switch, F11 does not turn on debug mode and the F12 window starts
		// no level: the scene stays 01_main.
		Press(KeyCode.F11);
		Press(KeyCode.F12);
		Gui("Campaign", "1", "Play");
		Assert.False(DebugManager.isDebugModeEnabled);
		Assert.Equal("01_main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		ProfileManager.Instance.CreateNewProfile("Dev"); // the player has been on the campaign map (its difficulty chosen)
		Engine.LoadScene("02_missionScene");
		Engine.RunSeconds(2f);
		CommandLineReader.DevMode = true; // started with -devmode
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Press(KeyCode.F11);
		// With DevMode set before the menu loads, F11 turns debug mode on.
		Assert.True(DebugManager.isDebugModeEnabled);
		Press(KeyCode.F12);
		Gui("Campaign", "16", "Play"); // the levels by folder name: "0" is 01
		Engine.RunFrames(3);
		// The button "16" gives level "17" at index 16.
		Assert.Equal(("17", 16), (LevelName.Instance.level, LevelName.Instance.levelIndex));
		Assert.Equal("XX_loadingScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Engine.RunSeconds(5f);
		Press(KeyCode.Space);
		// Removing as many enemies as maxEnemies, passing null each time, wins the level.
		for (int left = WaveManager.Instance.maxEnemies; left > 0; left--) WaveManager.Instance.RemoveFromEnemyList(null); // won: the end screen offers Continue
		Assert.True(CombatJobTests.Until<EnableOutroEvent>(5f));
		// Skipping the outro leads to the end screen, whose Continue button shows within 15 s.
		Click("EndCanvas/EndScreen/btnSkip");
		Engine.RunSeconds(15f);
		Assert.NotNull(GameObject.Find("EndCanvas/EndScreen/btnContinue"));
	}

	// In dev mode the console (F11 shows its button) takes typed commands: "ls cmd" lists the DebugManager's methods, another line is
	// sent to the DebugManager's object (Start raises the debug mode again).
	[Fact]
	public void TheConsoleListsTheDebugCommandsAndSendsOneToTheDebugManager()
	{
		CommandLineReader.DevMode = true;
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		var logged = new System.Collections.Generic.List<string>();
		// Every log message is kept, because the console writes its listing to the log.
		Application.logMessageReceived += (text, stack, type) => logged.Add(text);
		int debugMode = 0;
		EventManager.EventDelegate<DebugModeEvent> onDebug = e => debugMode++;
		EventManager.instance.AddListener(onDebug);
		Press(KeyCode.F11);
		Gui("Console");
		GUI.Type("command", "ls cmd");
		Engine.RunFrames(2);
		// "Void Update()" is how .NET reflection prints a method with no parameters returning
		// void, so the listing is made from the DebugManager's methods.
		Assert.Contains("Void Update()", logged);
		GUI.Type("command", "Start");
		Engine.RunFrames(2);
		EventManager.instance.RemoveListener(onDebug);
		// Two DebugModeEvents, one from F11 and one from the typed Start.
		Assert.Equal(2, debugMode);
	}

	[Fact]
	public void TheModWindowListsTheModsAndRestartsTheGameToLoadOne()
	{
		string data = StreamingCopy();
		// A mod is a folder under Mods in the copied data; this one holds only an info.txt.
		Directory.CreateDirectory(Path.Combine(data, "Mods", "Hardcore"));
		File.WriteAllText(Path.Combine(data, "Mods", "Hardcore", "info.txt"), "double health");
		CommandLineReader.DevMode = true;
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		int restarts = 0;
		EventManager.EventDelegate<OnGameRestartEvent> restart = e => restarts++;
		EventManager.instance.AddListener(restart);
		Press(KeyCode.F11);
		Gui("Mods", "Hardcore", "Load Mod", "Do it");
		Engine.RunFrames(3);
		EventManager.instance.RemoveListener(restart);
		// Loading the mod raises exactly one restart and goes through the loading scene.
		Assert.Equal(1, restarts);
		Assert.Equal("XX_loadingScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheMainDataDownloadReplacesTheGameDataFromTheConfiguredAddress()
	{
		string data = StreamingCopy(), server = Path.Combine(persistent, "server");
		foreach (string d in Directory.GetDirectories(Path.Combine(data, "Main", "data")))
		{
			string to = Path.Combine(server, Path.GetFileName(d));
			Directory.CreateDirectory(to);
			// Every data folder goes to the server with the HUB_1 build cost changed from 150 to
			// 999. The replacement matches that exact text, so a differently formatted file stays
			// unchanged.
			foreach (string f in Directory.GetFiles(d)) File.WriteAllText(Path.Combine(to, Path.GetFileName(f)), File.ReadAllText(f).Replace("\"HUB_1\": {\"_BuildCosts\":150", "\"HUB_1\": {\"_BuildCosts\":999"));
		}
		using (var zip = new Ionic.Zip.ZipFile()) // the answer as UPLOAD sends it: the data folders zipped, in base64
		{
			// Each folder is zipped under its own name, so unpacking rebuilds the same folder
			// layout.
			foreach (string d in Directory.GetDirectories(server)) zip.AddDirectory(d, Path.GetFileName(d));
			var bytes = new MemoryStream();
			zip.Save(bytes);
			File.WriteAllText(Path.Combine(server, "answer"), Convert.ToBase64String(bytes.ToArray()));
		}
		CommandLineReader.DevMode = true;
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		// The value before the download, from the unchanged copy.
		Assert.Equal(150f, DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB_1", "_BuildCosts"));
		DebugManager.Instance.enableDataUploading = true; // a build with data uploading
		UnityEngine.Object.FindObjectOfType<MainDataUploaderDownloader>().serverDownloadUrl = "file://" + Path.Combine(server, "answer");
		Press(KeyCode.F11);
		Gui("Data U/D", "DOWNLOAD");
		Engine.RunFrames(2);
		// The download replaces the loaded data in memory as well as the files.
		Assert.Equal(999f, DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB_1", "_BuildCosts"));
		// The difficulty folder 03_Challenging on disk holds the new cost.
		Assert.Contains("\"_BuildCosts\":999", File.ReadAllText(Path.Combine(data, "Main", "data", "03_Challenging", "DBGlobal.json")));
	}

	[Fact]
	public void TheWaveEditorAddsAGroupAndSavesTheLevelsWaves()
	{
		string data = StreamingCopy();
		CommandLineReader.DevMode = true;
		Mission();
		Press(KeyCode.F11);
		// After Add group, SAVE writes the waves back to the level's main.json in the copied data.
		Gui("Wave Editor", "Add group", "SAVE");
		string waves = File.ReadAllText(Path.Combine(data, "DLC", "Campaign", "Levels", "01", "waves", "main.json"));
		var saved = Newtonsoft.Json.Linq.JObject.Parse(waves);
		// The saved spawners have 4 and 2 groups.
		Assert.Equal(new[] { 4, 2 }, saved["spawners"].Select(s => s["groups"].Count()));
	}
}
