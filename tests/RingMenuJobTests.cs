// Job 11 (ring menu on a building) in a mission: a machine gun built from a hub, its ring menu opened by a click on it,
// then its upgrade, sell and repair buttons clicked as the player clicks them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RingMenuJobTests : IDisposable
{
	public RingMenuJobTests()
	{
		// The persistent folder is set before the reset, so the game started by the reset keeps
		// its saves in this temp folder.
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-ring-tests"));
		Engine.Reset();
		Scenes.Register();
		_ = DBSystemManager.Instance;
	}

	/// <summary>
	/// Time.timeScale is global and outlives the test, so a test left paused or sped up would slow
	/// or stop the next one.
	/// </summary>
	public void Dispose() { Time.timeScale = 1f; }

	static int Credits { get { return ResourcesManager.Instance.prop.credits; } set { ResourcesManager.Instance.prop.credits = value; } }
	static float Data(string id, string key) { return DBSystemManager.Instance.ReturnFloatValue("DBDefence", id, key); }
	static GameObject Button(string name) { return GameObject.Find("Canvas/RingMenuDefence/" + name); }

	/// <summary>
	/// Points at the spot, enters build mode by the building's hotkey, then clicks there to place
	/// it. The frames between let each step take effect before the next input.
	/// </summary>
	static void Place(KeyCode key, Vector3 at)
	{
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(at));
		Input.SimulateKeyDown(key);
		Engine.RunFrames(6);
		Input.SimulateMouse(Input.mousePosition, 0);
		Engine.RunFrames(3);
	}

	// The first level started, a hub and a machine gun built (the crew tool, F, ends the build mode) and the gun's ring menu open.
	static Building OpenGun()
	{
		Engine.LoadScene("Init");
		LevelName.Instance.dlcName = "Campaign";
		Engine.RunSeconds(11f);
		Place(KeyCode.H, new Vector3(21f, 0f, 9f));
		Engine.RunSeconds(5.5f);
		Place(KeyCode.Alpha1, new Vector3(29f, 0f, 15f));
		for (int i = 0; i < 2; i++) { Input.SimulateKeyDown(KeyCode.F); Engine.RunFrames(3); }
		Engine.RunSeconds(8f);
		// The gun was built after the hub, so it is the last entry in the build list.
		Building gun = BuildManager.Instance.buildedBuildings.Last().building;
		// The click goes to the centre of the first level's collider, where the pointer events of
		// the building sit.
		Input.SimulateMouse(Camera.main.WorldToScreenPoint(gun.levels[0].go[0].GetComponent<Collider>().bounds.center), 0); // the player clicks the gun
		Engine.RunSeconds(0.5f);
		Assert.True(UIManager.Instance.ringMenuDefence.isOpen);
		return gun;
	}

	[Fact]
	public void TheUpgradeButtonChargesTheNextLevelsCostAndRaisesTheTurretsLevel()
	{
		Building gun = OpenGun();
		Assert.True(gun.isBuilded && gun.currentLevel == 0);
		Assert.Null(UIManager.Instance.ringMenuDefence.btnShield); // a turret's ring has no shield button
		Assert.Equal(UIButton.ButtonStates.Active, Button("btnUpgrade").GetComponent<UIButton>().buttonState);
		int before = Credits;
		PointerInput.Click(Button("btnUpgrade"));
		// The upgrade is charged when clicked, at the next level's (MACHINEGUN_2) upgrade cost,
		// not when it completes.
		Assert.Equal(before - (int)Data("MACHINEGUN_2", "_UpgradeCosts"), Credits);
		Assert.True(gun.isUpgrading);
		// Runs half a second past level 2's build time. The ring menu is closed by the time the
		// upgrade ends.
		Engine.RunSeconds(Data("MACHINEGUN_2", "_BuildTime") + 0.5f);
		Assert.False(UIManager.Instance.ringMenuDefence.isOpen);
		Assert.Equal(1, gun.currentLevel);
		Assert.False(gun.isUpgrading);
	}

	[Fact]
	public void ADamagedTurretShowsRepairAndSellsAfterConfirmationForItsHealthShareOfEightyPercentOfItsCost()
	{
		Building gun = OpenGun();
		// Halving the health makes the repair button appear and sets the health share used in the
		// sale price below.
		gun.SetFloat("_Health", gun.GetOriginalFloat("_Health") / 2);
		Engine.RunFrames(10);
		Assert.True(Button("btnRepair").activeSelf);
		PointerInput.Click(Button("btnSell"));
		Assert.True(Button("SellConfirmation").activeSelf);
		int before = Credits;
		PointerInput.Click(Button("SellConfirmation"));
		// The refund is 80% of level 1's build cost, scaled by the health share and truncated by
		// the int cast. For example, a cost of 150 at half health gives 150 / 2 * 0.8 = 60
		// credits.
		Assert.Equal(before + (int)(Data("MACHINEGUN_1", "_BuildCosts") / 2 * 0.8f), Credits);
		Assert.True(gun.isSelling);
	}

	[Fact]
	public void OneCreditShortTheUpgradeButtonIsDeactiveAndAClickLeavesTheTurret()
	{
		Building gun = OpenGun();
		// One credit short of level 2's upgrade cost.
		Credits = (int)Data("MACHINEGUN_2", "_UpgradeCosts") - 1;
		Engine.RunFrames(10);
		Assert.Equal(UIButton.ButtonStates.Deactive, Button("btnUpgrade").GetComponent<UIButton>().buttonState);
		PointerInput.Click(Button("btnUpgrade"));
		Engine.RunFrames(3);
		// A click on the deactivated button charges nothing.
		Assert.Equal((int)Data("MACHINEGUN_2", "_UpgradeCosts") - 1, Credits);
		Assert.False(gun.isUpgrading);
		Assert.Equal(0, gun.currentLevel);
	}
}
