// The turrets' FPS mode (FPSControllerSetup: the player takes over a turret in first person), the repair drone and the drone tower's
// mines special upgrade (MinesSpawning: the mine field it lays around its center, and the mine prefab).
using UnityEngine;

public static partial class Scenes
{
	static void DefenceParts(Builder s, string kind, Building building)
	{
		if (kind == "MACHINEGUN") FPSPrefabs(s);
		var setup = building.fpsControllerSetup = building.gameObject.AddComponent<FPSControllerSetup>();
		(setup.controller, setup.center, setup.building) = (s.Object(P + "FPSController"), building.prop.centerObject, building);
		// each level model turns with the head (FPSControllerSetup takes the view's rotation from its TurretAim): a resting copy
		foreach (Building.localLevel level in building.levels)
		{
			var aim = level.go[0].AddComponent<calnelio.TurretSystem.TurretAim>();
			aim.YAxis = building.transform.Find("Turret/YAxis");
			aim.enabled = aim.GetComponent<calnelio.TurretSystem.TurretAI>().enabled = false;
			aim.GetComponent<calnelio.TurretSystem.TurretTargetChecker>().targetLayers = new System.Collections.Generic.List<LayerMask>();
			aim.GetComponent<SphereCollider>().enabled = false; // its checker's range (required with it) is no part of the model: a hub would count the turret twice
		}
		if (kind == "DRONES") Mines(s, building);
		// the repair drone (level 3): flies around the tower and mends it, its sparks and flicker light on it
		string d = P + "RepairDrone";
		if (s.Object(d).GetComponentInChildren<ParticleSystem>(true) == null) s.Add(d + "/Sparks", "ParticleSystem", "Light");
		var drone = building.gameObject.AddComponent<RepairDrone>();
		(drone.building, drone.dronePrefab) = (building, s.Object(d));
	}

	// The defence ring's "hell yeah" button (shown with the HELLYEAH perk): a click takes the player into the turret (EnableHellYeah).
	static void DefenceRing(Builder s)
	{
		const string H = "Canvas/RingMenuDefence/hellYeah";
		var menu = s.Object(H).transform.parent.GetComponent<RingMenuDefence>();
		if (menu == null) return;
		s.Add(H, "RectTransform", "UIButton");
		((UnityEngine.UI.Button)s.Add(H, "Button")).onClick.AddListener(menu.EnableHellYeah);
		menu.hellYeah = s.Object(H);
	}

	// The FPS cockpit: view and gun cameras, the gun model, health bar, crosshair and gunfire; it shoots what is under the crosshair.
	// The level keeps an "AudioListener" (off while in the cockpit); the hit particles FPSBloodHit4..8 join the Particles pool.
	static void FPSPrefabs(Builder s)
	{
		string c = P + "FPSController";
		var fps = (FPSController)Wire(s, c, "FPSController");
		s.Add(c + "/fpsCamera", "AudioListener", "VolumeFogTextureAssign");
		fps.fpsCamera.GetComponent<AudioListener>().enabled = false;
		fps.fpsCamera.gameObject.SetActive(false);
		s.Add(c + "/gunCamera", "AnalogTV");
		fps.targetLayerMask = Mask("Enemy", "EnemyNoCollider", "Buildings", "Lander", "Unit", "Terrain");
		s.Add("AudioListener", "AudioListener");
		for (int i = 4; i <= 8; i++) Pool(s, "Particles", Wire(s, P + "FPSBloodHit" + i, "ParticleSystem").gameObject);
	}

	// A mine: a trigger that hits an enemy entering it (DBDefence MINES strength), hides and comes back after its respawn time.
	static void Mines(Builder s, Building building)
	{
		string m = P + "Mine";
		((SphereCollider)s.Add(m, "SphereCollider")).isTrigger = true;
		var mine = (Mines)s.Add(m, "Mines");
		(mine.dbSystem, mine.key, mine.targetLayer, mine.spawnMineFX) = ("DBDefence", "MINES", Mask("Enemy", "EnemyNoCollider"), (ParticleSystem)s.Add(m + "/SpawnFX", "ParticleSystem"));
		var field = building.gameObject.AddComponent<MinesSpawning>();
		(field.building, field.mine, field.center, field.layerMask, field.shieldPrefab) = (building, mine.gameObject, building.prop.centerObject, Mask("Terrain"), s.Object(P + "MinesShield"));
	}
}
