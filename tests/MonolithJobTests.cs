// Job 21 in the mission scene: losing the level's monolith; installing collected monoliths in the final mission's slot.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Events;
using Xunit;

public class MonolithJobTests
{
	public MonolithJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-monolith-tests"));
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		Scenes.Register();
		Engine.LoadScene(1); // the menu, with a profile that has collected level 02's monolith
		Engine.RunSeconds(1f);
		ProfileManager.Instance.CreateNewProfile("ARES");
		ProfileManager.Instance.GetCurrentProfile().levelProgress[1].monolithOK = true;
	}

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
	public void TheCrewToolOnTheFinalMissionsSlotOpensItsRingWhoseInstallButtonSendsACrewMemberToInstallACollectedMonolith()
	{
		CombatJobTests.StartLevel("THERISING");
		Assert.True(Until<LanderLandedEvent>(30f));
		MonolithSlotPointerEvents slot = UnityEngine.Object.FindObjectOfType<MonolithSlotPointerEvents>();
		Mission20Debug mission = slot.missionManager;
		Assert.Equal((1, 1), (mission.collectedMonoliths, mission.monolithLeft));
		Input.SimulateKeyDown(KeyCode.F); // the crew tool, then a click on the slot
		Engine.RunFrames(3);
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(slot.GetComponent<Collider>().bounds.center), 0);
		Engine.RunFrames(20);
		var buttons = UnityEngine.Object.FindObjectsOfType<MonolithSlotInstall>();
		Assert.Equal(UIButton.ButtonStates.Deactive, buttons.First(b => b.type == MonolithSlotPointerEvents.InstalledMonolith.both).button.buttonState);
		PointerInput.Click(buttons.First(b => b.type == MonolithSlotPointerEvents.InstalledMonolith.left).gameObject);
		Assert.Equal((2, 0), (mission.installedMonoliths, mission.monolithLeft));
		Assert.True(Until<InstallMonolithEvent>(30f));
		Assert.True(Until<Mission20MonolithInstalledEvent>(slot.installCountdown + 2f));
		Assert.True(slot.leftMonolith.activeSelf);
		Assert.Equal((MonolithSlotPointerEvents.InstalledMonolith.left, 2), (slot.installedMonolith, mission.finalInstalledMonoliths));
	}
}
