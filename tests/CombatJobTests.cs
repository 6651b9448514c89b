// Jobs 14-17, 19 and 21 in the mission scene: waves, enemies, defence, building damage, superweapons, monoliths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AgentBehaviour;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using Events;
using Xunit;

/// <summary>
/// Each test plays campaign level BORDERZONE from a fresh start: the constructor resets the engine,
/// registers the scenes and runs the level scene until OnGameInitSetupReady is raised. Most tests
/// then wait up to 30 seconds for LanderLandedEvent before acting. They act through simulated mouse
/// and keys, pointer clicks on named objects and HitEvents raised on EventManager. Results are read
/// from the managers' state and from events caught by listeners, which are removed again before the
/// asserts. The helpers are internal and static, so other test classes in the assembly can call
/// them.
/// </summary>
public class CombatJobTests
{
	// Campaign level 01 started as the mission select leaves it: the chosen level kept, the level scene "Init" loaded; its loader brings
	// in the mission scene, the environment and the grid, then raises OnGameInitSetupReady.
	public CombatJobTests()
	{
		// A temp folder of its own keeps this class's saved data apart from the other test
		// classes'.
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-combat-tests"));
		Engine.Reset();
		Scenes.Register();
		StartLevel();
	}

	// Loads the level scene for the kept campaign level and runs until its set-up is ready (the mission's id, its data level 01's).
	internal static void StartLevel(string id = "BORDERZONE")
	{
		LevelName level = LevelName.Instance; // the menu's, else a new one
		// Unity keeps only root objects with DontDestroyOnLoad, so only a parentless LevelName is
		// kept; that lets the chosen level outlive the "Init" load.
		if (level.transform.parent == null) UnityEngine.Object.DontDestroyOnLoad(level.gameObject);
		(level.dlcName, level.levelID) = ("Campaign", id);
		Engine.LoadScene("Init");
		// The result is not checked here; a set-up slower than 5 seconds of game time shows up in
		// the test's own asserts.
		Until<OnGameInitSetupReady>(5f);
	}

	// Runs the game until an event of the type is raised (at most the given seconds); true when it was.
	internal static bool Until<T>(float seconds) where T : GameEvent
	{
		bool raised = false;
		// The lambda captures the local flag, so a raise during any frame below ends the loop.
		EventManager.EventDelegate<T> on = e => raised = true;
		EventManager.instance.AddListener(on);
		// One engine frame at a time until the event is seen or game time passes the end. Example:
		// called at time 12 with 30 seconds, it stops at time 42 at the latest and returns false.
		for (float end = Time.time + seconds; !raised && Time.time < end; ) Engine.Frame();
		// Removing the listener keeps a later raise from reaching a flag nobody reads.
		EventManager.instance.RemoveListener(on);
		return raised;
	}

	// What the game logs as an error or exception from now on.
	internal static List<string> Errors()
	{
		var errors = new List<string>();
		// Only errors and exceptions are gathered, not warnings. The handler stays subscribed
		// after this returns, so tests call this before the action and check the list after it.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };
		return errors;
	}

	/// <summary>
	/// Only active agents count: a killed enemy is still listed while it dies and drops out once
	/// its object is deactivated.
	/// </summary>
	internal static List<Agent> Enemies() { return UnityEngine.Object.FindObjectsOfType<Agent>().Where(a => a.gameObject.activeInHierarchy).ToList(); }

