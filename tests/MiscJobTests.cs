// Jobs 18 (research), 23 (achievements), 27 (audio), 29 (developer tools), 32 (analytics) and 33 (savegame reload).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MiscJobTests
{
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-misc-tests");

	public MiscJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Scenes.Register();
		Application.logMessageReceived += (m, st, ty) => { if (ty == LogType.Exception || ty == LogType.Error) System.Console.WriteLine("LOG " + ty + ": " + m + st); };
	}

	// The mission scene, ready as the level loader leaves it.
	static void Mission()
	{
		var level = new GameObject("LevelName").AddComponent<LevelName>(); // the chosen level, kept from the menu
		UnityEngine.Object.DontDestroyOnLoad(level.gameObject);
		level.dlcName = "Campaign";
		Engine.LoadScene("Init");
		Engine.RunSeconds(1f);
	}

	// A built building of the prefab with its crew, on a hub.
	static Building Built(string id)
	{
		Building hub = UnityEngine.Object.Instantiate(Scenes.Prefab("HUB_1")).GetComponent<Building>();
		Engine.Frame();
		hub.ActivateBuilding(true);
		Building b = UnityEngine.Object.Instantiate(Scenes.Prefab(id), new Vector3(6f, 0f, 0f), Quaternion.identity).GetComponent<Building>();
		b.currentCrewCount = 2;
		b.connectedHub = hub.GetComponent<Hub>();
		Engine.Frame();
		b.ActivateBuilding(true);
		Engine.Frame();
		System.Console.WriteLine("built " + b.isBuilded + " enabled " + b.isEnabled + " tc " + (TechManager2.Instance.techcenterBuilding == b));
		return b;
	}

	static void Click(string path) { PointerInput.Click(GameObject.Find(path)); Engine.Frame(); }

	[Fact]
	public void TheTechcenterResearchesTheNextTowerOfTheTree()
	{
		Mission();
		Building center = Built("TECHCENTER");
		TechManager2.Instance.techcenterBuilding = center;
		ResourcesManager.Instance.prop.credits = 1000;
		UIManager.Instance.OpenRingMenu(center, center.levels[0].go[0].transform);
		Engine.RunFrames(20);
		System.Console.WriteLine("slots " + TechManager2.Instance.techslots.Count + " start " + LevelManager.Instance.levelProperties.techtreeStartID + " " + LevelName.Instance.level + " u0 " + TechManager2.Instance.techslots[0].isUnlocked);
		Assert.True(TechManager2.Instance.isResearched("MACHINEGUN_1"));
		Assert.False(TechManager2.Instance.isUnlocked("LASER_1"));
		Click("Canvas/RingMenuTechcenter/Techtree/BtnROCKET_1");
		Assert.True(TechManager2.Instance.isResearching);
		for (int i = 0; i < 40; i++) { Engine.RunSeconds(1f); System.Console.WriteLine(i + " " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " " + TechManager2.Instance.researchTime); }
		Assert.True(TechManager2.Instance.isResearched("ROCKET_1"));
		Assert.True(TechManager2.Instance.isUnlocked("LASER_1"));
	}
}
