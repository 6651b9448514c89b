/*
 * Builds runtime clones of the level's authored spawners, paths and waypoints from prefabs and
 * keeps them in Pool entries. On OnGameInitSetupReady, when setupPathsOnLoad is set and paths are
 * not yet built, it finds the "_Spawners" group. SetupPathsManually then mirrors that hierarchy
 * and hides the authored group. On OnRebuildSpawnerPathsEvent it shows the group again and copies
 * authored waypoint positions onto the clones by index. It then calls WaveManager to set up paths.
 * The rebuild depends on allWaypoints and spawnerGrpTmp, which setup fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SpawnerPool : MonoBehaviour {


    [Serializable]
	public class Pool {
        [Serializable]
        public class WaypointPath {
            public string name;
            public List<WaypointComponent> waypoints = new List<WaypointComponent>();
            public PathRenderer pathRenderer;

            public WaypointPath(string _name, List<WaypointComponent> _wp, PathRenderer _pathRenderer) {
                name = _name;
                // The waypoint list is copied, so later changes to the caller's list do not affect
                // this path.
                waypoints = new List<WaypointComponent>(_wp);
                pathRenderer = _pathRenderer;
            }
        }
        public GameObject spawner;
        public float spawnRadius;
        public UISpawnIndicator spawnIndicator;
        public List<WaypointPath> paths = new List<WaypointPath>();

        public Pool(GameObject _spawner, float _spawnRadius, UISpawnIndicator _spawnIndicator) {
            spawner = _spawner;
            spawnRadius = _spawnRadius;
            spawnIndicator = _spawnIndicator;
        }
    }

    public GameObject spawner;
    public GameObject path;
    public GameObject waypoint;

    /// <summary>
    /// Replaced with a fresh list by SetupPathsManually; index i matches the i-th SpawnerComponent
    /// found under the authored group.
    /// </summary>
    public List<Pool> spawners = new List<Pool>();

    public bool setupPathsOnLoad = false;
    /// <summary>
    /// Set at the end of SetupPathsManually; SetupPaths returns early once it is true, so the event
    /// handler builds the clones only once.
    /// </summary>
    public bool pathsReady = false;

    /// <summary>
    /// Every cloned waypoint in spawner, then path, then waypoint order; RebuildSpawnerPaths relies
    /// on the authored waypoints being gathered in this same order.
    /// </summary>
    List<GameObject> allWaypoints = new List<GameObject>();

    /// <summary>
    /// Kept because the authored group is deactivated after setup, and GameObject.Find does not
    /// return inactive objects.
    /// </summary>
    private GameObject spawnerGrpTmp;

    public void OnEnable()
    {
        // Handlers are registered in OnEnable and removed in OnDisable, so events reach this
        // object only while it is enabled.
        EventManager.instance.AddListener<OnGameInitSetupReady>(SetupPaths);
        EventManager.instance.AddListener<OnRebuildSpawnerPathsEvent>(RebuildSpawnerPaths);

    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(SetupPaths);
        EventManager.instance.RemoveListener<OnRebuildSpawnerPathsEvent>(RebuildSpawnerPaths);
    }

    public void SetupPaths(OnGameInitSetupReady _event) {       

        if (!setupPathsOnLoad || pathsReady)
        {
            return;
        }

        // Requires an active object named "_Spawners"; GameObject.Find skips inactive objects.
        GameObject _spawnerGrp = GameObject.Find("_Spawners");

        SpawnerComponent[] _spawners = _spawnerGrp.GetComponentsInChildren<SpawnerComponent>();

        SetupPathsManually(_spawnerGrp, _spawners);
    }


    public void SetupPathsManually(GameObject _spawnerGrp, SpawnerComponent[] _spawners)
    {
        spawners = new List<Pool>();

        for (int i = 0; i < _spawners.Length; i++)
        {
            PathComponent[] paths = _spawners[i].GetComponentsInChildren<PathComponent>();

            // Clones copy the world position of the authored spawner but use identity rotation.
            GameObject newSpawner = Instantiate(spawner, _spawners[i].transform.position, Quaternion.identity);
            newSpawner.name = "spawner_" + i;

            UISpawnIndicator newSpawnIndicator = newSpawner.GetComponent<UISpawnIndicator>();

            // The index links the indicator to spawners[i], and the radius is copied onto both the
            // indicator and the clone's SpawnerComponent.
            newSpawnIndicator.spawnerIndex = i;
            newSpawnIndicator.spawnRadius = _spawners[i].spawnRadius;

            SpawnerComponent spawnerComponent = newSpawner.GetComponent<SpawnerComponent>();
            spawnerComponent.spawnRadius = _spawners[i].spawnRadius;

            newSpawnIndicator.spawnEarlyOK = _spawners[i].spawnEarlyOK;

            spawners.Add(new Pool(newSpawner, _spawners[i].spawnRadius, newSpawnIndicator));

            for (int j = 0; j < paths.Length; j++)
            {
                WaypointComponent[] wps = paths[j].GetComponentsInChildren<WaypointComponent>();
                GameObject newPath = Instantiate(path, paths[j].transform.position, Quaternion.identity);
                newPath.name = "path_" + j;
                PathRenderer pathRenderer = newPath.GetComponent<PathRenderer>();

                // spawners[i] is the Pool added just above, because the list was reset and gains
                // exactly one entry per outer iteration.
                newPath.transform.parent = spawners[i].spawner.transform;

                // Offsets get one zero vector per waypoint plus one after the loop, so a path with
                // 4 waypoints ends with 5 offsets.
                pathRenderer.offsets = new List<Vector3>();
                List<WaypointComponent> wpArr = new List<WaypointComponent>();

                for (int k = 0; k < wps.Length; k++)
                {
                    GameObject newWpoint = Instantiate(waypoint, wps[k].transform.position, Quaternion.identity);

                    pathRenderer.offsets.Add(new Vector3(0, 0, 0));

                    newWpoint.name = "waypoint_" + k;

                    // Waypoints are instantiated at world positions and then parented; setting
                    // transform.parent keeps the world position.
                    newWpoint.transform.parent = newPath.transform;
                    wpArr.Add(newWpoint.GetComponent<WaypointComponent>());

                    wpArr[wpArr.Count - 1].radius = wps[k].radius;

                    allWaypoints.Add(newWpoint);
                }
                pathRenderer.offsets.Add(new Vector3(0, 0, 0));
                spawners[i].paths.Add(new Pool.WaypointPath(newPath.name, wpArr, pathRenderer));

                // The indicator receives one Paths entry per path, in the same order as the Pool's
                // paths.
                spawners[i].spawnIndicator.paths.Add(new UISpawnIndicator.Paths(pathRenderer));
            }

            newSpawner.transform.parent = transform;
        }

        spawnerGrpTmp = _spawnerGrp;

        // Hides the authored hierarchy so only the clones stay visible; spawnerGrpTmp keeps it
        // reachable for a rebuild.
        _spawnerGrp.SetActive(false);

        pathsReady = true;
    }

    /// <summary>
    /// Needs SetupPathsManually to have run, since it uses spawnerGrpTmp and allWaypoints; the
    /// authored group stays active afterwards.
    /// </summary>
    private void RebuildSpawnerPaths(OnRebuildSpawnerPathsEvent _event) {

        spawnerGrpTmp.SetActive(true);

        SpawnerComponent[] _spawners = spawnerGrpTmp.GetComponentsInChildren<SpawnerComponent>();


        List<GameObject> allHeroWpts = new List<GameObject>();
        //rebuild paths
        for (int i = 0; i < _spawners.Length; i++) {

            PathComponent[] paths = _spawners[i].GetComponentsInChildren<PathComponent>();

            for (int j = 0; j < paths.Length; j++)
            {
                WaypointComponent[] wps = paths[j].GetComponentsInChildren<WaypointComponent>();

                for (int k = 0; k < wps.Length; k++)
                {
                    allHeroWpts.Add(wps[k].GetComponent<Transform>().gameObject);
                }
            }
        }

        // Pairs clones with authored waypoints by index. If spawner 0 has a 3-waypoint path and
        // spawner 1 has a 2-waypoint path, indices 0–2 belong to spawner 0 and 3–4 to spawner 1 in
        // both lists. Local positions are copied, relative to each waypoint's own path parent.
        for (int i = 0; i < allWaypoints.Count; i++) {
            allWaypoints[i].transform.localPosition = allHeroWpts[i].transform.localPosition;
        }

        // Runs only after every clone has moved, so WaveManager sees the updated positions.
        WaveManager.Instance.SetupPaths();
    }

}
