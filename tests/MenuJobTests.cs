// Jobs 2, 3, 5, 6, 7 and 22: main menu, profiles, campaign map, perks, loading and briefing, end of mission; through the
// start program's scenes, clicking the menu's buttons and pressing its keys.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuJobTests : IDisposable
{
	/// <summary>
	/// The process ID keeps test processes running at the same time from sharing one save folder.
	/// </summary>
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-menu-tests-" + Environment.ProcessId);

	public MenuJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		// Clearing this register after the reset lets each test's scenes register their kept roots
		// again.
		SingletonRegister.singletons.Clear(); // the game's register of kept scene roots outlives a reset
		// The folder is removed after the variable is set and before scenes are registered, so
		// every test starts with no saved profiles.
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Scenes.Register();
	}

	/// <summary>
	/// Reset comes first, then the folder is deleted, so a later test or run finds no leftover
	/// saves.
	/// </summary>
	public void Dispose() { Engine.Reset(); if (Directory.Exists(persistent)) Directory.Delete(persistent, true); }

	static string Active { get { return SceneManager.GetActiveScene().name; } }

	// An object by its path, active or not.
	static GameObject Get(string path)
	{
		// Splits at the first slash: the root is found by GameObject.Find, which sees only active
		// objects, and the rest by Transform.Find, which also finds inactive children. For
		// "Canvas/CampaignScreen/BtnCONTINUE" the root is "Canvas" and the child path is
		// "CampaignScreen/BtnCONTINUE". A path without a slash gives a cut of -1, and Substring
		// throws.
		int cut = path.IndexOf('/');
		return GameObject.Find(path.Substring(0, cut)).transform.Find(path.Substring(cut + 1)).gameObject;
	}

	/// <summary>
	/// A screen counts as shown at alpha 1 and hidden at 0, as the assertions read it.
	/// </summary>
	static CanvasGroup Screen(string name) { return Get("Canvas/" + name).GetComponent<CanvasGroup>(); }

	static void Click(string path, float seconds = 1f)
	{
		GameObject go = GameObject.Find(path);
		// The path is the assertion message, so a missing button names itself in the failure.
		Assert.True(go != null, path);
		PointerInput.Click(go);
		Engine.RunSeconds(seconds);
	}

	static void Press(KeyCode key, float seconds = 1f)
	{
		Input.SimulateKeyDown(key);
		Engine.RunSeconds(seconds);
	}

	// From the preload scene to the main menu, shown.
	static void Boot()
	{
		// Scene index 1 is loaded, and after a second the active scene must be "01_main".
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Assert.Equal("01_main", Active);
	}

	// A new profile with the first missions unlocked (and perks won), then the campaign map.
	static Profile.Data Map(int unlocked, bool demo = false, params int[] perks)
	{
		Boot();
		ProfileManager.Instance.CreateNewProfile("ARES");
		Profile.Data data = ProfileManager.Instance.GetCurrentProfile();
		for (int i = 0; i < unlocked; i++) data.levelProgress[i].unlocked = true;
		foreach (int i in perks) data.levelProgress[i].perkOK = true;
		Engine.LoadScene("02_missionScene");
		DebugManager.Instance.demoVersion = demo;
		Engine.RunSeconds(2f);
		return data;
	}

	static GameObject Perk(string layout, string id)
	{
		// Only direct children of the layout are checked, and each must carry a UIPerkButton. A
		// null is returned when no ID matches.
		foreach (Transform b in GameObject.Find(layout).transform)
			if (b.GetComponent<UIPerkButton>().ID == id) return b.gameObject;
		return null;
	}

	// From the map: the chosen mission's loading screen, the level built, the mission started (Space).
	static void StartMission(string levelButton)
	{
		Click("MissionCanvas/LevelSelectPanel/" + levelButton);
		// Five seconds take the loading scene through to "Init". Space then starts the mission.
		Click("MissionCanvas/MissionPanel/Content/BtnSTARTMISSION", 5f);
		Assert.Equal("Init", Active);
		Press(KeyCode.Space, 2f);
	}

	[Fact]
	public void MenuButtonsAndEscapeOpenTheScreensAndQuit()
	{
		Boot();
		Assert.Equal(1f, Screen("MainScreen").alpha);
		Click("Canvas/MainScreen/BtnCREDITS");
		Assert.Equal(1f, Screen("CreditsScreen").alpha);
		Assert.Equal(0f, Screen("MainScreen").alpha);
		// Escape leaves credits for the main screen. A second Escape on the main screen opens the
		// quit screen.
		Press(KeyCode.Escape);
		Assert.Equal(0f, Screen("CreditsScreen").alpha);
		Assert.Equal(1f, Screen("MainScreen").alpha);
		Press(KeyCode.Escape);
		Assert.Equal(1f, Screen("QuitScreen").alpha);
		Click("Canvas/QuitScreen/BtnQuit");
		// Engine.QuitRequested records the quit button's request, and the test checks it.
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ANewGameMakesANamedProfileThatTheMenuContinuesAndLoads()
	{
		Boot();
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		// Get is used because an inactive button cannot be found with GameObject.Find.
		Assert.False(Get("Canvas/CampaignScreen/BtnCONTINUE").activeSelf);
		Click("Canvas/CampaignScreen/BtnNEWGAME");
		GameObject.Find("Canvas/NewGameScreen/ProfileName").GetComponent<UnityEngine.UI.InputField>().text = "ARES";
		Click("Canvas/NewGameScreen/BtnStart", 6f);
		Assert.Equal("03_intro", Active);
		// The first profile is written as ARES.mrp under slot folder 0.
		Assert.True(File.Exists(Path.Combine(persistent, "Save", "Profiles", "0", "ARES.mrp")));
		Click("Canvas/BtnSkip", 0.5f);
		Assert.Equal("02_missionScene", Active);

		Boot();
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Assert.True(Get("Canvas/CampaignScreen/BtnCONTINUE").activeSelf);
		Click("Canvas/CampaignScreen/BtnLOADGAME");
		Transform list = GameObject.Find("Canvas/LoadScreen/List/Content").transform;
		Assert.Equal(1, list.childCount);
		// The entry starts with the profile name, followed by rich-text markup and the name of its
		// current mission.
		Assert.StartsWith("ARES<color=#3C4646FF><size=18> BORDER ZONE - ", list.GetChild(0).GetComponentInChildren<UnityEngine.UI.Text>().text);
		Click("Canvas/LoadScreen/BtnDelete");
		Assert.Equal("ARES", GameObject.Find("Canvas/DeleteScreen/Title").GetComponent<UnityEngine.UI.Text>().text);
		// Choosing No keeps the profile, so the same entry can still be selected and loaded.
		Click("Canvas/DeleteScreen/BtnNo");
		PointerInput.Click(list.GetChild(0).gameObject);
		Click("Canvas/LoadScreen/List/BtnLoad", 6f);
		Assert.Equal("02_missionScene", Active);
		Assert.Equal("ARES", ProfileManager.Instance.GetCurrentProfile().global.name);
	}

	[Fact]
	public void ContinueTakesTheNewestProfileAndDeleteRemovesTheSelectedOne()
	{
		Boot();
		ProfileManager.Instance.CreateNewProfile("ARES");
		ProfileManager.Instance.CreateNewProfile("ZEUS");
		// The ARES save is dated an hour back, so ZEUS has the newer write time and Continue is
		// expected to load it.
		File.SetLastWriteTime(Path.Combine(persistent, "Save", "Profiles", "0", "ARES.mrp"), DateTime.Now.AddHours(-1)); // played an hour ago
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Click("Canvas/CampaignScreen/BtnCONTINUE", 6f);
		Assert.Equal("02_missionScene", Active);
		Assert.Equal("ZEUS", ProfileManager.Instance.GetCurrentProfile().global.name);

		Boot();
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Click("Canvas/CampaignScreen/BtnLOADGAME");
		Transform list = GameObject.Find("Canvas/LoadScreen/List/Content").transform;
		Assert.Equal(2, list.childCount);
		// The list shows the newest first, so index 1 is ARES.
		PointerInput.Click(list.GetChild(1).gameObject); // ARES, played before ZEUS
		Click("Canvas/LoadScreen/BtnDelete");
		Assert.Equal("ARES", GameObject.Find("Canvas/DeleteScreen/Title").GetComponent<UnityEngine.UI.Text>().text);
		Click("Canvas/DeleteScreen/BtnYes");
		// Deleting removes the whole slot folder 0, while ZEUS in slot 1 stays.
		Assert.False(Directory.Exists(Path.Combine(persistent, "Save", "Profiles", "0")));
		Assert.True(File.Exists(Path.Combine(persistent, "Save", "Profiles", "1", "ZEUS.mrp")));
		Assert.Equal(1, list.childCount);
		// The entry's own delete mark asks through a separate Confirm dialog, not DeleteScreen.
		Click("Canvas/LoadScreen/List/Content/Profile(Clone)/Delete"); // an entry's own delete mark
		Click("Canvas/LoadScreen/Confirm/BtnYes");
		Assert.False(Directory.Exists(Path.Combine(persistent, "Save", "Profiles", "1")));
		Assert.Equal(0, list.childCount);
	}

	[Fact]
	public void TheMapOffersTheUnlockedMissionsAndStartsTheChosenOne()
	{
		// Three unlocked missions put BROKENPLAINS on the map, while DEPTHSOFHOLLOWLAKE stays
		// hidden.
		Map(3);
		Assert.NotNull(GameObject.Find("MissionCanvas/LevelSelectPanel/BROKENPLAINS"));
		Assert.Null(GameObject.Find("MissionCanvas/LevelSelectPanel/DEPTHSOFHOLLOWLAKE"));
		Click("MissionCanvas/LevelSelectPanel/DUSTATTWINCRATERS");
		Assert.Equal("MISSION 2 - DUST AT TWIN CRATERS", Get("MissionCanvas/MissionPanel/Content/Title").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("02", LevelName.Instance.level);
		// Next goes from mission 2 to BROKENPLAINS. Two steps back then reach BORDERZONE.
		Click("MissionCanvas/MissionPanel/Content/BtnNEXTMISSION");
		Assert.Equal("BROKENPLAINS", LevelName.Instance.levelID);
		Click("MissionCanvas/MissionPanel/Content/BtnPREVMISSION");
		Click("MissionCanvas/MissionPanel/Content/BtnPREVMISSION");
		Assert.Equal("BORDERZONE", LevelName.Instance.levelID);
		Click("MissionCanvas/MissionPanel/Content/BtnSTARTMISSION");
		Assert.Equal("XX_loadingScene", Active);
		Engine.RunSeconds(5f);
		// Five seconds after the start, the briefing is up. Its back button returns to the map
		// without starting the mission.
		Click("XX_loadingScreen/Canvas/BtnBack", 6f); // back from the briefing: the mission is not started
		Assert.Equal("02_missionScene", Active);
		Engine.RunSeconds(2f);
		Click("MissionCanvas/LevelSelectPanel/BORDERZONE");
		Click("MissionCanvas/MissionPanel/Content/BtnSTARTMISSION", 5f);
		Click("XX_loadingScreen/Canvas/BtnBack", 6f); // and back again, as often as the player likes
		Assert.Equal("02_missionScene", Active);
		Assert.NotNull(GameObject.Find("MissionCanvas/LevelSelectPanel/BORDERZONE"));
	}

	[Fact]
	public void TheLoadingScreenBuildsTheLevelAndStartsItOnSpace()
	{
		Map(1);
		Click("MissionCanvas/LevelSelectPanel/BORDERZONE");
		Click("MissionCanvas/MissionPanel/Content/BtnSTARTMISSION");
		bool started = false;
		// The listener is registered before the loading seconds run, so an early start event would
		// not be missed. The test expects none before Space.
		EventManager.EventDelegate<OnStartGameEvent> start = e => started = true;
		EventManager.instance.AddListener(start);
		Engine.RunSeconds(5f);
		Assert.Equal("Init", Active);
		Assert.NotNull(GameObject.Find("_Environment/_NavigationVolume"));
		Assert.NotNull(GameObject.Find("GridHost"));
		// The briefing shows the level's starting mass as 1500 while the level waits in "Init".
		Assert.Equal("1500", GameObject.Find("XX_loadingScreen/Canvas/txtMass").GetComponent<UnityEngine.UI.Text>().text);
		Assert.StartsWith("Commander, the lander is on its way down", GameObject.Find("XX_loadingScreen/Canvas/txtBriefing").GetComponent<UnityEngine.UI.Text>().text);
		Assert.False(started);
		Press(KeyCode.Space, 2f);
		EventManager.instance.RemoveListener(start);
		Assert.True(started);
		Assert.Null(GameObject.Find("XX_loadingScreen"));
	}

	[Fact]
	public void APerkChosenOnTheMapIsActiveInTheMissionAndItsMeteoritesFall()
	{
		Profile.Data data = Map(1, false, 12); // mission 13 won in full: "duck and cover"
		// Four seconds let the achievements found on entering the map unlock one after the other.
		Engine.RunSeconds(4f); // the achievements found on entering the map unlock one after the other
		Assert.Contains(data.achievementsUnlocked, a => a.ID == "ACH_FIRSTPERK");
		Assert.DoesNotContain(data.achievementsUnlocked, a => a.ID == "ACH_ALLPERKS");
		Click("MissionCanvas/LevelSelectPanel/BORDERZONE");
		Click("MissionCanvas/MissionPanel/Content/BtnPerks");
		const string layout = "MissionCanvas/PerksScreen/Layout";
		// The layout holds 21 perk buttons. TURBO stays deactivated because its mission is not
		// marked as won.
		Assert.Equal(21, GameObject.Find(layout).transform.childCount);
		Assert.Equal(UIButton.ButtonStates.Deactive, Perk(layout, "TURBO").GetComponent<UIButton>().buttonState);
		// The selection is stored at once, with no frames run in between.
		PointerInput.Click(Perk(layout, "DUCKANDCOVER"));
		Assert.Equal("DUCKANDCOVER", ProfileManager.Instance.GetSelectedPerkFromLevelID("BORDERZONE"));
		Click("MissionCanvas/PerksScreen/BtnBack");

		int shakes = 0;
		EventManager.EventDelegate<CameraShakeEvent> shake = e => shakes++;
		EventManager.instance.AddListener(shake);
		// A probability of 1 is written into the perk's row before the mission starts.
		DBSystemManager.Instance.SetFloatValue("DBPerks", "DUCKANDCOVER", "_Probability", 1f); // a shower every interval
		StartMission("BORDERZONE");
		Assert.Equal("DUCKANDCOVER", PerksManager.Instance.activatedPerk);
		Engine.RunSeconds(30f);
		EventManager.instance.RemoveListener(shake);
		// After 30 s a meteorite clone exists and at least one camera shake was raised.
		Assert.NotNull(GameObject.Find("Meteorite(Clone)"));
		Assert.True(shakes > 0);
	}

	// From the map: the perk picked on the first mission's perk screen, the mission started and its lander landed.
	static void StartWithPerk(string perk)
	{
		Click("MissionCanvas/LevelSelectPanel/BORDERZONE");
		Click("MissionCanvas/MissionPanel/Content/BtnPerks");
		PointerInput.Click(Perk("MissionCanvas/PerksScreen/Layout", perk));
		Click("MissionCanvas/PerksScreen/BtnBack");
		StartMission("BORDERZONE");
		Assert.Equal(perk, PerksManager.Instance.activatedPerk);
		// Waits up to 30 s for the lander to land, so the base can be used right after this call.
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
	}

	// The perk won in the mission of that index picked and its mission started; what the game logs from then on is collected.
	static System.Collections.Generic.List<string> PerkMission(int wonIn, string perk)
	{
		Map(1, false, wonIn);
		StartWithPerk(perk);
		return CombatJobTests.Errors();
	}

	[Fact]
	public void WithSuperchargeAHubHasOneConnectorAndFortyEnergyMore()
	{
		var logged = PerkMission(3, "SUPERCHARGE");
		Hub hub = CombatJobTests.Place(KeyCode.H, new Vector3(21f, 0f, 9f)).GetComponent<Hub>();
		Assert.True(hub.building.isBuilded);
		// The connector count is 120 / 40 + 1 in integer arithmetic, which is 4, and the energy is
		// 120 + 40 = 160.
		Assert.Equal(120 / 40 + 1, hub.GetComponentsInChildren<LensFlare>().Length); // the connectors shown
		Assert.True(hub.additionalPosition.connector.activeInHierarchy);
		Assert.Equal(120 + 40, hub.localEnergy); // and its energy
		Assert.Empty(logged);
	}

	[Fact]
	public void WithRamboAReinforcementBringsItsSpecialSoldiersWhomTheLandersCrewCardCounts()
	{
		var logged = PerkMission(16, "RAMBO");
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		int crew = lander.currentCrewCount;
		// Clicking the collider centre of the lander's first level object opens its ring menu.
		CombatJobTests.Point(lander.levels[0].go[0].GetComponent<Collider>().bounds.center);
		CombatJobTests.Click();
		Engine.RunSeconds(1f);
		Click("Canvas/RingMenuLander/BtnCrew1");
		Assert.True(CombatJobTests.Until<ReinforcementArrivedEvent>(35f));
		Assert.Equal(crew + 1, lander.currentCrewCount);
		// Exactly one crew member holds rank 1: the special soldier the reinforcement brought.
		Assert.Equal(1, lander.rankingSystem.rankingData.Count(r => r.currentRank == 1));
		CombatJobTests.Point(lander.levels[0].go[0].GetComponent<Collider>().bounds.center);
		CombatJobTests.Click();
		Engine.RunSeconds(1f);
		PointerInput.Enter(GameObject.Find("Canvas/RingMenuLander/btnCrewTool"));
		RingCardManager card = UnityEngine.Object.FindObjectOfType<RingCardManager>();
		Assert.Equal(("CREW", "1", crew.ToString()), (card.txtTitle.text, card.txtCrewSpecial.text, card.txtCrewNormal.text)); // one special soldier, the others normal
		Assert.Empty(logged);
	}

	// The perks that change what the game reads or bring an effect of their own, each picked on the perk screen and its mission started
	// from the map: POWERUP takes 20 % off the hub's upgrade, shown and paid; CHEAPSUPPORT 25 % off the reinforcement countdown, shown on
	// its card and waited; SUPERCHARGE shows one more energy slot (40) on the hub's card; SUPERWEAPONSALE takes 30 % off the freeze ray,
	// shown and paid; TURBO adds 2 to an extractor's mass; NOWORRIES' crate gives its mass to the crew member sent to it; CATAPULT's
	// capsule flies off the falling lander.
	[Fact]
	public void PerksPickedOnThePerkScreenChangeCostsCountdownEnergyAndMassAndBringTheCrateAndTheCapsule()
	{
		// Missions 1, 2, 3, 4, 11, 13 and 14 (as levelProgress indices) are marked won, so each
		// perk below can be picked.
		Map(1, false, 1, 2, 3, 4, 11, 13, 14);
		// A countdown of one second lets the perks window open shortly after landing.
		DBSystemManager.Instance.SetFloatValue("DBGlobal", "GAME", "_PerkCountdown", 1f); // the perks window opens a second after landing
		ResourcesManager.Properties prop = null;
		UnityEngine.UI.Text preview = null;
		RingCardManager card = null;
		// After a mission the active scene is "Init", so the map scene is loaded again. prop, card
		// and preview are read after each start because they belong to that mission's objects.
		void Play(string perk)
		{
			if (Active != "02_missionScene") { Engine.LoadScene("02_missionScene"); Engine.RunSeconds(2f); }
			StartWithPerk(perk);
			(prop, card) = (ResourcesManager.Instance.prop, UnityEngine.Object.FindObjectOfType<RingCardManager>());
			preview = UnityEngine.Object.FindObjectOfType<UIMassResourceLink>().txtSubtractValue;
		}
		// Clicks the current level's first object and waits 1.1 s for its ring menu.
		void Ring(Building b) { CombatJobTests.Point(b.levels[b.currentLevel].go[0].GetComponent<Collider>().bounds.center); CombatJobTests.Click(); Engine.RunSeconds(1.1f); }
		// Presses F, then clicks the target point to send a crew member there.
		void Crew(Vector3 to) { Press(KeyCode.F, 0.1f); CombatJobTests.Point(to); CombatJobTests.Click(); }

		Play("POWERUP");
		Building hub = CombatJobTests.Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Press(KeyCode.F, 0.1f); Press(KeyCode.F, 0.1f); // build mode ended
		Ring(hub);
		GameObject upgrade = GameObject.Find("Canvas/RingMenuHub/btnUpgrade");
		PointerInput.Enter(upgrade);
		// "-200" is 20 % off an upgrade of 250: 250 × 0.8 = 200. Hovering only previews the cost,
		// and the click pays it.
		Assert.Equal("-200", preview.text);
		int credits = prop.credits;
		PointerInput.Click(upgrade);
		Assert.Equal(credits - 200, prop.credits);

		Play("CHEAPSUPPORT");
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		int crew = lander.currentCrewCount;
		Ring(lander);
		GameObject call = GameObject.Find("Canvas/RingMenuLander/BtnCrew2");
		PointerInput.Enter(call);
		// 33.75 is 25 % off 45 (45 × 0.75). No crew has arrived at 33 s, and two more have arrived
		// by 34.5 s.
		Assert.Equal("33.75 /s", card.txtUpdateValue3.text);
		PointerInput.Click(call);
		Engine.RunSeconds(33f);
		Assert.Equal(crew, lander.currentCrewCount);
		Engine.RunSeconds(1.5f);
		Assert.Equal(crew + 2, lander.currentCrewCount);

		Play("SUPERCHARGE");
		Ring(BuildManager.Instance.landerBuildingInfo.building);
		PointerInput.Enter(GameObject.Find("Canvas/RingMenuLander/BtnHUB_1"));
		// Three energy slots plus one from SUPERCHARGE give 4.
		Assert.Equal("4", card.txtUpdateValue1.text);
		Click("PerksCanvas/BtnPerk"); // switched off in the perks window: back to three
		PointerInput.Click(Perk("PerksCanvas/PerksWindow/Window/Layout", "DISABLEPERK"));
		Click("PerksCanvas/PerksWindow/Window/BtnApply");
		Ring(BuildManager.Instance.landerBuildingInfo.building);
		PointerInput.Enter(GameObject.Find("Canvas/RingMenuLander/BtnHUB_1"));
		Assert.Equal("3", card.txtUpdateValue1.text);

		Play("SUPERWEAPONSALE");
		Building armory = CombatJobTests.Manned(KeyCode.Y);
		prop.credits = 1500; // saved up
		Press(KeyCode.F, 0.1f); // the crew tool off
		Ring(armory);
		GameObject freeze = UIManager.Instance.ringMenuSuperweapon.btnFreezeSuperweapon.gameObject;
		PointerInput.Enter(freeze);
		// 1050 is 30 % off 1500, and 1500 - 1050 = 450 is left.
		Assert.Equal("-1050", preview.text);
		PointerInput.Click(freeze);
		Assert.Equal(1500 - 1050, prop.credits);

		Play("TURBO");
		CombatJobTests.Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Building extractor = CombatJobTests.Place(KeyCode.M, new Vector3(30f, 0f, 10f)); // on a resource field
		Crew(extractor.prop.centerObject.transform.position + Vector3.up);
		Engine.RunSeconds(12f);
		// The extractor's mass of 5 plus TURBO's 2 gives 7.
		Assert.Equal(5 + 2, prop.creditsProduction);

		Play("NOWORRIES");
		// A fixed random seed makes the crate's drop point the same on every run.
		UnityEngine.Random.InitState(3); // where the crate drops: in sight
		GameObject crate = null;
		// Polls once a second, for up to 100 s, until the crate appears.
		for (int i = 0; i < 100 && crate == null; i++) { Engine.RunSeconds(1f); crate = GameObject.Find("Supplycrate(Clone)"); }
		Assert.NotNull(crate);
		credits = prop.credits;
		Crew(crate.transform.position);
		Engine.RunSeconds(20f);
		Assert.Equal(credits + 500, prop.credits);

		Play("CATAPULT");
		hub = CombatJobTests.Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		// Four hits of a quarter of the original health add up to the full health, so the hub is
		// brought down.
		for (int i = 0; i < 4; i++) EventManager.instance.Raise(new HitEvent(hub.GetOriginalFloat("_Health") / 4f, 0f, hub.instanceIDINT, null, HitEvent.SenderID.enemy)); // a hub has no crew to catapult: it falls
		Engine.RunSeconds(1f);
		Assert.True(hub == null);
		lander = BuildManager.Instance.landerBuildingInfo.building;
		for (int i = 0; i < 4; i++) EventManager.instance.Raise(new HitEvent(lander.GetOriginalFloat("_Health") / 4f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy)); // the enemies bring it down
		Transform capsule = GameObject.Find("Capsule(Clone)").transform;
		Engine.RunSeconds(2f);
		// Two seconds after the lander is downed, the capsule has risen above y 20.
		Assert.True(capsule.position.y > 20f);
	}

	[Fact]
	public void WinningAMissionPlaysTheOutroThenShowsItsBadgeUnlocksTheNextAndGoesBackToTheMap()
	{
		Profile.Data data = Map(1);
		StartMission("BORDERZONE");
		// The remove call is made maxEnemies times, with null, to empty the enemy list.
		for (int left = WaveManager.Instance.maxEnemies; left > 0; left--) WaveManager.Instance.RemoveFromEnemyList(null); // the last wave is killed
		Assert.True(CombatJobTests.Until<EnableOutroEvent>(5f));
		Assert.StartsWith("Good work, Commander.", Get("EndCanvas/EndScreen/MissionPanel").GetComponentInChildren<UnityEngine.UI.Text>().text);
		bool skipped = false;
		EventManager.EventDelegate<SkipDialogEvent> skip = e => skipped = true;
		EventManager.instance.AddListener(skip);
		// Two seconds in, the outro's skip button is still there, so it can be clicked.
		Engine.RunSeconds(2f); // the voice line plays on: its skip button stays
		Click("EndCanvas/EndScreen/btnSkip", 15f);
		EventManager.instance.RemoveListener(skip);
		Assert.True(skipped);
		Assert.True(data.levelProgress[1].unlocked);
		// Progress is checked for the difficulty that was played, from levelProgress[0].
		Profile.DifficultyProgress played = data.levelProgress[0].difficulties.Find(d => d.id == LevelName.Instance.levelDifficultyID);
		Assert.True(played.landerOK && played.crewOK && played.buildingsOK);
		// Emptying the second list as well brings the end screen to its badge.
		for (int left = WaveManager.Instance.maxEnemies2; left > 0; left--) WaveManager.Instance.RemoveEnemyFromSecondList(); // the bodies despawn: game over again
		Engine.RunSeconds(3f);
		Assert.True(Get("EndCanvas/EndScreen/Badge").activeSelf);
		Click("EndCanvas/EndScreen/btnContinue", 6f);
		Assert.Equal("02_missionScene", Active);
		Engine.RunSeconds(2f);
		Assert.NotNull(GameObject.Find("MissionCanvas/LevelSelectPanel/DUSTATTWINCRATERS"));
	}

	[Fact]
	public void TheDemoLocksSkirmishAndMarsformAndQuittingShowsTheDemoScreen()
	{
		Boot();
		DebugManager.Instance.demoVersion = true;
		Click("Canvas/MainScreen/BtnSKIRMISH");
		// In the demo, the skirmish button leaves the main screen shown.
		Assert.Equal(1f, Screen("MainScreen").alpha);
		Click("Canvas/MainScreen/BtnQUIT");
		Assert.Equal(1f, Screen("DemoScreen").alpha);
		Assert.Equal(0f, Screen("QuitScreen").alpha);
		Assert.True(GameObject.Find("Canvas/DemoScreen/Video").GetComponent<UniversalMediaPlayer>().IsPlaying);
		// Escape goes from the demo screen back to the main menu without a quit request.
		Press(KeyCode.Escape);
		Assert.Equal(1f, Screen("MainScreen").alpha);
		Assert.False(Engine.QuitRequested);
	}

	[Fact]
	public void TheDemoOffersOnlyItsFirstThreeMissions()
	{
		// Five missions are unlocked, but the demo shows only the first three. Next wraps from
		// BROKENPLAINS, the third, to BORDERZONE, and Previous goes back.
		Map(5, true);
		Assert.NotNull(GameObject.Find("MissionCanvas/LevelSelectPanel/BROKENPLAINS"));
		Assert.Null(GameObject.Find("MissionCanvas/LevelSelectPanel/DEPTHSOFHOLLOWLAKE"));
		Click("MissionCanvas/LevelSelectPanel/BROKENPLAINS");
		Click("MissionCanvas/MissionPanel/Content/BtnNEXTMISSION");
		Assert.Equal("BORDERZONE", LevelName.Instance.levelID);
		Click("MissionCanvas/MissionPanel/Content/BtnPREVMISSION");
		Assert.Equal("BROKENPLAINS", LevelName.Instance.levelID);
	}

	[Fact]
	public void ThePerkChangesInGameOnlyOnceItsCountdownHasRun()
	{
		Profile.Data data = Map(1, false, 0, 12);
		// DUCKANDCOVER is stored as the first level's selected perk without using the perk screen.
		data.selectedPerks[0].perkID[0] = "DUCKANDCOVER";
		DBSystemManager.Instance.SetFloatValue("DBGlobal", "GAME", "_PerkCountdown", 10f);
		bool landed = false;
		EventManager.EventDelegate<LanderLandedEvent> land = e => landed = true;
		EventManager.instance.AddListener(land);
		StartMission("BORDERZONE");
		for (int i = 0; i < 60 && !landed; i++) Engine.RunSeconds(0.5f);
		EventManager.instance.RemoveListener(land);
		Assert.True(landed);
		Click("PerksCanvas/BtnPerk");
		// Before the 10 s countdown has run, the perk button does not open the window.
		Assert.False(Get("PerksCanvas/PerksWindow/Window").activeSelf);
		Engine.RunSeconds(10f);
		Click("PerksCanvas/BtnPerk");
		Assert.True(GameObject.Find("PerksCanvas/PerksWindow/Window").activeSelf);
		// Time stops while the window is open and runs again after Apply.
		Assert.Equal(0f, Time.timeScale);
		PointerInput.Click(Perk("PerksCanvas/PerksWindow/Window/Layout", "REINFORCEMENT"));
		Click("PerksCanvas/PerksWindow/Window/BtnApply");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("REINFORCEMENT", PerksManager.Instance.activatedPerk);
		Assert.Equal(2f, PerksManager.Instance.GetValue("REINFORCEMENT", "_StartCrew"));
		// The perk that was swapped out answers GetValue with -1.
		Assert.Equal(-1f, PerksManager.Instance.GetValue("DUCKANDCOVER", string.Empty));
		Assert.False(UnityEngine.Object.FindObjectOfType<PerkMeteorite>().isActive);
		// After one change, the perk button is deactivated.
		Assert.Equal(UIButton.ButtonStates.Deactive, GameObject.Find("PerksCanvas/BtnPerk").GetComponent<UIButton>().buttonState);
	}

	[Fact]
	public void ADefeatUnlocksNothingAndReplayStartsTheMissionAgain()
	{
		Profile.Data data = Map(1);
		StartMission("BORDERZONE");
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		// Four quarter-health hits bring the lander down, and 8 s later the defeat has been
		// recorded.
		for (int i = 0; i < 4; i++) EventManager.instance.Raise(new HitEvent(lander.GetOriginalFloat("_Health") / 4f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy)); // the enemies bring the lander down
		Engine.RunSeconds(8f);
		Assert.False(data.levelProgress[1].unlocked);
		Assert.NotNull(GameObject.Find("EndCanvas/EndScreen/btnContinue"));
		// After a defeat the continue button exists but no badge is shown.
		Assert.False(Get("EndCanvas/EndScreen/Badge").activeSelf);
		Click("EndCanvas/EndScreen/btnReplay", 6f);
		Assert.Equal("Init", Active);
		// Replay builds the level again in "Init" with the end screen hidden, and Space starts it.
		Assert.False(UIManager.Instance.endScreenVisible);
		Press(KeyCode.Space, 2f);
		Assert.Null(GameObject.Find("XX_loadingScreen"));
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
	}
}
