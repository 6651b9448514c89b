// The mission scene's research parts, made in code (art is blank): the tech tree (the slots the techcenter researches in order,
// their buttons on the techcenter's ring menu) and the uplink's research button and its link to the uplink building.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	// The tech tree: one building type a slot; a researched slot opens its neighbours.
	static readonly string[] techtree = { "MACHINEGUN_1", "ROCKET_1", "LASER_1", "TESLA_1", "DRONES_1" };

	/// <summary>Call from the mission scene's build.</summary>
	static void MiscMission(Builder s)
	{
		var tech = (TechManager2)s.Add("_TechManager", "TechManager2");
		foreach (string id in techtree) tech.techslots.Add(new TechManager2.TechtreeSlot(false, id, false));
		var cards = (RingCardManager)s.Add("Canvas/RingCards", "RingCardManager");
		var ring = (RingMenu)s.Object("Canvas/RingMenuTechcenter").GetComponent("RingMenuTechcenter");
		var tree = (UIManagerTechtree)s.Add("Canvas/RingMenuTechcenter/Techtree", "UIManagerTechtree");
		tree.ringMenuTechtree = ring;
		s.Set(ring, "techtree", tree.gameObject);
		foreach (string id in techtree)
		{
			string path = "Canvas/RingMenuTechcenter/Techtree/Btn" + id;
			var button = (UIButton)s.Add(path, "UIButton");
			tree.treeButtons.Add(new UIManagerTechtree.TechtreeButtons { button = button, id = id, dbSystemID = "DBDefence" });
			var b = (UITechtreeButton)s.Add(path, "UITechtreeButton");
			(b.ID, b.dbSystemID, b.button, b.ringMenu, b.ringCardManager) = (id, "DBDefence", button, ring, cards);
		}
		ring = (RingMenu)s.Object("Canvas/RingMenuUplink").GetComponent("RingMenuUplink");
		var research = (UIButton)s.Add("Canvas/RingMenuUplink/BtnResearch", "UIButton");
		s.Set(ring, "btnUplinkResearch", research);
		var uplink = (UIUplinkButton)s.Add("Canvas/RingMenuUplink/BtnResearch", "UIUplinkButton");
		(uplink.ID, uplink.dbSystemID, uplink.button, uplink.ringMenu, uplink.ringCardManager) = ("UPLINK", "DBGlobal", research, ring, cards);
		SceneManager.sceneLoaded -= MiscPrefabs;
		SceneManager.sceneLoaded += MiscPrefabs;
	}

	// After the mission's prefabs are made (host/Prefabs.cs): the uplink building's link to the uplink research.
	static void MiscPrefabs(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != "02_missionScene" || Prefab("UPLINK") == null) return;
		Building center = Prefab("TECHCENTER").GetComponent<Building>(); // its crew's rank shortens the research
		if (center.rankingSystem == null)
		{
			center.rankingSystem = center.gameObject.AddComponent<RankingSystem>();
			center.rankingSystem.building = center;
			center.rankingSystem.rankingData.Add(new RankingData(0, 0, 0f, 0f));
		}
		GameObject uplink = Prefab("UPLINK");
		var link = uplink.AddComponent<ConnectUplinkBuilding>();
		link.building = uplink.GetComponent<Building>();
		ParticleSystem Particles(string name)
		{
			var g = new GameObject(name);
			g.transform.SetParent(uplink.transform, false);
			return g.AddComponent<ParticleSystem>();
		}
		(link.uplinkParticles1, link.uplinkParticles2) = (Particles("Particles1"), Particles("Particles2"));
	}
}