	[Fact]
	public void LevelWavesSpawnAlongTheirPathsAndAGroupCanBeCalledEarly()
	{
		WaveManager waves = WaveManager.Instance;
		Assert.Equal(2, waves.waves.spawners.Count);
		Assert.Equal(25, waves.maxEnemies);
		// The wave counter's text ends in the group total.
		Assert.EndsWith("/5</color>", UnityEngine.Object.FindObjectOfType<UIWaveCounter>().txtWave.text); // five groups
		Assert.True(Until<LanderLandedEvent>(30f));
		Engine.RunSeconds(8f);
		// No group has come out in the first 8 seconds after landing.
		Assert.Empty(Enemies());
		int credits = ResourcesManager.Instance.prop.credits;
		GameObject call = waves.spawnerPool.spawners[0].spawnIndicator.uiIndicator.spawnButton;
		Assert.True(call.activeInHierarchy);
		// The countdown is cut to whole seconds. Example: countdown 12.7 and next delay 3 give
		// left 12, so the next delay must read 15 after the call.
		int left = (int)waves.waves.spawners[0].countdown, next = waves.waves.spawners[0].groups[1].enemySlots[0].timeDelay;
		PointerInput.Click(call);
		Assert.Equal(next + left, waves.waves.spawners[0].groups[1].enemySlots[0].timeDelay); // the time saved moves to the next group
		Engine.RunFrames(5);
		List<Agent> spawned = Enemies();
		Assert.Equal(3, spawned.Count);
		Assert.All(spawned, a => Assert.Equal("CRIPPLE", a.dataID));
		// Calling a group early pays credits.
		Assert.True(ResourcesManager.Instance.prop.credits > credits);
		Vector3 start = spawned[0].transform.position;
		// The group appears within 4 units of the north spawn point and walks south along three
		// waypoints.
		Assert.True((start - new Vector3(0, 1, 70)).magnitude < 4f);
		Assert.Equal(3, spawned[0].agentPath.waypoints.Count);
		Engine.RunSeconds(5f);
		Assert.True(spawned[0].transform.position.z < start.z - 5f);
	}

	[Fact]
	public void EnemiesWalkToTheBaseAttackItAndPayTheirBountyWhenKilled()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		float full = lander.GetFloat("_Health");
		Engine.RunSeconds(8f);
		WaveManager.Instance.SpawnEarly(1);
		Engine.RunSeconds(25f);
		List<Agent> crawlers = Enemies().Where(a => a.dataID == "CRAWLER").ToList();
		Assert.Equal(3, crawlers.Count);
		Assert.All(crawlers, a => Assert.Equal(AgentFSM.AgentStates.Attack, a.GetComponent<AgentFSM>().currentState));
		// All three crawlers stand near the lander, between x 0 and 8, attacking it.
		Assert.All(crawlers, a => Assert.InRange(a.transform.position.x, 0f, 8f));
		Assert.True(lander.GetFloat("_Health") < full);

