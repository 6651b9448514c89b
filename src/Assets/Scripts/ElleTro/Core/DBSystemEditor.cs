/*
 * An in-game debug panel, drawn with Unity's immediate-mode GUI, for browsing and editing the
 * databases held by dbSystemManager. OnGUI draws a row of data-folder buttons and a row of
 * database tabs, then a draggable window; the selected database index is passed as the window id,
 * and DoWindow uses that id to render the window's contents. DoWindow pages through the sorted
 * root keys, lays them out in rows of slider-chosen width, and lets each root's numeric values be
 * edited, compared, added or removed. Opening the panel hides every Canvas, and closing it
 * restores the canvases' earlier enabled states.
 */
using System.Collections.Generic;

using UnityEngine;

using System.Linq;

public class DBSystemEditor : MonoBehaviour
{

    /// <summary>
    /// Supplies dataFolders, loadedDataFolder and dbSystems; OnGUI dereferences it without a null
    /// check once the panel is open.
    /// </summary>
    public DBSystemManager dbSystemManager;

    /// <summary>
    /// Shared by the "add new" button and every root's "d" button, which uses this text as the name
    /// of the duplicate.
    /// </summary>
    string newRootKey = string.Empty;

    /// <summary>
    /// One text value shared by every root's "Add value" row, so typing in one row shows the same
    /// text in all of them.
    /// </summary>
    string newChildKey = string.Empty;

    /// <summary>
    /// Index into dbSystems; it is also the window id that tells DoWindow which database to draw.
    /// </summary>
    int selectedSystem;

    /// <summary>
    /// Zero-based and clamped only at the low end, so "&gt;" can move past the last page and show
    /// an empty list.
    /// </summary>
    int currentPage;

    int entriesPerPage = 30;

    Rect rowRect;

    Vector2 scrollPosition = new Vector2(0, 0);

    Vector2 scrollPosition2 = new Vector2(0, 0);

    /// <summary>
    /// Sized from the screen when the component is created, leaving room above for the folder and
    /// tab rows.
    /// </summary>
    Rect dataWindow = new Rect(0, 75, Screen.width, Screen.height - 125);

    /// <summary>
    /// While comparing is true, each root shows only its value named compareKey, so one value can
    /// be read across many roots.
    /// </summary>
    bool comparing = false;

    string compareKey = string.Empty;

    string compareRootKey = string.Empty;

    string rootSearchKey = string.Empty;

    /// <summary>
    /// Kept as a float for the slider and truncated to an int wherever it sets the number of roots
    /// per row.
    /// </summary>
    float horizontalCount = 5;

    /// <summary>
    /// Parallel to uiCanvasesCurrentState: entry i holds the enabled state canvas i had before the
    /// panel opened.
    /// </summary>
    List<Canvas> uiCanvases = new List<Canvas>();

    List<bool> uiCanvasesCurrentState = new List<bool>();

    /// <summary>
    /// isEnabled is flipped by the "Database" button; isEditorEnabled follows DebugModeEvent and
    /// gates all drawing.
    /// </summary>
    bool isEnabled;

    bool isEditorEnabled;  

    void OnEnable()
    {

        // Paired with the RemoveListener in OnDisable, so the handler is dropped whenever the
        // component is disabled.
        EventManager.instance.AddListener<DebugModeEvent>(EnableDebugEditor);

    }


    void OnDisable()
    {

        EventManager.instance.RemoveListener<DebugModeEvent>(EnableDebugEditor);

    }


    void EnableDebugEditor(DebugModeEvent _event)
    {

        this.isEditorEnabled = _event.enabled;

    }






    void Start()
    {

        // Outside dev mode, disabling the component stops OnGUI entirely and, through OnDisable,
        // also unsubscribes from the event.
        if (!CommandLineReader.DevMode)
        {

            enabled = false;

        }

    }



