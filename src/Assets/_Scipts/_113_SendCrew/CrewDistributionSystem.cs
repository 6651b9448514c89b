/*
 * Runs the send-crew tool: once activated, each LateUpdate casts from the mouse to find the
 * hovered object, picks the selection entry nearest the hit point, draws a raised curved path from
 * it with the LineRenderer and tints the shared path material by what is hovered. Releasing the
 * move key turns the hit layer into a Target and executes cmdSendCrew through CommandManager with
 * nearestSelection, target and selection. SendCrew and its wrappers then either spawn a pooled
 * crew member out of a building or redirect an existing crew member's state machine. Activation,
 * group hotkeys and game events all feed the shared selection, target, groupSelection and
 * freezeCrewDistribution fields, and Deactivate resets them.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CrewDistributionSystem : MonoBehaviour
{
    /// <summary>
    /// Cached singleton reference, filled lazily by the Instance getter.
    /// </summary>
    private static CrewDistributionSystem instance;
    // Instance accessor.
    public static CrewDistributionSystem Instance
    {
        // Looks up an existing component in the scene on first use and creates a new GameObject
        // carrying one only if none exists, so later calls return the cached reference.
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CrewDistributionSystem)) as CrewDistributionSystem;
                if (instance == null)
                {
                    instance = new GameObject("_CrewDistributionSystem").AddComponent<CrewDistributionSystem>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Minimum gap after nextDelay before a move-key release can send. ActivateGlobal sets
    /// nextDelay to Time.time, so with activation at 10.00 a release at 10.01 is ignored and one at
    /// 10.03 is accepted.
    /// </summary>
    private float delayTime = 0.02f;

    /// <summary>
    /// One possible source of crew: either a crew member transform or a building holding crew.
    /// SendCrew spawns from the building when both building and isBuilding are set, and otherwise
    /// moves the transform itself.
    /// </summary>
    [System.Serializable]
    public class Selection
    {
        public bool isCrew;
        public bool isSpecialCrew;
        public bool isBuilding;
        public bool isLander;
        public bool isHub;
        public Transform selectionTransform;
        public Building building;
        /// <summary>
        /// Marks the entry as ordinary crew only; every other flag keeps its default false and
        /// building stays null.
        /// </summary>
        public Selection(Transform _transform)
        {
            selectionTransform = _transform;
            isCrew = true;
        }
        /// <summary>
        /// Full constructor without the special-crew flag, which is forced to false.
        /// </summary>
        public Selection(Transform _transform, bool _isCrew, bool _isBuilding, bool _isLander, bool _isHub, Building _building)
        {
            selectionTransform = _transform;
            isCrew = _isCrew;
            isSpecialCrew = false;
            isBuilding = _isBuilding;
            isLander = _isLander;
            isHub = _isHub;
            building = _building;
        }
        /// <summary>
        /// Same as the previous constructor but lets the caller mark special crew, which LateUpdate
        /// checks in a separate nearest-entry pass that overrides the ordinary one.
        /// </summary>
        public Selection(Transform _transform, bool _isCrew, bool _isSpecialCrew, bool _isBuilding, bool _isLander, bool _isHub, Building _building)
        {
            selectionTransform = _transform;
            isCrew = _isCrew;
            isSpecialCrew = _isSpecialCrew;
            isBuilding = _isBuilding;
            isLander = _isLander;
            isHub = _isHub;
            building = _building;
        }
    }
    /// <summary>
    /// Where crew is sent. SendCrew tests isMonolithSlot first, then targetBuilding, isMonolith,
    /// isEnemy and isBunker, and falls back to moving to targetPosition.
    /// </summary>
    [System.Serializable]
    public class Target
    {
        public bool isBuilding;
        public bool isHub;
        public bool isLander;
        public bool isMonolith;
        public bool isMonolithSlot;
        public bool isEnemy;
        public bool isBunker;
        public GameObject targetGameObject;
        public Building targetBuilding;
        public Vector3 targetPosition;
        /// <summary>
        /// General constructor; isBunker and isMonolithSlot stay false.
        /// </summary>
        public Target(bool _isBuilding, bool _isHub, bool _isLander, bool _isMonolith, bool _isEnemy, Building _building, Vector3 _pos, GameObject _gameObject)
        {
            isBuilding = _isBuilding;
            isHub = _isHub;
            isLander = _isLander;
            isMonolith = _isMonolith;
            isEnemy = _isEnemy;
            targetBuilding = _building;
            targetPosition = _pos;
            targetGameObject = _gameObject;
        }
        /// <summary>
        /// Bunker target: only isBunker can be true, there is no building, and the crew is aimed at
        /// _gameObject's transform.
        /// </summary>
        public Target(bool _isBunker, Vector3 _pos, GameObject _gameObject)
        {
            isBuilding = false;
            isHub = false;
            isLander = false;
            isMonolith = false;
            isEnemy = false;
            isBunker = _isBunker;
            targetBuilding = null;
            targetPosition = _pos;
            targetGameObject = _gameObject;
        }
        /// <summary>
        /// Monolith-slot target; isMonolithSlot makes SendCrew open the slot's ring instead of
        /// moving any crew.
        /// </summary>
        public Target(Vector3 _pos, GameObject _gameObject)
        {
            isBuilding = false;
            isHub = false;
            isLander = false;
            isMonolith = false;
            isEnemy = false;
            isBunker = false;
            isMonolithSlot = true;
            targetBuilding = null;
            targetPosition = _pos;
            targetGameObject = _gameObject;
        }
    }
    public LayerMask layerMask;
    /// <summary>
    /// Mask for the 1-unit sphere cast and for the thin ray that refines it onto buildings.
    /// </summary>
    public LayerMask spherecastLayerMask;
    /// <summary>
    /// Fallback mask, used only when the sphere cast hits nothing.
    /// </summary>
    public LayerMask raycastLayerMask;

    /// <summary>
    /// Current source candidates. Activation methods and Deactivate replace the list rather than
    /// clearing it, and ActivateFromCrew stores the caller's list itself, so removals in LateUpdate
    /// change that list too.
    /// </summary>
    public List<Selection> selection = new List<Selection>();
    public bool isActive;

    public Color pathColorActive;
    public Color pathColorDeactive;
    public Color pathColorEnemy;
    public Material matPath;
    public Projector selectionProjector;

    /// <summary>
    /// Path renderer; if none is assigned, each activation method adds one to this GameObject.
    /// </summary>
    public LineRenderer lr;
    private Vector3 lastMousePosition;
    /// <summary>
    /// True only in the frame the pan key is released more than 12 pixels away from where it was
    /// pressed; it suppresses both abort and send in that frame.
    /// </summary>
    private bool cameraHasPanned;

    /// <summary>
    /// Cleared every frame and set when the move-key press happens over a UI element, which then
    /// blocks the send check.
    /// </summary>
    private bool clickedOnUI = false;
    /// <summary>
    /// Stored groups keyed 1 to 5, each a copy of the selection list at the moment it was assigned.
    /// </summary>
    private Dictionary<int, List<Selection>> groupSelections = new Dictionary<int, List<Selection>>();
    float nextDelay;
    /// <summary>
    /// Index into selection of the entry the path is drawn from and that is passed to cmdSendCrew.
    /// It keeps its previous value when no entry is in range in a frame.
    /// </summary>
    int nearestSelection = 0;
    /// <summary>
    /// Last target built on a move-key release, or set by the automatic send methods; SendCrew
    /// reads it.
    /// </summary>
    public Target target;

    private List<Transform> uiBuildingCircles = new List<Transform>();
    public GameObject unitCountGO;
    private Text unitCountText;
    private Image unitCountBG;
    public Sprite unitCountBGDeactiveSprite;
    public Sprite unitCountBGActiveSprite;
    private Vector3 startPosition = Vector3.zero;
    private bool crewSystemEnabled = false;
    private Building mouseOverBuilding;
    /// <summary>
    /// Building component of the hovered collider's parent, reloaded only when that parent's
    /// instance ID changes; set to null with ID -1 while hovering anything other than a building or
    /// lander.
    /// </summary>
    private Building tmpBuildingScript;
    private int tmpBuildingInstanceID;
    /// <summary>
    /// Set when a scatter target was sent as a group. While true, stale entries are kept, the sent
    /// source is not removed, SendCrew spreads positions randomly and units are not deselected one
    /// by one.
    /// </summary>
    private bool groupSelection = false;
    /// <summary>
    /// True only after ActivateGlobal; while set, a scatter target is sent with single-target
    /// parameters even when several entries are selected.
    /// </summary>
    private bool activatedFromShortcut = false;
    /// <summary>
    /// Set by SendCrew when it opens a monolith slot ring; path drawing and sending stop until
    /// ActivateGlobal clears it.
    /// </summary>
    public bool freezeCrewDistribution;
    /// <summary>
    /// While true, the crew tool key cannot toggle the tool.
    /// </summary>
    private bool bugreportActive = false;

    /// <summary>
    /// Bindings read by name in Start and again whenever hotkey options change.
    /// </summary>
    private KeyInput crewToolKey;
    private KeyInput panCameraKey;
    private KeyInput crewAbortKey;
    private KeyInput crewMoveKey;
    /// <summary>
    /// Inline group bindings; Start replaces them with lookups by name, so they apply only to a
    /// LateUpdate running before Start.
    /// </summary>
    private KeyInput groupAssign1 = new KeyInput("GROUPASSIGN1", KeyCode.LeftShift, KeyCode.Alpha5);
    private KeyInput groupAssign2 = new KeyInput("GROUPASSIGN2", KeyCode.LeftShift, KeyCode.Alpha6);
    private KeyInput groupAssign3 = new KeyInput("GROUPASSIGN3", KeyCode.LeftShift, KeyCode.Alpha7);
    private KeyInput groupAssign4 = new KeyInput("GROUPASSIGN4", KeyCode.LeftShift, KeyCode.Alpha8);
    private KeyInput groupAssign5 = new KeyInput("GROUPASSIGN5", KeyCode.LeftShift, KeyCode.Alpha9);
    private KeyInput groupSelect1 = new KeyInput("GROUPSELECT1", KeyCode.Alpha5, KeyCode.Alpha5);
    private KeyInput groupSelect2 = new KeyInput("GROUPSELECT2", KeyCode.Alpha6, KeyCode.Alpha6);
    private KeyInput groupSelect3 = new KeyInput("GROUPSELECT3", KeyCode.Alpha7, KeyCode.Alpha7);
    private KeyInput groupSelect4 = new KeyInput("GROUPSELECT4", KeyCode.Alpha8, KeyCode.Alpha8);
    private KeyInput groupSelect5 = new KeyInput("GROUPSELECT5", KeyCode.Alpha9, KeyCode.Alpha9);

    /// <summary>
    /// Subscriptions are paired one for one with the removals in OnDisable, so no handler runs on a
    /// disabled component.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddListener<OnGameIsReady>(EnableSystem);
        EventManager.instance.AddListener<GameOverEvent>(DisableSystem);
        EventManager.instance.AddListener<BugreporterEvent>(BugreportEvent);
        EventManager.instance.AddListener<QuitMissionEvent>(QuitMission);

        EventManager.instance.AddListener<OnOptionsHotkeyUpdateEvent>(UpdateHotkeys);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameIsReady>(EnableSystem);
        EventManager.instance.RemoveListener<GameOverEvent>(DisableSystem);
        EventManager.instance.RemoveListener<BugreporterEvent>(BugreportEvent);
        EventManager.instance.RemoveListener<QuitMissionEvent>(QuitMission);

        EventManager.instance.RemoveListener<OnOptionsHotkeyUpdateEvent>(UpdateHotkeys);
    }

    /// <summary>
    /// Rebuilds every binding from its stored name so changed options take effect at once; it must
    /// list the same keys as Start.
    /// </summary>
    private void UpdateHotkeys(OnOptionsHotkeyUpdateEvent _event)
    {
        crewToolKey = new KeyInput("CREWTOOLKEY");
        panCameraKey = new KeyInput("PANCAMERAKEY");
        crewAbortKey = new KeyInput("CREWABORTKEY");
        crewMoveKey = new KeyInput("CREWMOVETOKEY");
        groupAssign1 = new KeyInput("GROUPASSIGN1KEY");
        groupAssign2 = new KeyInput("GROUPASSIGN2KEY");
        groupAssign3 = new KeyInput("GROUPASSIGN3KEY");
        groupAssign4 = new KeyInput("GROUPASSIGN4KEY");
        groupAssign5 = new KeyInput("GROUPASSIGN5KEY");
        groupSelect1 = new KeyInput("GROUPSELECT1KEY");
        groupSelect2 = new KeyInput("GROUPSELECT2KEY");
        groupSelect3 = new KeyInput("GROUPSELECT3KEY");
        groupSelect4 = new KeyInput("GROUPSELECT4KEY");
        groupSelect5 = new KeyInput("GROUPSELECT5KEY");
    }

    private void Start()
    {
        crewToolKey = new KeyInput("CREWTOOLKEY");
        panCameraKey = new KeyInput("PANCAMERAKEY");
        crewAbortKey = new KeyInput("CREWABORTKEY");
        crewMoveKey = new KeyInput("CREWMOVETOKEY");
        groupAssign1 = new KeyInput("GROUPASSIGN1KEY");
        groupAssign2 = new KeyInput("GROUPASSIGN2KEY");
        groupAssign3 = new KeyInput("GROUPASSIGN3KEY");
        groupAssign4 = new KeyInput("GROUPASSIGN4KEY");
        groupAssign5 = new KeyInput("GROUPASSIGN5KEY");
        groupSelect1 = new KeyInput("GROUPSELECT1KEY");
        groupSelect2 = new KeyInput("GROUPSELECT2KEY");
        groupSelect3 = new KeyInput("GROUPSELECT3KEY");
        groupSelect4 = new KeyInput("GROUPSELECT4KEY");
        groupSelect5 = new KeyInput("GROUPSELECT5KEY");
    }

    private void BugreportEvent(BugreporterEvent _event)
    {
        // Mirrors whether the bug reporter is open.
        bugreportActive = _event.enabled;
    }

    private void EnableSystem(OnGameIsReady _event)
    {
        // Until this event arrives, LateUpdate stops right after the group hotkeys.
        crewSystemEnabled = true;
    }

    private void QuitMission(QuitMissionEvent _event)
    {
        // Deactivate is a no-op when the tool is not active, so the system is disabled either way.
        Deactivate();
        crewSystemEnabled = false;
    }

    private void DisableSystem(GameOverEvent _event)
    {
        Deactivate();
        crewSystemEnabled = false;
    }

    /// <summary>
    /// Ends the current tool unconditionally, then reactivates with the stored group's entries
    /// whose transform still exists and is active; a group of 4 with one destroyed member comes
    /// back as 3. An unassigned key only deactivates. FindAll builds a new list, so later removals
    /// do not touch the stored group.
    /// </summary>
    private void SelectGroup(int _grp)
    {
        Deactivate();
        List<Selection> _selection = null;
        groupSelections.TryGetValue(_grp, out _selection);
        if (_selection != null)
        {
            ActivateFromCrew(_selection.FindAll(s => s.selectionTransform != null && s.selectionTransform.gameObject.activeSelf));
        }
    }

    /// <summary>
    /// Stores a snapshot copy of the current selection under the key, replacing any earlier one;
    /// with an empty selection the group is left unchanged. The copy shares the Selection objects
    /// themselves.
    /// </summary>
    private void AssignGroup(int _grp)
    {
        if (selection.Count > 0)
        {
            List<Selection> _selection = null;
            groupSelections.TryGetValue(_grp, out _selection);
            if (_selection == null)
            {
                groupSelections.Add(_grp, new List<Selection>(selection));
            }
            else
            {
                groupSelections[_grp] = new List<Selection>(selection);
            }
        }
    }

    /// <summary>
    /// Per frame: group hotkeys, enable and mode checks, tool toggle, picking and path drawing,
    /// cleanup, abort handling, sending on move-key release, and finally the unit-count badge.
    /// </summary>
    public void LateUpdate()
    {
        // Group keys are checked before the enabled and FPS-mode guards, so they also work before
        // OnGameIsReady and in FPS mode.
        if (groupAssign1.CheckKeyDown())
        {
            AssignGroup(1);
        }
        if (groupAssign2.CheckKeyDown())
        {
            AssignGroup(2);
        }
        if (groupAssign3.CheckKeyDown())
        {
            AssignGroup(3);
        }
        if (groupAssign4.CheckKeyDown())
        {
            AssignGroup(4);
        }
        if (groupAssign5.CheckKeyDown())
        {
            AssignGroup(5);
        }
        if (groupSelect1.CheckKeyDown())
        {
            SelectGroup(1);
        }
        if (groupSelect2.CheckKeyDown())
        {
            SelectGroup(2);
        }
        if (groupSelect3.CheckKeyDown())
        {
            SelectGroup(3);
        }
        if (groupSelect4.CheckKeyDown())
        {
            SelectGroup(4);
        }
        if (groupSelect5.CheckKeyDown())
        {
            SelectGroup(5);
        }

        if (!crewSystemEnabled)
        {
            return;
        }

        if (UIManager.Instance != null && UIManager.Instance.FPSMode) return;

        cameraHasPanned = false;

        // The crew tool key toggles: it activates globally when inactive and otherwise runs the
        // abort command.
        if (crewToolKey.CheckKeyDown() && !bugreportActive)
        {
            if (!isActive)
            {
                ActivateGlobal();
            }
            else
            {
                CommandManager.Instance.Execute(CommandManager.Instance.cmdAbortSendCrew);
            }
        }

        // While inactive, only an abort-key release is handled, by running the abort command, and
        // nothing else runs.
        if (!isActive)
        {
            if (crewAbortKey.CheckKeyUp())
            {
                CommandManager.Instance.Execute(CommandManager.Instance.cmdAbortSendCrew);
            }
            return;
        }

        if (UIManager.Instance.gamePause)
        {
            return;
        }


        RaycastHit spherecastHit = new RaycastHit();
        RaycastHit raycastHit = new RaycastHit();
        
        Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        bool hasHit = false;

        // A sphere of radius 1 makes picking forgiving; if a thin ray along the same line lands on
        // a Buildings or BuildingsInvisible collider, that exact hit replaces the sphere hit. Only
        // when the sphere misses is the second mask tried. With no hit at all, path and colour
        // stay as they were but cleanup, abort and the badge still run.
        if (Physics.SphereCast(mouseRay, 1f, out spherecastHit, 1000, spherecastLayerMask))
        {
            hasHit = true;
            if (Physics.Raycast(mouseRay, out raycastHit, 1000, spherecastLayerMask))
            {
                if (raycastHit.collider.gameObject.layer == LayerMask.NameToLayer("Buildings") || raycastHit.collider.gameObject.layer == LayerMask.NameToLayer("BuildingsInvisible"))
                {
                    spherecastHit = raycastHit;
                }
            }
        }
        else if (Physics.Raycast(mouseRay, out spherecastHit, 1000, raycastLayerMask))
        {
            hasHit = true;
        }

        if (hasHit)
        {
            List<Vector3> _selectionPositions = new List<Vector3>();

            Vector3 _startPosition = Vector3.zero;
            // Limit in squared distance, so entries more than 100 units from the hit point are
            // never chosen: one at 120 units gives 14400, which is not below 10000.
            float _shortestPos = 10000;

            //Find nearest crewMember to pathEnd
            for (int i = 0; i < selection.Count; i++)
            {
                // A destroyed source aborts the whole tool instead of being skipped.
                if (selection[i].selectionTransform == null)
                {
                    CommandManager.Instance.Execute(CommandManager.Instance.cmdAbortSendCrew);
                    return;
                }
                if (selection[i].isSpecialCrew == false)
                {
                    Vector3 _dist = (selection[i].selectionTransform.position - spherecastHit.point);
                    float _distance = _dist.sqrMagnitude;

                    if (_distance < _shortestPos)
                    {
                        nearestSelection = i;
                        // Building entries start the path at their prop's center object, crew
                        // entries at their own position.
                        if (selection[i].isBuilding)
                        {
                            _startPosition = selection[i].building.prop.centerObject.transform.position;
                        }
                        else
                        {
                            _startPosition = selection[i].selectionTransform.transform.position;
                        }
                        _shortestPos = _distance;
                    }
                }
            }

            // Second pass over special crew only, starting from the same limit; any special crew
            // in range overrides the result of the first pass.
            _shortestPos = 10000;

            for (int i = 0; i < selection.Count; i++)
            {
                if (selection[i].selectionTransform == null)
                {
                    CommandManager.Instance.Execute(CommandManager.Instance.cmdAbortSendCrew);
                    return;
                }
                if (selection[i].isSpecialCrew == true)
                {
                    Vector3 _dist = (selection[i].selectionTransform.position - spherecastHit.point);
                    float _distance = _dist.sqrMagnitude;

                    if (_distance < _shortestPos)
                    {
                        nearestSelection = i;
                        if (selection[i].isBuilding)
                        {
                            _startPosition = selection[i].building.prop.centerObject.transform.position;
                        }
                        else
                        {
                            _startPosition = selection[i].selectionTransform.transform.position;
                        }
                        _shortestPos = _distance;
                    }
                }
            }

            //Find Crew with lowest health
            float _lowestHealth = 10000;
            // Picks the crew or special-crew entry with the lowest "_Health" value, starting from
            // nearestSelection so it stays unchanged when only buildings are selected. It is used
            // only while a Lander is hovered.
            int _strongestSelection = nearestSelection;
            for (int i = 0; i < selection.Count; i++)
            {
                if (selection[i].selectionTransform == null)
                {
                    CommandManager.Instance.Execute(CommandManager.Instance.cmdAbortSendCrew);
                    return;
                }
                if (selection[i].isCrew || selection[i].isSpecialCrew)
                {
                    // Every crew entry's transform must carry a CrewMember component here.
                    float _health = selection[i].selectionTransform.GetComponent<CrewMember>().GetFloat("_Health");

                    if (_health < _lowestHealth)
                    {
                        _lowestHealth = _health;
                        _strongestSelection = i;
                    }
                }
            }

            if (freezeCrewDistribution == false)
            {
                // Three control points: start, a midpoint lifted 5 units, and the hit. With start
                // (0,0,0) and hit (10,0,0) the midpoint is (5,5,0).
                Vector3 betweenPos = Vector3.Lerp(_startPosition, spherecastHit.point, 0.5f);
                betweenPos = new Vector3(betweenPos.x, betweenPos.y + 5, betweenPos.z);
                // Kept for the self-target guard before sending.
                startPosition = _startPosition;

                _selectionPositions.Add(_startPosition);
                _selectionPositions.Add(betweenPos);
                _selectionPositions.Add(spherecastHit.point);

                List<Vector3> _finalPath = LineRendererCurver.MakeSmoothCurve(_selectionPositions, 5);

                // The vertex count must match the smoothed point list before positions are
                // written.
                lr.SetVertexCount(_finalPath.Count);
                for (int i = 0; i < _finalPath.Count; i++)
                {
                    lr.SetPosition(i, _finalPath[i]);
                }

                // Tints the shared path material by hovered layer, mirroring what the send step
                // will accept.
                string _layerName = LayerMask.LayerToName(spherecastHit.collider.gameObject.layer);
                if (_layerName != null)
                {
                    switch (_layerName)
                    {
                        case "BuildingsInvisible":
                        case "Buildings":
                            // Caching by parent instance ID avoids a GetComponent call every frame
                            // while the same building stays hovered.
                            if (tmpBuildingInstanceID != spherecastHit.collider.gameObject.transform.parent.GetInstanceID())
                            {
                                tmpBuildingScript = spherecastHit.collider.gameObject.transform.parent.GetComponent<Building>();
                                tmpBuildingInstanceID = spherecastHit.collider.gameObject.transform.parent.GetInstanceID();
                            }
                            // A building shows the active colour only when it is empty and no crew
                            // is already on the way, the same rule that later rejects sends to
                            // occupied buildings.
                            if (tmpBuildingScript.currentCrewCount == 0 && tmpBuildingScript.crewIncoming == false)
                            {
                                matPath.SetColor("_Color", pathColorActive);
                            }
                            else
                            {
                                matPath.SetColor("_Color", pathColorDeactive);
                            }
                            break;
                        case "Lander":
                            if (tmpBuildingInstanceID != spherecastHit.collider.gameObject.transform.parent.GetInstanceID())
                            {
                                tmpBuildingScript = spherecastHit.collider.gameObject.transform.parent.GetComponent<Building>();
                                tmpBuildingInstanceID = spherecastHit.collider.gameObject.transform.parent.GetInstanceID();
                            }
                            matPath.SetColor("_Color", pathColorActive);
                            // Hovering a Lander switches the source to the lowest-health crew
                            // entry found above.
                            nearestSelection = _strongestSelection;
                            break;
                        // Hub and Terrain get the inactive colour; the send step builds no target
                        // for them, so a click there sends nothing.
                        case "Hub":
                            tmpBuildingScript = null;
                            tmpBuildingInstanceID = -1;
                            matPath.SetColor("_Color", pathColorDeactive);
                            break;
                        case "Enemy":
                            tmpBuildingScript = null;
                            tmpBuildingInstanceID = -1;
                            matPath.SetColor("_Color", pathColorActive);
                            break;
                        case "EnemyNoCollider":
                            tmpBuildingScript = null;
                            tmpBuildingInstanceID = -1;
                            matPath.SetColor("_Color", pathColorActive);
                            break;
                        case "GridGlobal":
                            tmpBuildingScript = null;
                            tmpBuildingInstanceID = -1;
                            matPath.SetColor("_Color", pathColorActive);
                            break;
                        case "Terrain":
                            tmpBuildingScript = null;
                            tmpBuildingInstanceID = -1;
                            matPath.SetColor("_Color", pathColorDeactive);
                            break;
                        default:
                            tmpBuildingScript = null;
                            tmpBuildingInstanceID = -1;
                            matPath.SetColor("_Color", pathColorActive);
                            break;
                    }
                }
                else
                {
                    tmpBuildingScript = null;
                    tmpBuildingInstanceID = -1;
                    matPath.SetColor("_Color", pathColorActive);
                }
            }
        }

        // Drops destroyed, inactive or "crewNotSelectable" entries, but only outside group mode.
        for (int i = 0; i < selection.Count; i++)
        {
            if (selection[i].selectionTransform == null || selection[i].selectionTransform.gameObject.activeSelf == false || selection[i].selectionTransform.gameObject.tag == "crewNotSelectable")
            {
                if (!groupSelection)
                {
                    selection.RemoveAt(i);
                }
            }
        }

        // An empty selection ends the tool through the abort command.
        if (selection.Count == 0)
        {
            CommandManager.Instance.Execute(CommandManager.Instance.cmdAbortSendCrew);
        }

        //abort
        if (panCameraKey.CheckKeyDown())
        {
            lastMousePosition = Input.mousePosition;
        }
        if (panCameraKey.CheckKeyUp())
        {
            // Screen-pixel distance between pan press and release: 20 pixels counts as a pan, 8
            // does not.
            float _distance = Vector3.Distance(lastMousePosition, Input.mousePosition);
            if (_distance > 12)
            {
                cameraHasPanned = true;
            }
            else
            {
                cameraHasPanned = false;
            }
        }

        // An abort-key release over UI, or one that ended a camera pan, does not abort.
        if (crewAbortKey.CheckKeyUp())
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                //do nothing
            }
            else
            {
                if (!cameraHasPanned && isActive)
                {
                    CommandManager.Instance.Execute(CommandManager.Instance.cmdAbortSendCrew);
                }
            }
        }

        

        //send
        if (tmpBuildingScript != null && startPosition == tmpBuildingScript.prop.centerObject.transform.position)
        {
            return;
        }

        clickedOnUI = false;

        if (crewMoveKey.CheckKeyDown())
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                clickedOnUI = true;
            }
            // Pressing on an enemy tints its renderer red; the release branch sets it back to
            // white.
            if (hasHit)
            {
                string _layerName = LayerMask.LayerToName(spherecastHit.collider.gameObject.layer);
                if (_layerName == "Enemy")
                {
                    AgentBehaviour.AgentHit _agent = spherecastHit.collider.gameObject.GetComponent<AgentBehaviour.AgentHit>();
                    _agent.agentRenderer.material.SetColor("_Color", Color.red);
                }
            }
        }


        // Sending needs the release after the activation delay and no freeze, then no open ring
        // menu, no camera pan, no UI press and no blocked cursor action.
        if (crewMoveKey.CheckKeyUp() && Time.time > nextDelay + delayTime && freezeCrewDistribution == false)
        {
            if (UIManager.Instance.selectedScript != null && UIManager.Instance.selectedScript.ringMenuOpen) { return; }

            if (cameraHasPanned == false && clickedOnUI == false && !CursorManager.Instance.actionBlocked)
            {
                // A monolith-slot click keeps the source in selection; scatter targets switch to
                // group sending.
                bool hasMonolithSlotClick = false;
                bool deactivateGroupSelection = false;
                target = null;
                if (hasHit)
                {
                    string _layerName = LayerMask.LayerToName(spherecastHit.collider.gameObject.layer);
                    if (_layerName != null)
                    {

                        switch (_layerName)
                        {
                            case "BuildingsInvisible":
                            case "Buildings":
                                // A barricade is treated as ground: the crew is sent to a point 1
                                // unit from the hit in a random horizontal direction, e.g.
                                // insideUnitCircle (0.3,0.4) normalizes to (0.6,0.8), giving hit +
                                // (0.6,0,0.8).
                                if (spherecastHit.collider.gameObject.tag == "barricade")
                                {
                                    Vector2 _circlepos = Random.insideUnitCircle;
                                    Vector2 _circle = _circlepos.normalized * 1;
                                    Vector3 _circlePosition = spherecastHit.point + new Vector3(_circle.x, 0, _circle.y);
                                    deactivateGroupSelection = true;
                                    target = new Target(false, false, false, false, false, null, _circlePosition, spherecastHit.collider.gameObject);
                                } 
                                else
                                {
                                    // Uses the building cached during the hover pass and aims at
                                    // its prop center.
                                    target = new Target(true, false, false, false, false, tmpBuildingScript, tmpBuildingScript.prop.centerObject.transform.position, spherecastHit.collider.gameObject);
                                }
                                
                                break;
                            case "Lander":
                                // isLander makes the occupancy rule below skip this target.
                                target = new Target(false, false, true, false, false, tmpBuildingScript, tmpBuildingScript.prop.centerObject.transform.position, spherecastHit.collider.gameObject);
                                break;
                            case "Monolith":
                                // The crew walks to the monolith's crewTarget, not to the hit
                                // point.
                                Vector3 _monolithPosition = spherecastHit.collider.gameObject.GetComponent<Monolith>().crewTarget.transform.position;
                                target = new Target(false, false, false, true, false, null, _monolithPosition, spherecastHit.collider.gameObject);
                                break;
                            case "MonolithSlot":
                                // Only builds the slot target; SendCrew opens the ring instead of
                                // moving crew.
                                hasMonolithSlotClick = true;
                                target = new Target(spherecastHit.collider.gameObject.GetComponent<MonolithSlotPointerEvents>().crewTarget.transform.position, spherecastHit.collider.gameObject);
                                break;
                            case "GridGlobal":
                                Vector2 _circlepos2 = Random.insideUnitCircle;
                                Vector2 _circle2 = _circlepos2.normalized * 1;
                                // Same random 1-unit offset as for barricades.
                                Vector3 _circlePosition2 = spherecastHit.point + new Vector3(_circle2.x, 0, _circle2.y);
                                deactivateGroupSelection = true;
                                target = new Target(false, false, false, false, false, null, _circlePosition2, spherecastHit.collider.gameObject);
                                break;
                            case "Enemy":
                                // Blocks enemy selection for this click and restores the tint set
                                // on press.
                                UnitSelection.Instance.enemySelectionBlocked = true;
                                AgentBehaviour.AgentHit _agent = spherecastHit.collider.gameObject.GetComponent<AgentBehaviour.AgentHit>();
                                _agent.agentRenderer.material.SetColor("_Color", Color.white);
                                deactivateGroupSelection = true;
                                target = new Target(false, false, false, false, true, null, spherecastHit.point, spherecastHit.collider.gameObject);
                                break;
                            case "EnemyNoCollider":
                                UnitSelection.Instance.enemySelectionBlocked = true;
                                deactivateGroupSelection = true;
                                target = new Target(false, false, false, false, true, null, spherecastHit.point, spherecastHit.collider.gameObject);
                                break;
                        }
                    }

                    // Click effects come from the "UI" pool, an enemy variant for enemy layers and
                    // none for monolith slots; they also spawn for layers that build no target,
                    // such as Hub or Terrain.
                    Transform _fx = null;
                    if (_layerName != "MonolithSlot")
                    {
                        if (_layerName != "Enemy" && _layerName != "EnemyNoCollider")
                        {
                            Transform _fxPrefabUI = PoolManager.Pools["UI"].prefabs["cursorClickFX"];
                            _fx = PoolManager.Pools["UI"].Spawn(_fxPrefabUI);
                        }
                        else
                        {
                            Transform _fxPrefabUI = PoolManager.Pools["UI"].prefabs["cursorEnemyClickFX"];
                            _fx = PoolManager.Pools["UI"].Spawn(_fxPrefabUI);
                        }

                        // Rotated 90 degrees about X; buildings and landers place the effect at
                        // the prop center 0.1 above the building base, monoliths at the collider's
                        // bounds center plus 0.3, everything else 0.1 above the hit.
                        if (_layerName == "BuildingsInvisible" || _layerName == "Buildings" || _layerName == "Lander")
                        {
                            _fx.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
                            _fx.transform.position = new Vector3(tmpBuildingScript.prop.centerObject.transform.position.x, tmpBuildingScript.gameObject.transform.position.y + 0.1f, tmpBuildingScript.prop.centerObject.transform.position.z);
                        }
                        else if (_layerName == "Monolith")
                        {
                            Collider _monolithCollider = spherecastHit.collider.gameObject.GetComponent<MonolithHit>().mCollider;
                            _fx.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
                            _fx.transform.position = new Vector3(_monolithCollider.bounds.center.x, _monolithCollider.bounds.center.y + 0.3f, _monolithCollider.bounds.center.z);
                        }
                        else
                        {
                            _fx.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
                            _fx.transform.position = new Vector3(spherecastHit.point.x, spherecastHit.point.y + 0.1f, spherecastHit.point.z);
                        }
                    }
                }


                // Hub, Terrain and unlisted layers build no target, so nothing is sent.
                if (target == null)
                {
                    return;
                }

                // Buildings other than landers accept crew only when empty and with no crew
                // incoming.
                if (target != null && target.targetBuilding != null && !target.isLander)
                {
                    if (target.targetBuilding.crewIncoming || target.targetBuilding.currentCrewCount > 0)
                    {
                        return;
                    }
                }

                // Group parameters, with the extra true flag, are used only for scatter targets
                // with more than one entry and not after a global activation; every other case
                // sends as a single target.
                if (deactivateGroupSelection == false)
                {
                    groupSelection = false;
                    Commands.Command.CommandParams _commandParams = new Commands.Command.CommandParams(nearestSelection, target, selection);
                    CommandManager.Instance.Execute(CommandManager.Instance.cmdSendCrew, _commandParams);
                }
                else
                {
                    if (selection.Count > 1 && !activatedFromShortcut)
                    {
                        groupSelection = true;
                        Commands.Command.CommandParams _commandParams = new Commands.Command.CommandParams(nearestSelection, target, selection, true);
                        CommandManager.Instance.Execute(CommandManager.Instance.cmdSendCrew, _commandParams);
                    }
                    else
                    {
                        groupSelection = false;
                        Commands.Command.CommandParams _commandParams = new Commands.Command.CommandParams(nearestSelection, target, selection);
                        CommandManager.Instance.Execute(CommandManager.Instance.cmdSendCrew, _commandParams);
                    }
                }

                // After a send the source leaves selection: landers once empty even in group mode;
                // hubs and buildings once empty and outside group mode; crew whenever not in group
                // mode. Buildings with crew left stay selectable.
                if (hasMonolithSlotClick == false)
                {
                    if (selection[nearestSelection].isLander && selection[nearestSelection].building.currentCrewCount == 0)
                    {
                        selection.RemoveAt(nearestSelection);
                    }
                    else if (selection[nearestSelection].isHub && selection[nearestSelection].building.currentCrewCount == 0 && groupSelection == false)
                    {
                        selection.RemoveAt(nearestSelection);
                    }
                    else if (selection[nearestSelection].isCrew && groupSelection == false)
                    {
                        selection.RemoveAt(nearestSelection);
                    }
                    else if (selection[nearestSelection].isBuilding && selection[nearestSelection].building.currentCrewCount == 0 && groupSelection == false)
                    {
                        selection.RemoveAt(nearestSelection);
                    }
                }
            }
        }

        // Buildings count the crew inside, other entries count one: a building with 3 plus 2 crew
        // gives 5.
        int totalSelection = 0;

        for (int i = 0; i < selection.Count; i++)
        {
            if (selection[i].isBuilding)
            {
                totalSelection += selection[i].building.currentCrewCount;
            }
            else
            {
                totalSelection++;
            }
        }

        // The badge is shown only for more than one unit.
        if (totalSelection > 1)
        {
            if (!unitCountGO)
            {
                // First use spawns the badge from the "UI" pool under the "unitHealthbars" object
                // and caches its text and background image.
                Transform _unitCountPrefab = PoolManager.Pools["UI"].prefabs["unitCountUI"];
                Transform _spawnedUnitCount = PoolManager.Pools["UI"].Spawn(_unitCountPrefab);
                _spawnedUnitCount.transform.SetParent(GameObject.Find("unitHealthbars").transform, false);
                unitCountGO = _spawnedUnitCount.gameObject;
                unitCountText = _spawnedUnitCount.gameObject.GetComponentInChildren<Text>();
                unitCountBG = _spawnedUnitCount.gameObject.GetComponent<Image>();
                unitCountGO.SetActive(isActive);
                unitCountText.text = totalSelection.ToString();
                // A blocked cursor action switches the badge to the inactive sprite and grey text.
                if (CursorManager.Instance.actionBlocked)
                {
                    unitCountBG.sprite = unitCountBGDeactiveSprite;
                    unitCountText.color = new Color(60/255f, 70/255f, 70/255f);
                }
                else
                {
                    unitCountBG.sprite = unitCountBGActiveSprite;
                    unitCountText.color = new Color(160/255f, 1, 235/255f);
                }
            }
            else
            {
                unitCountGO.SetActive(isActive);
                unitCountText.text = totalSelection.ToString();
                if (CursorManager.Instance.actionBlocked)
                {
                    unitCountBG.sprite = unitCountBGDeactiveSprite;
                    unitCountText.color = new Color(60/255f, 70/255f, 70/255f);
                }
                else
                {
                    unitCountBG.sprite = unitCountBGActiveSprite;
                    unitCountText.color = new Color(160/255f, 1, 235/255f);
                }
            }
            // The badge follows the mouse, 30 pixels above it.
            unitCountGO.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y + 30f);
        }
        else
        {
            if (unitCountGO != null)
                unitCountGO.SetActive(false);
        }
    }

    /// <summary>
    /// Starts the tool with a single building entry. It leaves freezeCrewDistribution, nextDelay
    /// and activatedFromShortcut untouched.
    /// </summary>
    public void ActivateFromBuilding(Building _building)
    {
        if (UIManager.Instance.gamePause)
        {
            return;
        }
        selection = new List<Selection>();
        selection.Add(new Selection(_building.transform, false, true, _building.isLander, _building.isHub, _building));
        startPosition = _building.transform.position;
        isActive = true;

        // Created on demand with a constant width of 0.3 and no shadows; its material is matPath,
        // whose colour LateUpdate tints.
        if (lr == null)
        {
            lr = gameObject.AddComponent<LineRenderer>();
            lr.material = matPath;
            AnimationCurve _curve = new AnimationCurve();
            _curve.AddKey(0f, 0.3f);
            _curve.AddKey(1f, 0.3f);
            lr.widthCurve = _curve;
            lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lr.receiveShadows = false;
        }

        lr.enabled = true;

        EventManager.instance.Raise(new SetHUDPossibleCrew());
    }

    /// <summary>
    /// Starts the tool with the given list as selection; the list is not copied. A selected event
    /// is raised for every entry, so every entry needs a live transform.
    /// </summary>
    public void ActivateFromCrew(List<Selection> _selection)
    {
        if (UIManager.Instance.gamePause)
        {
            return;
        }
        selection = new List<Selection>();
        selection = _selection;
        isActive = true;

        if (lr == null)
        {
            lr = gameObject.AddComponent<LineRenderer>();
            lr.material = matPath;
            AnimationCurve _curve = new AnimationCurve();
            _curve.AddKey(0f, 0.3f);
            _curve.AddKey(1f, 0.3f);
            lr.widthCurve = _curve;
            lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lr.receiveShadows = false;
        }

        lr.enabled = true;

        for (int i = 0; i < selection.Count; i++)
        {
            EventManager.instance.Raise(new OnUnitSelectedEvent(selection[i].selectionTransform.gameObject.GetInstanceID(), false, false));
        }

        EventManager.instance.Raise(new SetHUDPossibleCrew());
    }

    /// <summary>
    /// Gathers every "crew"-tagged unit that is idle, moving to a position, attacking, or heading
    /// to a hub or lander, plus every built hub or lander holding crew. Buildings are added first
    /// and so get the lower indices.
    /// </summary>
    public void ActivateGlobal()
    {
        if (UIManager.Instance.gamePause)
        {
            return;
        }
        freezeCrewDistribution = false;
        // Starts the release delay counted in LateUpdate.
        nextDelay = Time.time;
        UIManager.Instance.AbortBuildingMode();
        selection = new List<Selection>();
        GameObject[] _crew = GameObject.FindGameObjectsWithTag("crew");
        List<GameObject> _possibleCrew = new List<GameObject>();
        for (int i = 0; i < _crew.Length; i++)
        {
            // Every "crew"-tagged object must carry a CrewMemberFSM.
            CrewMemberFSM _crewFSM = _crew[i].GetComponent<CrewMemberFSM>();
            if (_crewFSM.currentState == CrewMemberFSM.CrewStates.Idle || 
                _crewFSM.currentState == CrewMemberFSM.CrewStates.MoveToPosition || 
                _crewFSM.currentState == CrewMemberFSM.CrewStates.Attack || 
                (_crewFSM.currentState == CrewMemberFSM.CrewStates.MoveToBuilding && (_crewFSM.targetBuilding.isHub || _crewFSM.targetBuilding.isLander)))
            {
                _possibleCrew.Add(_crew[i]);
            }
        }
        List<Building> _buildings = new List<Building>();
        for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
        {
            // Entries whose GameObject has been destroyed are skipped.
            if (BuildManager.Instance.buildedBuildings[i].go == null)
            {
                continue;
            }
            if (BuildManager.Instance.buildedBuildings[i].go.activeSelf || BuildManager.Instance.buildedBuildings[i].go)
            {
                if (BuildManager.Instance.buildedBuildings[i].building.currentCrewCount > 0)
                {
                    if (BuildManager.Instance.buildedBuildings[i].isHub || BuildManager.Instance.buildedBuildings[i].building.isLander)
                    {
                        if (BuildManager.Instance.buildedBuildings[i].building.isBuilded)
                        {
                            selection.Add(new Selection(BuildManager.Instance.buildedBuildings[i].go.transform, false, true, BuildManager.Instance.buildedBuildings[i].building.isLander, BuildManager.Instance.buildedBuildings[i].isHub, BuildManager.Instance.buildedBuildings[i].building));
                        }
                    }
                }
            }
        }
        for (int i = 0; i < _possibleCrew.Count; i++)
        {
            selection.Add(new Selection(_possibleCrew[i].transform, true, false, false, false, null));
        }

        if (lr == null)
        {
            lr = gameObject.AddComponent<LineRenderer>();
            lr.material = matPath;
            AnimationCurve _curve = new AnimationCurve();
            _curve.AddKey(0f, 0.3f);
            _curve.AddKey(1f, 0.3f);
            lr.widthCurve = _curve;
            lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lr.receiveShadows = false;
        }

        lr.enabled = true;

        isActive = true;
        // Makes scatter targets send as single targets for this session.
        activatedFromShortcut = true;

        EventManager.instance.Raise(new SetHUDPossibleCrew());
        EventManager.instance.Raise(new OnAllUnitSelectedEvent());
        UIManager.Instance.CloseRingMenu();
    }

    public void Deactivate()
    {
        // Returns early when inactive, so lr is only touched after an activation has created it.
        if (!isActive)
        {
            return;
        }
        isActive = false;
        activatedFromShortcut = false;
        lr.enabled = false;
        if (unitCountGO != null)
            unitCountGO.SetActive(isActive);
        selectionProjector.gameObject.SetActive(false);
        // Replaces selection with a new list, so a list passed to ActivateFromCrew keeps its
        // contents.
        selection = new List<Selection>();
        // Restores the default cursor.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

        EventManager.instance.Raise(new SetHUDRequiredCrew());
        EventManager.instance.Raise(new OnAllCrewUnitDeselectedEvent());
    }

    /// <summary>
    /// Replaces selection with just _from, sets target and sends index 0, then removes that entry;
    /// the previous selection is discarded and target stays set. It returns the spawned or moved
    /// crew, or null when the building had no crew left or the target was a monolith slot.
    /// </summary>
    public Transform SendCrewAutomatic(Selection _from, Target _target)
    {
        Transform _crewTransform = null;
        selection = new List<Selection>();
        selection.Add(_from);
        target = _target;
        _crewTransform = SendCrew(0, false);
        selection.RemoveAt(0);
        return _crewTransform;
    }

    /// <summary>
    /// Same as SendCrewAutomatic but spawns the specialist prefab and returns nothing.
    /// </summary>
    public void SendCrewAutomaticSpecialist(Selection _from, Target _target)
    {
        selection = new List<Selection>();
        selection.Add(_from);
        target = _target;
        SendCrew(0, true);
        selection.RemoveAt(0);
    }

    /// <summary>
    /// Sends every entry to the current target without removing any.
    /// </summary>
    public void SendGroup()
    {
        for (int i = 0; i < selection.Count; i++)
        {
            SendCrew(i, false);
        }
    }

    /// <summary>
    /// Three paths: a monolith slot opens its ring, a building entry spawns a pooled crew member,
    /// and anything else redirects the existing crew member.
    /// </summary>
    public Transform SendCrew(int _index, bool _isSpecialist)
    {
        Selection _selection = selection[_index];
        Transform _spawnCrew = null;

        if (target.isMonolithSlot == true)
        {
            MonolithSlotPointerEvents _monolithSlot = target.targetGameObject.GetComponent<MonolithSlotPointerEvents>();

            // While the slot is installing, nothing happens and null is returned; otherwise the
            // ring opens with the index and distribution freezes.
            if (_monolithSlot.isInstalling == false)
            {
                _monolithSlot.OpenRing(_index);

                freezeCrewDistribution = true;
                return null;
            }
        }
        else if (_selection.building && _selection.isBuilding == true)
        {
            // Spawning happens only while the building still holds crew.
            if (target != null && _selection.building.currentCrewCount > 0)
            {
                SpawnPool _crewPool = PoolManager.Pools["CrewMembers"];
                Transform _prefab = null;
                if (!_isSpecialist)
                {
                    _prefab = PoolManager.Pools["CrewMembers"].prefabs["crewMember"];
                }
                else
                {
                    _prefab = PoolManager.Pools["CrewMembers"].prefabs["crewMemberSpecialist"];
                }
                _spawnCrew = _crewPool.Spawn(_prefab);
                // Spawns at the prop center's x and z, at the building's base height.
                _spawnCrew.transform.position = new Vector3(_selection.building.prop.centerObject.transform.position.x, _selection.building.transform.position.y, _selection.building.prop.centerObject.transform.position.z);

                CrewMemberFSM crewFsm = _spawnCrew.GetComponent<CrewMemberFSM>();
                RankingData _rankingData = null;

                // Ranking data is popped from the building when it has a ranking system; otherwise
                // null is handed to the crew member.
                if (_selection.building.rankingSystem != null)
                {
                    _rankingData = _selection.building.rankingSystem.PopRankingData();
                }

                crewFsm.crewMember.crewRanking.AddRankingDataToCrew(_rankingData);

                // A building target marks crewIncoming at once, so the occupancy rule rejects
                // further sends to it.
                if (target.targetBuilding)
                {
                    target.targetBuilding.crewIncoming = true;
                    crewFsm.target = target.targetBuilding.transform;
                    crewFsm.targetBuilding = target.targetBuilding;
                    crewFsm.targetPosition = target.targetBuilding.prop.centerObject.transform.position;
                    crewFsm.startBuilding = _selection.building;
                    crewFsm.ChangeState(CrewMemberFSM.CrewStates.MoveToBuilding);
                }
                else if (target.isMonolith)
                {
                    crewFsm.target = null;
                    crewFsm.targetBuilding = null;
                    crewFsm.targetPosition = target.targetPosition;
                    crewFsm.targetGameObject = target.targetGameObject.GetComponent<Monolith>().crewTarget;
                    crewFsm.startBuilding = _selection.building;
                    crewFsm.monolith = target.targetGameObject.GetComponent<Monolith>();
                    crewFsm.ChangeState(CrewMemberFSM.CrewStates.MoveToMonolith);
                }
                else if (target.isEnemy)
                {
                    // Leaving an ordinary building for an enemy or a position raises
                    // CrewAvailableEvent(1); hub and lander sources, and building or monolith
                    // targets, raise nothing.
                    if (_selection.building.isHub == false && _selection.building.isLander == false)
                    {
                        EventManager.instance.Raise(new CrewAvailableEvent(1));
                    }
                    crewFsm.target = target.targetGameObject.transform;
                    crewFsm.targetBuilding = null;
                    crewFsm.targetPosition = target.targetPosition;
                    crewFsm.startBuilding = _selection.building;
                    crewFsm.ChangeState(CrewMemberFSM.CrewStates.FollowEnemy);
                }
                else
                {
                    if (_selection.building.isHub == false && _selection.building.isLander == false)
                    {
                        EventManager.instance.Raise(new CrewAvailableEvent(1));
                    }
                    crewFsm.target = null;
                    crewFsm.targetBuilding = null;
                    crewFsm.targetPosition = target.targetPosition;
                    crewFsm.startBuilding = _selection.building;
                    crewFsm.ChangeState(CrewMemberFSM.CrewStates.MoveToPosition);
                }

                // When the count reaches zero, a DisableBuildingEvent is raised for the emptied
                // building.
                _selection.building.currentCrewCount--;
                // The info icon is reset only for ordinary building targets.
                if (target.isHub == false && target.isLander == false && target.isBuilding)
                {
                    UIManager.Instance.SetInfoIcon(target.targetBuilding, UIBuildingInfoIcons.CurrentStatus.none);
                }
                if (_selection.building.currentCrewCount == 0)
                {
                    EventManager.instance.Raise(new DisableBuildingEvent(_selection.building.instanceIDINT, false));
                }
            }
        }
        else
        {
            // The returned transform is the crew member itself.
            _spawnCrew = _selection.selectionTransform;

            if (target != null)
            {
                CrewMemberFSM _crewFsm = _selection.selectionTransform.GetComponent<CrewMemberFSM>();
                if (target.targetBuilding)
                {
                    // A crew member already on a building trip that started at a lander raises
                    // CrewAvailableEvent(1) when redirected, unless its own selection building is
                    // being sold.
                    if (_crewFsm.targetBuilding != null && _crewFsm.startBuilding != null)
                    {
                        //Kill check
                        if (_selection.building != null)
                        {
                            if (_crewFsm.startBuilding.isLander && _selection.building.isSelling == false)
                            {
                                EventManager.instance.Raise(new CrewAvailableEvent(1));
                            }
                        }
                        else
                        {
                            if (_crewFsm.startBuilding.isLander)
                            {
                                EventManager.instance.Raise(new CrewAvailableEvent(1));
                            }
                        }
                    }
                    target.targetBuilding.crewIncoming = true;
                    _crewFsm.target = target.targetBuilding.transform;
                    _crewFsm.targetBuilding = target.targetBuilding;
                    _crewFsm.targetPosition = target.targetBuilding.prop.centerObject.transform.position;
                    // Redirected crew no longer has a start building.
                    _crewFsm.startBuilding = null;
                    _crewFsm.ChangeState(CrewMemberFSM.CrewStates.MoveToBuilding);
                }
                else if (target.isMonolith)
                {
                    _crewFsm.target = null;
                    _crewFsm.targetBuilding = null;
                    _crewFsm.targetPosition = target.targetPosition;
                    _crewFsm.targetGameObject = target.targetGameObject.GetComponent<Monolith>().crewTarget;
                    _crewFsm.startBuilding = null;
                    _crewFsm.monolith = target.targetGameObject.GetComponent<Monolith>();
                    _crewFsm.ChangeState(CrewMemberFSM.CrewStates.MoveToMonolith);
                }
                else if (target.isEnemy)
                {
                    // The same lander-start rule as above applies before chasing an enemy.
                    if (_crewFsm.startBuilding != null && _crewFsm.targetBuilding != null && _crewFsm.startBuilding.isLander)
                    {
                        EventManager.instance.Raise(new CrewAvailableEvent(1));
                    }
                    _crewFsm.target = target.targetGameObject.transform;
                    _crewFsm.targetBuilding = null;
                    _crewFsm.targetPosition = target.targetPosition;
                    _crewFsm.startBuilding = null;
                    _crewFsm.ChangeState(CrewMemberFSM.CrewStates.FollowEnemy);
                }
                else if (target.isBunker)
                {
                    _crewFsm.target = target.targetGameObject.transform;
                    _crewFsm.targetBuilding = null;
                    _crewFsm.targetPosition = target.targetPosition;
                    _crewFsm.startBuilding = null;
                    _crewFsm.ChangeState(CrewMemberFSM.CrewStates.MoveToBunker);
                }
                else
                {
                    _crewFsm.target = null;
                    _crewFsm.targetBuilding = null;

                    // In group mode each crew gets its own point within 2 units horizontally:
                    // onUnitSphere (0.6,0,0.8) times 2 gives an offset of (1.2,0,1.6), with the
                    // height taken from the target.
                    if (!groupSelection)
                    {
                        _crewFsm.targetPosition = target.targetPosition;
                    }
                    else
                    {
                        Vector3 _t = UnityEngine.Random.onUnitSphere * 2;
                        _t = new Vector3(_t.x + target.targetPosition.x, target.targetPosition.y, _t.z + target.targetPosition.z);

                        _crewFsm.targetPosition = _t;
                    }
                    
                    _crewFsm.startBuilding = null;
                    _crewFsm.ChangeState(CrewMemberFSM.CrewStates.MoveToPosition);
                }


                // Outside group mode each sent unit is deselected one by one.
                if (groupSelection == false)
                {
                    UnitSelection.Instance.DeselectUnitManually(_selection.selectionTransform.gameObject);
                }


                if (target.isHub == false && target.isLander == false && target.isBuilding)
                {
                    UIManager.Instance.SetInfoIcon(target.targetBuilding, UIBuildingInfoIcons.CurrentStatus.none);
                }
            }
        }

        return _spawnCrew;
    }
}