		Agent dead = crawlers[0];
		int credits = ResourcesManager.Instance.prop.credits, left = WaveManager.Instance.maxEnemies;
		// A hit of 1000 is well past a crawler's health and kills it at once.
		dead.agentHit.Hit(1000f, 0f, null, HitEvent.SenderID.machinegun);
		// The kill pays exactly the unit's _MassGift from the DBUnits table.
		Assert.Equal(credits + (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CRAWLER", "_MassGift"), ResourcesManager.Instance.prop.credits);
		// maxEnemies counts the enemies still to be killed and drops by one per kill.
		Assert.Equal(left - 1, WaveManager.Instance.maxEnemies);
		Assert.Equal("deactive", dead.tag);
		Assert.False(dead.collider.enabled);
		// The body stays until it is deactivated within 16 seconds, and its temp health record
		// then reads 0.
		Engine.RunSeconds(16f);
		Assert.False(dead.gameObject.activeSelf);
		Assert.Equal(0f, DBSystemManager.Instance.ReturnFloatValue("DBBuildingsTemp", dead.instanceIDSTRING, "_Health"));
	}

	/// <summary>
	/// Moves the mouse with no button pressed; Click then presses the left button where the mouse
	/// already is.
	/// </summary>
	internal static void Point(Vector3 at) { Input.SimulateMouse(Camera.main.WorldToScreenPoint(at)); }
	internal static void Click() { Input.SimulateMouse(Input.mousePosition, 0); Engine.RunFrames(3); }

	// A building chosen by its hotkey and placed by a click; the construction finished.
	internal static Building Place(KeyCode key, Vector3 at)
	{
		// The mouse is placed before the hotkey, so the building cursor starts at the target.
		Point(at);
		Input.SimulateKeyDown(key);
		Engine.RunFrames(6);
		Click();
		// The newest entry of buildedBuildings is taken as the building just placed.
		Building b = BuildManager.Instance.buildedBuildings.Last().building;
		// Half a second beyond the building's own build time lets the construction finish.
		Engine.RunSeconds(b.GetOriginalFloat("_BuildTime") + 0.5f);
		return b;
	}

	// A building beside the east path, powered by a hub and manned by a crew member sent from the lander with the crew tool.
	internal static Building Manned(KeyCode key)
	{
		// The hub placed first powers the building set beside it.
		Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Building b = Place(key, new Vector3(29f, 0f, 15f));
		// F turns on the crew tool and it stays on after this returns; the armory test presses F
		// again to turn it off.
		Input.SimulateKeyDown(KeyCode.F);
		Engine.RunFrames(3);
		Point(b.prop.centerObject.transform.position + Vector3.up);
		Click();
		// Ten seconds let the crew member walk from the lander to the building.
		Engine.RunSeconds(10f);
		return b;
	}

	[Fact]
	public void AMannedMachineGunShootsTheEnemiesInItsRange()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Building gun = Manned(KeyCode.Alpha1);
		Assert.True(gun.isEnabled);
		RankingSystem ranks = gun.rankingSystem;
		ranks.rankingData[0].rankPoints = ranks.upgradePoints * ranks.buildingMultiplier - 10; // a crew two kills short of its first rank
		int killed = 0, upgraded = 0;
		var logged = Errors();
		var achievements = new List<string>();
		EventManager.EventDelegate<KilledEvent> onKilled = e => killed++;
		EventManager.EventDelegate<CrewUpgradeEvent> onUpgrade = e => upgraded++;
		EventManager.EventDelegate<AchievementEvent> onAchievement = e => achievements.Add(e.ID);
		EventManager.instance.AddListener(onKilled);
		EventManager.instance.AddListener(onUpgrade);
		EventManager.instance.AddListener(onAchievement);
		WaveManager.Instance.SpawnEarly(1);
		Engine.RunSeconds(25f);
		EventManager.instance.RemoveListener(onKilled);
		EventManager.instance.RemoveListener(onUpgrade);
		EventManager.instance.RemoveListener(onAchievement);
		// The three crawlers of group 1 must all die to this gun alone.
		Assert.Equal(3, killed);
		Assert.All(Enemies().Where(a => a.dataID == "CRAWLER"), a => Assert.Equal("deactive", a.tag));
		// The two kills lift the crew to rank 1, and exactly one upgrade event is raised.
		Assert.Equal((1, 1), (ranks.rankingData[0].currentRank, upgraded));
		Assert.True(gun.transform.Find("Booster(Clone)").gameObject.activeInHierarchy);
		Assert.Contains("ACH_FIRSTCREWUPGRADE", achievements); // the achievement manager unlocks it (MiscJobTests)
		Assert.Empty(logged);
	}

