using System.Collections;
using System.Collections.Generic;
using System.IO;
using Marsform;
using Newtonsoft.Json;
using UnityEngine;
using VolumetricFogAndMist;

// The user-made map (a Marsform .mform file) that a skirmish plays: reads LevelName's levelFilePath; once the base environment's
// terrain is in the scene it shapes it, lays the map's fog of war on the main camera's fog, builds the "_Spawners" group
// (per spawner one path through its waypoints), turns the map's crystals into resource fields (BuildResourcesSkirmish) and builds
// the build grid of the map's size, which goes on to the pathfinding grid.
public class UGCManager : MonoBehaviour
{
	public static bool nightLevel;
	public MarsformData data;
	public Color32[] fogData;
	public Color32[] tmpFog;

	void Awake()
	{
		nightLevel = false;
		if (!LevelName.Instance.skirmishMode || LevelName.Instance.dlcName == "Campaign" || !File.Exists(LevelName.Instance.levelFilePath))
		{
			return;
		}
		data = JsonConvert.DeserializeObject<MarsformData>(File.ReadAllText(LevelName.Instance.levelFilePath));
		fogData = data.fogOfWarData.fog;
		nightLevel = data.materialLightData.lightPreset == 2;
	}

	IEnumerator Start()
	{
		if (data == null)
		{
			yield break;
		}
		while (Terrain.activeTerrain == null)
		{
			yield return null;
		}

		Terrain terrain = Terrain.activeTerrain;
		Vector3 size = data.terrainData.terrainSize;
		terrain.terrainData.heightmapResolution = data.terrainData.heightData.GetLength(0);
		terrain.terrainData.size = size;
		terrain.transform.position = new Vector3(-size.x / 2, -50, -size.z / 2);
		terrain.terrainData.SetHeights(0, 0, data.terrainData.heightData);

		VolumetricFog fog = Camera.main != null ? Camera.main.GetComponent<VolumetricFog>() : null;
		if (fog != null)
		{
			tmpFog = (Color32[])fogData.Clone();
			fog.enabled = true;
			fog.fogOfWarTextureSize = 64;
			fog.ResetFogOfWar();
			fog.fogOfWarCenter = Vector3.zero;
			fog.fogOfWarSize = new Vector3(data.fogOfWarData.fogSize.x + 20, 0, data.fogOfWarData.fogSize.x + 20);
			fog.fogOfWarTextureData = tmpFog;
			float[] c = data.fogOfWarData.fogColor;
			fog.color = new Color(c[0], c[1], c[2], c[3]);
		}

		// the map's crystals are the skirmish's resource fields
		ResourcesManager.Instance.resourceFields = new ResourcesManager.ResourceFields { fields = new List<Vector3>(data.crystalData.crystals) };
		ResourcesManager.Instance.BuildResourcesSkirmish();

		GameObject group = new GameObject("_Spawners");
		for (int i = 0; i < data.spawnerData.spawners.Count; i++)
		{
			MarsformData.SpawnerData.Spawner s = data.spawnerData.spawners[i];
			GameObject spawner = new GameObject("spawner_" + i);
			spawner.transform.position = s.spawnerPosition;
			spawner.transform.parent = group.transform;
			spawner.AddComponent<SpawnerComponent>().spawnRadius = s.spawnerRadius;
			GameObject path = new GameObject("path_0");
			path.transform.parent = spawner.transform;
			path.AddComponent<PathComponent>();
			for (int j = 0; j < s.waypoints.Count; j++)
			{
				GameObject waypoint = new GameObject("waypoint_" + j);
				waypoint.transform.position = s.waypoints[j].waypointPosition;
				waypoint.transform.parent = path.transform;
				waypoint.AddComponent<WaypointComponent>().radius = s.waypoints[j].waypointRadius;
			}
		}

		GameObject.Find("_BuildGrid").GetComponent<GridProjectionSystem>().GenerateRuntime(data.spawnerData.gridSize);
	}
}
