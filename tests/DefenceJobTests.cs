// Job 16 (defence) beyond the machine gun's own fire: the drone tower's mines special upgrade, a turret taken over in FPS mode.
using System;
using System.IO;
using System.Linq;
using Commands;
using UnityEngine;
using UnityEngine.EventSystems;
using Events;
using Xunit;
using static CombatJobTests;

public class DefenceJobTests
{
	public DefenceJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-defence-tests"));
		Engine.Reset();
		Scenes.Register();
		// The landing must come within 40 s of the start, however long StartLevel took: 3 s there
		// leave 37.
		float start = Time.time;
		CombatJobTests.StartLevel();
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(40f - (Time.time - start)));
	}

	// A button of a building's ring, opened by a click on the building.
	static void RingButton(Building b, string button)
	{
		// The current level's model is clicked, as each level has its own.
		Point(b.levels[b.currentLevel].go[0].GetComponent<Collider>().bounds.center);
		Click();
		Engine.RunSeconds(0.5f);
		PointerInput.Click(GameObject.Find("Canvas/RingMenuDefence/" + button));
	}

	// A manned machine gun upgraded twice from its ring, then given its minigun and repair drone there: the minigun on its head
	// shoots the enemies in its range, the drone mends the damage at the repair's price.
	[Fact]
	public void AMachineGunsMinigunAndRepairDroneFromItsRingShootAndMend()
	{
		// Every technology researched, so the ring offers upgrades and specials.
		foreach (var tech in TechManager2.Instance.techslots.SelectMany(t => t.technologies)) tech.isResearched = true; // as the techcenter's research leaves them
		(UplinkManager.Instance.uplinkReady, UplinkManager.Instance.readyForResearch) = (true, true); // as a manned uplink leaves it
		ResourcesManager.Instance.prop.credits = 5000;
		Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Building gun = Place(KeyCode.Alpha1, new Vector3(29f, 0f, 15f));
		Input.SimulateKeyDown(KeyCode.F);
		Engine.RunFrames(3);
		Point(gun.prop.centerObject.transform.position + Vector3.up);
		Click();
		// The crew tool off, so later clicks open the ring.
		Input.SimulateKeyDown(KeyCode.F);
		Engine.RunSeconds(10f);
		// Levels 2 and 3 read MACHINEGUN_2 and _3; currentLevel counts from 0, so it reads 2 after
		// both.
		for (int level = 2; level <= 3; level++)
		{
			RingButton(gun, "btnUpgrade");
			Engine.RunSeconds(DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MACHINEGUN_" + level, "_BuildTime") + 1f);
		}
		Assert.Equal(2, gun.currentLevel);
		RingButton(gun, "btnSpecialUpgrade");
		Engine.RunSeconds(DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_BuildTime") + 1f);
		Assert.True(gun.isMinigunInstalled);
		RingButton(gun, "btnRepairDrone");
		Assert.True(gun.isRepairDoneActive);
		float full = gun.GetOriginalFloat("_Health");
		// 50 damage for the drone to mend; it must be back to full by the end.
		gun.SetFloat("_Health", full - 50f);
		int killed = 0;
		EventManager.EventDelegate<KilledEvent> onKilled = e => killed += e.id == "CRAWLER" ? 1 : 0;
		EventManager.instance.AddListener(onKilled);
		WaveManager.Instance.SpawnEarly(1);
		Engine.RunSeconds(25f);
		EventManager.instance.RemoveListener(onKilled);
		Assert.Equal(3, killed); // the group called early
		Assert.Equal(full, gun.GetFloat("_Health"));
	}

	[Fact]
	public void MinesLaidByTheDroneTowersUpgradeBlowUpAnEnemyWalkingOverThem()
	{
		// the drone tower researched, as the techcenter's research leaves it
		TechManager2.Instance.techslots.SelectMany(t => t.technologies).First(t => t.id == "DRONES_1").isResearched = true;
		Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Building tower = Place(KeyCode.G, new Vector3(27f, 0f, 5f)); // unmanned: its flamethrower stays cold, the mines work alone
		UnityEngine.Random.InitState(15); // the mine field's layout (and the crawlers' walk) the same on every run
		// Run straight through the command manager instead of the ring.
		CommandManager.Instance.Execute(CommandManager.Instance.cmdInstallSpecialUpgrades, new Command.CommandParams(tower, "drones", 0, false));
		Engine.RunSeconds(DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINES", "_BuildTime") + 1f);
		Assert.True(tower.isMinesInstalled);
		Assert.True(tower.GetComponent<MinesSpawning>().totalCount > 5);
		var hits = new System.Collections.Generic.List<HitEvent>();
		EventManager.EventDelegate<HitEvent> onHit = e => { if (e.senderID == HitEvent.SenderID.mines) hits.Add(e); };
		EventManager.instance.AddListener(onHit);
		WaveManager.Instance.SpawnEarly(1);
		Engine.RunSeconds(25f);
		EventManager.instance.RemoveListener(onHit);
		Assert.NotEmpty(hits);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<AgentBehaviour.Agent>(), a => a.dataID == "CRAWLER" && a.tag == "deactive"); // a mine kills a crawler
	}
	// The defence ring's "hell yeah" button (the HELLYEAH perk chosen for the mission) puts the player into a machine gun (unmanned here, so only the
	// player shoots): the mouse turns the view, holding the button shoots what is under the crosshair (twice the turret's strength); Escape leaves.
	[Fact]
	public void ATurretTakenOverInFPSModeShootsTheEnemyUnderTheCrosshair()
	{
		// The perk is on before the gun is placed, so its ring shows the button.
		DBSystemManager.Instance.SetFloatValue(PerksManager.Instance.dbSystemID, "HELLYEAH", "_Active", 1f);
		Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Building gun = Place(KeyCode.Alpha1, new Vector3(29f, 0f, 15f));
		for (int i = 0; i < 2; i++) { Input.SimulateKeyDown(KeyCode.F); Engine.RunFrames(3); } // the crew tool ends the build mode, then itself
		// Called before the takeover so crawlers are coming while the player aims.
		WaveManager.Instance.SpawnEarly(1);
		Point(gun.levels[0].go[0].GetComponent<Collider>().bounds.center);
		Click();
		Engine.RunSeconds(0.5f);
		GameObject hellYeah = UIManager.Instance.ringMenuDefence.hellYeah;
		Assert.True(hellYeah.activeInHierarchy);
		PointerInput.Click(hellYeah);
		Engine.RunSeconds(1f);
		FPSController fps = UnityEngine.Object.FindObjectOfType<FPSController>();
		Assert.True(UIManager.Instance.FPSMode);
		Assert.False(UIManager.Instance.mainCanvas.enabled);
		AgentBehaviour.Agent target = null;
		for (float end = Time.time + 30f; Time.time < end && (target == null || target.tag != "deactive"); Engine.RunFrames(2))
		{
			// The first crawler found stays the target until it dies.
			target ??= UnityEngine.Object.FindObjectsOfType<AgentBehaviour.Agent>().FirstOrDefault(a => a.dataID == "CRAWLER" && a.gameObject.activeInHierarchy);
			if (target == null) { Engine.Frame(); continue; }
			Transform view = fps.fpsCamera.transform;
			Vector3 to = (target.GetComponent<Collider>().bounds.center - view.position).normalized;
			// Yaw is folded into -180..180: target 350°, view 10° give (340 + 540) % 360 - 180 =
			// -20.
			float yaw = ((float)(Math.Atan2(to.x, to.z) * 180 / Math.PI) - view.eulerAngles.y + 540f) % 360f - 180f, pitch = (float)((Math.Asin(to.y) - Math.Asin(view.forward.y)) * 180 / Math.PI);
			// Each axis is divided by its sensitivity so that axis × sensitivity equals the angle.
			Input.SimulateAxis("Mouse X", yaw / fps.sensitivityX);
			Input.SimulateAxis("Mouse Y", pitch / fps.sensitivityY);
			Engine.Frame();
			// Fired after the turning frame, so the shot leaves along the corrected view.
			Input.SimulateMouse(Input.mousePosition, 0);
		}
		Assert.Equal("deactive", target.tag);
		Input.SimulateKeyDown(KeyCode.Escape);
		Engine.RunSeconds(1f);
		Assert.False(UIManager.Instance.FPSMode);
	}
}
