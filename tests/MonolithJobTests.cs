// Job 21 in the mission scene: losing the level's monolith; installing the 19 collected monoliths in the final mission's slots, which wins it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Events;
using Xunit;

public class MonolithJobTests : IDisposable
{
	public MonolithJobTests()
	{
		// The class has its own temp folder, apart from the mission tests' folder.
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-monolith-tests"));
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		Scenes.Register();
		Engine.LoadScene(1); // the menu, with a profile that has collected level 02's monolith
		Engine.RunSeconds(1f);
		ProfileManager.Instance.CreateNewProfile("ARES");
		// Index 1 is level 02.
		ProfileManager.Instance.GetCurrentProfile().levelProgress[1].monolithOK = true;
	}

	/// <summary>
	/// These flags are static and the Mission-20 test sets them, so they are cleared after every
	/// test.
	/// </summary>
	public void Dispose() { CommandLineReader.DevMode = DebugManager.isDebugModeEnabled = false; }

	/// <summary>
	/// This forwards to the shared helper so the calls below stay short.
	/// </summary>
	static bool Until<T>(float seconds) where T : GameEvent { return CombatJobTests.Until<T>(seconds); }

	[Fact]
	public void EnemyHitsThatEmptyTheMonolithsHealthLoseIt()
	{
		CombatJobTests.StartLevel();
		Assert.True(Until<LanderLandedEvent>(30f));
		Assert.Null(UnityEngine.Object.FindObjectOfType<MonolithSlotPointerEvents>()); // the slot is the final mission's only
		Monolith monolith = UnityEngine.Object.FindObjectOfType<Monolith>();
		bool lost = false;
		EventManager.instance.AddListener<MonolithLostEvent>(e => lost = true);
		float health = monolith.monolithHit.health;
		// The first half of the health is not enough. The monolith is lost only once the second
		// half empties it.
		monolith.monolithHit.Hit(health / 2f, null, null);
		Assert.Equal(health / 2f, monolith.monolithHit.health);
		Assert.False(lost);
		Engine.RunFrames(3);
		monolith.monolithHit.Hit(health / 2f, null, null);
		Engine.RunFrames(3);
		Assert.True(lost);
		Assert.False(monolith.monolithGo.activeSelf);
		Assert.False(monolith.monolithHit.mCollider.enabled);
		Assert.False(LevelManager.Instance.monolithOK);
	}

	[Fact]
	public void TheCrewToolInstallsAllNineteenCollectedMonolithsInTheFinalMissionsSlotsAndTheMissionIsWonWithItsOutro()
	{
		MissionJobTests.Briefing("THERISING", 19); // missions 1-19 won with their monoliths, the final one started from the map
		Input.SimulateKeyDown(KeyCode.Space);
		Assert.True(Until<LanderLandedEvent>(30f));
		bool achievement = false;
		EventManager.EventDelegate<AchievementEvent> unlocked = e => achievement |= e.ID == "ACH_ALLMONOLITHSINSTALLED";
		EventManager.instance.AddListener(unlocked);
		// Shorter names come first and then the order of the text, which puts a numbered name 9
		// before 10.
		var slots = UnityEngine.Object.FindObjectsOfType<MonolithSlotPointerEvents>().OrderBy(s => s.name.Length).ThenBy(s => s.name).ToList();
		Mission20Debug mission = slots[0].missionManager;
		// There are 10 slots with room for two monoliths each, and 19 monoliths to install.
		Assert.Equal((10, 19), (slots.Count, mission.monolithLeft));
		foreach (MonolithSlotPointerEvents slot in slots) // the crew tool, a click on the slot, then its ring's install button
		{
			Input.SimulateKeyDown(KeyCode.F);
			Engine.RunFrames(3);
			// The pointer is moved over the slot's collider in screen space, and the ring then
			// opens over 20 frames.
			Input.SimulateMouse(Camera.main.WorldToScreenPoint(slot.GetComponent<Collider>().bounds.center), 0);
			Engine.RunFrames(20);
			// A slot with its right side taken gets the left one. Any other slot gets both.
			var side = slot.installedMonolith == MonolithSlotPointerEvents.InstalledMonolith.right ? MonolithSlotPointerEvents.InstalledMonolith.left : MonolithSlotPointerEvents.InstalledMonolith.both;
			PointerInput.Click(UnityEngine.Object.FindObjectsOfType<MonolithSlotInstall>().First(b => b.monolithSlot == slot && b.type == side).gameObject);
			Engine.RunSeconds(1f); // its ring closes
		}
		Assert.Equal(0, mission.monolithLeft);
		Assert.True(Until<EnableOutroEvent>(60f));
		EventManager.instance.RemoveListener(unlocked);
		// 19 collected monoliths are installed, and the mission counts 20 in its slots.
		Assert.Equal(20, mission.finalInstalledMonoliths);
		Assert.True(achievement && LevelManager.Instance.monolithOK);
		Assert.Equal(I2.Loc.LocalizationManager.GetTranslation("THERISING/OUTRO"), GameObject.Find("EndCanvas/EndScreen/MissionPanel").GetComponentInChildren<UnityEngine.UI.Text>().text);
	}

	// Started with -devmode: F11 shows the Mission-20 tool, whose Level1 sets the platform's mass, raises the base (terrain, lander, a hub
	// built before) to the first platform in 15 s, where a hub can be built, and starts the platform's waves there; its walkers walk at the
	// base's height.
	[Fact]
	public void TheMissionTwentyToolRaisesTheBaseToAPlatformWhereItsWavesWalk()
	{
		CommandLineReader.DevMode = true;
		MissionJobTests.Briefing("THERISING", 19);
		Input.SimulateKeyDown(KeyCode.Space);
		Assert.True(Until<LanderLandedEvent>(30f));
		var errors = CombatJobTests.Errors();
		// This hub is built before the rise, so it shows that buildings rise with the base.
		Building hub = CombatJobTests.Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Input.SimulateKeyDown(KeyCode.F11);
		Engine.RunFrames(2);
		GUI.PressButton("Level1");
		// 15 s for the rise and 2 s of margin.
		Engine.RunSeconds(17f);
		Assert.Equal(3000, ResourcesManager.Instance.prop.credits);
		Terrain terrain = UnityEngine.Object.FindObjectOfType<Terrain>();
		// The terrain, the lander and the earlier hub all stand at the platform's height of 27.
		Assert.Equal((27f, 27f, 27f), (terrain.transform.position.y, BuildManager.Instance.landerBuildingInfo.building.transform.position.y, hub.transform.position.y));
		for (int i = 0; i < 10; i++) { Input.SimulateAxis("Mouse ScrollWheel", -1f); Engine.RunFrames(5); } // zoomed out, the raised base is in view
		Building raised = CombatJobTests.Place(KeyCode.H, new Vector3(-15f, 27f, -15f)); // built on the raised base's build grid
		// The lander, the earlier hub and the new hub make 3.
		Assert.Equal((3, 27f), (BuildManager.Instance.buildedBuildings.Count, raised.transform.position.y));
		Engine.RunSeconds(30f); // the platform's first group
		var walkers = CombatJobTests.Enemies();
		Assert.NotEmpty(walkers);
		// The walkers walk on the raised base, between 27 and 28.
		Assert.All(walkers, a => Assert.InRange(a.transform.position.y, 27f, 28f));
		Assert.Empty(errors);
	}
}
