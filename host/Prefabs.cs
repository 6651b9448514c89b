// The mission's prefabs, made in code (engine prefabs are not written as Unity files; art is blank): the buildings by their database
// id, the hub cable, the crew member and the construction-site parts. They are made once the mission scene has loaded (so the
// engine fills in no inspector values: every field is set here), as templates under "_Prefabs", an inactive root; the game
// instantiates them through the prefab database DBGameObjects (DBSystemManager) and the PoolManager pools.
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	const string P = "_Prefabs/";
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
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

	/// <summary>A prefab of the mission by its database id or pool name (null if there is none).</summary>
	public static GameObject Prefab(string id) { return prefabs.TryGetValue(id, out GameObject p) ? p : null; }

	// Once the mission scene has loaded (the databases are awake), its prefabs are made and go into the prefab database by id.
	static void MakePrefabs(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != "02_missionScene") return;
		prefabs.Clear();
		var s = new Builder();
		s.Inactive("_Prefabs");
		GameObject cable = CablePrefab(s);
		foreach (string t in turrets) Turret(s, t + "_1", "DBDefence", 3, cable);
		Turret(s, "DRONES_1", "DBDefence", 4, cable);
		Building hub = BuildingPrefab(s, "HUB_1", "DBGlobal", 3, null);
		hub.isHub = true;
		HubParts(s, hub);
		Building extractor = BuildingPrefab(s, "EXTRACTOR_1", "DBGlobal", 3, cable);
		extractor.isExtractor = true;
		s.Set(s.Add(P + "EXTRACTOR_1", "ResourceHandler"), "building", extractor);
		BuildingPrefab(s, "TECHCENTER", "DBGlobal", 1, cable).isTechcenter = true;
		BuildingPrefab(s, "ARMORY", "DBGlobal", 1, cable).isArmory = true;
		BuildingPrefab(s, "UPLINK", "DBGlobal", 1, cable).isUplink = true;
		BuildingPrefab(s, "BARRICADE", "DBGlobal", 1, null).isWall = true;
		CombatPrefabs(s);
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
		for (int i = 0; i < levels; i++) b.levels.Add(new Building.localLevel { go = new List<GameObject> { Model(s, i == 0 ? path + "/Level1" : P + ids[i] + "_Model", ids[i], db) }, matGo = new List<Material> { new Material((Shader)null) } });
		b.levels[0].meshRenderer = b.levels[0].go[0].GetComponent<MeshRenderer>();
		float size = DBSystemManager.Instance.ReturnFloatValue(db, ids[0], "_Size");
		b.prop.centerObject = s.Object(path + "/Center");
		b.prop.centerObject.transform.localPosition = new Vector3(size / 2f, 0f, size / 2f);
		Footprint(s, path + "/Grid", b);
		prefabs[id] = b.gameObject;
		return b;
	}

	// A level's model: a box of the building's size standing on the ground (its corner at the building's origin), hit by the enemies.
	static GameObject Model(Builder s, string path, string id, string db)
	{
		float size = Mathf.Max(1f, DBSystemManager.Instance.ReturnFloatValue(db, id, "_Size"));
		var box = (BoxCollider)s.Add(path, "BoxCollider");
		box.size = new Vector3(size, 3f, size);
		box.center = new Vector3(size / 2f, 1.5f, size / 2f);
		s.Add(path, "MeshRenderer", "BuildingHit");
		box.gameObject.layer = Layer("Buildings");
		box.gameObject.tag = "building";
		return box.gameObject;
	}

	// The footprint grid of a building: projected on the hubs' build grids (on the global grid for a hub), red over obstacles;
	// it follows the pointer over the terrain and a click where it fits builds the building.
	static void Footprint(Builder s, string path, Building b)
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
	}

	// A hub: energy for the buildings in its radius, cable connectors (one per 40 energy) and its build grid, a disc of cells
	// in which other buildings may stand (merged into one GridHub mesh when the hub is built).
	static void HubParts(Builder s, Building b)
	{
		string path = P + b.dataID[0];
		b.gameObject.layer = Layer("Hub");
		foreach (Building.localLevel l in b.levels) l.go[0].layer = Layer("Hub");
		var hub = (Hub)s.Add(path, "Hub");
		hub.building = b;
		hub.layerMask = Mask("Buildings");
		hub.resourceLayer = Mask("Obstacles");
		int connectors = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", b.dataID[0], "_EnergyProduction") / 40;
		for (int i = 0; i < connectors; i++)
		{
			GameObject c = s.Object(path + "/Level1/Connector" + i);
			c.transform.localPosition = b.prop.centerObject.transform.localPosition;
			c.transform.localRotation = Quaternion.Euler(0f, 360f / connectors * i, 0f);
			GameObject pos = s.Object(path + "/Level1/Connector" + i + "/CablePos");
			pos.transform.localPosition = new Vector3(0f, 2f, 1.5f);
			hub.cablePositions.Add(new Hub.HubCablePositions(c, pos.transform, null));
		}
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
}