    void OnGUI()
    {

        // Returns before the "Database" toggle is drawn, so nothing at all appears until debug
        // mode is switched on.
        if (!isEditorEnabled) { return; } 

        if (isEnabled && dbSystemManager.dbSystems.Count > 0)
        {

            GUILayout.BeginHorizontal("Box");

            // Green marks the folder currently loaded; clicking a folder reloads every main path
            // from it.
            for (int i = 0; i < dbSystemManager.dataFolders.Count; i++)
            {

                if (i == dbSystemManager.loadedDataFolder)
                {

                    GUI.color = Color.green;

                }

                else
                {

                    GUI.color = Color.white;

                }

                if (GUILayout.Button(dbSystemManager.dataFolders[i], GUILayout.Width(100), GUILayout.Height(25)))
                {

                    dbSystemManager.SetAndLoadAllMainPaths(i);

                }

                GUI.color = Color.white;

            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            for (int i = 0; i < dbSystemManager.dbSystems.Count; i++)
            {

                // Databases flagged gameObjectDatabase get no tab, so selectedSystem can only
                // reach them through its initial value.
                if (dbSystemManager.dbSystems[i].gameObjectDatabase)
                {

                    continue;

                }

                if (i == selectedSystem)
                {

                    GUI.color = Color.cyan;

                }

                else
                {

                    GUI.color = Color.white;

                }

                // Yellow is applied after cyan, so a selected temporary database looks the same as
                // an unselected one.
                if (dbSystemManager.dbSystems[i].tempDatabase)
                {

                    GUI.color = Color.yellow;

                }

                // Switching databases resets the page to 0 so the new list starts at its
                // beginning.
                if (GUILayout.Button(dbSystemManager.dbSystems[i].dataSystemName, GUILayout.Width(100), GUILayout.Height(40)))
                {

                    selectedSystem = i;

                    currentPage = 0;

                }

                GUI.color = Color.white;

            }

            GUILayout.EndHorizontal();

            // The window id carries selectedSystem into DoWindow, and the returned rect keeps the
            // window where it was dragged.
            dataWindow = GUILayout.Window(selectedSystem, dataWindow, DoWindow, "Database");

        }

        // Drawn even while the panel is closed, since it is the only way to open it.
        if (GUI.Button(new Rect(400, Screen.height - 50, 100, 50), "Database"))
        {

            isEnabled = !isEnabled;

            if (isEnabled)
            {

                uiCanvases = new List<Canvas>();

                uiCanvasesCurrentState = new List<bool>();

                // Snapshots every Canvas and its current state before hiding it, so the IMGUI
                // panel is not drawn underneath the UI.
                uiCanvases = GameObject.FindObjectsOfType<Canvas>().ToList();

                for (int i = 0; i < uiCanvases.Count; i++)
                {

                    uiCanvasesCurrentState.Add(uiCanvases[i].enabled);

                    uiCanvases[i].enabled = false;

                }

            }

            else
            {

                // Restores states by index from the snapshot; canvases created while the panel was
                // open are not touched.
                for (int i = 0; i < uiCanvases.Count; i++)
                {

                    uiCanvases[i].enabled = uiCanvasesCurrentState[i];

                }

            }

        }

    }



    void DoWindow(int _id)
    {

        GUILayout.BeginHorizontal("Box");

        newRootKey = GUILayout.TextField(newRootKey, GUILayout.Width(150));

        // The Button call runs before the emptiness check, so a click on an empty field is
        // consumed but adds nothing.
        if (GUILayout.Button("add new") && newRootKey != string.Empty)
        {

            dbSystemManager.dbSystems[_id].AddNewRoot(newRootKey);

        }

        GUILayout.Label("search: ");

        rootSearchKey = GUILayout.TextField(rootSearchKey);

        // Temporary databases get no Save or Load buttons.
        if (!dbSystemManager.dbSystems[_id].tempDatabase)
        {

            if (GUILayout.Button("Save"))
            {

                dbSystemManager.dbSystems[_id].SaveData();

            }

            if (GUILayout.Button("Load"))
            {

                dbSystemManager.dbSystems[_id].LoadData();

            }

        }

        // Resets the window to nearly full screen, useful after it has been dragged or resized off
        // view.
        if (GUILayout.Button("[ ]", GUILayout.Width(30)))
        {

            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);

        }

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal("Box");

        if (GUILayout.Button("<"))
        {

            if (currentPage - 1 >= 0)
            {

                currentPage--;

            }

            else
            {

                currentPage = 0;

            }

        }

        // The page count uses integer division: 75 keys at 30 per page shows "/ 2", matching pages
        // 0, 1 and 2.
        GUILayout.Label(currentPage + " / " + (dbSystemManager.dbSystems[_id].db.data.Keys.Count / entriesPerPage) + " TOTAL ENTRIES: " + dbSystemManager.dbSystems[_id].db.data.Keys.Count);

        // Changing page size keeps currentPage, so the visible range jumps, e.g. page 2 at 30
        // starts at key 60, but at 90 it starts at 180.
        if (GUILayout.Button("30", GUILayout.Width(30)))
        {

            entriesPerPage = 30;

        }

        if (GUILayout.Button("60", GUILayout.Width(30)))
        {

            entriesPerPage = 60;

        }

        if (GUILayout.Button("90", GUILayout.Width(30)))
        {

            entriesPerPage = 90;

        }

        if (GUILayout.Button(">"))
        {

            currentPage++;

        }

        GUILayout.Label("Horizontal count: " + (int)horizontalCount);

        horizontalCount = GUILayout.HorizontalSlider(horizontalCount, 1, 50);

        GUILayout.EndHorizontal();

        if (dbSystemManager.dbSystems[_id].db.data == null) { return; }

        // Keys are copied and sorted every frame so that paging gives the same order from one
        // frame to the next.
        List<string> keyList = new List<string>(dbSystemManager.dbSystems[_id].db.data.Keys);

        List<string> keyListSorted = new List<string>();

        int totalKeyCount;

        for (totalKeyCount = 0; totalKeyCount < keyList.Count; totalKeyCount++)
        {

            keyListSorted.Add(keyList[totalKeyCount]);

        }

        keyListSorted.Sort();

        GUIStyle labelStyle = new GUIStyle();

        labelStyle.fontStyle = FontStyle.Bold;

        labelStyle.fontSize = 14;

        labelStyle.normal.textColor = Color.white;

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        int searchResult = 0;

        GUILayout.BeginVertical("Box", GUILayout.Width(200));

        // Each pass is one row starting at key h. With 30 per page, page 1 and 5 columns, h runs
        // 30, 35, …, 55, and the inner loop covers h to h+4, capped at the page end and the key
        // count.
        for (int h = entriesPerPage * currentPage; h < keyListSorted.Count && h < (entriesPerPage * (currentPage + 1)); h += (int)horizontalCount)
        {

            GUILayout.BeginHorizontal("Box", GUILayout.Width(200));

            for (int j = h; j < (h + (int)horizontalCount) && j < (entriesPerPage * (currentPage + 1)) && j < keyListSorted.Count; j++)
            {

                // The search only filters keys on the current page, so matches on other pages are
                // not shown and searchResult counts this page only.
                if (rootSearchKey != string.Empty && !keyListSorted[j].ToLower().Contains(rootSearchKey.ToLower()))
                {

                    continue;

                }

                if (rootSearchKey != string.Empty)
                {

                    searchResult++;

                }

                GUI.color = Color.cyan;

                GUILayout.BeginVertical("TextArea");

                GUI.color = Color.white;

                GUILayout.BeginHorizontal();

                if (dbSystemManager.dbSystems[_id].db.data[keyListSorted[j]].dataGameObject != null)
                {

                    if (GUILayout.Button(keyListSorted[j], labelStyle))
                    {

                    }

                }

                else
                {

                    GUILayout.Label(keyListSorted[j], labelStyle, GUILayout.Width(150));

                }

                GUILayout.FlexibleSpace();

                // Copies this root under the name typed in the "add new" field; the copy is not
                // made while that field is empty.
                if (GUILayout.Button("d", GUILayout.Width(25), GUILayout.Height(25)) && newRootKey != string.Empty)
                {

                    dbSystemManager.dbSystems[_id].DuplicateRoot(keyListSorted[j], newRootKey);

                }

                GUI.color = Color.red;

                if (GUILayout.Button("x", GUILayout.Width(25), GUILayout.Height(25)))
                {

                    dbSystemManager.dbSystems[_id].RemoveRoot(keyListSorted[j]);

                }

                GUI.color = Color.white;

                GUILayout.EndHorizontal();

                if (dbSystemManager.dbSystems[_id].tempDatabase)
                {

                    GUILayout.Label(dbSystemManager.dbSystems[_id].db.data[keyListSorted[j]].cloneID);

                }

                if (dbSystemManager.dbSystems[_id].db.data[keyListSorted[j]].dataTexture != null)
                {

                    GUILayout.Box(dbSystemManager.dbSystems[_id].db.data[keyListSorted[j]].dataTexture, GUILayout.MaxWidth(200), GUILayout.Height(100));

                }

                GUILayout.BeginHorizontal("Box");

                GUILayout.Label("Add value: ", GUILayout.Width(80));

                newChildKey = GUILayout.TextField(newChildKey, GUILayout.Width(100));

                if (GUILayout.Button("+", GUILayout.Width(20)) && newChildKey != string.Empty)
                {

                    dbSystemManager.dbSystems[_id].AddNewChild(keyListSorted[j], newChildKey);

                }

                GUILayout.EndHorizontal();

                GUILayout.Box("", GUILayout.Height(10));

                DBData.DBValues currentValue = dbSystemManager.dbSystems[_id].db.data[keyListSorted[j]];

                string compareInfo = string.Empty;

                // Value keys are iterated from a sorted copy because the loop writes parsed values
                // back into dataValues and may remove entries.
                List<string> valueKeyList = new List<string>(currentValue.dataValues.Keys);

                valueKeyList.Sort();

                foreach (string key in valueKeyList)
                {

                    if (key != compareKey && comparing)
                    {

                        continue;

                    }

                    GUILayout.BeginVertical();

                    if (comparing)
                    {

                        GUI.color = Color.cyan;

                    }

                    else
                    {

                        GUI.color = Color.white;

                    }

                    GUILayout.BeginHorizontal("Box");

                    GUILayout.Label(key, GUILayout.Width(key.Length * 8));

                    GUILayout.FlexibleSpace();

                    // The field is rebuilt from the stored number each frame: typing "2.5" stores
                    // 2.5, while "abc" fails to parse, leaves the value unchanged and snaps back.
                    string editableValue = currentValue.dataValues[key].ToString();

                    editableValue = GUILayout.TextField(editableValue, GUILayout.Width(50));

                    float parsedValue;

                    if (float.TryParse(editableValue, out parsedValue))
                    {

                        currentValue.dataValues[key] = parsedValue;

                    }

                    // Pressing Compare on any visible value toggles compare mode and selects that
                    // key, so pressing it again while comparing turns the mode off.
                    if (GUILayout.Button("Compare"))
                    {

                        comparing = !comparing;

                        compareKey = key;

                    }

                    GUI.color = Color.red;

                    if (GUILayout.Button("x", GUILayout.Width(20)))
                    {

                        dbSystemManager.dbSystems[_id].RemoveChild(keyListSorted[j], key);

                    }

                    GUI.color = Color.white;

                    GUILayout.EndHorizontal();

                    GUI.color = Color.white;

                    GUILayout.EndVertical();

                }

                GUILayout.EndVertical();

            }

            GUILayout.EndHorizontal();

        }

        // Shown when a search is active but no key on the current page matched it.
        if (rootSearchKey != string.Empty && searchResult == 0)
        {

            GUILayout.Label("NOTHING FOUND");

        }

        GUILayout.EndVertical();

        GUILayout.EndScrollView();

    }

}
