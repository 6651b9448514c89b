// Jobs 8 (camera), 9 (placing a building), 10 (construction and power), 12 (economy) and 13 (crew) in a mission: the level
// scene Init loads the mission scene, the environment and the grid, then starts the game (a new player's first mission is started
// from the campaign map through its loading screen); the player's keys and clicks drive it, rings open by a click on the building.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static CombatJobTests;

public class MissionJobTests : IDisposable
{
	int landed;
	readonly List<EnableBuildingEvent> enabled = new List<EnableBuildingEvent>();
	readonly EventManager.EventDelegate<LanderLandedEvent> onLanded;
	readonly EventManager.EventDelegate<EnableBuildingEvent> onEnabled;

	public MissionJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-mission-tests"));
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		Scenes.Register();
		_ = DBSystemManager.Instance;
		this.onLanded = e => this.landed++;
		this.onEnabled = e => this.enabled.Add(e);
		EventManager.instance.AddListener(this.onLanded);
		EventManager.instance.AddListener(this.onEnabled);
	}

	public void Dispose()
	{
		EventManager.instance.RemoveListener(this.onLanded);
		EventManager.instance.RemoveListener(this.onEnabled);
		Time.timeScale = 1f;
	}

	// The first campaign level (as the campaign map chose it) gets ready, the game starts 3 s later and the camera flies in for 7 s.
	static void Started()
	{
		Engine.LoadScene("Init");
		LevelName.Instance.dlcName = "Campaign";
		Engine.RunSeconds(11f);
	}

	// A new player's way in: from the main menu a new profile (that has won the first missions with their monoliths, if asked), on the
	// campaign map the mission started (the first by default), its loading screen building the level; the briefing waits for Space.
	internal static void Briefing(string mission = "BORDERZONE", int won = 0)
	{
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		ProfileManager.Instance.CreateNewProfile("Tester");
		foreach (Profile.Levels level in ProfileManager.Instance.GetCurrentProfile().levelProgress.Take(won))
			level.difficulties[0].unlocked = level.monolithOK = true;
		Engine.LoadScene("02_missionScene");
		Engine.RunSeconds(2f);
		PointerInput.Click(GameObject.Find("MissionCanvas/LevelSelectPanel/" + mission));
		Engine.RunSeconds(1f);
		PointerInput.Click(GameObject.Find("MissionCanvas/MissionPanel/Content/BtnSTARTMISSION"));
		Engine.RunSeconds(5f);
		Assert.Equal("Init", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	static BuildManager Build { get { return BuildManager.Instance; } }
	static int Credits { get { return ResourcesManager.Instance.prop.credits; } }
	static Building Lander { get { return Build.landerBuildingInfo.building; } }


	// Selects a building by its hotkey with the pointer over a place, lets the ghost follow, then clicks there.
	static Building Place(KeyCode key, Vector3 at)
	{
		Point(at);
		Input.SimulateKeyDown(key);
		Engine.RunFrames(6);
		Click();
		return Build.buildedBuildings.Last().building;
	}

	// The crew tool (F) ends a build mode; pressed again it closes.
	static void EndBuildMode()
	{
		for (int i = 0; i < 2; i++)
		{
			Input.SimulateKeyDown(KeyCode.F);
			Engine.RunFrames(3);
		}
	}

	// A built hub at (20, 0, 8) near the resource field at (30, 10).
	static Hub BuiltHub()
	{
		Hub hub = Place(KeyCode.H, new Vector3(21f, 0f, 9f)).GetComponent<Hub>();
		EndBuildMode();
		Engine.RunSeconds(5.5f);
		return hub;
	}

	// A click on the building's model opens its ring menu (its opening tween and the credits tick that refreshes its buttons run).
	internal static void OpenRing(Building building)
	{
		Point(building.levels[building.currentLevel].go[0].GetComponent<Collider>().bounds.center);
		Click();
		Engine.RunSeconds(1.1f);
		Assert.Same(building, UIManager.Instance.selectedScript);
	}

	// The crew tool (F) with the pointer over the building: a crew member leaves the lander for it.
	static void SendCrewTo(Building building)
	{
		Input.SimulateKeyDown(KeyCode.F);
		Engine.RunFrames(3);
		Point(building.prop.centerObject.transform.position + Vector3.up);
		Click();
	}

	[Fact]
	public void TheCameraFliesInOverTheLandedLanderThenRotatesPansZoomsResetsAndShakes()
	{
		Input.SimulateMouse(new Vector3(960f, 540f)); // the pointer in the middle: no edge panning
		Started();
		CameraNavigation nav = CameraNavigation.Instance;
		Assert.Equal(1, this.landed);
		Assert.True(nav.ready);
		Assert.Equal(LevelManager.Instance.landingPoint.position, nav.animationOverride.transform.position);
		Assert.True(Lander.isBuilded && Build.prop.mainBldReady);

		Input.SimulateKeyDown(KeyCode.E);
		Engine.RunSeconds(1f);
		Assert.Equal(315f, nav.target.transform.localEulerAngles.y, 1);
		Input.SimulateKeyDown(KeyCode.W);
		Engine.RunFrames(2);
		Assert.True(nav.target.transform.localPosition.magnitude > 0.5f);
		Input.SimulateAxis("Mouse ScrollWheel", -0.2f);
		Engine.RunSeconds(2f);
		Assert.Equal(40f, nav.mainCam.fieldOfView, 0);

		Input.SimulateKeyDown(KeyCode.V);
		Engine.RunSeconds(1f);
		Assert.Equal(Vector3.zero, nav.target.transform.localPosition);
		Assert.Equal(0f, nav.target.transform.localEulerAngles.y, 1);
		Assert.Equal(30f, nav.mainCam.fieldOfView, 0);

		Transform shake = nav.mainCam.transform.parent;
		Vector3 rest = shake.position;
		EventManager.instance.Raise(new CameraShakeEvent(1f, 1f));
		Engine.RunSeconds(0.5f);
		Assert.NotEqual(rest, shake.position);
		Engine.RunSeconds(1f);
		Assert.Equal(rest, shake.position);
	}

	[Fact]
	public void DraggingWithTheRightButtonHeldPansTheCameraUntilTheButtonIsReleased()
	{
		Input.SimulateMouse(new Vector3(960f, 540f));
		Started();
		Transform target = CameraNavigation.Instance.target.transform;
		Input.SimulateMouseHold(1);
		Engine.RunFrames(2);
		Assert.Equal(Vector3.zero, target.localPosition); // held still, it stays
		for (int i = 1; i <= 10; i++) { Input.SimulateMouse(new Vector3(960f - 20f * i, 540f)); Engine.Frame(); } // dragged to the left
		Input.SimulateMouseRelease(1);
		Engine.RunFrames(2);
		Vector3 panned = target.localPosition;
		Assert.True(panned.magnitude > 1f, panned.ToString());
		Input.SimulateMouse(new Vector3(960f, 540f));
		Engine.RunFrames(2);
		Assert.Equal(panned, target.localPosition); // released, the pointer moves on its own
	}

	[Fact]
	public void ANewPlayersFirstMissionFromTheMapShowsTheCameraTutorialAfterTheBriefingTheButtonsItTeachesMoveTheCameraAndSpaceEndsIt()
	{
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		SingletonRegister.singletons.Clear(); // the game's register of kept scene roots outlives a reset
		Scenes.Register();
		Briefing();
		var flow = GameObject.Find("CameraTutorialFlow").GetComponent<calnelio.FlowReactor.FlowReactor>();
		var manager = flow.GetComponent<CameraTutorialManager>();
		Assert.Same(UIManager.Instance.mainCanvas.transform, manager.group.transform.parent); // on the mission's canvas
		Assert.False(manager.group.gameObject.activeSelf); // not behind the briefing
		Input.SimulateMouse(new Vector3(960f, 540f));
		Input.SimulateKeyDown(KeyCode.Space);
		Engine.RunSeconds(11f);
		Assert.NotNull(UnitSelection.Instance); // the selection box lives on the mission's canvas, not on the loading screen's
		Assert.Equal(1f, manager.group.alpha);
		var pan = (calnelio.FlowReactor.CameraNavigationTutorial)flow.currentNode;
		Assert.Equal(calnelio.FlowReactor.CameraNavigationTutorial.TutorialSteps.cameraPan, pan.tutorialStep);
		Input.SimulateMouseHold(1); // the right button held through the pan step
		Engine.RunSeconds(2f);
		Input.SimulateMouseRelease(1);
		Input.SimulateMouse(new Vector3(Screen.width - 1, 540f)); // the pointer at the screen's edge
		Engine.RunSeconds(2.5f);
		Input.SimulateMouse(new Vector3(960f, 540f));
		Assert.Equal(calnelio.FlowReactor.CameraNavigationTutorial.TutorialSteps.cameraRotate, ((calnelio.FlowReactor.CameraNavigationTutorial)flow.currentNode).tutorialStep);
		Input.SimulateMouseHold(2); // the middle button rotates, as the tutorial teaches
		Engine.RunFrames(2);
		Input.SimulateAxis("Mouse X", 10f);
		Engine.RunSeconds(2f);
		Input.SimulateMouseRelease(2);
		Assert.NotEqual(0f, CameraNavigation.Instance.transform.localEulerAngles.y, 1);
		Assert.Equal(calnelio.FlowReactor.CameraNavigationTutorial.TutorialSteps.cameraZoom, ((calnelio.FlowReactor.CameraNavigationTutorial)flow.currentNode).tutorialStep);

		Input.SimulateKeyDown(KeyCode.Space);
		Engine.RunSeconds(1.5f);
		Assert.False(manager.isActive);
		Assert.Equal(0f, manager.group.alpha);
		Assert.Null(flow.currentNode); // the flow ran out past its exit
		OpenRing(Lander); // the camera the player sees clicks the lander
	}

	[Fact]
	public void AMissionPastTheThirdAndTheFinalOneStartFromTheMapWithTheirBriefingAndLevelAndSendTheirWaves()
	{
		foreach (var (mission, mass) in new[] { ("VALLEYOFTHESHADOW", 2900), ("THERISING", 3700) })
		{
			Briefing(mission, 19);
			Assert.Equal(I2.Loc.LocalizationManager.GetTranslation(mission + "/INTRO"), GameObject.Find("XX_loadingScreen/Canvas/txtBriefing").GetComponent<UnityEngine.UI.Text>().text);
			Input.SimulateKeyDown(KeyCode.Space);
			Assert.True(Until<LanderLandedEvent>(30f));
			Assert.Equal(mass, Credits); // the level's own start values
			Engine.RunSeconds(8f);
			PointerInput.Click(WaveManager.Instance.spawnerPool.spawners[0].spawnIndicator.uiIndicator.spawnButton); // the first group called early
			Engine.RunFrames(5);
			Assert.NotEmpty(CombatJobTests.Enemies());
		}
		Assert.Equal(19, UnityEngine.Object.FindObjectOfType<Mission20Debug>().collectedMonoliths); // the final mission's monoliths
	}

	[Fact]
	public void AHotkeyGivesAGhostThatFollowsThePointerOverTheGridAndAClickBuildsItForItsCost()
	{
		Started();
		Point(new Vector3(21f, 0f, 9f));
		Input.SimulateKeyDown(KeyCode.H);
		Engine.RunFrames(6);
		GameObject ghost = Build.cursor;
		Assert.True(Build.buildMode);
		Assert.True(Vector3.Distance(ghost.transform.position, new Vector3(20f, 0f, 8f)) < 1.5f);
		Assert.True(ghost.GetComponentInChildren<GridProjectionSystem>().projectionOK);
		Point(new Vector3(-10f, 0f, -10f));
		Engine.RunFrames(6);
		Assert.True(Vector3.Distance(ghost.transform.position, new Vector3(-11f, 0f, -11f)) < 1.5f);

		Click();
		Building hub = Build.buildedBuildings.Last().building;
		Assert.True(hub.isHub && hub.isBuilding);
		Assert.Equal(1500 - 150, Credits);
		Assert.Equal(1, Build.buildedHubCount);
	}

	[Fact]
	public void AGhostOverTheLanderOrOutsideAHubsGridBuildsNothing()
	{
		Started();
		Point(Vector3.zero);
		Input.SimulateKeyDown(KeyCode.H);
		Engine.RunFrames(6);
		Assert.False(Build.cursor.GetComponentInChildren<GridProjectionSystem>().projectionOK);
		Click();
		Assert.Equal(0, Build.buildedHubCount);

		Point(new Vector3(-20f, 0f, -20f));
		Input.SimulateKeyDown(KeyCode.Alpha1);
		Engine.RunFrames(6);
		Assert.Equal("MACHINEGUN_1", Build.currentLinkID);
		Assert.False(Build.cursor.GetComponentInChildren<GridProjectionSystem>().projectionOK);
		Click();
		Assert.Single(Build.buildedBuildings);
		Assert.Equal(1500, Credits);
	}

	[Fact]
	public void AHubRisesOverItsBuildTimeThenPowersATurretBuiltFromItsRingMenuOverACable()
	{
		Started();
		Building hub = Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Engine.RunFrames(30);
		Assert.True(hub.isBuilding && !hub.isBuilded);
		Assert.True(hub.levels[0].go[0].transform.position.y < -0.5f);
		Assert.NotNull(GameObject.Find("construction site_HUB_1"));
		Engine.RunSeconds(5f);
		Assert.True(hub.isBuilded);
		Assert.Contains(this.enabled, e => e.id == hub.instanceIDINT);
		Assert.Equal(120, hub.GetComponent<Hub>().localEnergy);
		Assert.Contains("2</color>", UnityEngine.Object.FindObjectOfType<UIEnergyHUD>().textEnergy.text);

		EndBuildMode();
		Assert.False(Build.buildMode);
		OpenRing(hub);
		Point(new Vector3(29f, 0f, 15f)); // the pointer leaves the hub for the ring's button
		Engine.RunFrames(2);
		PointerInput.Click(GameObject.Find("Canvas/RingMenuHub/BtnMACHINEGUN_1"));
		Engine.RunFrames(6);
		Assert.Equal("MACHINEGUN_1", Build.currentLinkID);
		Click();
		Building gun = Build.buildedBuildings.Last().building;
		Assert.Equal(1500 - 150 - 200, Credits);
		Engine.RunSeconds(7.5f);
		Assert.True(gun.isBuilded);
		Assert.Same(hub.GetComponent<Hub>(), gun.connectedHub);
		Assert.Equal(80, hub.GetComponent<Hub>().localEnergy);
		Assert.Equal(1.0, gun.cableGeneratorInstance.GetComponent<Dreamteck.Splines.TubeGenerator>().clipTo, 1);
		Assert.False(gun.isEnabled); // it waits for its crew

		// upgraded from its ring, level by level: the new model's connectors (one per 40 energy) take the gun's cable again
		var logged = Errors();
		Hub connectors = hub.GetComponent<Hub>();
		EndBuildMode();
		foreach ((string level, int count) in new[] { ("HUB_2", 5), ("HUB_3", 7) })
		{
			GameObject cable = gun.cableGeneratorInstance;
			OpenRing(hub);
			PointerInput.Click(GameObject.Find("Canvas/RingMenuHub/btnUpgrade"));
			Engine.RunSeconds(DBSystemManager.Instance.ReturnFloatValue("DBGlobal", level, "_BuildTime") + 1.5f);
			Assert.Equal(level, hub.dataID[hub.currentLevel]);
			Assert.Equal(count, connectors.cablePositions.Count);
			Assert.All(connectors.cablePositions, c => Assert.Same(hub.levels[hub.currentLevel].go[0].transform, c.connector.transform.parent));
			Assert.True(cable == null && gun.cableGeneratorInstance != null);
			Assert.Equal(count * 40 - 40, connectors.localEnergy); // 40 a connector, less the gun's 40 counted once
			Assert.Single(connectors.cablePositions, c => c.occupied);
		}
		Assert.Empty(logged);
	}

	[Fact]
	public void CrewLeavesTheLanderForAPlaceIsSelectedByAClickAndSentToTheTurretItEnables()
	{
		Started();
		BuiltHub();
		Building gun = Place(KeyCode.Alpha1, new Vector3(29f, 0f, 15f));
		Engine.RunSeconds(6.5f);
		int crew = Lander.currentCrewCount;

		Input.SimulateKeyDown(KeyCode.F);
		Engine.RunFrames(3);
		Point(new Vector3(12f, 0f, -6f));
		Click();
		Assert.Equal(crew - 1, Lander.currentCrewCount);
		Point(new Vector3(-35f, 0f, 0f)); // terrain beyond the global build grid: no place, nobody leaves
		Click();
		Assert.Equal(crew - 1, Lander.currentCrewCount);
		CrewMemberFSM walker = GameObject.FindGameObjectsWithTag("crew").Single().GetComponent<CrewMemberFSM>();
		Engine.RunSeconds(5f);
		Assert.Equal(CrewMemberFSM.CrewStates.Idle, walker.currentState);
		Assert.True(Vector3.Distance(walker.transform.position, new Vector3(12f, 0f, -6f)) < 2f);

		Point(walker.transform.position + Vector3.up);
		Click();
		Assert.True(walker.GetComponent<UIUnit>().isSelected);
		Point(gun.prop.centerObject.transform.position + Vector3.up);
		Click();
		Assert.True(gun.crewIncoming);
		Assert.Equal(CrewMemberFSM.CrewStates.MoveToBuilding, walker.currentState);
		Engine.RunSeconds(8f);
		Assert.Equal(1, gun.currentCrewCount);
		Assert.True(gun.isEnabled);
		Assert.Contains(this.enabled, e => e.id == gun.instanceIDINT);
		Assert.False(walker.gameObject.activeSelf); // back in its pool
	}

	[Fact]
	public void CrewKilledByAnEnemyTurnsIntoAnInfectedEnemyWalkingToTheLander()
	{
		Started();
		Input.SimulateKeyDown(KeyCode.F);
		Engine.RunFrames(3);
		Point(new Vector3(12f, 0f, -6f));
		Click();
		GameObject member = GameObject.FindGameObjectsWithTag("crew").Single();
		CrewMember crew = member.GetComponent<CrewMember>();
		Engine.RunSeconds(5f);
		var dead = new List<CrewDeadEvent>();
		EventManager.EventDelegate<CrewDeadEvent> onDead = dead.Add;
		EventManager.instance.AddListener(onDead);
		Transform walker = new GameObject("walker").transform;

		EventManager.instance.Raise(new HitEvent(40f, 0f, member.GetInstanceID(), walker, HitEvent.SenderID.enemy));
		Assert.Equal(crew.GetOriginalFloat("_Health") - 40f, crew.GetFloat("_Health"));
		Assert.Empty(dead);
		EventManager.instance.Raise(new HitEvent(100f, 0f, member.GetInstanceID(), walker, HitEvent.SenderID.enemy));
		EventManager.instance.RemoveListener(onDead);
		Assert.Equal(member.GetInstanceID(), dead.Single().ID);
		Assert.Equal("crewNotSelectable", member.tag);
		Engine.RunSeconds(3.5f);
		Assert.False(member.activeSelf);
		AgentBehaviour.AgentPath infected = UnityEngine.Object.FindObjectsOfType<AgentBehaviour.AgentPath>().Single(a => a.GetComponent<AgentBehaviour.Agent>().dataID == "CREWINFECTED");
		Assert.Equal(2, infected.waypoints.Count);
		Assert.True(infected.waypoints[1].magnitude < 4f); // next to the lander
	}

	[Fact]
	public void TheLandersInfirmaryIsBuiltFromItsRingMenuOverItsBuildTime()
	{
		Started();
		OpenRing(Lander);
		GameObject button = GameObject.Find("Canvas/RingMenuLander/BtnInfirmary");
		Assert.Equal(UIButton.ButtonStates.Active, button.GetComponent<UIButton>().buttonState);
		PointerInput.Click(button);
		float time = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "INFIRMARY", "_BuildTime");
		Assert.Equal(1500 - (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "INFIRMARY", "_BuildCosts"), Credits);
		Assert.True(Lander.infirmaryBuilding);
		Engine.RunSeconds(time - 1f);
		Assert.False(Lander.isInfirmary);
		Engine.RunSeconds(1.5f);
		Assert.True(Lander.isInfirmary && Lander.infirmary.activeSelf);
	}

	[Fact]
	public void ReinforcementsCalledFromTheLandersRingMenuArriveAfterTheirCountdown()
	{
		Started();
		int crew = Lander.currentCrewCount;
		OpenRing(Lander);
		GameObject button = GameObject.Find("Canvas/RingMenuLander/BtnCrew1");
		Assert.Equal(UIButton.ButtonStates.Active, button.GetComponent<UIButton>().buttonState);
		PointerInput.Click(button);
		Assert.Equal(1500 - 200, Credits);
		Assert.True(UIManager.Instance.reinforcementActive);
		Engine.RunSeconds(29f);
		Assert.Equal(crew, Lander.currentCrewCount);
		Engine.RunSeconds(2f);
		Assert.Equal(crew + 1, Lander.currentCrewCount);
		Assert.False(UIManager.Instance.reinforcementActive);
	}

	[Fact]
	public void AnExtractorOnAResourceFieldAddsItsMassToTheCreditTick()
	{
		Started();
		Assert.Equal(1500, Credits);
		BuiltHub();
		Building extractor = Place(KeyCode.M, new Vector3(30f, 0f, 10f));
		Assert.True(extractor.isExtractor);
		Assert.Equal(new Vector3(28f, 0f, 8f), extractor.transform.position);
		Engine.RunSeconds(8.5f);
		SendCrewTo(extractor);
		Engine.RunSeconds(12f);
		Assert.True(extractor.isEnabled);
		Assert.Equal(5, ResourcesManager.Instance.prop.creditsProduction);
		int before = Credits;
		Engine.RunSeconds(2f);
		Assert.Equal(before + 10, Credits);

		GameObject showMass = GameObject.Find("Canvas/HUD/BtnShowAllMass");
		PointerInput.Enter(showMass);
		Assert.True(extractor.buildingHUD.showMassInfo);
		PointerInput.Exit(showMass);
		Assert.False(extractor.buildingHUD.showMassInfo);
	}

	[Fact]
	public void PointingAtAConstructionButtonPreviewsItsCostOnTheMassBar()
	{
		Started();
		Hub hub = BuiltHub();
		OpenRing(hub.building);
		var mass = UnityEngine.Object.FindObjectOfType<UIMassResourceLink>();
		GameObject button = GameObject.Find("Canvas/RingMenuHub/BtnROCKET_1");
		PointerInput.Enter(button);
		Assert.True(mass.subtractPanel.activeSelf);
		Assert.Equal("-" + DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ROCKET_1", "_BuildCosts"), mass.txtSubtractValue.text);
		PointerInput.Exit(button);
		Assert.False(mass.subtractPanel.activeSelf);
	}

	[Fact]
	public void WithoutTheCreditsAHotkeySelectsNothingAndTheTickStopsAtTheMassLimit()
	{
		Started();
		ResourcesManager.Instance.prop.credits = 149;
		Point(new Vector3(21f, 0f, 9f));
		Input.SimulateKeyDown(KeyCode.H);
		Engine.RunFrames(3);
		Assert.False(Build.buildMode);

		ResourcesManager.Instance.prop.credits = ResourcesManager.Instance.maxCreditLevel - 10;
		ResourcesManager.Instance.prop.creditsProduction = 50;
		Engine.RunSeconds(1.1f);
		Assert.Equal(ResourcesManager.Instance.maxCreditLevel, Credits);
		ResourcesManager.Instance.prop.creditsProduction = 0;
		ResourcesManager.Instance.prop.creditsConsumption = 20000;
		Engine.RunSeconds(1.1f);
		Assert.Equal(0, Credits);
	}
}
