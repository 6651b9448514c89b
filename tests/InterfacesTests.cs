// The game's weapon and target interfaces at work: a tower's targeting through ITarget (job 16),
// a superweapon fired through ISpecialWeapon (job 19).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class InterfacesTests
{
	public InterfacesTests()
	{
		// Points the persistent folder at a temp directory before the reset. MenuJobTests finds
		// saved profiles under that variable's path.
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-tests"));
		Engine.Reset();
	}

	/// <summary>
	/// Each enemy sits at y 0 and z 1.5 on the Enemy layer, with a SphereCollider for physics
	/// queries, so only x sets how far it is from the turret at the origin. The tag lets a test
	/// mark an enemy as a priority target.
	/// </summary>
	static GameObject Enemy(string name, float x, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("Enemy");
		go.tag = tag;
		go.AddComponent<SphereCollider>();
		go.transform.position = new Vector3(x, 0f, 1.5f);
		return go;
	}

	[Fact]
	public void TurretTargetsAPriorityTagElseTheNearestEnemyBetweenMinAndMaxRange()
	{
		ITarget targeting = new GameObject("turret").AddComponent<TurretSimpleTargeting>();
		// Only the range fields are set: 2 as the minimum, 10 as the maximum.
		DataDefenceBuildings.DataRow data = new DataDefenceBuildings.DataRow { _MinRange = 2f, _MaxRange = 10f };
		Enemy("tooClose", 2.5f);
		Enemy("near", 5f);
		Enemy("far", 9.5f, "crasher");
		// At x 14 this enemy is beyond the maximum range of 10.
		Enemy("outside", 14f);
		// The wall has a collider but stays on the default layer. It sits at x 4, between the
		// turret and the enemy at x 5.
		GameObject wall = new GameObject("wall");
		wall.AddComponent<SphereCollider>();
		wall.transform.position = new Vector3(4f, 0f, 1.5f);

		Collider target;
		// With no priority tags, the test expects the enemy named near. This means the one at 2.5
		// is not chosen, and neither is the wall.
		targeting.GetTargetPlayer(data, out target, new List<string>());
		Assert.Equal("near", target.name);
		// With "crasher" listed, the tagged enemy at 9.5 wins over the nearer untagged one.
		targeting.GetTargetPlayer(data, out target, new List<string> { "crasher" });
		Assert.Equal("far", target.name);

		UnityEngine.Object.Destroy(GameObject.Find("near"));
		UnityEngine.Object.Destroy(GameObject.Find("far"));
		// Unity's Destroy takes effect at the end of the frame, so a frame runs before asking
		// again. Of the enemies, only tooClose and outside are left, and the test expects no
		// target from them.
		Engine.Frame();
		targeting.GetTargetPlayer(data, out target, new List<string>());
		Assert.Null(target);
	}

	[Fact]
	public void AClickedAtombombFallsAfterItsBuildTimeAndHitsTheEnemiesInItsRange()
	{
		Scenes.Register();
		Engine.LoadScene("02_missionScene");
		// A fixed frame time of 0.1 s makes RunSeconds step a known number of frames, so the 89 s
		// and 92 s checkpoints fall on frame boundaries.
		Engine.FrameTime = 0.1f;
		var hits = new List<HitEvent>();
		// The delegate is kept in a variable so the very same instance can be removed in the
		// finally block.
		EventManager.EventDelegate<HitEvent> onHit = hits.Add;
		EventManager.instance.AddListener(onHit);
		try
		{
			// The camera looks straight down from 50 units up, so the click below lands on the
			// ground.
			Camera.main.transform.SetPositionAndRotation(new Vector3(0f, 50f, 0f), Quaternion.Euler(90f, 0f, 0f));
			GameObject ground = new GameObject("ground");
			ground.layer = LayerMask.NameToLayer("Terrain");
			// The box is 200 by 200 on the Terrain layer. Its centre is at y -0.5 and it is 1 unit
			// high, so its top surface is at y 0.
			ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			GameObject near = Enemy("near", 15f), far = Enemy("far", 30f);

			// the superweapon as the production button makes it: its data row, the click activator and the weapon
			GameObject data = new GameObject("ATOMBOMB data");
			// This object only carries the Building whose dbSystemID and dataID name the row the
			// weapon reads its values from.
			data.SetActive(false);
			Building building = data.AddComponent<Building>();
			building.dbSystemID = "DBDefence";
			building.dataID = new[] { "ATOMBOMB" };
			GameObject bomb = new GameObject("Atombomb");
			ActivateSuperweaponOnClick activator = bomb.AddComponent<ActivateSuperweaponOnClick>();
			activator.superweaponID = "ATOMBOMB";
			activator.building = building;
			// Clicks are tested only against the terrain layer, so the click picks a ground point
			// rather than an enemy.
			activator.pointerLayerMask = 1 << ground.layer;
			activator.clickCount = 1;
			Atombomb weapon = bomb.AddComponent<Atombomb>();
			weapon.building = building;
			weapon.layerMask = 1 << LayerMask.NameToLayer("Enemy");
			weapon.bomb = new GameObject("bomb");
			// One placeholder object fills the explosion, destruction decal and decal slots.
			weapon.explosion = weapon.destructionDecal = weapon.decal = new GameObject("fx");

			Engine.RunFrames(3);
			Input.SimulateMouse(new Vector3(960f, 540f, 0f), 0);
			Engine.RunSeconds(89f);
			// Up to 89 s nothing has been hit, and the main camera raycaster is enabled again
			// after the click.
			Assert.Empty(hits);
			Assert.True(UIManager.Instance.mainCameraRaycaster.enabled);

			Engine.RunSeconds(3f);
			// By 92 s exactly one hit has arrived, on the enemy at x 15. The one at x 30 is
			// outside the bomb's range.
			HitEvent hit = Assert.Single(hits);
			Assert.Equal(near.GetInstanceID(), hit.colliderID);
			Assert.Equal(DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ATOMBOMB", "_FireStrength"), hit.strength);
			// A destroyed UnityEngine.Object compares equal to null, so this checks that the bomb
			// object is gone.
			Assert.True(bomb == null);
		}
		finally
		{
			EventManager.instance.RemoveListener(onHit);
		}
	}
}
