/*
 * Runs an in-scene editor for spawners, their chains of waypoints and crystals, where each placed
 * object is paired with an entry in a UI hierarchy list. Each object and its list entry share a
 * name that holds its list position: "2" for a spawner or crystal, "2_1" for a waypoint. The
 * remove, radius and highlight methods parse that name back into indices, so every removal renames
 * the remaining objects to keep names and positions aligned. Update runs a throttled pass that
 * redraws each spawner's path as a line whose width follows the stored radii. It then drags
 * whichever object the current spawn mode makes pickable across the terrain. LoadSpawners and
 * LoadCrystals rebuild the scene from saved data through the same add methods the UI buttons use,
 * and Reset destroys all of it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Battlehub.RTGizmos;
using TMPro;
using I2.Loc;

namespace Marsform
{
    public class MarsformSpawnerEditor : MonoBehaviour
    {
        /// <summary>
        /// Pairs a spawner's scene object with its list entry, its line renderer and its ordered
        /// waypoints; Update draws the path through the waypoints in this list order.
        /// </summary>
        [System.Serializable]
        public class Spawner
        {
            public GameObject go;
            public GameObject spawnerUI;
            /// <summary>
            /// Update doubles this value to get the line width at the spawner's point;
            /// SetSpawnerRadius changes only this value, not the gizmo's radius.
            /// </summary>
            public float radius;
            public LineRenderer lineRenderer;

            public List<Waypoint> waypoints;

            public Spawner(GameObject _go, GameObject _spawnerUI, float _spawnerRadius, LineRenderer _lr)
            {
                go = _go;
                spawnerUI = _spawnerUI;
                lineRenderer = _lr;
                radius = _spawnerRadius;

                waypoints = new List<Waypoint>();
            }
        }

        /// <summary>
        /// One stop on a spawner's path; the lookups find it by its position in the owning
        /// spawner's list, which is encoded in its name, not by id.
        /// </summary>
        [System.Serializable]
        public class Waypoint
        {
            /// <summary>
            /// AddWaypoint fills this with the scene object's instance ID.
            /// </summary>
            public int id;
            public GameObject go;
            public GameObject waypointUI;
            /// <summary>
            /// The owning spawner's scene object.
            /// </summary>
            public GameObject spawner;
            public float radius;

            public Waypoint(GameObject _go, int _id, GameObject _spawner, float _waypointRadius, GameObject _waypointUI)
            {
                id = _id;
                go = _go;
                spawner = _spawner;
                waypointUI = _waypointUI;
                radius = _waypointRadius;
            }
        }

        /// <summary>
        /// Pairs a crystal's scene object with its list entry; both carry the crystal's list index
        /// as their name.
        /// </summary>
        [System.Serializable]
        public class Crystal
        {
            public GameObject go;
            public GameObject crystalUI;

            public Crystal(GameObject _go, GameObject _crystalUI)
            {
                go = _go;
                crystalUI = _crystalUI;
            }
        }

        #region variables
        public MarsformEditorUI editorUI;
        public GridProjectionSystem gps;
        public SpawnMode spawnMode;
        public bool snapToGrid;
        public GameObject spawner;
        public GameObject waypoint;
        public GameObject[] crystal;
        public GameObject spawnerGroup;
        public GameObject crystalGroup;
        public GameObject gridGroup;
        public LayerMask terrainLayermask;
        public LayerMask waypointLayermask;
        public LayerMask resourceLayerMask;
        /// <summary>
        /// Layer mask used by the drag raycast and by HighlightSpawnerWaypoint; Update copies
        /// waypointLayermask or resourceLayerMask into it by spawn mode, and mode none keeps
        /// whichever mask was set last.
        /// </summary>
        private LayerMask currentLayermask;
        public Color waypointNormalColor;
        /// <summary>
        /// A spawner's index in this list must equal the number in its name and the first part of
        /// its waypoints' names; each add and remove method keeps that true.
        /// </summary>
        public List<Spawner> spawners = new List<Spawner>();
        public List<Crystal> crystals = new List<Crystal>();

        
        [Header("UI")]
        public RectTransform hierarchySpawners;
        public RectTransform hierarchyCrystals;

        public GameObject spawnerUI;
        public GameObject waypointUI;
        public GameObject waypointRadiusUI;
        public Text txtWaypointRadius;
        public GameObject crystalUI;

        /// <summary>
        /// Time.time of the last throttled pass in Update.
        /// </summary>
        private float updateTick;
        /// <summary>
        /// Minimum gap in seconds between line rebuilds, so rebuilds happen at most about twenty
        /// times a second.
        /// </summary>
        private float tick = 0.05f;

        /// <summary>
        /// Terrain point found straight below the spot where the pick ray met the dragged object.
        /// </summary>
        Vector3 offsetPos = Vector3.zero;
        /// <summary>
        /// True only when this frame's downward terrain cast succeeded, so offsetPos is fresh.
        /// </summary>
        bool offsetOK = false;

        /// <summary>
        /// This gizmo's radius and the mesh's x scale hold the build area size as a tenth of the
        /// saved grid size; see LoadSpawners and GenerateGrid.
        /// </summary>
        public SphereColliderGizmo buildGird;
        public GameObject buildGridMesh;
        #endregion

        /// <summary>
        /// Decides which layer the mouse can pick and whether Update redraws the spawner paths.
        /// </summary>
        public enum SpawnMode
        {
            path,
            crystal,
            none
        }

        /// <summary>
        /// Button entry point: places a new spawner at the origin with radius 1.
        /// </summary>
        public void AddSpawnerUI()
        {
            AddSpawner(Vector3.zero, 1);
        }

        /// <summary>
        /// Creates the group object on first use, spawns the prefab rotated 90 degrees about X and
        /// names it after spawners.Count before the add, so an empty list gives "0" in either
        /// branch and the third spawner gets "2". Returns the list entry, not the scene object,
        /// because AddWaypoint reads the spawner index from that entry's name.
        /// </summary>
        public GameObject AddSpawner(Vector3 _spawnerPosition, float _spawnerRadius)
        {
            if (spawnerGroup == null)
            {
                spawnerGroup = new GameObject("spawner_GRP");
                spawnerGroup.transform.position = Vector3.zero;
            }
            GameObject newSpawner = Instantiate(spawner, _spawnerPosition, Quaternion.Euler(new Vector3(90, 0, 0)));
            newSpawner.transform.parent = spawnerGroup.transform;
            GameObject newSpawnerUI = Instantiate(spawnerUI);
            newSpawnerUI.transform.SetParent(hierarchySpawners, false);

            if(spawners.Count == 0)
            {
                newSpawnerUI.name = "0";
                newSpawner.name = "0";
            }
            else
            {
                newSpawnerUI.name = spawners.Count.ToString();
                newSpawner.name = spawners.Count.ToString();
            }

            LineRenderer lr = newSpawner.GetComponent<LineRenderer>();
            
            // Added before the button loop, so the label below reads the count after the add: the
            // first spawner is named "0" but labelled with 1.
            spawners.Add(new Spawner(newSpawner, newSpawnerUI, _spawnerRadius, lr));

            // The gizmo gets a back reference to this editor and starts at the given radius.
            var gizmo = newSpawner.GetComponent<SphereColliderGizmo>();
            gizmo.spawnerEditor = this;
            gizmo.radius = _spawnerRadius;
            
            // Buttons are found by name and wired through EventTrigger; the closures capture the
            // list entry object, not an index, so a click after renaming still resolves the
            // current index from the current name.
            Button[] buttons = newSpawnerUI.GetComponentsInChildren<Button>();

            for(int i=0;i< buttons.Length;i++)
            {
                if(buttons[i].name == "AddWaypoint")
                {
                    EventTrigger trigger1 = buttons[i].gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry1 = new EventTrigger.Entry();
                    entry1.eventID = EventTriggerType.PointerClick;
                    // Every waypoint added from the button starts at the origin with radius 1.
                    entry1.callback.AddListener((eventData) => { AddWaypoint(newSpawnerUI.gameObject, Vector3.zero, 1); });
                    EventTrigger.Entry entry2 = new EventTrigger.Entry();
                    entry2.eventID = EventTriggerType.PointerEnter;
                    entry2.callback.AddListener((eventData) => { editorUI.ShowTooltip("TOOLTIPADDWAYPOINT"); });
                    EventTrigger.Entry entry3 = new EventTrigger.Entry();
                    entry3.eventID = EventTriggerType.PointerExit;
                    entry3.callback.AddListener((eventData) => { editorUI.HideTooltip(); });
                    trigger1.triggers.Add(entry1);
                    trigger1.triggers.Add(entry2);
                    trigger1.triggers.Add(entry3);
                }
                else if(buttons[i].name == "DeleteSpawner")
                {
                    EventTrigger trigger1 = buttons[i].gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry1 = new EventTrigger.Entry();
                    entry1.eventID = EventTriggerType.PointerClick;
                    entry1.callback.AddListener((eventData) => { RemoveSpawner(newSpawnerUI.gameObject); });
                    EventTrigger.Entry entry2 = new EventTrigger.Entry();
                    entry2.eventID = EventTriggerType.PointerEnter;
                    entry2.callback.AddListener((eventData) => { editorUI.ShowTooltip("TOOLTIPDELETESPAWNER"); });
                    EventTrigger.Entry entry3 = new EventTrigger.Entry();
                    entry3.eventID = EventTriggerType.PointerExit;
                    entry3.callback.AddListener((eventData) => { editorUI.HideTooltip(); });
                    trigger1.triggers.Add(entry1);
                    trigger1.triggers.Add(entry2);
                    trigger1.triggers.Add(entry3);
                }
                else if (buttons[i].name == "Button")
                {
                    // The child named "Button" only shows the localized spawner label.
                    TextMeshProUGUI text = buttons[i].GetComponentInChildren<TextMeshProUGUI>();
                    text.text = LocalizationManager.GetTranslation("Marsform/SPAWNER") + ": " + spawners.Count.ToString();
                }
            }
            return newSpawnerUI;
        }

        /// <summary>
        /// Parses the spawner index from the list entry's name; int.TryParse leaves 0 on failure,
        /// so an unparsable name adds to spawner 0. The waypoint is parented under spawnerGroup,
        /// which AddSpawner creates.
        /// </summary>
        public void AddWaypoint(GameObject _spawnerUI, Vector3 _waypointPosition, float _waypointRadius)
        {
            int spawnerIndex = 0;
            int.TryParse(_spawnerUI.name, out spawnerIndex);

            GameObject newWaypoint = Instantiate(waypoint, _waypointPosition, waypoint.transform.rotation);
            newWaypoint.transform.parent = spawnerGroup.transform;

            GameObject newWaypointUI = Instantiate(waypointUI);
            newWaypointUI.transform.SetParent(hierarchySpawners, false);
            // The name uses the waypoint count before the add, so spawner 1 with two waypoints
            // gets "1_2" as its third.
            newWaypointUI.name = spawnerIndex + "_" + spawners[spawnerIndex].waypoints.Count;
            newWaypoint.name = spawnerIndex + "_" + spawners[spawnerIndex].waypoints.Count;

            // Places the new entry directly after the spawner's last waypoint entry, or after the
            // spawner entry when it has none, keeping each spawner's waypoints grouped under it in
            // the shared container. Example: spawner entry at 3, waypoints at 4 and 5, so the new
            // entry goes to 6.
            int siblingIndex = -1;
            if (spawners[spawnerIndex].waypoints.Count > 0)
            {
                siblingIndex = spawners[spawnerIndex].waypoints[spawners[spawnerIndex].waypoints.Count - 1].waypointUI.transform.GetSiblingIndex();
            }
            else
            {
                siblingIndex = spawners[spawnerIndex].spawnerUI.transform.GetSiblingIndex();
            }
            
            newWaypointUI.transform.SetSiblingIndex(siblingIndex + 1);

            spawners[spawnerIndex].waypoints.Add(new Waypoint(newWaypoint, newWaypoint.GetInstanceID(), spawners[spawnerIndex].go, _waypointRadius, newWaypointUI));

            var gizmo = newWaypoint.GetComponent<SphereColliderGizmo>();
            gizmo.spawnerEditor = this;
            gizmo.radius = _waypointRadius;

            Button[] buttons = newWaypointUI.GetComponentsInChildren<Button>();

            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].name == "DeleteWaypoint")
                {
                    EventTrigger trigger1 = buttons[i].gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry1 = new EventTrigger.Entry();
                    entry1.eventID = EventTriggerType.PointerClick;
                    entry1.callback.AddListener((eventData) => { RemoveWaypoint(newWaypointUI.gameObject); });
                    EventTrigger.Entry entry2 = new EventTrigger.Entry();
                    entry2.eventID = EventTriggerType.PointerEnter;
                    entry2.callback.AddListener((eventData) => { editorUI.ShowTooltip("TOOLTIPDELETEWAYPOINT"); });
                    EventTrigger.Entry entry3 = new EventTrigger.Entry();
                    entry3.eventID = EventTriggerType.PointerExit;
                    entry3.callback.AddListener((eventData) => { editorUI.HideTooltip(); });
                    trigger1.triggers.Add(entry1);
                    trigger1.triggers.Add(entry2);
                    trigger1.triggers.Add(entry3);
                }
            }
            // The label shows the spawner index, not the waypoint's own position.
            TextMeshProUGUI text = newWaypointUI.GetComponentInChildren<TextMeshProUGUI>();
            text.text = LocalizationManager.GetTranslation("Marsform/WAYPOINT") + ": " + spawnerIndex;
        }

        /// <summary>
        /// Splits the "s_w" name on its underscore character, so the name must contain one.
        /// Removing shifts later waypoints down one place, so the loop renames them: removing "0_1"
        /// from three waypoints turns the old "0_2" into "0_1".
        /// </summary>
        public void RemoveWaypoint(GameObject _waypointUI)
        {
            int spawnerIndex = 0;
            int waypointIndex = 0;
            string[] ids = _waypointUI.name.Split("_"[0]);
            int.TryParse(ids[0], out spawnerIndex);
            int.TryParse(ids[1], out waypointIndex);
            // Unity's Destroy takes effect at the end of the frame, while the list removal below
            // happens immediately.
            Destroy(spawners[spawnerIndex].waypoints[waypointIndex].go);
            Destroy(spawners[spawnerIndex].waypoints[waypointIndex].waypointUI);
            spawners[spawnerIndex].waypoints.RemoveAt(waypointIndex);
            //re index waypoints
            for (int i = 0; i < spawners[spawnerIndex].waypoints.Count; i++)
            {
                spawners[spawnerIndex].waypoints[i].go.name = (spawnerIndex + "_" + i).ToString();
                spawners[spawnerIndex].waypoints[i].waypointUI.name = (spawnerIndex + "_" + i).ToString();
            }
        }

        /// <summary>
        /// Destroys the spawner's waypoints, its scene object and its list entry, then drops it
        /// from the list.
        /// </summary>
        public void RemoveSpawner(GameObject _spawnerUI)
        {
            int spawnerIndex = 0;
            int.TryParse(_spawnerUI.name, out spawnerIndex);
            for (int i = 0; i < spawners[spawnerIndex].waypoints.Count; i++)
            {
                Destroy(spawners[spawnerIndex].waypoints[i].go);
                Destroy(spawners[spawnerIndex].waypoints[i].waypointUI);
            }
            Destroy(spawners[spawnerIndex].go);
            Destroy(_spawnerUI);

            // Later spawners move down one index here, so every remaining spawner and waypoint is
            // renamed: removing "1" of three turns the old "2" into "1" and its "2_0" into "1_0".
            spawners.RemoveAt(spawnerIndex);

            //re index spawners and waypoints
            for (int i = 0; i < spawners.Count; i++)
            {
                spawners[i].go.name = i.ToString();
                spawners[i].spawnerUI.name = i.ToString();
                for (int j = 0; j < spawners[i].waypoints.Count; j++)
                {
                    spawners[i].waypoints[j].go.name = i + "_" + j;
                    spawners[i].waypoints[j].waypointUI.name = i + "_" + j;
                }
            }
        }

        /// <summary>
        /// Changes only the stored value; the next throttled pass in Update applies it to the line
        /// width.
        /// </summary>
        public void SetSpawnerRadius(GameObject _spawnerUI, float _radius)
        {
            int spawnerIndex = 0;
            int.TryParse(_spawnerUI.name, out spawnerIndex);

            spawners[spawnerIndex].radius = _radius;
        }

        /// <summary>
        /// Resolves the waypoint with the same "s_w" parsing as RemoveWaypoint.
        /// </summary>
        public void SetWaypointRadius(GameObject _waypointUI, float _radius)
        {
            int spawnerIndex = 0;
            int waypointIndex = 0;
            string[] ids = _waypointUI.name.Split("_"[0]);
            int.TryParse(ids[0], out spawnerIndex);
            int.TryParse(ids[1], out waypointIndex);

            spawners[spawnerIndex].waypoints[waypointIndex].radius = _radius;
        }

        public void AddCrystalUI()
        {
            AddCrystal(Vector3.zero);
        }

        /// <summary>
        /// Picks a random prefab; the integer overload of Random.Range excludes its upper bound, so
        /// every index from 0 to Length-1 can come up. Group creation and naming follow the same
        /// pattern as AddSpawner.
        /// </summary>
        void AddCrystal(Vector3 _position)
        {
            if (crystalGroup == null)
            {
                crystalGroup = new GameObject("crystal_GRP");
                crystalGroup.transform.position = Vector3.zero;
            }

            GameObject newCrystal = Instantiate(crystal[UnityEngine.Random.Range(0,crystal.Length)], _position, Quaternion.identity);
            newCrystal.transform.parent = crystalGroup.transform;

            GameObject newCrystalUI = Instantiate(crystalUI);
            newCrystalUI.transform.SetParent(hierarchyCrystals, false);

            if (crystals.Count == 0)
            {
                newCrystalUI.name = "0";
                newCrystal.name = "0";
            }
            else
            {
                newCrystalUI.name = crystals.Count.ToString();
                newCrystal.name = crystals.Count.ToString();
            }

            crystals.Add(new Crystal(newCrystal, newCrystalUI));

            // Every button except DeleteCrystal gets the label; the count is read after the add,
            // so crystal "0" is labelled with 1.
            Button[] buttons = newCrystalUI.GetComponentsInChildren<Button>();

            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].name == "DeleteCrystal")
                {
                    EventTrigger trigger1 = buttons[i].gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry1 = new EventTrigger.Entry();
                    entry1.eventID = EventTriggerType.PointerClick;
                    entry1.callback.AddListener((eventData) => { RemoveCrystal(newCrystalUI.gameObject); });
                    trigger1.triggers.Add(entry1);
                }
                else
                {
                    TextMeshProUGUI text = buttons[i].GetComponentInChildren<TextMeshProUGUI>();
                    text.text = LocalizationManager.GetTranslation("Marsform/RESFIELD") + ": " + crystals.Count.ToString();
                }
            }
        }

        /// <summary>
        /// Same index parsing and renaming as RemoveSpawner: removing "0" of three crystals renames
        /// "1" and "2" to "0" and "1".
        /// </summary>
        public void RemoveCrystal(GameObject _crystalUI)
        {
            int crystalIndex = 0;
            int.TryParse(_crystalUI.name, out crystalIndex);
            Destroy(crystals[crystalIndex].go);
            Destroy(crystals[crystalIndex].crystalUI);

            crystals.RemoveAt(crystalIndex);

            for (int i = 0; i < crystals.Count; i++)
            {
                crystals[i].go.name = i.ToString();
                crystals[i].crystalUI.name = i.ToString();
            }
        }

        /// <summary>
        /// _visible toggles the whole group, and _editable toggles the gizmo component on every
        /// spawner and waypoint; nothing changes while the group does not exist.
        /// </summary>
        public void SetSpawnerGroupVisibility(bool _visible, bool _editable)
        {
            if(spawnerGroup != null)
            {
                spawnerGroup.SetActive(_visible);
                for (int i = 0; i < spawners.Count; i++)
                {
                    var colliderSpawner = spawners[i].go.GetComponent<SphereColliderGizmo>();
                    colliderSpawner.enabled = _editable;
                    for (int j = 0; j < spawners[i].waypoints.Count; j++)
                    {
                        var colliderWaypoint = spawners[i].waypoints[j].go.GetComponent<SphereColliderGizmo>();
                        colliderWaypoint.enabled = _editable;
                    }
                }
            }            
        }
       
        /// <summary>
        /// Also shows or hides the generated grid when one exists; the grid group's gizmo is found
        /// even when inactive.
        /// </summary>
        public void SetGridGroupVisibility(bool _visible, bool _editable)
        {
            if (gridGroup != null)
            {
                gridGroup.SetActive(_visible);
                gridGroup.GetComponentInChildren<SphereColliderGizmo>(true).enabled = _editable;
                if(gps.grid != null)
                {
                    gps.grid.SetActive(_visible);
                }
            }
        }

        /// <summary>
        /// The crystal loop runs even without a group, and each crystal's axis handles follow
        /// _editable.
        /// </summary>
        public void SetCrystalGroupVisibility(bool _visible, bool _editable)
        {
            if (crystalGroup != null)
            {
                crystalGroup.SetActive(_visible);
            }
                for (int i = 0; i < crystals.Count; i++)
                {
                    var colliderCrystal = crystals[i].go.GetComponent<SphereColliderGizmo>();
                    colliderCrystal.enabled = _editable;
                    if (colliderCrystal.axisGroup != null)
                    {
                        colliderCrystal.axisGroup.SetActive(_editable);
                    }
                }
        }

        /// <summary>
        /// Hides the placeholder mesh and turns its x scale back into a grid size by multiplying by
        /// ten: a scale of 5 generates a size of 50, the inverse of LoadSpawners.
        /// </summary>
        public void GenerateGrid()
        {
            buildGridMesh.GetComponent<MeshRenderer>().enabled = false;
            float colliderRadius = buildGridMesh.transform.localScale.x;
            gps.GenerateMarsform(colliderRadius * 10);
        }

        /// <summary>
        /// Shows the placeholder mesh again and destroys the generated grid object.
        /// </summary>
        public void ResetGrid()
        {
            buildGridMesh.GetComponent<MeshRenderer>().enabled = true;
            Destroy(gps.grid.gameObject);
        }

        /// <summary>
        /// Names with an underscore resolve to a waypoint's entry. A plain number resolves to a
        /// spawner's entry in path mode and otherwise to the crystal with that index. A null
        /// object, such as a release with nothing picked, returns at once.
        /// </summary>
        public void HighlightSpawnerWaypoint(GameObject _object)
        {
            Image[] images = new Image[0];
            if (_object == null)
            {
                return;
            }
            if (_object.name.Contains("_"))
            {
                int spawnerIndex = 0;
                int waypointIndex = 0;
                string[] ids = _object.name.Split("_"[0]);
                int.TryParse(ids[0], out spawnerIndex);
                int.TryParse(ids[1], out waypointIndex);
                images = spawners[spawnerIndex].waypoints[waypointIndex].waypointUI.GetComponentsInChildren<Image>();
            }
            else
            {
                int spawnerIndex = 0;
                int.TryParse(_object.name, out spawnerIndex);

                if (currentLayermask == waypointLayermask)
                {
                    images = spawners[spawnerIndex].spawnerUI.GetComponentsInChildren<Image>();
                }
                else
                {
                    images = crystals[spawnerIndex].crystalUI.GetComponentsInChildren<Image>();
                }
            }
            for (int i = 0; i < images.Length; i++)
            {
                if(images[i].name == "Highlight")
                {
                    // Starts the highlight fully transparent, then fades it to opaque over 0.2 s
                    // with two yoyo loops, so it flashes in and back out over 0.4 s.
                    images[i].color = new Color(160f / 255f, 1, 235f / 255f, 0);
                    images[i].DOFade(1, .2f).SetLoops(2, LoopType.Yoyo);
                }
            }
        }

        public void Update()
        {
            // Throttles the mask update and the path redraw to one pass per tick; the dragging
            // below still runs every frame.
            if (Time.time > updateTick + tick)
            {
                updateTick = Time.time;

                switch (spawnMode)
                {
                    case SpawnMode.path:
                        currentLayermask = waypointLayermask;
                        break;
                    case SpawnMode.crystal:
                        currentLayermask = resourceLayerMask;
                        break;
                }

                //update waypoints positions in line renderer
                if (spawnMode == SpawnMode.path)
                {

                    // Each spawner with n waypoints gets n+2 points: the spawner, its waypoints in
                    // list order and a fixed end point, all raised one unit above their objects.
                    for (int i = 0; i < spawners.Count; i++)
                    {
                        AnimationCurve curve = new AnimationCurve();
                        List<float> radiuses = new List<float>();

                        LineRenderer line = spawners[i].lineRenderer;
                        Vector3[] positions = new Vector3[spawners[i].waypoints.Count + 2];
                        positions[0] = new Vector3(spawners[i].go.transform.position.x, spawners[i].go.transform.position.y + 1, spawners[i].go.transform.position.z);
                        radiuses.Add(spawners[i].radius);
                        for (int j = 0; j < spawners[i].waypoints.Count; j++)
                        {
                            positions[j + 1] = new Vector3(spawners[i].waypoints[j].go.transform.position.x, spawners[i].waypoints[j].go.transform.position.y + 1, spawners[i].waypoints[j].go.transform.position.z);
                            radiuses.Add(spawners[i].waypoints[j].radius);
                        }
                        // The fixed end point sits at (0, 1, 0), and its 0.2 radius gives a width
                        // of 0.4.
                        positions[positions.Length - 1] = new Vector3(0, 1, 0);
                        radiuses.Add(0.2f);

                        line.positionCount = positions.Length;
                        line.SetPositions(positions);

                        // Keys are spread evenly along the line at time j/(count-1). With one
                        // waypoint that gives three keys at 0, 0.5 and 1, with widths of twice the
                        // spawner radius, twice the waypoint radius and 0.4.
                        for (int j = 0; j < positions.Length; j++)
                        {
                            curve.AddKey(j / ((float)positions.Length - 1), radiuses[j] * 2);
                        }

                        line.widthCurve = curve;
                    }
                }
            }
                // While the pointer is over UI, picking and dragging are skipped, so clicks on
                // list buttons never move scene objects.
                if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            // An external lock stops all picking and dragging.
            if (lockDrag)
            {
                return;
            }

            //terrain position under the mouse
            RaycastHit terrainHit;
            Ray terrainRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Finds the terrain point under the mouse every frame; it is the fallback target when
            // a dragged object cannot be placed on the ground below its hit point.
            if (Physics.Raycast(terrainRay, out terrainHit, Mathf.Infinity, terrainLayermask))
            {
                if (!snapToGrid)
                {
                    terrainSnapPosition = terrainHit.point;
                }
                else
                {
                    // Casting to int truncates toward zero: x 2.7 becomes 2 and x -2.7 becomes -2,
                    // while y is kept as is.
                    terrainSnapPosition = new Vector3((int)(terrainHit.point.x / 1f), terrainHit.point.y, (int)(terrainHit.point.z / 1f));
                }
            }

            //mouse drag
            if (Input.GetMouseButton(0))
            {
                // While the button is held, each frame raycasts again against the current mask; a
                // hit replaces the selection, and a miss keeps the previous selection.
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                bool rayHit = Physics.Raycast(ray, out hit, Mathf.Infinity, currentLayermask);
                if (rayHit)
                {
                    selectedObject = hit.collider.gameObject;
                }

                if (selectedObject != null)
                {
                    RaycastHit hit2;
                    // Casts straight down from the hit point onto the terrain so the object lands
                    // on the ground beneath it. If the pick ray missed, offsetOK stays false and
                    // the object follows terrainSnapPosition.
                    if (rayHit && Physics.Raycast(hit.point, -Vector3.up, out hit2, Mathf.Infinity, terrainLayermask))
                    {
                        offsetPos = new Vector3(hit2.point.x, hit2.point.y, hit2.point.z);
                        offsetOK = true;
                    }
                    else
                    {
                        offsetOK = false;
                    }
                }

                if (selectedObject != null)
                {
                    if (offsetOK)
                    {
                        if (snapToGrid)
                        {
                            // Applies the same toward-zero truncation as the terrain snap.
                            selectedObject.transform.position = new Vector3((int)(offsetPos.x / 1f), offsetPos.y, (int)(offsetPos.z / 1f));
                        }
                        else
                        {
                            selectedObject.transform.position = offsetPos;
                        }
                    }
                    else
                    {
                        selectedObject.transform.position = terrainSnapPosition;
                    }
                }
            }

            // On release, flashes the matching list entry and ends the drag.
            if (Input.GetMouseButtonUp(0))
            {
                HighlightSpawnerWaypoint(selectedObject);
                selectedObject = null;
            }
        }

        /// <summary>
        /// The dragged object; it stays set across frames while the button is held.
        /// </summary>
        GameObject selectedObject;

        Vector3 terrainSnapPosition;
        /// <summary>
        /// Public flag; while true, Update returns before any picking.
        /// </summary>
        public bool lockDrag;

        /// <summary>
        /// Starts a fresh list, so names count up again from "0", and rebuilds each spawner through
        /// AddSpawner. The entry it returns goes to AddWaypoint, which reads the index from its
        /// name. Spawners and grid are then hidden and not editable. A saved grid size of 50 gives
        /// a radius and x/z scale of 5.
        /// </summary>
        public void LoadSpawners(MarsformData.SpawnerData _data)
        {
            spawners = new List<Spawner>();

            for (int i = 0; i < _data.spawners.Count; i++)
            {
                GameObject o = AddSpawner(_data.spawners[i].spawnerPosition, _data.spawners[i].spawnerRadius);
                for (int j = 0; j < _data.spawners[i].waypoints.Count; j++)
                {
                    AddWaypoint(o, _data.spawners[i].waypoints[j].waypointPosition, _data.spawners[i].waypoints[j].waypointRadius);
                }
            }

            SetSpawnerGroupVisibility(false, false);
            SetGridGroupVisibility(false, false);

            buildGird.radius = _data.gridSize / 10f;
            buildGridMesh.transform.localScale = new Vector3(buildGird.radius, 1, buildGird.radius);
        }

        /// <summary>
        /// Rebuilds crystals at their saved positions through AddCrystal, leaving them visible but
        /// not editable.
        /// </summary>
        public void LoadCrystals(MarsformData.CrystalData _data)
        {
            crystals = new List<Crystal>();

            for (int i = 0; i < _data.crystals.Count; i++)
            {
                AddCrystal(_data.crystals[i]);
            }
            SetCrystalGroupVisibility(true, false);
        }

        /// <summary>
        /// Destroys every list entry and scene object, then the two groups along with any remaining
        /// children, and starts both lists empty again.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < spawners.Count; i++)
            {
                Destroy(spawners[i].spawnerUI);
                for (int j = 0; j < spawners[i].waypoints.Count; j++)
                {
                    Destroy(spawners[i].waypoints[j].waypointUI);
                    Destroy(spawners[i].waypoints[j].go);
                }

                Destroy(spawners[i].go);
            }

            for (int i = 0; i < crystals.Count; i++)
            {
                Destroy(crystals[i].go);
                Destroy(crystals[i].crystalUI);
            }
            Destroy(spawnerGroup);
            Destroy(crystalGroup);
            spawners = new List<Spawner>();
            crystals = new List<Crystal>();
            // Moves the grid group back to the origin.
            gridGroup.transform.position = new Vector3(0, 0, 0);

        }
    }
}
