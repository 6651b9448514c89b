// The combat side of the mission scene, made in code (art is blank): the wave system and the level's spawners, the enemies
// (pool "Enemies"), the particles, health bars and float texts they use (pools "Particles", "UI"), the turrets' weapon parts,
// the superweapons, the monolith, the buildings' shields. Prefab templates live under the scene's inactive "_Prefabs"
// root (host/Prefabs.cs); their fields are set as the inspector would: Wire gives each empty engine field its own child object,
// lists and arrays none, and the game's references are set by hand.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AgentBehaviour;
using calnelio.TurretSystem;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	// The enemies in the wave files' order (a wave slot's selectedEnemy is an index here), their kind and attack.
	static readonly (string id, WaveEnemyPool.enemyType type, WeaponTypesZombies.weaponTypes weapon)[] enemyKinds =
	{
		("CRIPPLE", WaveEnemyPool.enemyType.weak, WeaponTypesZombies.weaponTypes.melee), ("CRAWLER", WaveEnemyPool.enemyType.weak, WeaponTypesZombies.weaponTypes.melee),
		("WALKER", WaveEnemyPool.enemyType.normal, WeaponTypesZombies.weaponTypes.melee), ("FATWALKER", WaveEnemyPool.enemyType.normal, WeaponTypesZombies.weaponTypes.melee),
		("CRYOWALKER", WaveEnemyPool.enemyType.normal, WeaponTypesZombies.weaponTypes.crystal), ("RUNNER", WaveEnemyPool.enemyType.normal, WeaponTypesZombies.weaponTypes.melee),
		("PARASITE", WaveEnemyPool.enemyType.special, WeaponTypesZombies.weaponTypes.melee), ("BOMBER", WaveEnemyPool.enemyType.special, WeaponTypesZombies.weaponTypes.melee),
		("CRYOFATWALKER", WaveEnemyPool.enemyType.special, WeaponTypesZombies.weaponTypes.crystal), ("ELECTRO", WaveEnemyPool.enemyType.special, WeaponTypesZombies.weaponTypes.melee),
		("FIRE", WaveEnemyPool.enemyType.special, WeaponTypesZombies.weaponTypes.melee), ("MUTATED", WaveEnemyPool.enemyType.boss, WeaponTypesZombies.weaponTypes.melee),
		("CRASHER", WaveEnemyPool.enemyType.boss, WeaponTypesZombies.weaponTypes.melee), ("SHOCKER", WaveEnemyPool.enemyType.boss, WeaponTypesZombies.weaponTypes.shockwave),
		("CREWINFECTED", WaveEnemyPool.enemyType.weak, WeaponTypesZombies.weaponTypes.melee),
	};
	static readonly string[] particleNames = { "FleshExplosion1", "FleshExplosion2", "FleshExplosion3", "ExplosionFSmall", "ExplosionFSmallCrasher", "ExplosionFSmallGas",
		"MutatedExplosion", "ExplosionG", "ExplosionF4", "ExplosionFRing", "ExplosionMine", "ExplosionMonolithScan", "monolithDebris", "fireDebris", "BloodSplatterHit",
		"HitSparks", "dustHit01", "BulletHit", "laserHitParticles", "MortarShootFX", "MortarExplosion", "shockerEMPBuildingFX", "FPSBloodHit1", "FPSBloodHit2", "FPSBloodHit3",
		"FPSHitSparks", "FPSDustHit", "DebrisSmall", "TeleportStartFX", "TeleportEndFX", "TowerSpecializationFX" };

	/// <summary>The enemy list the wave files and the skirmish generator index (the prefabs once the mission scene has made them).</summary>
	public static WaveEnemyPool EnemyPoolData()
	{
		var pool = ScriptableObject.CreateInstance<WaveEnemyPool>();
		for (int i = 0; i < enemyKinds.Length; i++)
		{
			string id = enemyKinds[i].id;
			pool.enemies.Add(new WaveEnemyPool.Enemy { index = i, ID = id, name = id, type = enemyKinds[i].type, weight = 1, go = Prefab(id),
				points = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", id, "_ProceduralPoints") });
		}
		return pool;
	}

	// Made once the mission scene has loaded (host/Prefabs.cs): the templates, then the scene's combat managers, made inactive under
	// "_Combat", wired, then woken as scene roots.
	static partial void CombatPrefabs(Builder s)
	{
		foreach (Building b in prefabs.Values.Select(p => p.GetComponent<Building>()).Where(b => b != null).ToList()) BuildingShield(b);
		Ranking(s, Prefab("ARMORY").GetComponent<Building>()); // its crew's rank shortens the production
		foreach (string id in new[] { "EXTRACTOR_1", "UPLINK" }) Ranking(s, Prefab(id).GetComponent<Building>()); // their crew's health and rank on the HUD
		foreach (var e in enemyKinds) Pool(s, "Enemies", Enemy(s, e.id, e.weapon));
		foreach (string p in particleNames) Pool(s, "Particles", Wire(s, P + p, "ParticleSystem").gameObject);
		UIPrefabs(s);
		s.Inactive("_Combat");
		Waves(s);
		Superweapons(s);
		LanderShield(s);
		Monolith(s);
		if (LevelName.Instance.levelID == "THERISING" && !LevelName.Instance.skirmishMode) MonolithSlot(s); // the final mission's
		Transform combat = s.Object("_Combat").transform;
		combat.gameObject.SetActive(true);
		while (combat.childCount > 0) combat.GetChild(0).SetParent(null, true);
	}

	/// <summary>Call from the mission scene's build, after MissionPrefabs: the lander's shield once the world is made.</summary>
	static void MissionCombat(Builder s)
	{
		SceneManager.sceneLoaded -= CombatWorld;
		SceneManager.sceneLoaded += CombatWorld;
		SuperweaponRing(s);
		DefenceRing(s); // host/Prefabs.Defence.cs
	}

	// The armory's ring: its production tree (kept by UIManagerSuperweapons) with a button per superweapon; a click on one starts its
	// production in the armory (UITechtreeSuperweaponButton).
	static void SuperweaponRing(Builder s)
	{
		const string R = "Canvas/RingMenuSuperweapon/";
		var menu = s.Object(R + "techtree").transform.parent.GetComponent<RingMenuSuperweapon>();
		if (menu == null) return;
		(menu.freezeID, menu.shieldID, menu.orbitlaserID, menu.nukeID, menu.dbSystemID) = ("FREEZERAY", "SHIELD", "ORBITLASER", "ATOMBOMB", "DBDefence");
		menu.techtree = s.Add(R + "techtree", "RectTransform").gameObject;
		var tree = (UIManagerSuperweapons)s.Add("UIManagerSuperweapons", "UIManagerSuperweapons"); // found while the ring is closed too
		tree.techtree = (Image)s.Add(R + "techtree", "Image");
		foreach (var (field, kind, id) in new[] { ("btnFreezeSuperweapon", RingMenuSuperweapon.SuperweaponButton.freezeray, "FREEZERAY"),
			("btnShieldSuperweapon", RingMenuSuperweapon.SuperweaponButton.shield, "SHIELD"), ("btnOrbitlaserSuperweapon", RingMenuSuperweapon.SuperweaponButton.orbitlaser, "ORBITLASER"),
			("btnNukeSuperweapon", RingMenuSuperweapon.SuperweaponButton.nuke, "ATOMBOMB") })
		{
			var button = (UIButton)s.Add(R + "techtree/" + field, "RectTransform", "UIButton").GetComponent<UIButton>();
			typeof(RingMenuSuperweapon).GetField(field).SetValue(menu, button);
			var click = (UITechtreeSuperweaponButton)s.Add(R + "techtree/" + field, "UITechtreeSuperweaponButton");
			(click.buttonID, click.ID, click.dbSystemID, click.button, click.ringMenu) = (kind, id, "DBDefence", button, menu);
			tree.treeButtons.Add(new UIManagerSuperweapons.TechtreeButtons { button = button, id = id, dbSystemID = "DBDefence" });
		}
	}

	static void CombatWorld(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != "02_missionScene" || SceneManager.GetActiveScene().name == scene.name) return;
		Building lander = BuildManager.Instance.landerBuildingInfo.building;
		if (lander.levels[0].go[0].GetComponent<BuildingShield>() == null) BuildingShield(lander);
		// the lander's body (its shield widens it), the shield's broken dome in the prefab database
		GameObject model = lander.levels[0].go[0];
		if (model.GetComponent<CapsuleCollider>() == null)
		{
			var body = model.AddComponent<CapsuleCollider>();
			(body.center, body.radius, body.height) = (new Vector3(0f, 3f, 0f), 4f, 6f);
		}
		DBSystemManager.Instance.ReturnRootDictionaryFromDB("DBGameObjects")["LANDERSHIELD"].dataDamagedGameObject = Prefab("LANDERSHIELDDAMAGED");
	}

	// The lander's shield (its ring's shield button): a dome rising over the lander while it is built, and the broken dome that
	// sinks when the shield falls.
	static void LanderShield(Builder s)
	{
		var dome = (SphereCollider)s.Add(P + "LANDERSHIELD", "SphereCollider");
		(dome.radius, dome.isTrigger) = (6f, true); // its size for the construction site; clicks go through to the lander
		s.Add(P + "LANDERSHIELD", "MeshRenderer");
		s.Add(P + "LANDERSHIELDDAMAGED", "MeshRenderer");
		prefabs["LANDERSHIELD"] = dome.gameObject;
		prefabs["LANDERSHIELDDAMAGED"] = s.Object(P + "LANDERSHIELDDAMAGED");
	}

	/// <summary>The shield over a building's model (the extractors' barrier perk and the shield superweapon raise it).</summary>
	static void BuildingShield(Building b)
	{
		GameObject model = b.levels[0].go[0];
		var shield = model.AddComponent<BuildingShield>();
		shield.buildingHit = model.GetComponent<BuildingHit>();
		shield.psShield = new GameObject("Shield").AddComponent<ParticleSystem>();
		shield.psShield.transform.SetParent(model.transform, false);
	}

	/// <summary>
	/// The ranks of a building's crew (filled as crew members arrive): turret kills raise them, production reads them; a ranked crew
	/// shows the booster (a blank placeholder prefab) on the building.
	/// </summary>
	static void Ranking(Builder s, Building b)
	{
		if (b.rankingSystem != null) return;
		b.rankingSystem = b.gameObject.AddComponent<RankingSystem>();
		b.rankingSystem.building = b;
		b.rankingSystem.boosterPrefab = s.Object(P + "Booster");
	}

	/// <summary>Adds a component to the object at path and gives its empty engine fields what a prefab's inspector holds.</summary>
	static Component Wire(Builder s, string path, string type)
	{
		Component c = s.Add(path, type);
		for (Type t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				if (f.IsInitOnly || f.GetValue(c) != null) continue;
				if (ft == typeof(string)) f.SetValue(c, "");
				else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
				else if (ft == typeof(GameObject)) f.SetValue(c, s.Object(path + "/" + f.Name));
				else if (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == typeof(Component).Assembly && !ft.IsAbstract)
				{
					GameObject g = s.Object(path + "/" + f.Name);
					if ((ft.Namespace == "UnityEngine.UI" || ft == typeof(RectTransform)) && !(g.transform is RectTransform)) g.AddComponent<RectTransform>();
					f.SetValue(c, ft == typeof(Transform) ? g.transform : g.GetComponent(ft) ?? g.AddComponent(ft));
				}
				else if (ft.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(ft));
			}
		return c;
	}

	// An enemy: a capsule on the Enemy layer (kinematic body, so turret ranges and mines notice it) with the agent's parts wired
	// together; its attack; a dead enemy lies 15 s before it goes back to the pool.
	static GameObject Enemy(Builder s, string id, WeaponTypesZombies.weaponTypes weapon)
	{
		string path = P + id;
		var capsule = (CapsuleCollider)s.Add(path, "CapsuleCollider");
		capsule.center = new Vector3(0f, 1f, 0f);
		capsule.radius = 0.5f;
		capsule.height = 2f;
		var body = (Rigidbody)s.Add(path, "Rigidbody");
		body.isKinematic = true;
		body.useGravity = false;
		var agent = (Agent)Wire(s, path, "Agent");
		var fsm = (AgentFSM)Wire(s, path, "AgentFSM");
		var crowd = (AgentCrowd)Wire(s, path, "AgentCrowd");
		var route = (AgentPath)Wire(s, path, "AgentPath");
		var search = (AgentTargetSearch)Wire(s, path, "AgentTargetSearch");
		var hit = (AgentHit)Wire(s, path, "AgentHit");
		var gravity = (AgentGravity)Wire(s, path, "AgentGravity");
		var anim = (AgentAnimations)Wire(s, path, "AgentAnimations");
		agent.gameObject.layer = Layer("Enemy");
		agent.gameObject.tag = id.ToLower();
		agent.dbSystemID = "DBUnits";
		agent.dbTempSystemID = "DBBuildingsTemp";
		agent.dataID = id;
		agent.collider = capsule;
		agent.rigid = body;
		agent.healthbar = null;
		(agent.agentCrowd, agent.agentHit, agent.agentGravity, agent.agentTargetSearch, agent.agentPath, agent.agentAnimations) = (crowd, hit, gravity, search, route, anim);
		(fsm.agent, fsm.agentTargetSearch, fsm.agentPath, fsm.agentCrowd, fsm.agentGravity, fsm.agentAnimations) = (agent, search, route, crowd, gravity, anim);
		fsm.geoOccluded = null;
		fsm.weaponType = new[] { weapon };
		(crowd.agent, crowd.agentAnimation, crowd.agentFSM) = (agent, anim, fsm);
		crowd.agentMask = Mask("Enemy");
		(route.agent, route.agentFSM, route.agentCrowd, route.agentHit) = (agent, fsm, crowd, hit);
		(search.agent, search.agentCrowd, search.agentFSM) = (agent, crowd, fsm);
		search.scanInterval = 0.5f;
		search.targetMask = Mask("Buildings", "Hub", "Lander", "Unit", "Monolith");
		(hit.agent, hit.agentAnimations, hit.agentFSM) = (agent, anim, fsm);
		hit.agentRenderer = agent.mesh;
		hit.rig = null;
		hit.isParasite = id == "PARASITE";
		hit.isElectro = id == "ELECTRO";
		hit.isFire = id == "FIRE";
		hit.isMutated = id == "MUTATED";
		hit.isMutatedCrew = id == "CREWINFECTED";
		hit.isBoss = enemyKinds.First(k => k.id == id).type == WaveEnemyPool.enemyType.boss;
		hit.spawnExplosion = id == "CRASHER";
		if (hit.isElectro) hit.shieldAttackListenID = HitEvent.SenderID.tesla;
		gravity.colliderObject = capsule;
		gravity.layerMask = Mask("Terrain");
		anim.agent = agent;
		s.Add(path, weapon == WeaponTypesZombies.weaponTypes.melee ? "ZombieAttack" : weapon == WeaponTypesZombies.weaponTypes.crystal ? "ZombieCrystalAttack" : "ZombieShockwaveAttack");
		if (id == "SHOCKER") Shockwave(s, path, agent, fsm, anim);
		if (id == "BOMBER") JetPack(s, path, agent, fsm, anim);
		prefabs[id] = agent.gameObject;
		return agent.gameObject;
	}

	// The shocker's attack (ShockwaveFX, its fsm's external attack): a building in its shock range stops it for the shockwave
	// animation, whose events send the shockwave (buildings shut down, crew stunned) and start it walking again.
	static void Shockwave(Builder s, string path, Agent agent, AgentFSM fsm, AgentAnimations anim)
	{
		var fx = (ShockwaveFX)Wire(s, path, "ShockwaveFX");
		(fx.agent, fx.agentCrowd, fx.agentFSM, fx.agentAnimations, fx.shockwavePlaneMaterial) = (agent, agent.agentCrowd, fsm, anim, new Material((Shader)null));
		fsm.externalAttack = true;
		fsm.externalAttackEvent.AddListener(fx.ExternalAttack);
		anim.animator = (Animation)s.Add(path, "Animation"); // the clips' events reach the shocker's own components
		anim.chooseRandomAttackAnimation = false;
		var shock = new AnimationClip { name = "ShockerShockwave" };
		foreach (var e in new[] { (0.6f, "HitSparks"), (1f, "DoShockwave"), (2f, "StartWalk") }) shock.AddEvent(new AnimationEvent { time = e.Item1, functionName = e.Item2 });
		anim.walkAnimations.Add(new AgentAnimations.AnimationGroup { animation = new AnimationClip { name = "ShockerWalk" } });
		anim.attackAnimations.Add(new AgentAnimations.AnimationGroup { animation = new AnimationClip { name = "ShockerAttack" } });
		anim.attackAnimations.Add(new AgentAnimations.AnimationGroup { animation = shock });
	}

	// The bomber's jet pack (ZombieJetPackAttack, its fsm's external attack): a building ahead in its range may draw it up into the
	// air; it flies at it and explodes there. Its range rings are shown by its UIUnit.
	static void JetPack(Builder s, string path, Agent agent, AgentFSM fsm, AgentAnimations anim)
	{
		var ui = (UIUnit)s.Add(path, "UIUnit");
		(ui.isEnemy, ui.agent, ui.meshEnemy, ui.matEnemy) = (true, agent, agent.mesh, new Material((Shader)null));
		foreach (string engine in new[] { "engineR", "engineL" }) s.Add(path + "/engineParentObj/" + engine, "JetEnginesRandomAnimation");
		var jet = (ZombieJetPackAttack)Wire(s, path, "ZombieJetPackAttack");
		(jet.uiunit, jet.targetMask, jet.parentObj) = (ui, Mask("Buildings", "Hub", "Lander"), agent.transform);
		(jet.engineR, jet.engineL) = (s.Object(path + "/engineParentObj/engineR").GetComponent<JetEnginesRandomAnimation>(), s.Object(path + "/engineParentObj/engineL").GetComponent<JetEnginesRandomAnimation>());
		(jet.agent, jet.agentFSM, jet.agentCrowd, jet.agentPath, jet.agentAnimations, jet.agentGravity) = (agent, fsm, agent.agentCrowd, agent.agentPath, anim, agent.agentGravity);
		fsm.externalAttack = true;
		fsm.externalAttackEvent.AddListener(jet.ExternalAttack);
	}

	// The UI pool's prefabs the fights use: an enemy's and a monolith's health bar, the float text of a reward, the orbital laser count.
	static void UIPrefabs(Builder s)
	{
		string bar = P + "unitHealthbar";
		s.Object(bar).AddComponent<RectTransform>();
		var health = (UIAgentHealthbar)Wire(s, bar, "UIAgentHealthbar");
		health.rectTransform = s.Object(bar).GetComponent<RectTransform>();
		health.dangerLevels = Enumerable.Range(0, 5).Select(i => (Image)s.Add(bar + "/Danger" + i, "Image")).ToArray();
		Pool(s, "UI", health.gameObject);
		var text = (UIFloatTextAnimation)Wire(s, P + "UIMassText", "UIFloatTextAnimation");
		text.textRectTransform = text.textComponent.rectTransform;
		Pool(s, "UI", text.gameObject);
		var monolithBar = (UIMonolithHealthbar)Wire(s, P + "monolithHealthbar", "UIMonolithHealthbar");
		Pool(s, "UI", monolithBar.gameObject);
		s.Add(P + "unitCountUI", "Image");
		s.Add(P + "unitCountUI/Text", "Text");
		Pool(s, "UI", s.Object(P + "unitCountUI"));
	}

	// The wave system: the wave manager with its enemy list and skirmish generator, the spawner pool with the prefabs of a spawner
	// (its screen indicator with the call-early button), a path and a waypoint, and the level's spawners as its environment holds
	// them ("_Spawners": north and east of the landing point, each with a path of two waypoints; none on a Marsform map); the wave and
	// kill counters.
	static void Waves(Builder s)
	{
		const string C = "_Combat/";
		string ind = P + "SpawnIndicator";
		s.Object(ind).AddComponent<RectTransform>();
		var image = (Image)s.Add(ind, "Image");
		foreach (string arrow in new[] { "left", "right", "up", "down" }) s.Add(ind + "/" + arrow, "RectTransform", "Image");
		var info = (UISpawnerInformation)s.Add(ind, "UISpawnerInformation");
		var indicator = (UIIndicator)Wire(s, ind, "UIIndicator");
		indicator.spawnerInformation = info;
		indicator.spawnButtonScript = (UIButton)Wire(s, ind + "/spawnButton", "UIButton");
		var early = (UISpawnIndicatorButton)s.Add(ind + "/spawnButton", "UISpawnIndicatorButton");
		(early.button, early.spInformation, early.indicator) = (indicator.spawnButtonScript, info, indicator);
		var spawner = (UISpawnIndicator)s.Add(P + "Spawner", "UISpawnIndicator");
		spawner.indicator = image;
		s.Add(P + "Spawner", "SpawnerComponent");
		var path = (PathRenderer)s.Add(P + "Path", "PathRenderer");
		path.lr = (LineRenderer)s.Add(P + "Path", "LineRenderer");
		s.Add(P + "Waypoint", "WaypointComponent");
		((Projector)s.Add(P + "Radar", "Projector")).material = new Material((Shader)null);

		s.Object(C + "_WaveManager"); // before the spawner pool: a skirmish's waves read "_Spawners" before the pool hides it (both on OnGameInitSetupReady)
		var pool = (SpawnerPool)s.Add(C + "_SpawnerPool", "SpawnerPool");
		(pool.spawner, pool.path, pool.waypoint, pool.setupPathsOnLoad) = (spawner.gameObject, path.gameObject, s.Object(P + "Waypoint"), true);
		var waves = (WaveManager)s.Add(C + "_WaveManager", "WaveManager");
		var generator = (ProceduralWaveGenerator)s.Add(C + "_WaveManager", "ProceduralWaveGenerator");
		(waves.spawnerPool, waves.proceduralWaveGenerator, waves.radar, waves.enemyPool) = (pool, generator, s.Object(P + "Radar"), PoolManager.Pools["Enemies"]);
		waves.enemyPoolData = generator.enemyPool = EnemyPoolData();
		generator.waveManager = waves;
		s.Add(C + "UICanvasOverlay", "Canvas");
		Transform canvas = UIManager.Instance.mainCanvasGo.transform;
		Twitch(s, C + "TwitchManager", canvas); // host/Twitch.cs
		((UIWaveCounter)Wire(s, C + "WaveCounter", "UIWaveCounter")).transform.SetParent(canvas, false);
		((UIEnemyKillcountBar)Wire(s, C + "KillCounter", "UIEnemyKillcountBar")).transform.SetParent(canvas, false);
		if (LevelName.Instance.skirmishMode && LevelName.Instance.dlcName != "Campaign") return; // a Marsform map brings its own (UGCManager)
		foreach (var (name, at, points) in new[] { ("North", new Vector3(0f, 0f, 70f), new[] { new Vector3(0f, 0f, 45f), new Vector3(0f, 0f, 20f) }),
			("East", new Vector3(70f, 0f, 0f), new[] { new Vector3(45f, 0f, 0f), new Vector3(20f, 0f, 0f) }) })
		{
			var sp = (SpawnerComponent)s.Add(C + "_Spawners/" + name, "SpawnerComponent");
			sp.transform.position = at;
			(sp.spawnRadius, sp.spawnEarlyOK) = (3f, true);
			s.Add(C + "_Spawners/" + name + "/Path", "PathComponent");
			for (int i = 0; i < points.Length; i++)
			{
				var wp = (WaypointComponent)s.Add(C + "_Spawners/" + name + "/Path/Waypoint" + i, "WaypointComponent");
				wp.transform.position = points[i];
				wp.radius = 2f;
			}
		}
	}

	// The superweapons: the manager that produces them in the armory, the HUD buttons that take one as the cursor, and the cursors
	// (DBGameObjects by id) that follow the pointer over the ground and fire where the player clicks: the atom bomb, the freeze ray,
	// the shield (raises the buildings' shields in its range) and the orbital laser (each click sends a beam along two points).
	static readonly string[] superweapons = { "ORBITLASER", "ATOMBOMB", "FREEZERAY", "SHIELD" };

	static void Superweapons(Builder s)
	{
		LayerMask enemies = Mask("Enemy", "EnemyNoCollider", "EnemyBomber");
		var nuke = (Atombomb)Wire(s, P + "ATOMBOMB", "Atombomb");
		nuke.building = SuperweaponCursor(s, "ATOMBOMB", 1);
		nuke.building.senderID = HitEvent.SenderID.atombomb; // its hits carry the weapon (the atom-bomb rules of the enemies' hits and achievements)
		nuke.layerMask = enemies | Mask("Buildings", "Hub", "Unit", "Lander", "Monolith");
		nuke.bomb.SetActive(false);
		var freeze = (Freezeray)Wire(s, P + "FREEZERAY", "Freezeray");
		(freeze.building = SuperweaponCursor(s, "FREEZERAY", 1)).senderID = HitEvent.SenderID.freezeray;
		freeze.layerMask = enemies;
		var shield = (Shield)Wire(s, P + "SHIELD", "Shield");
		shield.building = SuperweaponCursor(s, "SHIELD", 1);
		shield.layerMask = Mask("Buildings", "Hub", "Lander");
		var beam = (Orbitlaser)Wire(s, P + "OrbitlaserBeam", "Orbitlaser");
		beam.building = SuperweaponCursor(s, "OrbitlaserBeam", 2);
		(beam.building.dataID, beam.building.senderID) = (new[] { "ORBITLASER" }, HitEvent.SenderID.orbitlaser);
		beam.activator = beam.GetComponent<ActivateSuperweaponOnClick>();
		(beam.layerMask, beam.hitLayerMask) = (Mask("Terrain"), enemies | Mask("Buildings", "Unit"));
		var orbit = (Orbitlaser2)Wire(s, P + "ORBITLASER", "Orbitlaser2");
		(orbit.building = SuperweaponCursor(s, "ORBITLASER", 0)).senderID = HitEvent.SenderID.orbitlaser;
		(orbit.orbitlaserPrefab, orbit.layerMask, orbit.pointerLayerMask, orbit.unitCountGO) = (beam.gameObject, enemies, Mask("Terrain"), null);

		var manager = (SuperweaponManager)s.Add("_Combat/_SuperweaponManager", "SuperweaponManager");
		foreach (string id in superweapons) manager.techtree.Add(new SuperweaponManager.TechtreeSuperweapons { id = id, dbSystemID = "DBTechAvailability" });
		var panel = (UISpecialWeaponsPanel)Wire(s, "_Combat/SuperweaponPanel", "UISpecialWeaponsPanel");
		panel.superweaponPanel.SetActive(false);
		foreach (string id in superweapons)
		{
			string path = "_Combat/SuperweaponPanel/superweaponPanel/Btn" + id;
			var button = (UIButton)Wire(s, path, "UIButton");
			panel.specialWeapons.Add(new UISpecialWeaponsPanel.weapons { id = id, button = button });
			var weapon = (UISpecialWeapon)s.Add(path, "UISpecialWeapon");
			(weapon.id, weapon.button) = (id, button);
		}
		panel.transform.SetParent(UIManager.Instance.mainCanvasGo.transform, false);
		// a building's info icons: one production slot (icon with its progress bar) per superweapon in the queue
		var icons = UIManager.Instance.buildingInfoIcons.GetComponent<UIBuildingInfoIcons>();
		icons.iconsSuperweaponResearch = new Image[superweapons.Length];
		icons.iconsSuperweaponResearchBar = new Image[superweapons.Length];
		for (int i = 0; i < superweapons.Length; i++)
		{
			var slot = new GameObject("SuperweaponResearch" + i, typeof(RectTransform));
			slot.transform.SetParent(icons.transform, false);
			slot.SetActive(false);
			icons.iconsSuperweaponResearch[i] = new GameObject("Icon", typeof(RectTransform)).AddComponent<Image>();
			icons.iconsSuperweaponResearchBar[i] = new GameObject("Bar", typeof(RectTransform)).AddComponent<Image>();
			icons.iconsSuperweaponResearch[i].transform.SetParent(slot.transform, false);
			icons.iconsSuperweaponResearchBar[i].transform.SetParent(slot.transform, false);
		}
	}

	// A superweapon's cursor: the weapon's building data (its range, strength...), the marker that follows the pointer over the
	// ground and the click that fires it (clicks = the points it takes; 0: the weapon takes the clicks itself).
	static Building SuperweaponCursor(Builder s, string id, int clicks)
	{
		string path = P + id;
		var b = (Building)s.Add(path, "Building");
		(b.isSuperweapon, b.dbSystemID, b.dataID) = (true, "DBDefence", new[] { id });
		var model = (MeshRenderer)s.Add(path + "/Model", "MeshRenderer");
		b.levels.Add(new Building.localLevel { go = new List<GameObject> { model.gameObject }, matGo = new List<Material>(), meshRenderer = model });
		b.prop.centerObject = s.Object(path + "/Model");
		var follow = (FollowMouse)s.Add(path, "FollowMouse");
		follow.layerMask = Mask("Terrain");
		prefabs[id] = b.gameObject;
		if (clicks == 0) return b;
		var click = (ActivateSuperweaponOnClick)Wire(s, path, "ActivateSuperweaponOnClick");
		(click.superweaponID, click.building, click.pointerLayerMask, click.followMouse, click.clickCount) = (id, b, Mask("Terrain"), follow, clicks);
		return b;
	}

	// The level's monolith (as its environment holds it, west of the landing point): a crew member sent to it scans it for its
	// research time (a timer over it), then it is collected; enemies that bring its health to nothing destroy it (lost).
	static void Monolith(Builder s)
	{
		var hud = (MonolithHUD)Wire(s, P + "MonolithTimer", "MonolithHUD");
		hud.rect = hud.gameObject.AddComponent<RectTransform>();
		const string M = "_Combat/Monolith";
		var box = (BoxCollider)s.Add(M, "BoxCollider");
		(box.size, box.center) = (new Vector3(2f, 6f, 2f), new Vector3(0f, 3f, 0f));
		box.gameObject.layer = Layer("Monolith");
		box.gameObject.tag = "monolith";
		box.transform.position = new Vector3(-25f, 0f, 15f);
		var monolith = (Monolith)Wire(s, M, "Monolith");
		var hit = (MonolithHit)Wire(s, M, "MonolithHit");
		(hit.monolith, hit.mCollider, hit.monolithRenderer, hit.healthbarScript) = (monolith, box, (MeshRenderer)s.Add(M + "/monolithGo", "MeshRenderer"), null);
		(monolith.monolithHit, monolith.uiTimer, monolith.crew) = (hit, hud.gameObject, null);
		monolith.monolithScanner.SetActive(false);
		foreach (string clip in new[] { "MonolithScanAnimationOpen", "MonolithScanAnimationClose" }) monolith.scannerAnimator.AddClip(new AnimationClip { name = clip }, clip);
		monolith.crewTarget.transform.localPosition = new Vector3(2.5f, 0f, 0f);
	}

	// A turret's weapon, a child of the building: its range (a trigger sphere that lists the enemies entering it), the head that
	// turns to the target (Y axis, then X axis, from where the aim ray is cast) and the gun; the AI picks the target and fires.
	// Machine gun (minigun upgrade), rocket launcher (mortar upgrade; rockets and mortar shells from the Projectiles pool), laser
	// (prisma upgrade), tesla (slows all targets in range; teleport upgrade) and the flamethrower of the drone tower (burns all in range).
	static partial void CombatParts(Builder s, string id, Building building)
	{
		string kind = id.Substring(0, id.Length - 2), path = P + id + "/Turret";
		if (projectiles == null || projectiles["Rocket"] == null) Projectiles(s);
		Vector3 center = building.prop.centerObject.transform.localPosition;
		s.Object(path).transform.localPosition = center;
		var range = (SphereCollider)s.Add(path, "SphereCollider");
		range.isTrigger = true;
		var checker = (TurretTargetChecker)s.Add(path, "TurretTargetChecker");
		checker.targetLayers = new List<LayerMask> { Mask("Enemy", "EnemyNoCollider", "EnemyBomber") };
		checker.sc = range;
		checker.attackFlyingBomber = kind == "ROCKET" || kind == "LASER";
		string weapon = kind == "MACHINEGUN" ? "Machinegun" : kind == "ROCKET" ? "Rocket" : kind == "LASER" ? "Laser" : kind == "TESLA" ? "Tesla" : "Flamethrower";
		var gun = (TurretWeapon)Wire(s, path, weapon);
		gun.targets = new List<Collider>();
		var aim = (TurretAim)s.Add(path, "TurretAim"); // brings the TurretAI it requires
		aim.YAxis = s.Object(path + "/YAxis").transform;
		aim.YAxis.localPosition = new Vector3(0f, 2.5f, 0f);
		aim.XAxis = s.Object(path + "/YAxis/XAxis").transform;
		aim.fastRotation = kind == "LASER";
		var ai = aim.GetComponent<TurretAI>();
		(ai.targetChecker, ai.turretAim, ai.turretWeapon, ai.building, ai.lockTarget, ai.targetTags) = (checker, aim, gun, building, true, new List<string>());
		ai.targetCount = kind == "TESLA" || kind == "DRONES" ? -1 : 1;
		gun.turretAI = ai;
		building.senderID = kind == "MACHINEGUN" ? HitEvent.SenderID.machinegun : kind == "ROCKET" ? HitEvent.SenderID.rocket : kind == "LASER" ? HitEvent.SenderID.laser
			: kind == "TESLA" ? HitEvent.SenderID.tesla : HitEvent.SenderID.drones;
		building.levels[0].go[0].GetComponent<BuildingHit>().turretTargetChecker = checker;
		Ranking(s, building);
		DefenceParts(s, kind, building);
		switch (gun)
		{
			case Machinegun mg:
				for (int i = 0; i < 2; i++)
				{
					mg.shootPositions.Add(s.Object(path + "/YAxis/XAxis/Barrel" + i).transform);
					mg.guns.Add(mg.shootPositions[i].gameObject);
					mg.gunfires.Add((ParticleSystem)s.Add(path + "/YAxis/XAxis/Barrel" + i + "/Fire", "ParticleSystem"));
					mg.gunfireStart.Add((ParticleSystem)s.Add(path + "/YAxis/XAxis/Barrel" + i + "/FireStart", "ParticleSystem"));
					mg.bulletParticles.Add((ParticleSystem)s.Add(path + "/YAxis/XAxis/Barrel" + i + "/Bullets", "ParticleSystem"));
				}
				(mg.machinegunSound, mg.minigunSoundLoopStart, mg.minigunSoundLoop, mg.minigunSoundLoopEnd) = ("MachinegunShot", "MinigunStart", "MinigunLoop", "MinigunEnd");
				mg.minigun.SetActive(false);
				// the minigun (special upgrade) sits on the head: it turns with the Y axis, aims with its own X axis and fires from its barrel
				mg.minigun.transform.SetParent(aim.YAxis, false);
				mg.minigunXRotate.transform.SetParent(mg.minigun.transform, false);
				mg.minigunRotate.transform.SetParent(mg.minigunXRotate.transform, false);
				mg.minigunShootPosition.transform.SetParent(mg.minigunRotate.transform, false);
				foreach (ParticleSystem p in new[] { mg.minigunFires, mg.minigunFireStart, mg.minigunBulletParticles }) p.transform.SetParent(mg.minigunShootPosition.transform, false);
				break;
			case Rocket rocket:
				rocket.bullet = projectiles["Rocket"];
				for (int i = 0; i < 2; i++) rocket.shootPositions.Add(s.Object(path + "/YAxis/XAxis/Launcher" + i));
				for (int i = 0; i < 2; i++) rocket.shootPositionsMortar.Add(s.Object(path + "/YAxis/XAxis/MortarLauncher" + i)); // the mortar head's two rocket launchers
				(rocket.shootSoundFX, rocket.aimSoundFX) = ("RocketShot", "RocketAim");
				foreach (GameObject g in new[] { rocket.mortarX, rocket.mortarY, rocket.mortarGun, rocket.mortarGunBarrel }) g.SetActive(false);
				break;
			case Laser laser:
				laser.targetChecker = checker;
				(laser.laserBulletPrefab, laser.prismaBulletPrefab) = (projectiles["LaserBeam"], projectiles["PrismaBeam"]);
				(laser.laserStartSound, laser.laserLoopSound, laser.laserEndSound) = ("LaserStart", "LaserLoop", "LaserEnd");
				(laser.prismaStartSound, laser.prismaloopSound, laser.prismaEndSound) = ("PrismaStart", "PrismaLoop", "PrismaEnd");
				laser.xPrisma.SetActive(false);
				break;
			case Tesla tesla:
				tesla.boltPrefab = projectiles["TeslaBolt"];
				tesla.bolts = new List<DigitalRuby.ThunderAndLightning.LightningBoltPrefabScript>();
				(tesla.teslaStartSound, tesla.teslaSingleSound, tesla.teslaEndSound) = ("TeslaStart", "TeslaShot", "TeslaEnd");
				tesla.teleportHead.SetActive(false);
				tesla.idleBolt.SetActive(false);
				break;
		}
	}

	static Dictionary<string, GameObject> projectiles;

	// The projectiles (pool "Projectiles"): the homing rocket, the mortar shell, the tesla's lightning bolt and the laser beams.
	static void Projectiles(Builder s)
	{
		projectiles = new Dictionary<string, GameObject>();
		var rocket = (RocketBullet)Wire(s, P + "Rocket", "RocketBullet");
		((SphereCollider)s.Add(P + "Rocket", "SphereCollider")).isTrigger = true;
		rocket.enemyLayer = Mask("Enemy", "EnemyNoCollider");
		rocket.audioTestManager = null;
		var mortar = (MortarTrajectory)Wire(s, P + "mortarBullet", "MortarTrajectory");
		mortar.enemyLayer = Mask("Enemy", "EnemyNoCollider");
		s.Add(P + "TeslaBolt", "LightningBoltPrefabScript");
		foreach (var p in new GameObject[] { rocket.gameObject, mortar.gameObject, s.Object(P + "TeslaBolt") })
		{
			projectiles[p.name] = p;
			Pool(s, "Projectiles", p);
		}
		projectiles["LaserBeam"] = s.Object(P + "LaserBeam");
		projectiles["PrismaBeam"] = s.Object(P + "PrismaBeam");
	}
}
