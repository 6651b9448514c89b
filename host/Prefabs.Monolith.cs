// The final mission's monolith slot (THERISING only), made in code (art is blank): the mission manager (Mission20Debug: collected monoliths from the
// profile, the installed count, its info panel) and a slot (MonolithSlotPointerEvents) south of the landing point. A crew-tool click
// on the slot opens its ring of install buttons (left, right, both); a button sends a crew member to the slot's fence, who installs
// the monoliths over _InstallTime (a timer over the slot); then the slot's monoliths show and the manager counts them.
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

		const string S = "_Combat/MonolithSlot";
		var box = (BoxCollider)s.Add(S, "BoxCollider");
		(box.size, box.center) = (new Vector3(4f, 3f, 4f), new Vector3(0f, 1.5f, 0f));
		box.gameObject.layer = Layer("MonolithSlot");
		box.transform.position = new Vector3(15f, 0f, -30f);
		var timer = (MonolithHUD)Wire(s, P + "MonolithSlotTimer", "MonolithHUD");
		timer.rect = timer.gameObject.AddComponent<RectTransform>();
		timer.gameObject.AddComponent<Image>();
		var slot = (MonolithSlotPointerEvents)Wire(s, S, "MonolithSlotPointerEvents");
		(slot.missionManager, slot.ringMenuMonolithPrefab, slot.monolithSlotTransform, slot.uiTimer) = (m20, ring, slot.transform, timer.gameObject);
		(slot.monolithLayerMask, slot.enemyLayerMask) = (Mask("MonolithSlot"), Mask("Enemy"));
		slot.crewTarget.transform.localPosition = new Vector3(0f, 0f, -3f);
		foreach (GameObject g in new[] { slot.leftGlow, slot.leftMonolith, slot.rightGlow, slot.rightMonolith }) g.SetActive(false);
	}
}