	[Fact]
	public void TheLanderFallingUnderEnemyHitsEndsTheMissionInDefeat()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		var over = new List<GameOverEvent>();
		var destroyed = new List<BuildingDestroyedEvent>();
		EventManager.EventDelegate<GameOverEvent> onOver = e => over.Add(e);
		EventManager.EventDelegate<BuildingDestroyedEvent> onDestroyed = e => destroyed.Add(e);
		EventManager.instance.AddListener(onOver);
		EventManager.instance.AddListener(onDestroyed);
		float full = lander.GetOriginalFloat("_Health");
		// A quarter of full health as damage leaves the lander at 75 percent: 100 - 25.
		EventManager.instance.Raise(new HitEvent(full / 4f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy));
		Assert.Equal(75, LevelManager.Instance.landerHealth);
		Assert.True(UIManager.Instance.underAttackWindow.gameObject.activeSelf);
		Engine.RunSeconds(1f);
		// At most three more quarters, four in all, stopping at the first GameOverEvent.
		for (int i = 0; i < 3 && over.Count == 0; i++) EventManager.instance.Raise(new HitEvent(full / 4f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy));
		EventManager.instance.RemoveListener(onOver);
		EventManager.instance.RemoveListener(onDestroyed);
		Assert.True(over.Single().defeat);
		Assert.Equal(lander.instanceIDINT, destroyed.Single().id);
		// One frame lets the destruction take effect before the Unity null check.
		Engine.Frame();
		Assert.True(lander == null);
	}

	[Fact]
	public void TheArmoryProducesAnAtomBombThatIsAimedAndKillsTheEnemiesAroundTheLander()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Building armory = Manned(KeyCode.Y);
		Assert.True(armory.isEnabled);
		Assert.Equal(armory, SuperweaponManager.Instance.superweaponBuilding);
		// After the nuke's production the credits read 500, so it costs 1500 of the 2000 set here.
		ResourcesManager.Instance.prop.credits = 2000;
		Input.SimulateKeyDown(KeyCode.F); // the crew tool off
		Engine.RunFrames(3);
		Point(armory.prop.centerObject.transform.position + Vector3.up);
		Click();
		Engine.RunSeconds(0.5f);
		GameObject produce = UIManager.Instance.ringMenuSuperweapon.btnNukeSuperweapon.gameObject;
		Assert.True(produce.activeInHierarchy);
		PointerInput.Click(produce);
		Assert.Equal(500, ResourcesManager.Instance.prop.credits);
		// Research may take up to 100 seconds of game time.
		Assert.True(Until<UnlockSpecialWeaponsEvent>(100f));
		Assert.True(SuperweaponManager.Instance.isResearched("ATOMBOMB"));
		GameObject button = GameObject.Find("SuperweaponPanel/superweaponPanel/BtnATOMBOMB");
		Assert.Equal(UIButton.ButtonStates.Active, button.GetComponent<UIButton>().buttonState);

		PointerInput.Click(button);
		Engine.Frame();
		GameObject cursor = BuildManager.Instance.cursor;
		Assert.NotNull(cursor.GetComponent<Atombomb>());
		// While the bomb is being aimed its HUD button is inactive.
		Assert.Equal(UIButton.ButtonStates.Deactive, button.GetComponent<UIButton>().buttonState);
		Point(new Vector3(0f, 0f, 6f));
		Engine.RunSeconds(0.5f);
		// Within half a second the cursor follows the mouse to the aim point.
		Assert.True((cursor.transform.position - new Vector3(0f, 0f, 6f)).magnitude < 0.5f);
		var hits = new List<HitEvent.SenderID>();
		EventManager.EventDelegate<HitEvent> onHit = e => hits.Add(e.senderID);
		EventManager.instance.AddListener(onHit);
		Click();
		// The click spends the research.
		Assert.False(SuperweaponManager.Instance.isResearched("ATOMBOMB"));
		// Stopping one second before the bomb's _BuildTime keeps the enemies near the impact
		// alive, so they can be listed and checked after it lands.
		Engine.RunSeconds(DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ATOMBOMB", "_BuildTime") - 1f); // the bomb is on its way
		List<Agent> near = Enemies().Where(a => a.tag != "deactive" && (a.transform.position - cursor.transform.position).magnitude < 15f).ToList();
		Assert.NotEmpty(near);
		Engine.RunSeconds(3f);
		EventManager.instance.RemoveListener(onHit);
		Assert.All(near, a => Assert.Equal("deactive", a.tag));
		Assert.Contains(HitEvent.SenderID.atombomb, hits);
		// The cursor object is destroyed along with the explosion.
		Assert.True(cursor == null);
	}

	[Fact]
	public void ACrewMemberSentToTheMonolithScansAndCollectsIt()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Monolith monolith = UnityEngine.Object.FindObjectOfType<Monolith>();
		Assert.Equal(DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "MONOLITH", "_Health"), monolith.monolithHit.health);
		Input.SimulateKeyDown(KeyCode.F);
		Engine.RunFrames(3);
		Point(monolith.transform.position + Vector3.up * 3f);
		Click();
		Assert.True(Until<AnalyzeMonolithEvent>(20f));
		// The scan may still be running or already under way when the event is seen.
		Assert.True(monolith.isAnalyzing || monolith.analyzeTime > 0f);
		// Collection waits up to the monolith's _ResearchTime plus one second.
		Assert.True(Until<MonolithCollectedEvent>(monolith.GetOriginalFloat("_ResearchTime") + 1f));
		Assert.True(LevelManager.Instance.monolithOK);
		Assert.False(monolith.monolithGo.activeSelf);
		Assert.False(monolith.monolithHit.mCollider.enabled);
	}

	[Fact]
	public void AShieldTakesTheHitsFirstAnElectroShieldFallsToTheTeslaAloneAndOnlyTheExcessReachesHealth()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Agent electro = PoolManager.Pools["Enemies"].Spawn(PoolManager.Pools["Enemies"].prefabs["ELECTRO"], new Vector3(-40f, 1f, -40f), Quaternion.identity).GetComponent<Agent>();
		float health = electro.agentHit.health, shield = electro.agentHit.shield;
		Assert.True(shield > 0f);
		electro.agentHit.Hit(shield / 2f, 0f, null, HitEvent.SenderID.machinegun);
		// Half the shield as machine-gun damage lowers only the shield and leaves health whole.
		Assert.Equal((shield / 2f, health), (electro.agentHit.shield, electro.agentHit.health));
		// The tesla's shield attack equals the full shield, more than the half left, so the shield
		// reaches 0 while the 1000 damage never touches health.
		electro.agentHit.Hit(1000f, shield, null, HitEvent.SenderID.tesla); // the tesla's shield attack breaks it, its strength is spent on it
		Assert.Equal((0f, health), (electro.agentHit.shield, electro.agentHit.health));
		electro.agentHit.Hit(10f, 0f, null, HitEvent.SenderID.machinegun);
		// With the shield down, damage reaches health in full.
		Assert.Equal(health - 10f, electro.agentHit.health);

		Agent walker = PoolManager.Pools["Enemies"].Spawn(PoolManager.Pools["Enemies"].prefabs["WALKER"], new Vector3(-45f, 1f, -40f), Quaternion.identity).GetComponent<Agent>();
		// Both the hit component and the stored _Shield value get the same 20-point shield.
		walker.agentHit.shield = walker.agentHit.maxShield = 20f;
		walker.SetFloat("_Shield", 20f);
		walker.agentHit.Hit(50f, 0f, null, HitEvent.SenderID.rocket); // breaks the shield; what exceeds its size hits the body
		// Of the 50 rocket damage, 20 breaks the shield and 30 reaches health.
		Assert.Equal(walker.GetOriginalFloat("_Health") - 30f, walker.agentHit.health);
	}

	// The bomber's jet pack carries it to the lander ahead of it, where it explodes; the shocker stops by a building in its shock range
	// for its shockwave, which shuts the building down.
	[Fact]
	public void ABomberFliesAtTheLanderAndExplodesAndAShockersShockwaveHitsTheBuildingsInItsRange()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		float full = lander.GetFloat("_Health");
		Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		// The hub and gun are placed but not manned.
		Building gun = Place(KeyCode.Alpha1, new Vector3(29f, 0f, 15f));
		var shocked = new List<int>();
		EventManager.EventDelegate<ShockwaveHitEvent> onShock = e => shocked.Add(e.colliderID);
		EventManager.instance.AddListener(onShock);
		SpawnPool pool = PoolManager.Pools["Enemies"];
		Transform bomber = pool.Spawn(pool.prefabs["BOMBER"], new Vector3(0f, 0f, -15f), Quaternion.identity);
		pool.Spawn(pool.prefabs["SHOCKER"], gun.prop.centerObject.transform.position + new Vector3(0f, 0f, 7f), Quaternion.identity);
		Engine.RunSeconds(10f); // the shockwave comes every _ShockInterval (5 s)
		EventManager.instance.RemoveListener(onShock);
		Assert.False(bomber.gameObject.activeSelf);
		// The lander loses exactly the bomber's _JetpackStrength.
		Assert.Equal(full - bomber.GetComponent<Agent>().GetOriginalFloat("_JetpackStrength"), lander.GetFloat("_Health"));
		// The gun's id is among the buildings hit by the shockwave.
		Assert.Contains(gun.instanceIDINT, shocked);
	}

	[Fact]
	public void KillingTheLastEnemyWinsTheMission()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		GameOverEvent over = null;
		EventManager.EventDelegate<GameOverEvent> onOver = e => over = e;
		EventManager.instance.AddListener(onOver);
		// The null removals leave one enemy counted. Example: 25 gives 24 removals.
		for (int left = WaveManager.Instance.maxEnemies; left > 1; left--) WaveManager.Instance.RemoveFromEnemyList(null);
		Engine.RunSeconds(5f);
		// No game over while one enemy remains.
		Assert.Null(over);
		WaveManager.Instance.RemoveFromEnemyList(null);
		Engine.RunSeconds(5f);
		EventManager.instance.RemoveListener(onOver);
		// The last removal raises a game over that is not a defeat.
		Assert.False(over.defeat);
	}

	// The lander's ring (a click on the lander) raises its shield for its price; the shield takes the hits until it falls.
	[Fact]
	public void TheLandersShieldFromItsRingTakesTheHitsUntilItFalls()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		// The shield's strength is the lander's original _ShieldHealth.
		float full = lander.GetFloat("_Health"), shield = lander.GetOriginalFloat("_ShieldHealth");
		ResourcesManager.Instance.prop.credits = 1000;
		Point(lander.levels[0].go[0].GetComponent<Collider>().bounds.center);
		Click();
		Engine.RunSeconds(0.5f);
		PointerInput.Click(UIManager.Instance.ringMenuLander.btnShield.gameObject);
		// Raising the shield costs its _ShieldCosts.
		Assert.Equal(1000 - (int)lander.GetFloat("_ShieldCosts"), ResourcesManager.Instance.prop.credits);
		Engine.RunSeconds(lander.GetFloat("_ShieldBuildTime") + 1f);
		Assert.True(lander.buildingHit.isShieldActive);
		EventManager.instance.Raise(new HitEvent(shield - 1f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy));
		// A hit one short of the shield's strength is taken by the shield alone.
		Assert.Equal(full, lander.GetFloat("_Health"));
		EventManager.instance.Raise(new HitEvent(1f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy));
		// One more point uses up the shield exactly, and it falls.
		Assert.False(lander.buildingHit.isShieldActive);
		EventManager.instance.Raise(new HitEvent(100f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy));
		// With no shield, the full 100 reaches health.
		Assert.Equal(full - 100f, lander.GetFloat("_Health"));
	}

	[Fact]
	public void TheShieldSuperweaponGuardsTheBuildingsInItsRangeForItsTime()
	{
		Assert.True(Until<LanderLandedEvent>(30f));
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		float full = lander.GetFloat("_Health");
		// The SHIELD prefab is instantiated as its HUD button does, and it follows the mouse until
		// a click places it.
		UnityEngine.Object.Instantiate(DBSystemManager.Instance.ReturnGameObjectFromPool("DBGameObjects", "SHIELD")); // as its HUD button takes it
		Point(lander.prop.centerObject.transform.position + new Vector3(5f, 0f, 0f));
		Engine.RunSeconds(0.5f);
		Click();
		// One second lets the placed shield rise before the lander is hit.
		Engine.RunSeconds(1f);
		EventManager.instance.Raise(new HitEvent(100f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy));
		Assert.Equal(full, lander.GetFloat("_Health"));
		// After the shield's _ActiveTime it no longer guards the lander, so the next hit reaches
		// health.
		Engine.RunSeconds(DBSystemManager.Instance.ReturnFloatValue("DBDefence", "SHIELD", "_ActiveTime"));
		EventManager.instance.Raise(new HitEvent(100f, 0f, lander.instanceIDINT, null, HitEvent.SenderID.enemy));
		Assert.Equal(full - 100f, lander.GetFloat("_Health"));
	}
}
