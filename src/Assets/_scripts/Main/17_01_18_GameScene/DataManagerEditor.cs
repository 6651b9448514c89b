/*
 * Draws a developer-only in-game table editor with Unity's immediate-mode GUI, for viewing,
 * reordering, adding, deleting and editing the rows of the data sheets held by a DataManager_old,
 * and for saving or loading them, mod variants included. A DebugModeEvent turns the whole editor
 * on or off, a fixed bottom button shows or hides the panel and raises DisableUIEvent, and a
 * toolbar picks a sheet or switches to the perks editor or the mods window. Each sheet method
 * takes its column names from GetPropertyIDs, looks up the field of that name on every row by
 * reflection, and draws a toggle or text field per cell. It hands the result to AssignValues,
 * which converts the text by field type and writes it back only when it differs from the current
 * value. Row and column selection, the scroll offset and the last-typed float text are fields
 * shared by all sheets and kept from frame to frame.
 */
using System;
using System.Reflection;
using UnityEngine;

public class DataManagerEditor : MonoBehaviour
{
    /// <summary>
    /// Source of every table drawn here; the save and load helpers call the static
    /// DataManager_old.Instance, not this reference.
    /// </summary>
    public DataManager_old dm;
    /// <summary>
    /// Its isEnabled flag is cleared when a sheet is picked or the panel is toggled, and flipped by
    /// the "Data Perks" button.
    /// </summary>
    public PerksManagerEditor perksEditor;

    /// <summary>
    /// Row and column indexes into whichever sheet is shown; they are shared by all sheets and kept
    /// when switching sheets or deleting rows. Both start at 0, so the first row is cyan and the
    /// first column green before any click, and an index past the end highlights nothing.
    /// </summary>
    private int selectedRow;
    private int selectedColum;

    /// <summary>
    /// Starts at dataGlobal, the enum's first member, so the global sheet shows the first time the
    /// panel opens.
    /// </summary>
    private SelectedDataSheet selectedDataSheet;
    private enum SelectedDataSheet
    {
        dataGlobal,
        dataDefence,
        dataUnits,
        dataUpgrades,
        dataLevels
    }

    /// <summary>
    /// isEditorEnabled comes from DebugModeEvent and gates everything in OnGUI, the bottom button
    /// included; isEnabled is flipped by that button and shows or hides the toolbar and windows.
    /// </summary>
    private bool isEnabled;
    private bool isEditorEnabled;
    /// <summary>
    /// While true, the data table window is not drawn, which leaves the screen to the perks editor.
    /// </summary>
    private bool perkEditorEnabled;
    private bool showModWindow;
    /// <summary>
    /// Index into dm.dataMods; -1 means nothing is picked, shows as "MAIN" and is passed as is to
    /// SaveModData and LoadModData.
    /// </summary>
    private int selected = -1;
    private object typedRow; // the float cell last typed into shows its text ("1." until the next digit), not its value
    /// <summary>
    /// Together with typedRow, identifies the one float cell whose raw text is shown. Rows are
    /// matched by reference, so only that exact row object and field pair gets the stored text.
    /// </summary>
    private FieldInfo typedField;
    private string typedText;

    /// <summary>
    /// Leaves 50 pixels above for the toolbar and 50 below for the bottom button; on a 1920x1080
    /// screen the window spans y 50 to 1030.
    /// </summary>
    private Rect dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
    /// <summary>
    /// A 400x400 window centred on the screen; at 1920x1080 its corner is at (760, 340).
    /// </summary>
    private Rect modWindow = new Rect(Screen.width / 2 - 200, Screen.height / 2 - 200, 400, 400);

    /// <summary>
    /// One scroll offset for all sheets, so a sheet picked from the toolbar opens at the offset the
    /// last one had.
    /// </summary>
    private Vector2 scrollPosition = new Vector2(0, 0);

