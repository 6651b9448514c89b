// The final mission's monolith slots (THERISING only), made in code (art is blank): the mission manager (Mission20Debug: collected monoliths from the
// profile, the installed count, its info panel) and ten slots (MonolithSlotPointerEvents) in a ring south of the landing point, the last
// ("monolithSlotFinal_mesh (9)") holding its right monolith from the start, so 19 collected monoliths fill the rest. A crew-tool click on a
// slot opens its ring of install buttons (left, right, both); a button sends a crew member to the slot's fence, who installs the monoliths
// over _InstallTime (a timer over the slot); then the slot's monoliths show and the manager counts them. The ending is a flow: the 19th
// monolith's event, the platform clear of enemies, the ending decided, the mission won. The platforms the -devmode Mission-20 tool moves
// to: five heights 27 m apart for the level's world, each with a copy of the level's spawners at its height and the level's wave file.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void MonolithSlot(Builder s)
	{
		var info = s.Object(P + "uiMonolithInfo");
		info.AddComponent<RectTransform>();
		info.AddComponent<CanvasGroup>();
		foreach (string t in new[] { "txtCollected", "txtInstalled" }) s.Add(P + "uiMonolithInfo/" + t, "Text");
		var m20 = (Mission20Debug)Wire(s, "_Combat/Mission20", "Mission20Debug");
		m20.uiMonolithInfo = info;

		var ring = s.Object(P + "RingMenuMonolith");
		ring.AddComponent<UIFollowWorldObject>().rectTransform = ring.AddComponent<RectTransform>();
		foreach (var type in new[] { MonolithSlotPointerEvents.InstalledMonolith.left, MonolithSlotPointerEvents.InstalledMonolith.right, MonolithSlotPointerEvents.InstalledMonolith.both })
		{
			var install = (MonolithSlotInstall)s.Add(P + "RingMenuMonolith/" + type, "MonolithSlotInstall");
			(install.type, install.button) = (type, (UIButton)Wire(s, P + "RingMenuMonolith/" + type, "UIButton"));
			var click = ((Button)s.Add(P + "RingMenuMonolith/" + type, "Button")).onClick; // a click installs on its side
			click.AddListener(type == MonolithSlotPointerEvents.InstalledMonolith.left ? install.InstallLeft : type == MonolithSlotPointerEvents.InstalledMonolith.right ? install.InstallRight : install.InstallBoth);
		}

		for (int i = 0; i < 10; i++)
		{
			string S = "_Combat/monolithSlotFinal_mesh" + (i > 0 ? " (" + i + ")" : "");
			var box = (BoxCollider)s.Add(S, "BoxCollider");
			(box.size, box.center) = (new Vector3(4f, 3f, 4f), new Vector3(0f, 1.5f, 0f));
			box.gameObject.layer = Layer("MonolithSlot");
			box.transform.position = new Vector3(0f, 0f, -30f) + Quaternion.Euler(0f, 36f * i, 0f) * new Vector3(0f, 0f, 12f);
			box.transform.rotation = Quaternion.Euler(0f, 36f * i, 0f);
			var timer = (MonolithHUD)Wire(s, P + "MonolithSlotTimer" + i, "MonolithHUD");
			timer.rect = timer.gameObject.AddComponent<RectTransform>();
			timer.gameObject.AddComponent<Image>();
			var slot = (MonolithSlotPointerEvents)Wire(s, S, "MonolithSlotPointerEvents");
			(slot.missionManager, slot.ringMenuMonolithPrefab, slot.monolithSlotTransform, slot.uiTimer) = (m20, ring, slot.transform, timer.gameObject);
			(slot.monolithLayerMask, slot.enemyLayerMask) = (Mask("MonolithSlot"), Mask("Enemy"));
			slot.crewTarget.transform.localPosition = new Vector3(0f, 0f, -3f);
			foreach (GameObject g in new[] { slot.leftGlow, slot.leftMonolith, slot.rightGlow, slot.rightMonolith }) g.SetActive(false);
			if (i < 9) continue;
			slot.installedMonolith = MonolithSlotPointerEvents.InstalledMonolith.right; // the one installed from the start (finalInstalledMonoliths 1)
			slot.rightGlow.SetActive(true);
			slot.rightMonolith.SetActive(true);
		}

		// the ending: the 19th monolith's event releases the wait, the platform is cleared of enemies, the ending is decided, the mission won
		var flow = new Flow(s, "_Combat/Mission20Flow");
		var wait = (calnelio.FlowReactor.WaitForConditions)flow.Node("WaitForMonoliths", "WaitForConditions");
		wait.conditions.Add(new calnelio.FlowReactor.WaitForConditions.Conditions { value = "MONOLITHS" });
		var installed = (calnelio.FlowReactor.M20MonolithInstalledEventListener)flow.Node("OnMonolithsInstalled", "M20MonolithInstalledEventListener");
		(installed.id, installed.monolithsCountListener) = ("MONOLITHS", 19);
		var check = (calnelio.FlowReactor.M20CheckEnemiesOnPlatform)flow.Node("CheckEnemiesOnPlatform", "M20CheckEnemiesOnPlatform");
		var ending = (calnelio.FlowReactor.M20EndingDecision)flow.Node("EndingDecision", "M20EndingDecision");
		(check.missionManager, ending.missionManager) = (m20, m20);
		Component over = flow.Node("GameOver", "DoGameOverEvent");
		flow.Next(installed, wait);
		flow.Next(wait, check);
		flow.Next(check, ending);
		flow.Next(ending, over, over);
		m20.flowReactor = s.Object("_Combat/Mission20Flow").GetComponent<calnelio.FlowReactor.FlowReactor>();

		// the platform (enemies entering its trigger are on it; its centre light is wired), the fog, the lights, the platforms' heights and waves
		var platform = (BoxCollider)s.Add("_Combat/Mission20", "BoxCollider");
		(platform.isTrigger, platform.size, platform.center) = (true, new Vector3(60f, 10f, 60f), new Vector3(0f, 5f, 0f));
		platform.gameObject.layer = Layer("Ignore Raycast");
		s.Add("_Combat/Mission20/Fog", "VolumetricFog", "FOWVolume");
		s.Add("_Combat/Mission20/Lights", "LightManager");
		m20.mainGroup = s.Object("_World"); // the base: the level's terrain, build grid, lander, buildings and camera (host/Prefabs.cs MissionWorld)
		GameObject spawners = s.Object("_Combat/_Spawners");
		for (int i = 0; i < 5; i++)
		{
			GameObject group = Object.Instantiate(spawners, spawners.transform.parent);
			(group.name, group.transform.position) = ("_SpawnersPlatform" + i, new Vector3(0f, 27f * i, 0f));
			m20.yPositions.Add(27f * i);
			m20.spawnerGroups.Add(group);
			m20.waveFileNames.Add("main");
			m20.cameraDirectors.Add(null);
		}
	}
}
