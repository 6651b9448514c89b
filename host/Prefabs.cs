// The mission's prefabs and level world, made in code (engine prefabs and the level's environment are not written as Unity files; art
// is blank): the buildings by their database id, the hub cable, the resource field, the crew member, the lander, terrain, build grid,
// camera rig and the managers that play the mission, and the mission's UI (construction and lander buttons, resource bar, crew UI,
// camera tutorial). The UI parts are scene objects of the build; the rest is made once the scene has loaded (so the engine fills in
// no inspector values: every field is set here), prefabs as templates under the inactive root "_Prefabs", found by the game through
// the prefab database DBGameObjects and the PoolManager pools.
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	const string P = "_Prefabs/";
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	static GameObject uiPrefabs;
	static readonly string[] turrets = { "MACHINEGUN", "ROCKET", "LASER", "TESLA" };

	/// <summary>Combat prefabs (enemies, projectiles...) of the mission scene: host/Prefabs.Combat.cs.</summary>
	static partial void CombatPrefabs(Builder s);
	/// <summary>Weapon parts of a turret or drone building prefab (id = its first level, e.g. MACHINEGUN_1): host/Prefabs.Combat.cs.</summary>
	static partial void CombatParts(Builder s, string id, Building building);

	static int Layer(string name) { return LayerMask.NameToLayer(name); }
	static LayerMask Mask(params string[] names) { int m = 0; foreach (string n in names) m |= 1 << Layer(n); return m; }

	/// <summary>Call from the mission scene's build: its prefabs are made once it has loaded.</summary>
	static void MissionPrefabs(Builder s)
	{
		SceneManager.sceneLoaded -= MakePrefabs;
		SceneManager.sceneLoaded += MakePrefabs;
	}

	/// <summary>Call at the end of the mission scene's build: the mission's UI (after the ring menus and the HUD are made).</summary>
	static void MissionUI(Builder s)
	{
		// the UI prefabs are scene objects (their many UI references are filled in as the inspector would)
		uiPrefabs = s.Inactive("_UIPrefabs");
		s.Add("_UIPrefabs/buildingHUD", "RectTransform", "BuildingHUD");
		// the unit cards (crew and enemies; no card images are shipped) and the hubs left to build, shown over the lander
		s.Add("Canvas/Setcards", "RectTransform");
		var cards = (DataSetcardsManager)s.Add("Canvas/Setcards", "DataSetcardsManager");
		cards.dataUnits = ScriptableObject.CreateInstance<DataSetcards>();
		s.Set(s.Add("Canvas/EnergyHUD", "UIEnergyHUD"), "rectTransform", s.Add("Canvas/EnergyHUD", "RectTransform"));
		// the crew's UI: its health bar, the click marks, the selected count, the selection ring, the drag box
		Component bar = s.Add("_UIPrefabs/crewHealthbar", "UICrewHealthbar");
		s.Set(bar, "rectTransform", s.Add("_UIPrefabs/crewHealthbar", "RectTransform"));
		s.Set(bar, "healthbarGroup", s.Add("_UIPrefabs/crewHealthbar/Healthbar", "RectTransform"));
		s.Set(bar, "rtHealthBar", s.Add("_UIPrefabs/crewHealthbar/Healthbar/Bar", "RectTransform"));
		s.Set(bar, "values", s.Object("_UIPrefabs/crewHealthbar/Healthbar/Values"));
		foreach (string part in new[] { "", "/left", "/right", "/up", "/down", "/glow" }) s.Add("_UIPrefabs/warningIndicator" + part, "RectTransform", "Image");
		s.Add("_UIPrefabs/unitCountUI", "RectTransform", "Image");
		s.Add("_UIPrefabs/unitCountUI/Text", "RectTransform", "Text");
		foreach (string p in new[] { "cursorClickFX", "cursorEnemyClickFX", "sellIconUI" }) s.Object("_UIPrefabs/" + p);
		foreach (string p in new[] { "unitSelectionRing", "unitSelectionRingSecondary" }) ((Projector)s.Add("_UIPrefabs/" + p, "Projector")).material = new Material((Shader)null);
		// the resource bar (mass with its cost preview, crew, hubs left) and its show-all buttons
		foreach (string link in new[] { "UIMassResourceLink", "UICrewResourceLink", "UIEnergyResourceLink" }) s.Add("Canvas/HUD/" + link, "RectTransform", link);
		s.Add("Canvas/HUD/BtnShowAllMass", "RectTransform", "UIShowAllMass");
		s.Add("Canvas/HUD/BtnShowAllCrew", "RectTransform", "UIShowAllAvailableCrew");
		s.Add("Canvas/HUD/BtnShowAllPaths", "RectTransform", "UIShowAllPathsButton");
		// construction: the hub's ring menu builds the production and defence buildings, the lander's the hubs and barricades
		foreach (string id in new[] { "MACHINEGUN_1", "ROCKET_1", "LASER_1", "TESLA_1", "DRONES_1", "EXTRACTOR_1", "TECHCENTER", "ARMORY", "UPLINK", "HUB_1", "BARRICADE" })
		{
			string path = (id == "HUB_1" || id == "BARRICADE" ? "Canvas/RingMenuLander/Btn" : "Canvas/RingMenuHub/Btn") + id;
			Component b = s.Add(path, id == "BARRICADE" ? "UIConstructBarricadeBtn" : "UIConstructionBldBtn");
			s.Set(b, "id", id);
			s.Set(b, "dbSystemID", id.Contains("_") && !id.StartsWith("HUB") && !id.StartsWith("EXTRACTOR") ? "DBDefence" : "DBGlobal");
			s.Set(b, "button", s.Add(path, "UIButton"));
			s.Set(b, "buttonRect", s.Add(path, "RectTransform"));
			s.Set(b, "buildOnce", id == "TECHCENTER" || id == "ARMORY" || id == "UPLINK");
			s.Set(b, "isExtractor", id == "EXTRACTOR_1");
		}
		s.Set(s.Add("Canvas/RingMenuLander/BtnInfirmary", "UIRingInfirmaryBtn"), "button", s.Add("Canvas/RingMenuLander/BtnInfirmary", "UIButton"));
		for (int i = 0; i < 3; i++)
		{
			string path = "Canvas/RingMenuLander/BtnCrew" + (i + 1);
			Component b = s.Add(path, "UIButtonReinforcement");
			s.Set(b, "level", i);
			s.Set(b, "button", s.Add(path, "UIButton"));
		}
	}

	/// <summary>A prefab of the mission by its database id (null if there is none).</summary>
	public static GameObject Prefab(string id) { return prefabs.TryGetValue(id, out GameObject p) ? p : null; }

	// Once the mission scene has loaded (the databases are awake), its prefabs are made and go into the prefab database by id.
	static void MakePrefabs(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != "02_missionScene") return;
		prefabs.Clear();
		var s = new Builder();
		s.Inactive("_Prefabs");
		foreach (Transform ui in uiPrefabs.transform) Pool(s, "UI", ui.gameObject);
		foreach (string p in new[] { "psBuildingPlace", "psRankingUp1", "crewSpawnFX" }) Pool(s, "Particles", s.Add(P + p, "ParticleSystem").gameObject);
		GameObject cable = CablePrefab(s);
		foreach (string t in turrets) Turret(s, t + "_1", "DBDefence", 3, cable);
		Turret(s, "DRONES_1", "DBDefence", 4, cable);
		Building hub = BuildingPrefab(s, "HUB_1", "DBGlobal", 3, null);
		hub.isHub = true;
		HubParts(s, hub);
		Building extractor = BuildingPrefab(s, "EXTRACTOR_1", "DBGlobal", 3, cable);
		extractor.isExtractor = true;
		var snap = extractor.GetComponentsInChildren<GridProjectionSnapping>(true)[0];
		(snap.snapLayerMask, snap.snapOffset) = (Mask("GridHub"), extractor.prop.centerObject.transform.localPosition); // onto a resource field's grid
		ResourceField(s);
		s.Set(s.Add(P + "EXTRACTOR_1", "MassResourceHandler"), "building", extractor); // its production, with TURBO's and Twitch mode's mass
		BuildingPrefab(s, "TECHCENTER", "DBGlobal", 1, cable).isTechcenter = true;
		BuildingPrefab(s, "ARMORY", "DBGlobal", 1, cable).isArmory = true;
		BuildingPrefab(s, "UPLINK", "DBGlobal", 1, cable).isUplink = true;
		BarricadePrefabs(s); // host/Prefabs.Barricade.cs
		CombatPrefabs(s);
		Crew(s);
		MissionWorld(s);
		CameraTutorial(s, mode == LoadSceneMode.Additive);
		var db = DBSystemManager.Instance.ReturnRootDictionaryFromDB("DBGameObjects");
		foreach (var p in prefabs) db[p.Key] = new DBData.DBValues { dataGameObject = p.Value };
	}

	/// <summary>Puts a prefab into a pool under its name (the pool object is made when first named).</summary>
	public static void Pool(Builder s, string pool, GameObject prefab)
	{
		SpawnPool p = s.Object("_Pools/" + pool).GetComponent<SpawnPool>() ?? (SpawnPool)s.Add("_Pools/" + pool, "SpawnPool");
		p.poolName = pool;
		p.CreatePrefabPool(new PrefabPool(prefab.transform));
	}

	static Building Turret(Builder s, string id, string db, int levels, GameObject cable)
	{
		Building b = BuildingPrefab(s, id, db, levels, cable);
		b.isDefence = true;
		CombatParts(s, id, b);
		return b;
	}

	/// <summary>
	/// A building: the root (Building) with the level models (level 1 a child: box collider of the building's size, BuildingHit, renderer;
	/// the upgrade levels separate models), its centre and its footprint grid (projection, snapping to the pointer, click to build).
	/// </summary>
	public static Building BuildingPrefab(Builder s, string id, string db, int levels, GameObject cable)
	{
		string path = P + id;
		string[] ids = new string[levels];
		string baseId = id.EndsWith("_1") ? id.Substring(0, id.Length - 2) : id;
		for (int i = 0; i < levels; i++) ids[i] = levels == 1 ? id : baseId + "_" + (i + 1);
		var b = (Building)s.Add(path, "Building");
		b.dbSystemID = db;
		b.dataID = ids;
		b.cableGenerator = cable;
		b.layerMask = Mask("Terrain");
		b.layerMaskHub = Mask("Hub");
		b.gameObject.layer = Layer("Buildings");
		for (int i = 0; i < levels; i++) b.levels.Add(new Building.localLevel { go = new List<GameObject> { Model(s, i == 0 ? path + "/Level1" : P + ids[i] + "_Model", ids[i], b) }, matGo = new List<Material> { new Material((Shader)null) } });
		b.levels[0].meshRenderer = b.levels[0].go[0].GetComponent<MeshRenderer>();
		float size = DBSystemManager.Instance.ReturnFloatValue(db, ids[0], "_Size");
		b.prop.centerObject = s.Object(path + "/Center");
		b.prop.centerObject.transform.localPosition = new Vector3(size / 2f, 0f, size / 2f);
		Footprint(s, path + "/Grid", b).transform.localPosition = b.prop.centerObject.transform.localPosition;
		b.warningIndicator = Warning(s, path);
		prefabs[id] = b.gameObject;
		return b;
	}

	// The arrow at the screen's edge pointing at a building under attack (its image from the UI pool).
	static UIWarningIndicator Warning(Builder s, string path)
	{
		var w = (UIWarningIndicator)s.Add(path, "UIWarningIndicator");
		w.indicatorPrefab = uiPrefabs.transform.Find("warningIndicator").gameObject;
		return w;
	}

	// A level's model: a box of the building's size standing on the ground (its corner at the building's origin), hit by the enemies,
	// clicked by the player.
	static GameObject Model(Builder s, string path, string id, Building b)
	{
		float size = Mathf.Max(1f, DBSystemManager.Instance.ReturnFloatValue(b.dbSystemID, id, "_Size"));
		var box = (BoxCollider)s.Add(path, "BoxCollider");
		box.size = new Vector3(size, 3f, size);
		box.center = new Vector3(size / 2f, 1.5f, size / 2f);
		s.Add(path, "MeshRenderer");
		var hit = (BuildingHit)s.Add(path, "BuildingHit");
		(hit.building, hit.capsule) = (b, s.Object(P + "Capsule")); // CATAPULT's escape capsule (blank) for a manned building that falls
		s.Add(path, "BuildingPointerEvents"); // a click on the model opens the building's ring (it reads its building from the parent)
		box.gameObject.layer = Layer("Buildings");
		box.gameObject.tag = "building";
		return box.gameObject;
	}

	// The footprint grid of a building: projected on the hubs' build grids (on the global grid for a hub), red over obstacles;
	// it follows the pointer over the terrain and a click where it fits builds the building.
	static GridProjectionSnapping Footprint(Builder s, string path, Building b)
	{
		var gps = (GridProjectionSystem)s.Add(path, "GridProjectionSystem");
		gps.gridMaterialOK = new Material((Shader)null) { name = "GridOK" };
		gps.gridMaterialNotOK = new Material((Shader)null) { name = "GridNotOK" };
		gps.gridMaterialHubNotOK = new Material((Shader)null) { name = "GridHubNotOK" };
		gps.obstacleLayer = Mask("GridObstacles");
		gps.addMeshCollider = true;
		var init = (GridProjectionInitialization)s.Add(path, "GridProjectionInitialization");
		init.gps = gps;
		init.building = b;
		var input = (GridProjectionMouseInputHandler)s.Add(path, "GridProjectionMouseInputHandler");
		input.gps = gps;
		var snap = (GridProjectionSnapping)s.Add(path, "GridProjectionSnapping");
		snap.gps = gps;
		snap.gpsMI = input;
		snap.pointerLayerMask = Mask("Terrain");
		var events = (GridProjectionEventHandler)s.Add(path, "GridProjectionEventHandler");
		events.gps = gps;
		events.gpsMI = input;
		events.building = b;
		return snap;
	}

	// A hub: energy for the buildings in its radius, cable connectors (one per 40 energy of each level, on that level's model; the
	// SUPERCHARGE perk's extra one on the hub) and its build grid, a disc of cells in which other buildings may stand (merged into
	// one GridHub mesh when the hub is built).
	static void HubParts(Builder s, Building b)
	{
		string path = P + b.dataID[0];
		b.gameObject.layer = Layer("Hub");
		foreach (Building.localLevel l in b.levels) l.go[0].layer = Layer("Hub");
		var hub = (Hub)s.Add(path, "Hub");
		hub.building = b;
		hub.layerMask = Mask("Buildings");
		hub.resourceLayer = Mask("Obstacles");
		for (int level = 0; level < b.levels.Count; level++)
		{
			int connectors = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", b.dataID[level], "_EnergyProduction") / 40;
			for (int i = 0; i < connectors; i++)
			{
				string c = (level == 0 ? path + "/Level1" : P + b.dataID[level] + "_Model") + "/Connector" + i;
				Hub.HubCablePositions connector = Connector(s, c, b, 360f / connectors * i);
				s.Add(c + "/CablePos", "HubCablePosition"); // an upgraded hub finds its new level's connectors by it
				if (level == 0) hub.cablePositions.Add(connector);
			}
		}
		hub.additionalPosition = Connector(s, path + "/ConnectorSupercharge", b, 0f); // SUPERCHARGE's extra connector
		hub.additionalPosition.connector.SetActive(false); // until the perk shows it
		var quad = new Mesh { vertices = new[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, 0.5f) }, triangles = new[] { 0, 1, 2, 2, 1, 3 } };
		((MeshFilter)s.Add(P + "GridQuad", "MeshFilter")).sharedMesh = quad;
		s.Add(P + "GridQuad", "MeshRenderer");
		var grid = (GridProjectionHubSystem)s.Add(path + "/BuildGrid", "GridProjectionHubSystem");
		grid.transform.localPosition = b.prop.centerObject.transform.localPosition;
		grid.gps = grid;
		grid.quad = s.Object(P + "GridQuad");
		grid.radius = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", b.dataID[0], "_HubRadius");
		grid.gridMaterialOK = new Material((Shader)null) { name = "GridOK" };
		grid.quadBlockedMaterial = new Material((Shader)null) { name = "GridBlocked" };
		grid.quadBlockedOutlineMaterial = new Material((Shader)null) { name = "GridBlockedOutline" };
		grid.projectionLayer = Mask("Terrain", "GridHub", "GridObstacles");
		grid.yOffset = 0.05f;
		grid.Generate(false, false, false, string.Empty);
		grid.generationOK = false;
		foreach (GameObject q in grid.quads) grid.quadsNotOK.Add(false);
		var events = (GridProjectionEventHandler)s.Add(path + "/BuildGrid", "GridProjectionEventHandler");
		events.gps = grid;
		events.gpsHub = grid;
		events.building = b;
		events.isBuildGrid = true;
	}

	// A hub's cable connector at its centre, turned by the angle: the cable's end on it and the flare that shows whether it is taken.
	static Hub.HubCablePositions Connector(Builder s, string path, Building b, float angle)
	{
		GameObject c = s.Object(path);
		c.transform.localPosition = b.prop.centerObject.transform.localPosition;
		c.transform.localRotation = Quaternion.Euler(0f, angle, 0f);
		var flare = (LensFlare)s.Add(path + "/CablePos", "LensFlare");
		flare.transform.localPosition = new Vector3(0f, 2f, 1.5f);
		return new Hub.HubCablePositions(c, flare.transform, flare);
	}

	// The cable from a building to its hub's connector: a spline with a tube that grows along it.
	static GameObject CablePrefab(Builder s)
	{
		var cable = (SplineCableGenerator)s.Add(P + "Cable", "SplineCableGenerator");
		cable.sc = (Dreamteck.Splines.SplineComputer)s.Add(P + "Cable", "SplineComputer");
		cable.tg = (Dreamteck.Splines.TubeGenerator)s.Add(P + "Cable", "TubeGenerator");
		cable.tg.computer = cable.sc;
		cable.layerMask = Mask("Terrain");
		return cable.gameObject;
	}

	// The level's world and the managers that play it: a flat 200 m terrain, the landing point at its centre, the global build grid
	// around it (where hubs go), the lander, the camera rig, and the build, resource and command managers. Made inactive, wired,
	// then woken.
	static void MissionWorld(Builder s)
	{
		const string W = "_World/";
		s.Inactive("_World");
		var data = new TerrainData { heightmapResolution = 129, size = new Vector3(200f, 1f, 200f) }; // flat (art is blank)
		var terrain = (Terrain)s.Add(W + "_Environment/_Terrain", "Terrain");
		terrain.terrainData = data;
		((TerrainCollider)s.Add(W + "_Environment/_Terrain", "TerrainCollider")).terrainData = data;
		terrain.transform.position = new Vector3(-100f, 0f, -100f);
		terrain.gameObject.layer = Layer("Terrain");
		terrain.gameObject.tag = "terrain";
		Transform landing = s.Object(W + "_Environment/LandingPoint").transform;
		var level = (LevelManager)s.Add(W + "LevelManager", "LevelManager");
		level.landingPoint = landing;
		GameObject db = s.Object(W + "_DB");

		// the lander: lands by its animation (its last event readies the building), holds the crew, produces mass
		var lander = (Building)s.Add(W + "Lander", "Building");
		lander.isLander = true;
		lander.dataID = new[] { "LANDER" };
		lander.layerMask = Mask("Terrain");
		lander.layerMaskHub = Mask("Hub");
		lander.gameObject.layer = Layer("Lander");
		var box = (BoxCollider)s.Add(W + "Lander/Level1", "BoxCollider");
		box.size = new Vector3(8f, 6f, 8f);
		box.center = new Vector3(0f, 3f, 0f);
		box.gameObject.layer = Layer("Lander");
		box.gameObject.tag = "building";
		s.Add(W + "Lander/Level1", "MeshRenderer");
		var hit = (BuildingHit)s.Add(W + "Lander/Level1", "BuildingHit");
		(hit.building, hit.capsule) = (lander, s.Object(P + "Capsule")); // CATAPULT's escape capsule (blank) when the lander falls
		s.Add(W + "Lander/Level1", "BuildingPointerEvents");
		lander.levels.Add(new Building.localLevel { go = new List<GameObject> { box.gameObject }, matGo = new List<Material> { new Material((Shader)null) }, meshRenderer = box.GetComponent<MeshRenderer>() });
		lander.prop.centerObject = s.Object(W + "Lander/Center");
		lander.warningIndicator = Warning(s, W + "Lander");
		lander.infirmary = s.Inactive(W + "Lander/Infirmary"); // shown once built (it heals the crew leaving the lander)
		var landing2 = new AnimationClip { name = "LanderLanding_02" };
		foreach (var e in new[] { (0f, "PlayLandingAudio"), (1f, "StartGroundParticles"), (4.5f, "StopGroundParticles"), (5.5f, "Finish") })
			landing2.AddEvent(new AnimationEvent { time = e.Item1, functionName = e.Item2 });
		var anim = (Animation)s.Add(W + "Lander/Level1", "Animation");
		anim.clip = landing2;
		anim.AddClip(landing2, landing2.name);
		var events = (MainBldAnimationEvents)s.Add(W + "Lander/Level1", "MainBldAnimationEvents");
		events.building = lander;
		events.dynamicObstacle = (Apex.WorldGeometry.DynamicObstacle)s.Add(W + "Lander/Level1", "DynamicObstacle");
		events.dynamicObstacle.enabled = false;
		events.groundDust = (ParticleSystem)s.Add(W + "Lander/Level1/GroundDust", "ParticleSystem");
		events.groundDust2 = (ParticleSystem)s.Add(W + "Lander/Level1/GroundDust2", "ParticleSystem");
		events.landingDecal = s.Object(P + "LandingDecal");
		events.decalLayer = Mask("Terrain");
		Ranking(s, lander); // the crew's ranks: RAMBO's special soldiers arrive in it
		var main = (MainBld)s.Add(W + "Lander", "MainBld");
		main.building = lander;
		main.buildingHit = hit;
		main.crewMemberSpawnPoint = s.Object(W + "Lander/CrewSpawn");
		main.reinforcementShip = s.Object(W + "Lander/Level1/ReinforcementShip");
		main.clampsAnimation = (Animation)s.Add(W + "Lander/Level1/Clamps", "Animation");
		main.clampsOpen = new AnimationClip { name = "ClampsOpen" };
		main.clampsClose = new AnimationClip { name = "ClampsClose" };
		main.psIgnition = (ParticleSystem)s.Add(W + "Lander/Level1/Ignition", "ParticleSystem");
		main.psStartDust = (ParticleSystem)s.Add(W + "Lander/Level1/StartDust", "ParticleSystem");
		main.psCapsuleThrusters = new[] { (ParticleSystem)s.Add(W + "Lander/Level1/Thruster", "ParticleSystem") };
		main.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		var grid = (GridProjectionSystem)s.Add(W + "Lander/Grid", "GridProjectionSystem");
		grid.gridMaterialOK = grid.gridMaterialNotOK = new Material((Shader)null) { name = "GridNotOK" };
		grid.addMeshCollider = true;
		var gridInit = (GridProjectionInitialization)s.Add(W + "Lander/Grid", "GridProjectionInitialization");
		gridInit.gps = grid;
		gridInit.building = lander;
		gridInit.isLander = true;
		var landerEvents = (GridProjectionEventHandler)s.Add(W + "Lander/Grid", "GridProjectionEventHandler");
		(landerEvents.gps, landerEvents.building, landerEvents.isLanderGrid) = (grid, lander, true); // an obstacle while buildings are placed
		grid.transform.position = landing.position;

		// the global build grid around the landing point: the ground the hubs stand on
		var global = (GridProjectionSystem)s.Add(W + "_BuildGrid", "GridProjectionSystem");
		global.gridSize = new Vector3(60f, 20f, 60f);
		global.gridLayer = "GridGlobal";
		global.projectionLayer = Mask("Terrain");
		global.addMeshCollider = true;
		global.gridMaterialOK = new Material((Shader)null) { name = "GlobalGrid" };
		var globalEvents = (GridProjectionEventHandler)s.Add(W + "_BuildGrid", "GridProjectionEventHandler");
		globalEvents.gps = global;
		globalEvents.isGlobalGrid = true;

		// building: the construction site's parts, the container of the buildings, the lander as the first building
		var build = (BuildManager)s.Add(W + "BuildManager", "BuildManager");
		build.layerMask = Mask("Terrain");
		build.layerMaskPlaceBuilding = Mask("Terrain");
		build.buildingsContainer = s.Object(W + "_DB/_Buildings");
		foreach (string part in new[] { "csMainPillar", "csPlatform", "csSmallPillar", "csBase", "csCrane", "csMachine", "csCube", "csTop", "csGirder", "csMachineA", "flareLight", "volumeLight" })
			typeof(BuildManager).GetField(part).SetValue(build, s.Object(P + "ConstructionSite/" + part));
		build.landerBuildingInfo = new BuildManager.BuildedBuildingsInfo(lander, null, box.gameObject, "LANDER", false);
		build.buildedBuildings.Add(new BuildManager.BuildedBuildingsInfo(lander, null, box.gameObject, "LANDER", false));
		var resources = (ResourcesManager)s.Add(W + "ResourcesManager", "ResourcesManager");
		resources.layerMask = Mask("Terrain");
		resources.resourceFields = new ResourcesManager.ResourceFields();
		resources.resourcefieldObject = resources.resourcefieldObjectSkirmish = s.Object(P + "ResourceField");
		var crew = (CrewDistributionSystem)s.Add(W + "CrewDistributionSystem", "CrewDistributionSystem");
		crew.spherecastLayerMask = Mask("Buildings", "BuildingsInvisible", "Lander", "Hub", "Monolith", "MonolithSlot", "Enemy", "EnemyNoCollider");
		crew.raycastLayerMask = Mask("Terrain", "GridGlobal");
		crew.matPath = new Material((Shader)null);
		crew.selectionProjector = (Projector)s.Add(W + "CrewDistributionSystem/Selection", "Projector");
		// the drag box selecting crew (its late update follows the crew tool's, so the click that selects does not also send)
		var select = (UnitSelection)s.Add(W + "SelectionBox", "UnitSelection");
		select.selectionBox = (RectTransform)s.Add(W + "SelectionBox", "RectTransform");
		select.selectionBoxImage = (UnityEngine.UI.Image)s.Add(W + "SelectionBox", "Image");
		select.massText = (UnityEngine.UI.Text)s.Add(W + "SelectionBox/Mass", "Text");
		select.layerMask = Mask("Unit", "Enemy", "EnemyNoCollider", "Buildings", "Terrain");
		var commands = (CommandManager)s.Add(W + "CommandManager", "CommandManager");
		foreach (string c in new[] { "SelectBuilding", "Build", "AbortSelectBuilding", "Sell", "Upgrade", "Repair", "CrewActivateFromBuilding", "SendCrew", "AbortSendCrew", "InstallSpecialUpgrades", "ActivateRepairDrone" })
			typeof(CommandManager).GetField("cmd" + c).SetValue(commands, s.Add(W + "CommandManager/Cmd" + c, "Cmd" + c));

		// the camera rig: the fly-in moves the rig, pan moves the target, rotation turns the navigation, zoom moves the camera
		GameObject cam = GameObject.Find("Main Camera");
		var nav = (CameraNavigation)s.Add(W + "_UI/CameraRig/UIGameCamera", "CameraNavigation");
		nav.animationOverride = s.Object(W + "_UI/CameraRig");
		nav.target = s.Object(W + "_UI/CameraRig/UIGameCamera/Target");
		GameObject shake = s.Object(W + "_UI/CameraRig/UIGameCamera/Target/Shake");
		cam.transform.SetParent(shake.transform, false);
		nav.mainCam = cam.GetComponent<Camera>();
		nav.cameraRaycaster = cam.GetComponent<UnityEngine.EventSystems.PhysicsRaycaster>();
		nav.analogFX = cam.AddComponent<Colorful.AnalogTV>();
		nav.analogFX.enabled = false;
		((UICameraShake)s.Add(W + "_UI/CameraRig/UIGameCamera/Target/Shake", "UICameraShake")).root = shake;

		var energy = Object.FindObjectOfType<UIEnergyHUD>();
		if (energy != null) energy.collider = box;
		UIManager ui = UIManager.Instance;
		if (ui != null)
		{
			(ui.mainBld, ui.mainBldScript) = (lander, main);
			RingMenuLander landerMenu = ui.ringMenuLander;
			UIButtonReinforcement[] crewButtons = landerMenu.GetComponentsInChildren<UIButtonReinforcement>(true);
			(landerMenu.btnCrew1, landerMenu.btnCrew2, landerMenu.btnCrew3) = (crewButtons[0].button, crewButtons[1].button, crewButtons[2].button);
			foreach (UIButtonReinforcement b in crewButtons) (b.ringMenu, b.ringMenuLander) = (landerMenu, landerMenu);
			UIRingInfirmaryBtn infirmary = landerMenu.GetComponentsInChildren<UIRingInfirmaryBtn>(true)[0];
			(infirmary.ringMenu, landerMenu.btnInfirmary) = (landerMenu, infirmary.button);
			foreach (RingMenu menu in new RingMenu[] { ui.ringMenuHub, ui.ringMenuLander })
			{
				foreach (UIConstructionBldBtn b in menu.GetComponentsInChildren<UIConstructionBldBtn>(true)) b.ringMenu = menu;
				foreach (UIConstructBarricadeBtn b in menu.GetComponentsInChildren<UIConstructBarricadeBtn>(true)) b.ringMenu = menu;
			}
		}
		Transform world = s.Object("_World").transform;
		world.gameObject.SetActive(true);
		lander.currentCrewCount = level.levelProperties.startCrewPool + level.additionalCrew; // the crew the level starts with waits in the lander
		while (world.childCount > 0) world.GetChild(0).SetParent(null, true);
		Mission20Debug m20 = Object.FindObjectOfType<Mission20Debug>(); // THERISING: the group the Mission-20 tool raises holds the base (the rig stays under "_UI", as CameraNavigation needs)
		if (m20 != null) foreach (GameObject part in new[] { terrain.transform.parent.gameObject, global.gameObject, lander.gameObject, build.buildingsContainer, nav.animationOverride.transform.parent.gameObject }) part.transform.SetParent(m20.mainGroup.transform, true);
		if (ui != null) select.transform.SetParent(ui.mainCanvas.transform, false); // the mission's canvas (not a kept loading screen's)
		global.Generate(false, false, false, string.Empty);
	}

	// A crew member (pool CrewMembers): walks by the path-finding unit, fights, is hit and may turn into an infected enemy,
	// keeps its rank; the specialist is the same soldier.
	static void Crew(Builder s)
	{
		foreach (string name in new[] { "crewMember", "crewMemberSpecialist" })
		{
			string path = P + name;
			var body = (CapsuleCollider)s.Add(path, "CapsuleCollider");
			body.center = new Vector3(0f, 1f, 0f);
			body.height = 2f;
			body.radius = 0.4f;
			((Rigidbody)s.Add(path, "Rigidbody")).isKinematic = true;
			body.gameObject.layer = Layer("Unit");
			body.gameObject.tag = "crew";
			var crew = (CrewMember)s.Add(path, "CrewMember");
			var fsm = (CrewMemberFSM)s.Add(path, "CrewMemberFSM");
			var hit = (CrewHit)s.Add(path, "CrewHit");
			var rank = (RankingSystem)s.Add(path, "RankingSystem");
			float health = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CREW", "_Health");
			(crew.crewFSM, crew.crewRanking, crew.dbSystemID, crew.dbTempSystemID, crew.dataID) = (fsm, rank, "DBUnits", "DBBuildingsTemp", "CREW");
			(rank.crew, rank.rankingData) = (crew, new List<RankingData> { new RankingData(0, 0, health, health) });
			var animator = (Animator)s.Add(path, "Animator");
			(hit.crew, hit.animator, hit.crewInfected) = (crew, animator, Prefab("CREWINFECTED"));
			(fsm.crewMember, fsm.crewHit, fsm.animator) = (crew, hit, animator);
			fsm.crewIKHandling = (CrewIKHandling)s.Add(path, "CrewIKHandling");
			fsm.crewTargetSearch = (CrewMemberTargetSearch)s.Add(path, "CrewMemberTargetSearch");
			fsm.followEnemy = (Apex.Steering.Components.SteerForPursuitComponent)s.Add(path, "SteerForPursuitComponent");
			fsm.gunfireFX = new[] { (ParticleSystem)s.Add(path + "/Gunfire1", "ParticleSystem"), (ParticleSystem)s.Add(path + "/Gunfire2", "ParticleSystem") };
			s.Add(path, "SteerableUnitComponent");
			var ui = (UIUnit)s.Add(path, "UIUnit");
			(ui.isEnemy, ui.crew, ui.crewFSM, ui.matCrew) = (false, crew, fsm, new Material((Shader)null));
			Pool(s, "CrewMembers", body.gameObject);
		}
	}

	// A resource field: its extractor grid (an extractor's footprint fits it) shows while an extractor is placed in a hub's reach.
	static void ResourceField(Builder s)
	{
		const string F = P + "ResourceField";
		((SphereCollider)s.Add(F, "SphereCollider")).isTrigger = true;
		s.Object(F).layer = Layer("Obstacles");
		s.Object(F).tag = "resource";
		var gps = (GridProjectionSystem)s.Add(F + "/Grid", "GridProjectionSystem");
		float size = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "EXTRACTOR_1", "_Size");
		gps.gridSize = new Vector3(size, 10f, size);
		(gps.gridLayer, gps.projectionLayer, gps.addMeshCollider) = ("GridHub", Mask("Terrain"), true);
		gps.gridMaterialOK = gps.gridMaterialNotOK = new Material((Shader)null) { name = "ResourceField" };
		var events = (GridProjectionEventHandler)s.Add(F + "/Grid", "GridProjectionEventHandler");
		(events.gps, events.isExtractorGrid, events.extractorGhost) = (gps, true, s.Object(F + "/Grid/ExtractorGhost"));
		events.matResourcefieldFilled = gps.gridMaterialOK;
	}

	// The camera tutorial (shown in a profile's first mission or where the level asks for it): a flow of its steps, each waiting for
	// its control (pan, screen edge, rotate, zoom, reset); space skips to the end. It runs in a mission (the scene the level loads),
	// not on the campaign map, from the mission's start.
	static void CameraTutorial(Builder s, bool run)
	{
		var group = (CanvasGroup)s.Add("CameraTutorial", "RectTransform", "CanvasGroup").GetComponent<CanvasGroup>();
		group.alpha = 0f;
		group.gameObject.SetActive(false);
		if (UIManager.Instance != null) group.transform.SetParent(UIManager.Instance.mainCanvas.transform, false);
		GameObject root = s.Inactive("CameraTutorialFlow");
		((CameraTutorialManager)s.Add("CameraTutorialFlow", "CameraTutorialManager")).group = group; // on the running flow: its end finds it with the tutorial hidden
		var flow = new Flow(s, "CameraTutorialFlow");
		// it waits for the mission's start (the briefing left, the fly-in begun); then StartCameraTutorial shows it or passes it by
		var wait = (calnelio.FlowReactor.WaitForConditions)flow.Node("WaitForStartGame", "WaitForConditions");
		wait.conditions.Add(new calnelio.FlowReactor.WaitForConditions.Conditions { value = "STARTGAME" });
		Component started = flow.Node("OnStartGame", "OnStartGameEventListener");
		s.Set(started, "id", "STARTGAME");
		Component start = flow.Node("StartCameraTutorial");
		s.Set(start, "cameraTutorialPrefab", group.gameObject);
		s.Set(start, "cameraTutorialCanvasGroup", group);
		var steps = new List<Component>();
		foreach (object step in System.Enum.GetValues(typeof(calnelio.FlowReactor.CameraNavigationTutorial.TutorialSteps)))
		{
			Component node = flow.Node("Tutorial_" + step, "CameraNavigationTutorial");
			s.Set(node, "tutorialStep", step);
			s.Set(node, "canvasGroup", group);
			foreach (var f in node.GetType().GetFields())
			{
				if (f.FieldType == typeof(GameObject)) f.SetValue(node, s.Object("CameraTutorial/" + step + "/" + f.Name));
				else if (f.FieldType == typeof(UnityEngine.UI.Image) || f.FieldType == typeof(UnityEngine.UI.Text))
					f.SetValue(node, s.Add("CameraTutorial/" + step + "/" + f.Name, "RectTransform", f.FieldType.Name).GetComponent(f.FieldType));
			}
			steps.Add(node);
		}
		Component exit = steps[steps.Count - 1];
		flow.Next(started, wait);
		flow.Next(wait, start);
		flow.Next(start, steps[0], exit);
		for (int i = 0; i < steps.Count - 1; i++) flow.Next(steps[i], steps[i + 1], exit);
		root.SetActive(run);
	}
}
