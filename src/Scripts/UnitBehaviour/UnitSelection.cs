/*
 * Runs mouse selection every LateUpdate. A left press raycasts to pick one crew member or enemy,
 * or a barricade, and starts a drag box. Holding resizes the on-screen box and, in barricade mode,
 * highlights barricades inside it and shows a running total. A left release selects the crew
 * inside the box or the single clicked unit, or sells the collected barricades. Units react to the
 * OnUnit events keyed by instance ID, and crew picks go to CrewDistributionSystem. Setting the
 * mode shows or hides a sell icon that follows the cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PathologicalGames;
// Diese Klasse handelt das Auswählen von Einheiten auf dem Boden
public class UnitSelection : MonoBehaviour
{
    public RectTransform selectionBox;
    public Image selectionBoxImage;
    public Text massText;
    /// <summary>
    /// Filled lazily by Instance through FindObjectOfType; it stays null when the scene has no
    /// UnitSelection.
    /// </summary>
    private static UnitSelection instance;

    /// <summary>
    /// The sell icon is spawned once; after that the setter only shows or hides it.
    /// </summary>
    private bool sellUIIconActive;
    /// <summary>
    /// PointAndClick has the same value as crew, so the switch cases for crew also cover it. A
    /// separate case label for it would not compile as a duplicate.
    /// </summary>
    public enum SelectionType { crew,barricades,PointAndClick = crew }
    public bool enableDragSelection = true;
    SelectionType _selectionType;
    public SelectionType selectionType
    {
        get { return _selectionType; }
        // The first switch to barricades spawns the icon under "unitHealthbars". Later switches to
        // barricades reactivate it, and any other mode hides it. The backing field is set last.
        set {
            if(!sellUIIconActive && value == SelectionType.barricades)
            {
                Transform sellIcon = PoolManager.Pools["UI"].prefabs["sellIconUI"];

                Transform obj = PoolManager.Pools["UI"].Spawn(sellIcon);
                obj.transform.SetParent(GameObject.Find("unitHealthbars").transform, false);

                sellUIIcon = obj.gameObject;

                sellUIIconActive = true;
            } else if(value == SelectionType.barricades)
            {
                if(sellUIIcon != null)
                    sellUIIcon.SetActive(true);
            } else
            {
                if(sellUIIcon != null)
                    sellUIIcon.SetActive(false);
            }
            _selectionType = value;
        }
    }
    /// <summary>
    /// Rebuilt on each left release from the crew inside the box; the abort button deselects every
    /// entry.
    /// </summary>
    public List<CrewDistributionSystem.Selection> selection = new List<CrewDistributionSystem.Selection>();
    /// <summary>
    /// A clicked barricade is added on press and those inside the box on release. It is reset on
    /// every press, on abort and after selling.
    /// </summary>
    List<GameObject> selectedBarricades = new List<GameObject>();
    Vector2 initialClickPosition = Vector2.zero;
    public LayerMask layerMask;

    public Color crewSelectionColor;
    public Color barricadesSelectionColor;

    public static UnitSelection Instance
    {
        get
        {

            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UnitSelection)) as UnitSelection;
            }
            return instance;
        }
    }

    /// <summary>
    /// Unit hit by the latest press. lastSelectedSingleClick holds the previous pick, which is
    /// deselected when a new one is hit.
    /// </summary>
    public GameObject singleObjectClick;
    public GameObject lastSelectedSingleClick;

    private Rect backupRect;
    private Vector2 rectSize;
    private Vector2 rectPos;

    private Vector2 lastMousePos;

    /// <summary>
    /// Read from the database on each barricade-mode press; the drag total is computed from it.
    /// </summary>
    float barricadePrice = 0;
    int selectedBarricadesCount = 0;

    /// <summary>
    /// While true, the next single-click release selects no unit but still hands a crew pick to
    /// distribution; that release resets it.
    /// </summary>
    public bool enemySelectionBlocked;

    /// <summary>
    /// Shows the card but is not locked; the previous pick is not deselected here.
    /// </summary>
    public void SelectUnitManually(GameObject _go)
    {
        lastSelectedSingleClick = singleObjectClick;
        singleObjectClick = _go;

        
        EventManager.instance.Raise(new OnUnitSelectedEvent(_go.gameObject.GetInstanceID(), true));
    }

    /// <summary>
    /// The locked units are cleared before this one is selected. Raising the events the other way
    /// round would let OnDeselectLocked clear the new locked selection too.
    /// </summary>
    public void SelectUnitLocked(GameObject _go)
    {
        lastSelectedSingleClick = singleObjectClick;
        singleObjectClick = _go;

        EventManager.instance.Raise(new OnUnitDeselectLockedEvent());
        EventManager.instance.Raise(new OnUnitSelectedEvent(_go.gameObject.GetInstanceID(), true, true));
    }

    /// <summary>
    /// Locked units ignore this event, so it has no effect on a locked selection.
    /// </summary>
    public void DeselectUnitManually(GameObject _go)
    {
        lastSelectedSingleClick = singleObjectClick;
        singleObjectClick = null;


        EventManager.instance.Raise(new OnUnitDeselectedEvent(_go.gameObject.GetInstanceID()));
    }

    /// <summary>
    /// Two presses on crew within this delay make a double click. For example, presses at 5.0 s and
    /// 5.25 s differ by 0.25 ≤ 0.3, which sets doubleClickOK.
    /// </summary>
    float doubleClickDelay = 0.3f;
    bool doubleClickOK;
    float doubleClickTime;

    void LateUpdate()
    {

        // Returns before any input is read, so clicks, drags and releases are ignored while the
        // options window is open.
        if (UIManager.Instance.isOptionsWindowOpen)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            switch (selectionType)
            {
                case SelectionType.crew:
                    massText.gameObject.SetActive(false);
                    selectionBoxImage.color = crewSelectionColor;
                    break;
                case SelectionType.barricades:

                    barricadePrice = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "BARRICADE", "_BuildCosts");



                    massText.gameObject.SetActive(true);
                    selectionBoxImage.color = barricadesSelectionColor;
                    break;
            }
            // A new press discards barricades left from an earlier drag.
            selectedBarricades = new List<GameObject>();
            // Reset
            initialClickPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            selectionBox.anchoredPosition = initialClickPosition;

            // The y coordinate is flipped to a top-left origin.
            float height = Screen.height - Input.mousePosition.y;
            rectPos = new Vector2(Input.mousePosition.x, height);

            // DeSelect all
            if (singleObjectClick != null)
            {
                // The previous single pick is deselected before the new raycast.
                EventManager.instance.Raise(new OnUnitDeselectedEvent(singleObjectClick.gameObject.GetInstanceID()));
                singleObjectClick = null;
            }

            RaycastHit hit;
            // Any crew
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10000, layerMask))
            {
                // Crew are recognised by tag and enemies by either enemy layer; both become the
                // single pick.
                if (hit.transform.tag == "crew" || hit.transform.gameObject.layer == LayerMask.NameToLayer("Enemy") || hit.transform.gameObject.layer == LayerMask.NameToLayer("EnemyNoCollider"))
                {
                    if (hit.transform.tag == "crew")
                    {
                        // Only presses on crew count toward a double click.
                        if (Time.time - doubleClickTime <= doubleClickDelay)
                        {
                            doubleClickOK = true;
                        }
                        doubleClickTime = Time.time;
                    }

                    singleObjectClick = hit.transform.gameObject;

                    if (lastSelectedSingleClick != null)
                    {
                        EventManager.instance.Raise(new OnUnitDeselectedEvent(lastSelectedSingleClick.gameObject.GetInstanceID()));
                    }

                    lastSelectedSingleClick = singleObjectClick;
                }
                else
                {
                    if (hit.transform.tag == "barricade")
                    {
                        // A clicked barricade is collected only while the buildings menu is
                        // closed.
                        if (!UIManager.Instance.buildingsMenuOpen)
                        {
                            selectedBarricades.Add(hit.transform.gameObject);
                        }
                    }
                    else
                    {
                        // Deselect all selected crew when nothing got hit
                        // Except if they hit a barricade. Then they keep their selection

                        // DON'T deselct when hitting a building
                        if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Buildings"))
                        {
                            // Returns from LateUpdate for this frame, so the drag, release and
                            // sell-icon updates below are skipped too.
                            return;
                        }

                        if (lastSelectedSingleClick != null)
                        {
                            EventManager.instance.Raise(new OnUnitDeselectedEvent(lastSelectedSingleClick.gameObject.GetInstanceID()));

                            if(lastSelectedSingleClick.transform.tag == "crew")
                            {
                                // Distribution is deactivated only when the dropped pick was crew.
                                CrewDistributionSystem.Instance.Deactivate();
                            }

                            lastSelectedSingleClick = null;
                        }
                    }
                }
            }
        }

        // Dragging
        if (Input.GetMouseButton(0) && enableDragSelection)
        {
            Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            // move text with mouse
            massText.transform.position = (Vector2)new Vector2(mousePosition.x, mousePosition.y - 40f);

            
            Vector2 myDragSize = mousePosition - initialClickPosition;

            Vector2 restPos = initialClickPosition;

            if (selectionType == SelectionType.barricades)
            {
                var barricadeList = GameObject.FindGameObjectsWithTag("barricade");
                var camera = Camera.main;
                // Drag from press point to cursor as viewport bounds; see GetViewportBounds.
                Bounds viewportBounds = GetViewportBounds(camera, initialClickPosition, Input.mousePosition);

                // Counting starts from the barricades collected on press.
                int currentBarricadeCount = selectedBarricades.Count;

                for (var i = 0; i < barricadeList.Length; i++)
                {
                    var screenPosition = Camera.main.WorldToScreenPoint(barricadeList[i].transform.position);
                    Vector2 rect = new Vector2(screenPosition.x, Screen.height - screenPosition.y);

                    if (viewportBounds.Contains(camera.WorldToViewportPoint(barricadeList[i].transform.position)))
                    {
                        if (barricadeList[i] != null)
                        {
                            BarricadeSelectionHighlighting highlighter = barricadeList[i].transform.GetComponent<BarricadeSelectionHighlighting>();
                            if (highlighter != null)
                            {
                                highlighter.Highlight();
                                currentBarricadeCount++;
                            }
                        }
                    } else
                    {
                        if(barricadeList[i] != null)
                        {
                            BarricadeSelectionHighlighting highlighter = barricadeList[i].transform.GetComponent<BarricadeSelectionHighlighting>();
                            if(highlighter != null)
                            {
                                highlighter.SetNormal();
                            }
                        }
                    }
                }

                // Example: 3 barricades at a price of 50 display "+ 120" (3 × 50 × 0.8).
                massText.text = "+ " + (currentBarricadeCount * ((float)barricadePrice * 0.8f));
                selectedBarricadesCount = currentBarricadeCount;
            }

            // Keeps the box size positive. A drag from (300,200) to (100,250) gives a size of
            // (-200,50), which becomes position x 100 and size (200,50).
            if (myDragSize.x < 0f)
            {
                restPos.x = mousePosition.x;
                myDragSize.x = -myDragSize.x;
            }

            if (myDragSize.y < 0f)
            {
                restPos.y = mousePosition.y;
                myDragSize.y = -myDragSize.y;
            }

            selectionBox.anchoredPosition = restPos;
            selectionBox.sizeDelta = myDragSize;
        }

        // A right release at least 2 pixels from its press counts as a drag, so camera drags don't
        // abort the selection.
        if (Input.GetMouseButtonDown(1))
        {
            lastMousePos = Input.mousePosition;
        }

        bool isDrag = false;

        if (Input.GetMouseButtonUp(1))
        {
            float distance = Vector3.Distance(lastMousePos, Input.mousePosition);

            if(distance < 2f)
            {
                isDrag = false;
            } else
            {
                isDrag = true;
            }
        }

        // The abort button comes from options, and isDrag is only computed for button 1. Abort
        // deselects every selected crew member and the single pick, then returns to crew mode,
        // which hides the sell icon through the setter.
        if (Input.GetMouseButtonUp(OptionsManager.Instance.options.abortSendCrew) && !isDrag)
        {
            for (int i = 0; i < selection.Count; i++)
            {
                EventManager.instance.Raise(new OnUnitDeselectedEvent(selection[i].selectionTransform.gameObject.GetInstanceID()));
            }

            if (singleObjectClick != null)
            {
                EventManager.instance.Raise(new OnUnitDeselectedEvent(singleObjectClick.gameObject.GetInstanceID()));
            }

            selectedBarricades = new List<GameObject>();

            selectionType = SelectionType.crew;
            CursorManager.Instance.SetCursorNormal();
        }

        // if the left mouse button is released, check for the crew/barricades that are inside the drag box
        if (Input.GetMouseButtonUp(0))
        {
            // A double click activates global distribution and skips the box evaluation for this
            // release.
            if (doubleClickOK)
            {
                CrewDistributionSystem.Instance.ActivateGlobal();
                doubleClickOK = false;
                return;
            }

            // The mode picks which tag the box collects: "crew" or "barricade".
            string enemyTag = string.Empty;
            switch (selectionType)
            {
                case SelectionType.crew:
                    enemyTag = "crew";
                    break;
                case SelectionType.barricades:
                    enemyTag = "barricade";
                    break;
            }

            // FIND ALL AVAILABLE CREW
            var enemyList = GameObject.FindGameObjectsWithTag(enemyTag);

            // get all crew on screen
            var camera = Camera.main;
            // Box from the press point to the release point. A plain click gives a near-empty box,
            // which leaves the single-pick path below.
            Bounds viewportBounds = GetViewportBounds(camera, initialClickPosition, Input.mousePosition);

            selection = new List<CrewDistributionSystem.Selection>();

            for (var i = 0; i < enemyList.Length; i++)
            {
                var screenPosition = Camera.main.WorldToScreenPoint(enemyList[i].transform.position);
                Vector2 rect = new Vector2(screenPosition.x, Screen.height - screenPosition.y);

                if (viewportBounds.Contains(camera.WorldToViewportPoint(enemyList[i].transform.position)))
                {
                    if(selectionType == SelectionType.crew)
                    {
                        bool isWounded = false;
                        // A unit is flagged wounded when the currentRank of its first ranking
                        // entry is above 0.
                        if (enemyList[i].transform.GetComponent<RankingSystem>().rankingData[0].currentRank > 0)
                        {
                            isWounded = true;
                        }

                        selection.Add(new CrewDistributionSystem.Selection(enemyList[i].transform, true, isWounded, false, false, false, null));
                    } else
                    {
                        selectedBarricades.Add(enemyList[i].transform.gameObject);
                    }
                }
            }

            if (selectionType == SelectionType.crew)
            {
                // Exactly one unit is selected with its card shown. Several are selected without
                // cards, then all are passed to distribution.
                if (selection.Count > 0)
                {
                    // Select all on Screen

                    if (selection.Count == 1)
                    {
                        // Select only one
                        EventManager.instance.Raise(new OnUnitSelectedEvent(selection[0].selectionTransform.gameObject.GetInstanceID(), true));
                    }
                    else
                    {
                        for (int i = 0; i < selection.Count; i++)
                        {
                            EventManager.instance.Raise(new OnUnitSelectedEvent(selection[i].selectionTransform.gameObject.GetInstanceID(), false));
                        }
                    }

                    CrewDistributionSystem.Instance.ActivateFromCrew(selection);
                    UIManager.Instance.CloseRingMenu();
                }
                else
                {
                    // Select only one
                    if (singleObjectClick != null)
                    {
                        // The single pick may be crew or enemy, but it reaches distribution only
                        // when tagged "crew".
                        if (!enemySelectionBlocked)
                        {
                            EventManager.instance.Raise(new OnUnitSelectedEvent(singleObjectClick.gameObject.GetInstanceID(), true));
                        }


                        List<CrewDistributionSystem.Selection> selectionList = new List<CrewDistributionSystem.Selection>();
                        selectionList.Add(new CrewDistributionSystem.Selection(singleObjectClick.transform, true, false, false, false, null));

                        if(singleObjectClick.transform.tag == "crew")
                        {
                            CrewDistributionSystem.Instance.ActivateFromCrew(selectionList);
                            UIManager.Instance.CloseRingMenu();
                        }
  
                        enemySelectionBlocked = false;
                    }
                }

            }
            else
            {
                // Sell
                for(int i = 0; i < selectedBarricades.Count; i++)
                {
                    // A hit named "mesh" belongs to its parent Building and is sold only when it
                    // is the only collected entry. Other entries carry Building themselves.
                    if(selectedBarricades[i].gameObject.name != "mesh")
                    {
                        Building sellBuilding = selectedBarricades[i].GetComponent<Building>();

                        if (sellBuilding != null)
                        {
                            sellBuilding.SellBuilding();
                        }
                    } else
                    {
                        if(selectedBarricades.Count == 1)
                        {
                            Building sellBuilding = selectedBarricades[i].transform.parent.GetComponent<Building>();
                            if (sellBuilding != null)
                            {
                                sellBuilding.SellBuilding();
                            }
                        }
                    }
                    
                }

                selectedBarricades = new List<GameObject>();

                massText.gameObject.SetActive(false);
            }

            // Collapses the box to a near-zero size at the origin until the next press.
            initialClickPosition = Vector2.zero;
            selectionBox.anchoredPosition = Vector2.zero;
            selectionBox.sizeDelta = new Vector2(0.1f, 0.1f);
        }

        // The icon follows the cursor, 10 pixels above it.
        if(sellUIIcon != null)
            sellUIIcon.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y + 10);
    }

    GameObject sellUIIcon;

    /// <summary>
    /// Converts both screen points to viewport coordinates (0–1) and takes the per-axis min and
    /// max. On a 1920×1080 screen, (480,270) and (960,540) give (0.25,0.25)–(0.5,0.5). z spans the
    /// near to far clip distance, so only points in front of the camera and inside that range pass
    /// Contains against WorldToViewportPoint.
    /// </summary>
    public static Bounds GetViewportBounds(Camera camera, Vector3 screenPosition1, Vector3 screenPosition2)
    {
        var v1 = camera.ScreenToViewportPoint(screenPosition1);
        var v2 = camera.ScreenToViewportPoint(screenPosition2);
        var min = Vector3.Min(v1, v2);
        var max = Vector3.Max(v1, v2);
        min.z = camera.nearClipPlane;
        max.z = camera.farClipPlane;

        var bounds = new Bounds();
        bounds.SetMinMax(min, max);
        return bounds;
    }
}
