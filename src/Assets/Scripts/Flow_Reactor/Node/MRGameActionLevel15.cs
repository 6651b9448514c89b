/*
 * Drives a scripted level event in which two patches of ground collapse, reacting to the strings
 * "ACTION1", "ACTION2" and "ACTION3" passed to OnEvent. ACTION1 only starts three particle systems
 * and a camera shake. ACTION2 and ACTION3 each run a coroutine that plays effects, swaps an intact
 * patch for a group of physics shards and later freezes those shards again. The second coroutine
 * also swaps grid and terrain meshes and removes buildings, resource objects and crew members that
 * no longer have ground under them. It then rebuilds hub grids, paths and the build grid, and only
 * after that advances the flow to output 0.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Action", "MRGameActionLevel15", true, 1)]
    public class MRGameActionLevel15 : Node
    {
        /// <summary>
        /// Layers the downward raycasts must hit for a building, resource field or crew member to
        /// count as still standing; a miss means it is removed.
        /// </summary>
        public LayerMask layerMask;
        public GameObject destructionPatch01;
        public GameObject destructionPatch02;
        public GameObject shardGroup1;
        public GameObject shardGroup2;
        public GameObject navGridObstacle;
        public ParticleSystem ps01;
        public ParticleSystem ps02;
        public ParticleSystem ps03;
        public ParticleSystem psDustExplosion01;
        public ParticleSystem psDustExplosion02;

        public Transform soundPosition1;
        public Transform soundPosition1B;
        public Transform soundPosition2;
        public Transform soundPosition2B;
        public MeshCollider meshColliderTerrain;
        /// <summary>
        /// Terrain collision mesh given to meshColliderTerrain once the second patch has fallen.
        /// </summary>
        public Mesh terrainNew;
        public MeshFilter meshFilterGrid;
        public MeshCollider meshColliderGrid;
        /// <summary>
        /// Collision mesh put on patchX2Y1 when the first patch falls.
        /// </summary>
        public Mesh pathX2Y1NewCollider;
        public MeshCollider patchX2Y1;
        /// <summary>
        /// Becomes both the render mesh of meshFilterGrid and the collision mesh of
        /// meshColliderGrid after the second collapse.
        /// </summary>
        public Mesh gridNew;
        /// <summary>
        /// Prefab that replaces the "buildGrid" child of every hub building after the second
        /// collapse.
        /// </summary>
        public GameObject hubBuildGrid;
        public GameObject waypoint1;
        public GameObject waypoint2;
        public float amount;
        public int vibrato;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            // Size of the node's window in the flow editor.
            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            // Draws the node as a GUILayout window whose content comes from DoWindow.
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "MRGameActionLevel15", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {
            // The flexible space pushes the default node controls to the bottom of the window.
            GUILayout.FlexibleSpace();

            DefaultGUI(_id, windowRect, flowReactor);

            // Called after the controls so they get input first; the rest of the window then acts
            // as a drag handle.
            GUI.DragWindow();
        }

        /// <summary>
        /// Entering the node does nothing; all work starts from OnEvent.
        /// </summary>
        public override void DoNode<T>(T param)
        {
        }

        public override void OnEvent(string _value)
        {

            // Any value other than the three cases is ignored.
            switch (_value)
            {
                case "ACTION1":

                    // Emission is switched on before Play, since a system whose emission module is
                    // off would play without emitting new particles.
                    var em = ps01.emission;
                    em.enabled = true;
                    ps01.Play();
                    var em2 = ps02.emission;
                    em2.enabled = true;
                    ps02.Play();
                    var em3 = ps03.emission;
                    em3.enabled = true;
                    ps03.Play();

                    // This case does not call DoNextNode, so it never advances the flow by itself.
                    EventManager.instance.Raise(new CameraShakeEvent(3f, 0.3f, soundPosition2.transform, CameraShakeEvent.EaseShake.inOutEase));
                    break;

                case "ACTION2":

                    // Runs as a Unity coroutine on this component; nothing guards against a second
                    // start, so a repeated event runs another copy alongside the first.
                    StartCoroutine(Destruction01());
                    break;

                case "ACTION3":

                    StartCoroutine(Destruction02());
                    break;


            }

        }

        /// <summary>
        /// Collapses the first patch: shake, then 3 s later dust, then 0.2 s later the explosion
        /// sound and the new collider, then the shards replace the intact patch. It never calls
        /// DoNextNode, so the flow does not advance from this path.
        /// </summary>
        IEnumerator Destruction01()
        {
            var em = ps01.emission;
            em.enabled = true;
            ps01.Play();

            EventManager.instance.Raise(new CameraShakeEvent(6.0f, 0.4f, soundPosition1B.transform, CameraShakeEvent.EaseShake.inOutEase));
            yield return new WaitForSeconds(3f);
            var emDust = psDustExplosion01.emission;
            emDust.enabled = true;
            psDustExplosion01.Play();
            yield return new WaitForSeconds(0.2f);
            MasterAudio.PlaySound3DAtTransformAndForget("ExplosionLarge", soundPosition1.transform);
            // The collider changes in the same step as the sound, 0.05 s before the visible patch
            // is hidden.
            patchX2Y1.sharedMesh = pathX2Y1NewCollider;

            yield return new WaitForSeconds(0.05f);
            // The group is activated before GetComponentsInChildren runs, since by default that
            // call skips inactive children.
            shardGroup1.SetActive(true);
            destructionPatch01.SetActive(false);
            var array = shardGroup1.GetComponentsInChildren<Rigidbody>();
            // Releases one shard to physics every 0.05 s, so with 40 shards the release is spread
            // over 2 s.
            for (int i = 0; i < array.Length; i++)
            {
                var rb = array[i];

                rb.isKinematic = false;

                yield return new WaitForSeconds(0.05f);
            }
            // After 20 s the shards are made kinematic again, which stops their simulation and
            // leaves them where they came to rest.
            yield return new WaitForSeconds(20f);
            for (int i = 0; i < array.Length; i++)
            {
                var rb = array[i];
                rb.isKinematic = true;
            }
        }
        /// <summary>
        /// Collapses the second patch the same way as Destruction01, then reshapes the level and
        /// clears whatever lost its ground before advancing the flow.
        /// </summary>
        IEnumerator Destruction02()
        {
            var em = ps02.emission;
            em.enabled = true;
            ps02.Play();
            var em2 = ps03.emission;
            em2.enabled = true;
            ps03.Play();

            EventManager.instance.Raise(new CameraShakeEvent(6.0f, 0.4f, soundPosition2B.transform, CameraShakeEvent.EaseShake.inOutEase));
            yield return new WaitForSeconds(3f);
            var emDust = psDustExplosion02.emission;
            emDust.enabled = true;
            psDustExplosion02.Play();
            yield return new WaitForSeconds(0.2f);
            MasterAudio.PlaySound3DAtTransformAndForget("ExplosionLarge", soundPosition2.transform);
            shardGroup2.SetActive(true);
            destructionPatch02.SetActive(false);
            var array = shardGroup2.GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < array.Length; i++)
            {
                var rb = array[i];

                rb.isKinematic = false;

                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.05f);

            // set row 2
            meshFilterGrid.mesh = gridNew;



            meshColliderGrid.sharedMesh = gridNew;
            meshColliderTerrain.sharedMesh = terrainNew;
            navGridObstacle.gameObject.SetActive(true);


            yield return new WaitForSeconds(0.05f);
            // destruct all objects in row 2
            for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
            {
                // Casts a ray down from 10 units above each building's center object, reaching 100
                // units, so it tests from y+10 down to y-90. A miss raises DestroyManuallyEvent
                // with the instance id of the building's go; entries with a null building or null
                // go are skipped.
                if (BuildManager.Instance.buildedBuildings[i].building != null)
                {
                    GameObject _go = BuildManager.Instance.buildedBuildings[i].building.prop.centerObject;
                    RaycastHit _hit;

                    if (!Physics.Raycast(new Vector3(_go.transform.position.x, _go.transform.position.y + 10, _go.transform.position.z), -Vector3.up, out _hit, 100, layerMask))
                    {

                        if (BuildManager.Instance.buildedBuildings[i].go != null)
                        {
                            EventManager.instance.Raise(new DestroyManuallyEvent(BuildManager.Instance.buildedBuildings[i].go.GetInstanceID()));
                        }

                    }

                }

                // A random pause of up to 0.1 s per building staggers the destruction, so 20
                // buildings take at most about 2 s.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.1f));
            }


            // destruct all resources in row 2

            for (int i = 0; i < ResourcesManager.Instance.resourceFields.fields.Count; i++)
            {
                // Same downward test at each field position; fields[i] and fieldGO[i] are read
                // with the same index, so the two lists must stay in the same order.
                var _go = ResourcesManager.Instance.resourceFields.fields[i];
                RaycastHit _hit;

                if (!Physics.Raycast(new Vector3(_go.x, _go.y + 10, _go.z), -Vector3.up, out _hit, 100, layerMask))
                {
                    var item = ResourcesManager.Instance.fieldGO[i];
                    Destroy(item);
                }
            }

            // Crew members are found by scene search, which returns only active ones. Each one
            // with no ground below raises OnCrewNotOK and CrewDeadEvent and goes back to the
            // "CrewMembers" pool.
            var _crews = FindObjectsOfType<CrewMember>();
            for (int i = 0; i < _crews.Length; i++)
            {
                RaycastHit _hit;

                if (!Physics.Raycast(new Vector3(_crews[i].transform.position.x, _crews[i].transform.position.y + 10, _crews[i].transform.position.z), -Vector3.up, out _hit, 100, layerMask))
                {
                    EventManager.instance.Raise(new OnCrewNotOK());
                    EventManager.instance.Raise(new CrewDeadEvent(true, _crews[i].gameObject.GetInstanceID()));
                    PathologicalGames.PoolManager.Pools["CrewMembers"].Despawn(_crews[i].transform);
                }

            }



            // The list is refreshed before it is read again, since buildings may have been
            // destroyed by the sweep above.
            BuildManager.Instance.RefreshBuildedBuildingsList();
            for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
            {
                if (BuildManager.Instance.buildedBuildings[i].isHub)
                {
                    // Find looks for a direct child named "buildGrid". The old grid is removed at
                    // once with DestroyImmediate before the new one is parented at local (1.5, 0,
                    // 1.5), and one frame passes per hub.
                    var _bg = BuildManager.Instance.buildedBuildings[i].building.gameObject.transform.Find("buildGrid");
                    DestroyImmediate(_bg.gameObject);
                    GameObject _bgNew = Instantiate(hubBuildGrid, Vector3.zero, Quaternion.identity);

                    _bgNew.transform.parent = BuildManager.Instance.buildedBuildings[i].building.gameObject.transform;
                    _bgNew.transform.localPosition = new Vector3(1.5f, 0, 1.5f);
                    yield return null;
                }
            }

            // Fixed new local positions for the two waypoints, set before
            // OnRebuildSpawnerPathsEvent is raised.
            waypoint1.transform.localPosition = new Vector3(55.0f, 0, -75f);
            waypoint2.transform.localPosition = new Vector3(-45.0f, 0, -71f);

            // Spawner paths are rebuilt first, then after 1 s the grid, then after 0.5 s a second
            // building sweep runs.
            EventManager.instance.Raise(new OnRebuildSpawnerPathsEvent());
            yield return new WaitForSeconds(1f);
            EventManager.instance.Raise(new OnRebuildGridEvent());
            yield return new WaitForSeconds(0.5f);

            // destruct all objects in row 2
            for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
            {
                // Repeats the building sweep on the refreshed list, this time with random pauses
                // of up to 0.2 s.
                if (BuildManager.Instance.buildedBuildings[i].building != null)
                {
                    GameObject _go = BuildManager.Instance.buildedBuildings[i].building.prop.centerObject;
                    RaycastHit _hit;

                    if (!Physics.Raycast(new Vector3(_go.transform.position.x, _go.transform.position.y + 10, _go.transform.position.z), -Vector3.up, out _hit, 100, layerMask))
                    {

                        if (BuildManager.Instance.buildedBuildings[i].go != null)
                        {
                            EventManager.instance.Raise(new DestroyManuallyEvent(BuildManager.Instance.buildedBuildings[i].go.GetInstanceID()));
                        }

                    }

                }

                yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.2f));
            }


            // Shards stay dynamic for 20 s after everything else, then are frozen, and only then
            // does the flow advance to output 0.
            yield return new WaitForSeconds(20f);

            for (int i = 0; i < array.Length; i++)
            {
                var rb = array[i];
                rb.isKinematic = true;
            }
            flowReactor.DoNextNode(string.Empty, 0, this);
        }
    }
}