    /// <summary>
    /// Listens for DebugModeEvent while the component is enabled; OnDisable removes the same
    /// handler, so the pair must stay balanced.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddListener<DebugModeEvent>(EnableDebugEditor);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<DebugModeEvent>(EnableDebugEditor);
    }

    private void EnableDebugEditor(DebugModeEvent _event)
    {
        isEditorEnabled = _event.enabled;
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so outside dev mode the listener is added and then
    /// dropped again by the OnDisable that disabling triggers. A disabled component also gets no
    /// OnGUI calls, so nothing is drawn.
    /// </summary>
    private void Start()
    {
        if (!CommandLineReader.DevMode)
        {
            enabled = false;
        }
    }

    /// <summary>
    /// Unity calls this several times per frame, once per GUI event, so everything below, including
    /// AssignValues writing cells back, runs on each of those passes.
    /// </summary>
    private void OnGUI()
    {
        if (!isEditorEnabled) return;

        if (isEnabled)
        {
            Toolbar();

            // The data window and the mods window are never drawn together, and the perks editor
            // hides the data window. The window ids only need to be distinct from each other and
            // from other windows.
            if (!perkEditorEnabled && !showModWindow) dataWindow = GUILayout.Window(222, dataWindow, TableData, "Data Table");
            if (showModWindow) modWindow = GUILayout.Window(4682, modWindow, DataModsWindow, "Data Mods");
        }

        // Drawn whenever the editor is enabled, even with the panel closed, in the bottom 50
        // pixels the data window leaves free; x 400 to 500.
        if (GUI.Button(new Rect(400, Screen.height - 50, 100, 50), "Data Tables"))
        {
            isEnabled = !isEnabled;
            // Closing or opening the panel always closes the perks editor too, so its flag and
            // perkEditorEnabled start out matched.
            perksEditor.isEnabled = false;
            perkEditorEnabled = false;

            // Listeners receive the new panel state, true while the panel is open.
            EventManager.instance.Raise(new DisableUIEvent(isEnabled));
        }
    }

    /// <summary>
    /// Lays out its buttons at the top left, outside any window; their height of 50 matches the y
    /// offset of the data window.
    /// </summary>
    private void Toolbar()
    {
        GUILayout.BeginHorizontal();

        if (GUILayout.Button("Data Global", GUILayout.Height(50), GUILayout.Width(100)))
        {
            // Each sheet button restores the full-size window rect, closes the perks editor and
            // selects its sheet.
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
            perksEditor.isEnabled = false;
            perkEditorEnabled = false;
            selectedDataSheet = SelectedDataSheet.dataGlobal;
        }

        if (GUILayout.Button("Data Defence", GUILayout.Height(50), GUILayout.Width(100)))
        {
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
            perksEditor.isEnabled = false;
            perkEditorEnabled = false;
            selectedDataSheet = SelectedDataSheet.dataDefence;
        }

        if (GUILayout.Button("Data Units", GUILayout.Height(50), GUILayout.Width(100)))
        {
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
            perksEditor.isEnabled = false;
            perkEditorEnabled = false;
            selectedDataSheet = SelectedDataSheet.dataUnits;
        }

        if (GUILayout.Button("Data Levels", GUILayout.Height(50), GUILayout.Width(100)))
        {
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
            perksEditor.isEnabled = false;
            perkEditorEnabled = false;
            selectedDataSheet = SelectedDataSheet.dataLevels;
        }

        if (GUILayout.Button("Data Perks", GUILayout.Height(50), GUILayout.Width(100)))
        {
            // Flips the perks editor and the local flag together; while they are on, OnGUI skips
            // the data window.
            perksEditor.isEnabled = !perksEditor.isEnabled;
            perkEditorEnabled = !perkEditorEnabled;
        }

        if (GUILayout.Button("Data Mods", GUILayout.Height(50), GUILayout.Width(100)))
        {
            // Opening the mods window hides the data window, since OnGUI draws the table only
            // while this flag is false.
            showModWindow = !showModWindow;
            perkEditorEnabled = false;
        }

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Picks the table method for the current sheet and gives it the matching sheet object from dm;
    /// a sheet with no case here draws an empty window.
    /// </summary>
    private void TableData(int _id)
    {
        switch (selectedDataSheet)
        {
            case SelectedDataSheet.dataGlobal:
                TableDataGlobal(dm.dataGlobalBuildings);
                break;
            case SelectedDataSheet.dataDefence:
                TableDataDefence(dm.dataDefenceBuildings);
                break;
            case SelectedDataSheet.dataUnits:
                TableDataUnits(dm.dataUnits);
                break;
            case SelectedDataSheet.dataLevels:
                TableDataLevels(dm.dataLevels);
                break;
        }
    }

    /// <summary>
    /// Draws the sheet as a scrolling grid: an add row, a header of clickable column names, then
    /// one boxed row per entry with select, move-up, one editor per column and delete buttons, and
    /// a save button below the scroll view.
    /// </summary>
    private void TableDataGlobal(DataGlobalBuildings _data)
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        // add a new line
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("+", GUILayout.Width(30)))
        {
            // Appends a row built by DataRow's parameterless constructor; it becomes visible in
            // the grid on the next pass.
            _data.data.dataRows.Add(new DataGlobalBuildings.DataRow());
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("[ ]", GUILayout.Width(30))) // reset window
        {
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Empty spacer roughly as wide as the ":" and "▲" buttons, so the column headers line up
        // over the cells.
        GUILayout.Label("", GUILayout.Width(60));
        for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
        {
            if (GUILayout.Button(_data.GetPropertyIDs[j], GUILayout.Width(150)))
            {
                // Clicking a header only selects that column for the green highlight; it does not
                // sort.
                selectedColum = j;
            }
        }
        GUILayout.EndHorizontal();

        // buildings data line
        for (int i = 0; i < _data.data.dataRows.Count; i++)
        {
            if (i == selectedRow)
            {
                GUI.color = Color.cyan;
            }
            else
            {
                GUI.color = Color.white;
            }
            GUILayout.BeginHorizontal("Box");

            if (GUILayout.Button(":", GUILayout.Width(20)))
            {
                selectedRow = i;
            }

            // The first row cannot move up: Insert(i - 1) with i = 0 would use index -1, which
            // List.Insert rejects.
            if (i > 0)
            {
                GUI.enabled = true;
            }
            else
            {
                GUI.enabled = false;
            }
            if (GUILayout.Button(@"▲", GUILayout.Width(30)))
            {
                // Swaps row i with row i - 1. The cells drawn later in this same pass read
                // dataRows[i], which now holds the row that was above.
                var temp = _data.data.dataRows[i];
                _data.data.dataRows.RemoveAt(i);
                _data.data.dataRows.Insert(i - 1, temp);
            }
            // Re-enabled right away so that only the move-up button is greyed out on the first
            // row.
            GUI.enabled = true;

            var sValue = string.Empty;
            var bValue = false;

            for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
            {
                // A selected column's green beats the row's cyan; with selectedRow 2 and
                // selectedColum 1, cell (2, 1) is green and the rest of row 2 cyan.
                if (j == selectedColum)
                {
                    GUI.color = Color.green;
                }
                else if (i == selectedRow)
                {
                    GUI.color = Color.cyan;
                }
                else
                {
                    GUI.color = Color.white;
                }

                var obj = _data.data.dataRows[i];
                // Each ID in GetPropertyIDs must name a public field of DataRow, since
                // GetField(string) looks only for public members and returns null otherwise.
                var info = obj.GetType().GetField(_data.GetPropertyIDs[j]);
                var value = info.GetValue(obj);

                // Booleans get a toggle whose result is turned into "True" or "False", the same
                // text bool.ToString gives, so AssignValues can handle every type as a string.
                if (info.FieldType.ToString() == "System.Boolean")
                {
                    bValue = GUILayout.Toggle((bool)value, value.ToString(), GUILayout.Width(150));
                    sValue = bValue.ToString();
                }
                else
                {
                    // The last float cell typed into shows its raw text instead of its value;
                    // DataRow is compared by reference with typedRow, so it is a class, and
                    // SetValue in AssignValues changes the row stored in the list.
                    sValue = GUILayout.TextField(obj == typedRow && info == typedField ? typedText : value.ToString(), GUILayout.Width(150));
                }

                // Called for every cell on every pass; AssignValues returns at once when the text
                // matches the current value, so untouched cells are not rewritten.
                AssignValues(info, obj, sValue);
            }
            GUI.color = Color.white;

            // delete line
            if (GUILayout.Button("x", GUILayout.Width(30)))
            {
                // The next row slides into index i and is skipped for the rest of this pass; the
                // loop carries on with i + 1 against the new Count.
                _data.data.dataRows.RemoveAt(i);
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();

        if (GUILayout.Button("SAVE", GUILayout.Height(50)))
        {
            SaveData();
        }
    }

    /// <summary>
    /// Same layout and editing as TableDataGlobal, applied to the rows of the defence buildings
    /// sheet.
    /// </summary>
    private void TableDataDefence(DataDefenceBuildings _data)
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        // add a new line
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("+", GUILayout.Width(30)))
        {
            _data.data.dataRows.Add(new DataDefenceBuildings.DataRow());
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("[ ]", GUILayout.Width(30))) // reset window
        {
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("", GUILayout.Width(60));
        for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
        {
            if (GUILayout.Button(_data.GetPropertyIDs[j], GUILayout.Width(150)))
            {
                selectedColum = j;
            }
        }
        GUILayout.EndHorizontal();

        for (int i = 0; i < _data.data.dataRows.Count; i++)
        {
            if (i == selectedRow)
            {
                GUI.color = Color.cyan;
            }
            else
            {
                GUI.color = Color.white;
            }
            GUILayout.BeginHorizontal("Box");

            if (GUILayout.Button(":", GUILayout.Width(20)))
            {
                selectedRow = i;
            }

            if (i > 0)
            {
                GUI.enabled = true;
            }
            else
            {
                GUI.enabled = false;
            }
            if (GUILayout.Button(@"▲", GUILayout.Width(30)))
            {
                var temp = _data.data.dataRows[i];
                _data.data.dataRows.RemoveAt(i);
                _data.data.dataRows.Insert(i - 1, temp);
            }
            GUI.enabled = true;

            var sValue = string.Empty;
            var bValue = false;

            for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
            {
                if (j == selectedColum)
                {
                    GUI.color = Color.green;
                }
                else if (i == selectedRow)
                {
                    GUI.color = Color.cyan;
                }
                else
                {
                    GUI.color = Color.white;
                }

                var obj = _data.data.dataRows[i];
                var info = obj.GetType().GetField(_data.GetPropertyIDs[j]);
                var value = info.GetValue(obj);

                if (info.FieldType.ToString() == "System.Boolean")
                {
                    bValue = GUILayout.Toggle((bool)value, value.ToString(), GUILayout.Width(150));
                    sValue = bValue.ToString();
                }
                else
                {
                    sValue = GUILayout.TextField(obj == typedRow && info == typedField ? typedText : value.ToString(), GUILayout.Width(150));
                }

                AssignValues(info, obj, sValue);
            }
            GUI.color = Color.white;

            // delete line
            if (GUILayout.Button("x", GUILayout.Width(30)))
            {
                _data.data.dataRows.RemoveAt(i);
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();

        if (GUILayout.Button("SAVE", GUILayout.Height(50)))
        {
            SaveData();
        }
    }

    /// <summary>
    /// Same layout and editing as TableDataGlobal, applied to the rows of the units sheet.
    /// </summary>
    private void TableDataUnits(DataUnits _data)
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        // add a new line
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("+", GUILayout.Width(30)))
        {
            _data.data.dataRows.Add(new DataUnits.DataRow());
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("[ ]", GUILayout.Width(30))) // reset window
        {
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("", GUILayout.Width(60));
        for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
        {
            if (GUILayout.Button(_data.GetPropertyIDs[j], GUILayout.Width(150)))
            {
                selectedColum = j;
            }
        }
        GUILayout.EndHorizontal();

        // units data line
        for (int i = 0; i < _data.data.dataRows.Count; i++)
        {
            if (i == selectedRow)
            {
                GUI.color = Color.cyan;
            }
            else
            {
                GUI.color = Color.white;
            }
            GUILayout.BeginHorizontal("Box");

            if (GUILayout.Button(":", GUILayout.Width(20)))
            {
                selectedRow = i;
            }

            if (i > 0)
            {
                GUI.enabled = true;
            }
            else
            {
                GUI.enabled = false;
            }
            if (GUILayout.Button(@"▲", GUILayout.Width(30)))
            {
                var temp = _data.data.dataRows[i];
                _data.data.dataRows.RemoveAt(i);
                _data.data.dataRows.Insert(i - 1, temp);
            }
            GUI.enabled = true;

            var sValue = string.Empty;
            var bValue = false;

            for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
            {
                if (j == selectedColum)
                {
                    GUI.color = Color.green;
                }
                else if (i == selectedRow)
                {
                    GUI.color = Color.cyan;
                }
                else
                {
                    GUI.color = Color.white;
                }

                var obj = _data.data.dataRows[i];
                var info = obj.GetType().GetField(_data.GetPropertyIDs[j]);
                var value = info.GetValue(obj);

                if (info.FieldType.ToString() == "System.Boolean")
                {
                    bValue = GUILayout.Toggle((bool)value, value.ToString(), GUILayout.Width(150));
                    sValue = bValue.ToString();
                }
                else
                {
                    sValue = GUILayout.TextField(obj == typedRow && info == typedField ? typedText : value.ToString(), GUILayout.Width(150));
                }

                AssignValues(info, obj, sValue);
            }
            GUI.color = Color.white;

            // delete line
            if (GUILayout.Button("x", GUILayout.Width(30)))
            {
                _data.data.dataRows.RemoveAt(i);
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();

        if (GUILayout.Button("SAVE", GUILayout.Height(50)))
        {
            SaveData();
        }
    }

    /// <summary>
    /// Like the other sheets but without the move-up button, so the header spacer is 30 wide; a
    /// heading says the values are percentages, and each row gets a "d" button next to delete.
    /// </summary>
    private void TableDataUpgrades(DataUpgrades _data)
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        GUILayout.Label("all values in %");

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("+", GUILayout.Width(30)))
        {
            _data.data.dataRows.Add(new DataUpgrades.DataRow());
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("[ ]", GUILayout.Width(30))) // reset window
        {
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("", GUILayout.Width(30));
        for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
        {
            if (GUILayout.Button(_data.GetPropertyIDs[j], GUILayout.Width(150)))
            {
                selectedColum = j;
            }
        }
        GUILayout.EndHorizontal();

        for (int i = 0; i < _data.data.dataRows.Count; i++)
        {
            if (i == selectedRow)
            {
                GUI.color = Color.cyan;
            }
            else
            {
                GUI.color = Color.white;
            }

            GUILayout.BeginHorizontal("Box");

            if (GUILayout.Button(":", GUILayout.Width(20)))
            {
                selectedRow = i;
            }

            var sValue = string.Empty;
            var bValue = false;

            for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
            {
                if (j == selectedColum)
                {
                    GUI.color = Color.green;
                }
                else if (i == selectedRow)
                {
                    GUI.color = Color.cyan;
                }
                else
                {
                    GUI.color = Color.white;
                }

                var obj = _data.data.dataRows[i];
                var info = obj.GetType().GetField(_data.GetPropertyIDs[j]);

                if (info == null)
                {
                    Debug.LogError("Cannot find DB property: " + _data.GetPropertyIDs[j]);
                }
                var value = info.GetValue(obj);

                if (info.FieldType.ToString() == "System.Boolean")
                {
                    bValue = GUILayout.Toggle((bool)value, value.ToString(), GUILayout.Width(150));
                    sValue = bValue.ToString();
                }
                else
                {
                    sValue = GUILayout.TextField(obj == typedRow && info == typedField ? typedText : value.ToString(), GUILayout.Width(150));
                }

                AssignValues(info, obj, sValue);
            }
            GUI.color = Color.white;

            if (GUILayout.Button("d", GUILayout.Width(30)))
            {
                // The new row goes in at index i and pushes the row it was built from to i + 1, so
                // the loop meets that row again on its next step.
                _data.data.dataRows.Insert(i, new DataUpgrades.DataRow(_data.data.dataRows[i]));
            }

            if (GUILayout.Button("x", GUILayout.Width(30)))
            {
                _data.data.dataRows.RemoveAt(i);
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();
        if (GUILayout.Button("SAVE", GUILayout.Height(50)))
        {
            SaveData();
        }
    }

    /// <summary>
    /// Same grid as the other sheets minus the move-up button, so the header spacer is only 30
    /// wide.
    /// </summary>
    private void TableDataLevels(DataLevels _data)
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        // add a new line
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("+", GUILayout.Width(30)))
        {
            _data.data.dataRows.Add(new DataLevels.DataRow());
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("[ ]", GUILayout.Width(30))) // reset window
        {
            dataWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("", GUILayout.Width(30));
        for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
        {
            if (GUILayout.Button(_data.GetPropertyIDs[j], GUILayout.Width(150)))
            {
                selectedColum = j;
            }
        }
        GUILayout.EndHorizontal();

        for (int i = 0; i < _data.data.dataRows.Count; i++)
        {
            // toggle selected row
            if (i == selectedRow)
            {
                GUI.color = Color.cyan;
            }
            else
            {
                GUI.color = Color.white;
            }
            GUILayout.BeginHorizontal("Box");

            // set selected row
            if (GUILayout.Button(":", GUILayout.Width(20)))
            {
                selectedRow = i;
            }

            var sValue = string.Empty;
            var bValue = false;

            for (int j = 0; j < _data.GetPropertyIDs.Length; j++)
            {
                // toggle selected colum or row
                if (j == selectedColum)
                {
                    GUI.color = Color.green;
                }
                else if (i == selectedRow)
                {
                    GUI.color = Color.cyan;
                }
                else
                {
                    GUI.color = Color.white;
                }

                var obj = _data.data.dataRows[i];
                var info = obj.GetType().GetField(_data.GetPropertyIDs[j]);
                // A column ID with no matching field draws no cell in this row, so the cells after
                // it sit one place left of their headers.
                if (info == null)
                {
                    continue;
                }
                var value = info.GetValue(obj);

                if (info.FieldType.ToString() == "System.Boolean")
                {
                    bValue = GUILayout.Toggle((bool)value, value.ToString(), GUILayout.Width(150));
                    sValue = bValue.ToString();
                }
                else
                {
                    sValue = GUILayout.TextField(obj == typedRow && info == typedField ? typedText : value.ToString(), GUILayout.Width(150));
                }

                AssignValues(info, obj, sValue);
            }
            GUI.color = Color.white;

            if (GUILayout.Button("x", GUILayout.Width(30)))
            {
                _data.data.dataRows.RemoveAt(i);
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();

        if (GUILayout.Button("SAVE", GUILayout.Height(50)))
        {
            SaveData();
        }
    }

    #region HELP METHODS // SAVE DATA

    /// <summary>
    /// Converts the cell text to the field's type and writes it into the row by reflection. A
    /// string field takes the text as is, a bool is true only for "True", and an int or float that
    /// fails to parse becomes 0. Vector2 text goes through ToVector2.
    /// </summary>
    private void AssignValues(FieldInfo _info, object obj, string _input)
    {
        // Skips the write when the text equals the value's ToString. With float 1.5 shown as
        // "1.5", nothing happens; typing "1.55" differs and gets parsed and stored.
        if (_input == _info.GetValue(obj).ToString()) return;
        switch (_info.FieldType.ToString())
        {
            // Field types not listed here, such as enums or doubles, are left unchanged; edits to
            // them are dropped and the old value is shown again on the next pass.
            default: break;

            case "System.String":
                _info.SetValue(obj, _input);
                break;

            case "System.Boolean":
                if (_input == "True")
                {
                    _info.SetValue(obj, true);
                }
                else
                {
                    _info.SetValue(obj, false);
                }
                break;

            case "System.Int32":
                int sIntInput = 0;
                // Any text TryParse rejects, such as "" or "-", stores 0, so clearing an int cell
                // shows "0" on the next pass.
                int.TryParse(_input, out sIntInput);
                _info.SetValue(obj, sIntInput);
                break;

            case "UnityEngine.Vector2":
                _info.SetValue(obj, ToVector2(_input));
                break;

            case "System.Single":
                float sFloatInput = 0.0f;
                // TryParse uses the current culture for the decimal separator. Text it rejects
                // stores 0 but still becomes the shown text below.
                float.TryParse(_input, out sFloatInput);
                _info.SetValue(obj, sFloatInput);
                // Keeps the raw text so the next pass shows what was typed. Typing "1." stores 1f,
                // whose ToString is "1", and without this the dot would vanish before the next
                // digit. Only one cell is remembered, so typing into another float cell shows the
                // first one as its value again.
                typedRow = obj; typedField = _info; typedText = _input;
                break;
        }
    }

    /// <summary>
    /// Lists the mods in dm.dataMods as buttons to pick one, shows the pick, and forwards save,
    /// load and original-data load to the manager.
    /// </summary>
    private void DataModsWindow(int _id)
    {
        if (GUILayout.Button("Load Original Data"))
        {
            LoadData();
        }

        for (int i = 0; i < dm.dataMods.Count; i++)
        {
            if (GUILayout.Button(dm.dataMods[i].id))
            {
                selected = i;
            }
        }

        if (selected > -1)
        {
            // selected is only set from a button inside the loop above, so while the list keeps
            // its length it is a valid index here.
            GUILayout.Label("selected: " + dm.dataMods[selected].id);
        }
        else
        {
            GUILayout.Label("selected: MAIN");
        }

        if (GUILayout.Button("Save moded data"))
        {
            // With nothing picked this passes -1; how the manager treats -1 is left to it.
            SaveModData(selected);
        }

        if (GUILayout.Button("Load Selected"))
        {
            LoadModData(selected);
        }

        if (GUILayout.Button("Close"))
        {
            showModWindow = false;
        }
    }

    /// <summary>
    /// The save and load helpers all go through the static instance rather than through dm.
    /// </summary>
    private void SaveData()
    {
        DataManager_old.Instance.SaveData();
    }

    private void SaveModData(int _index)
    {
        DataManager_old.Instance.SaveModData(_index);
    }

    private void LoadData()
    {
        DataManager_old.Instance.LoadData();
    }

    private void LoadModData(int _index)
    {
        DataManager_old.Instance.LoadModData(_index);
    }

    /// <summary>
    /// Turns text shaped like Vector2.ToString output, "(x, y)", back into a vector. Parentheses
    /// are stripped and the rest is split at commas, so "(1.5, 2.0)" gives "1.5" and " 2.0".
    /// </summary>
    private static Vector2 ToVector2(string _string)
    {
        float xPos = 0;
        float yPos = 0;

        _string = _string.Replace("(", string.Empty);
        _string = _string.Replace(")", string.Empty);

        // The text must contain a comma so that test has a second element; any parts after the
        // second are ignored.
        var test = _string.Split(","[0]);
        // TryParse allows leading whitespace, so " 2.0" parses as 2; a part it cannot read leaves
        // that coordinate at 0.
        float.TryParse(test[0], out xPos);
        float.TryParse(test[1], out yPos);

        return new Vector2(xPos, yPos);
    }

    #endregion
}
