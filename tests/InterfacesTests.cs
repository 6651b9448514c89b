// Job 16: a tower's targeting through ITarget picks its enemy within its data row's range.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InterfacesTests
{
	public InterfacesTests()
	{
		Engine.Reset();
	}

	static void Enemy(string name, float x, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("Enemy");
		go.tag = tag;
		go.AddComponent<SphereCollider>();
		go.transform.position = new Vector3(x, 0f, 1.5f);
	}

	[Fact]
	public void TurretTargetsAPriorityTagElseTheNearestEnemyBetweenMinAndMaxRange()
	{
		ITarget targeting = new GameObject("turret").AddComponent<TurretSimpleTargeting>();
		DataDefenceBuildings.DataRow data = new DataDefenceBuildings.DataRow { _MinRange = 2f, _MaxRange = 10f };
		Enemy("tooClose", 2.5f);
		Enemy("near", 5f);
		Enemy("far", 9.5f, "crasher");
		Enemy("outside", 14f);
		GameObject wall = new GameObject("wall");
		wall.AddComponent<SphereCollider>();
		wall.transform.position = new Vector3(4f, 0f, 1.5f);

		Collider target;
		targeting.GetTargetPlayer(data, out target, new List<string>());
		Assert.Equal("near", target.name);
		targeting.GetTargetPlayer(data, out target, new List<string> { "crasher" });
		Assert.Equal("far", target.name);

		Object.Destroy(GameObject.Find("near"));
		Object.Destroy(GameObject.Find("far"));
		Engine.Frame();
		targeting.GetTargetPlayer(data, out target, new List<string>());
		Assert.Null(target);
	}
}
