/*
 * Draws an in-game IMGUI editor for the wave data held by a WaveManager and writes every edit
 * straight into manager.waves. A DebugModeEvent switches the editor on, and a screen button opens
 * the main window. Each OnGUI pass redraws one column per spawner with its groups, savepoints,
 * event points and enemy slots, plus a side panel for the slot picked by selectedSpawner,
 * selectedGroup and selectedEnemySlot. Toolbar buttons and two small windows create, load and save
 * wave files through WaveFunctions, and can replay or restart the level. The move, remove and
 * duplicate helpers change the group and slot lists in place and reset the selection indices, so
 * the side panel does not act on a position that has shifted.
 */
using UnityEngine;
using CRB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using System.Linq;
using System.Collections;
using System.IO.Compression;

public class WaveEditor : MonoBehaviour
{
    /// <summary>
    /// Source of the edited data. Every drawing and editing method reads and writes manager.waves,
    /// so it must be assigned before the window opens.
    /// </summary>
    public WaveManager manager;
    /// <summary>
    /// Scene spawners. NewFile creates one wave spawner per entry, and BuildSelectedPath reads
    /// paths by the same index, so both lists are expected to line up.
    /// </summary>
    public SpawnerPool spawnerPool;
    /// <summary>
    /// Its isEnabled flag is flipped by the Upload/Download toolbar button.
    /// </summary>
    public WaveDataUploaderDownloader waveUploader;

    /// <summary>
    /// Set from DebugModeEvent. While false, OnGUI draws nothing, not even the opening button.
    /// </summary>
    private bool isEnabled = false;
    private bool isOpen = false;
    /// <summary>
    /// When true, the slot each spawner is currently playing shows its live countdown instead of
    /// its delay.
    /// </summary>
    private bool trackGroups = false;
    /// <summary>
    /// Sized from the screen when the field is created. Init and the "[ ]" button rebuild it with
    /// the same formula so it matches the current screen.
    /// </summary>
    private Rect waveManagerWindow = new Rect(0, 50, Screen.width, Screen.height - 100);

    private bool showSaveAs = false;
    private Rect saveAsWindow = new Rect(Screen.width / 2 - 100, 100, 200, 300);

    private bool showSkirmish;
    private Rect skirmishWindow = new Rect(Screen.width / 2 - 100, 100, 200, 300);

    private string[] difficulties = {"easy","normal","hard"};
    private int selectedDifficulty;
    private string[] pathSelection;

    private bool showLoadFile = false;
    private Rect loadFileWindow = new Rect(Screen.width / 2 - 100, 100, 200, 300);

     /// <summary>
     /// -1 means nothing is selected. The side panel appears only when spawner, group and slot are
     /// all above -1 and still within the list bounds.
     /// </summary>
     private int selectedSpawner = -1;
    private int selectedGroup = -1;
    private int selectedWave = -1;
    private int selectedEnemySlot = -1;
    private Vector2 spawnerViewScrollPosition = Vector2.zero;
    private Vector2 timelineViewScrollPosition = Vector2.zero;
    private Vector2 enemyScrollPosition = Vector2.zero;
    private Vector2 skirmishScrollPos = Vector2.zero;

    /// <summary>
    /// Indexed by spawner number, so it needs at least as many entries as manager.waves.spawners.
    /// </summary>
    public Color[] columnColors;

    /// <summary>
    /// Rebuilt from scratch by BuildGlobalGroupList on every draw of the main window.
    /// </summary>
    public List<TimeGroup> spawnerTimeGroups = new List<TimeGroup>();


    private void OnEnable()
    {
        // The listener is registered while the component is enabled and removed in OnDisable, so a
        // disabled editor ignores debug-mode changes.
        EventManager.instance.AddListener<DebugModeEvent>(EnableEditor);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<DebugModeEvent>(EnableEditor);
    }

    /// <summary>
    /// Keeps the enabled state in step with debug mode and resizes the main window each time debug
    /// mode is switched on.
    /// </summary>
    private void EnableEditor(DebugModeEvent _event)
    {
        // Turning debug mode off hides everything at the next OnGUI but keeps isOpen, so the
        // window reappears when debug mode returns.
        isEnabled = _event.enabled;
        if (_event.enabled)
        {
            Init();
        }
    }

    private void Init()
    {
        waveManagerWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
    }

    private void Start()
    {
        // Outside dev mode the component disables itself. Unity then stops calling OnGUI and runs
        // OnDisable, which drops the DebugModeEvent listener, so the editor stays hidden unless
        // the component is enabled again.
        if(!CommandLineReader.DevMode)
        {
            this.enabled = false;
        }    
    }

    private void OnGUI()
    {
        if (!isEnabled)
        {
            return;
        }
        // The fixed window IDs 0, 1 and 2 keep the three windows apart for GUILayout. Each call
        // returns the rect after any drag, so the window position persists between frames.
        if (isOpen)
        {
            waveManagerWindow = GUILayout.Window(0, waveManagerWindow, WaveEditorGUI, "Wave Editor");
        }
        if (showSaveAs)
        {
            saveAsWindow = GUILayout.Window(1, saveAsWindow, SaveAsWindowGUI, "Save as...");
        }
        if(showLoadFile)
        {
            loadFileWindow = GUILayout.Window(2, loadFileWindow, LoadFileWindowGUI, "Load file");
        }

        // Drawn outside the windows at the bottom left whenever debug mode is on.
        if (GUI.Button(new Rect(100, Screen.height - 50, 100, 50), "Wave Editor"))
        {
            isOpen = !isOpen;
            // Raised on every toggle with the new state, so listeners receive true on opening and
            // false on closing.
            EventManager.instance.Raise(new DisableUIEvent(isOpen));
        }
    }

    private void WaveEditorGUI(int _id)
    {
        // Small, centred white style for the running-time labels between slots and the total under
        // each group.
        GUIStyle goldStyle = new GUIStyle();
        goldStyle.fontSize = 10;
        goldStyle.alignment = TextAnchor.MiddleCenter;
        goldStyle.normal.textColor = Color.white;

        ShowHeader();
        ShowToolbar();
        GUILayout.BeginHorizontal();

        GUI.color = Color.cyan;
        // The cyan tint applies to the scroll view's frame only; the colour goes back to white
        // right after.
        spawnerViewScrollPosition = GUILayout.BeginScrollView(spawnerViewScrollPosition);
        GUI.color = Color.white;

        GUILayout.BeginHorizontal("Box");
        // Refreshes spawnerTimeGroups before drawing. It returns early with an empty list when no
        // waves are loaded.
        BuildGlobalGroupList();
        if (manager.waves != null)
        {
            for (int i = 0; i < manager.waves.spawners.Count; i++)
            {

          
                // Reset for each column because the previous column may have left GUI.enabled
                // false.
                GUI.enabled = true;
                if (manager.waves.spawners[i].disabled)
                {
                    GUI.color = Color.red;
                }
                else
                {
                    GUI.color = columnColors[i];
                }
                GUILayout.BeginVertical("Box", GUILayout.Width(100));
                GUILayout.BeginHorizontal();
                GUILayout.Box("spawner: " + i);
                // The toggle writes straight into the spawner's disabled flag, and the column
                // header turns red on the next draw.
                manager.waves.spawners[i].disabled = GUILayout.Toggle(manager.waves.spawners[i].disabled, "disabled");

                GUILayout.EndHorizontal();
                GUI.color = Color.white;

                // Everything below the header of a disabled spawner is greyed out. The disabled
                // toggle above stays usable, so the spawner can be re-enabled.
                GUI.enabled = !manager.waves.spawners[i].disabled;

                if (GUILayout.Button("Add group"))
                {
                    AddGroup(i);
                }

                if (GUILayout.Button("Add savepoint"))
                {
                    AddSavepoint(i);
                }

                if (GUILayout.Button("Add eventpoint"))
                {
                    AddEventPoint(i);
                }

                // Both sums run over the whole spawner, not per group. timesum covers the slots
                // actually drawn, while timesumFull covers every slot of every regular group,
                // folded ones included.
                int timesum = 0;
                int timesumFull = 0;
                for (int j = 0; j < manager.waves.spawners[i].groups.Count; j++)
                {
                    // Savepoint and event point rows have only reorder and remove buttons, and
                    // they add nothing to the timing sums.
                    if (manager.waves.spawners[i].groups[j].isSavepoint)
                    {
                        GUI.color = Color.yellow;
                        GUILayout.BeginHorizontal("TextArea");
                        GUILayout.Label("[SAVEPOINT]");
                        GUI.color = Color.white;
                        if (j > 0)
                        {
                            if (GUILayout.Button("▲", GUILayout.Width(25)))
                            {
                                MoveGroupBack(i, j);
                            }
                        }

                        if (j < manager.waves.spawners[i].groups.Count - 1)
                        {
                            if (GUILayout.Button("▼", GUILayout.Width(25)))
                            {
                                MoveGroupForward(i, j);
                            }
                        }

                        GUI.color = Color.red;
                        if (GUILayout.Button("x", GUILayout.Width(25)))
                        {
                            RemoveGroup(i, j);
                        }
                        GUI.color = Color.white;
                        GUILayout.EndHorizontal();
                    }
                    else if (manager.waves.spawners[i].groups[j].isEventPoint)
                    {
                        GUI.color = Color.cyan;
                        GUILayout.BeginHorizontal("TextArea");

                        GUILayout.BeginVertical();
                        GUILayout.Label("[EVENTPOINT]");
                        GUI.color = Color.white;
                        GUILayout.BeginHorizontal();
                        GUILayout.Label("ID:");
                        // The event point ID and delay are edited in place on the group itself.
                        manager.waves.spawners[i].groups[j].eventID = GUILayout.TextField(manager.waves.spawners[i].groups[j].eventID, GUILayout.Width(50));
                        string delay = manager.waves.spawners[i].groups[j].eventDelay.ToString();
                        GUILayout.Label("delay:");
                        delay = GUILayout.TextField(delay, GUILayout.Width(50));

                        // A failed parse sets eventDelay to 0, so clearing the field or typing
                        // letters stores 0.
                        int.TryParse(delay, out manager.waves.spawners[i].groups[j].eventDelay);
                        GUILayout.EndHorizontal();
                        GUILayout.EndVertical();

                        if (j > 0)
                        {
                            if (GUILayout.Button("▲", GUILayout.Width(25)))
                            {
                                MoveGroupBack(i, j);
                            }
                        }

                        if (j < manager.waves.spawners[i].groups.Count - 1)
                        {
                            if (GUILayout.Button("▼", GUILayout.Width(25)))
                            {
                                MoveGroupForward(i, j);
                            }
                        }

                        GUI.color = Color.red;
                        if (GUILayout.Button("x", GUILayout.Width(25)))
                        {
                            RemoveGroup(i, j);
                        }
                        GUI.color = Color.white;
                        GUILayout.EndHorizontal();
                    }
                    else
                    {
                        if (!manager.waves.spawners[i].groups[j].enabled) GUI.color = Color.red;
                        else GUI.color = Color.white;
                        // Re-enabled so the group's own checkbox can be clicked even when the
                        // group is off. The controls after it follow the group's enabled flag.
                        GUI.enabled = true;

                        GUILayout.BeginVertical("TextArea");
                        GUILayout.BeginHorizontal();
                        GUI.color = Color.green;

                        // The empty label and width of 20 leave only a checkbox. Unchecking a
                        // group tints it red and disables its other controls.
                        manager.waves.spawners[i].groups[j].enabled = GUILayout.Toggle(manager.waves.spawners[i].groups[j].enabled, string.Empty, GUILayout.Width(20));
                        GUI.enabled = manager.waves.spawners[i].groups[j].enabled;

                        GUI.color = columnColors[i];
                        // The "Group" button flips foldout. Slots are listed only while foldout is
                        // false.
                        if (GUILayout.Button("Group"))
                        {
                            manager.waves.spawners[i].groups[j].foldout = !manager.waves.spawners[i].groups[j].foldout;
                        }
                        GUI.color = Color.white;

                        // The up button appears only from the second row and the down button only
                        // before the last row, which keeps MoveGroupBack and MoveGroupForward
                        // inside the list bounds.
                        if (j > 0)
                        {
                            if (GUILayout.Button("▲", GUILayout.Width(25)))
                            {
                                MoveGroupBack(i, j);
                            }
                        }

                        if (j < manager.waves.spawners[i].groups.Count - 1)
                        {
                            if (GUILayout.Button("▼", GUILayout.Width(25)))
                            {
                                MoveGroupForward(i, j);
                            }
                        }
                      
                        GUI.color = Color.red;
                        if (GUILayout.Button("x", GUILayout.Width(25)))
                        {

                            RemoveGroup(i, j);
                        }
                        GUI.color = Color.white;
                        GUILayout.EndHorizontal();

                        if (manager.waves.spawners[i].groups != null)
                        {
                            try
                            {

                                // Adds the whole group's delays before any slots are drawn, so the
                                // footer shows the cumulative time through this group. Example:
                                // delays 5, 0 and 3 in the first group give a footer of 8; a
                                // following group with a delay of 2 gives 10.
                                for (int u = 0; u < manager.waves.spawners[i].groups[j].enemySlots.Count; u++)
                                {
                                    timesumFull += manager.waves.spawners[i].groups[j].enemySlots[u].timeDelay;
                                }


                                if (!manager.waves.spawners[i].groups[j].foldout)
                                {
                                    if (GUILayout.Button("Add enemy"))
                                    {
                                        // New slots go to the end of the group with the EnemySlot
                                        // defaults.
                                        manager.waves.spawners[i].groups[j].enemySlots.Add(new Wave.EnemySlot());
                                    }
                                    for (int k = 0; k < manager.waves.spawners[i].groups[j].enemySlots.Count; k++)
                                    {
                                       
                                        timesum += manager.waves.spawners[i].groups[j].enemySlots[k].timeDelay;
                                        GUI.color = Color.white; 
                                        // True only when the slot's delay is non-zero, because
                                        // only then does the sum differ from itself minus that
                                        // delay. Example: delays 5, 0 and 3 print "--- 5 ---",
                                        // nothing, then "--- 8 ---".
                                        if (timesum != timesum - manager.waves.spawners[i].groups[j].enemySlots[k].timeDelay )
                                            GUILayout.Label("--- " + timesum + " ---", goldStyle);
                                        GUI.color = columnColors[i];
                                        GUILayout.BeginHorizontal();

                                        // In tracking view, only the slot at the spawner's
                                        // currentGroup and currentSlot shows the live countdown,
                                        // truncated to whole seconds and drawn in white. Every
                                        // other slot falls back to the normal button.
                                        if (trackGroups && !manager.waves.spawners[i].groups[j].isSavepoint && !manager.waves.spawners[i].groups[j].isEventPoint)
                                        {
                                            if (manager.waves.spawners[i].currentSlot == k && manager.waves.spawners[i].currentGroup == j)
                                            {
                                                GUI.color = Color.white;

                                                // selectedEnemy indexes enemyPoolData.enemies
                                                // directly, so it must lie within that list for the
                                                // label to be built.
                                                if(GUILayout.Button("count: " + manager.waves.spawners[i].groups[j].enemySlots[k].spawnCount + "\ntime: " + (int)manager.waves.spawners[i].countdown + "\n" + WaveManager.Instance.enemyPoolData.enemies[manager.waves.spawners[i].groups[j].enemySlots[k].selectedEnemy].go.name))
                                                {

                                                    selectedGroup = j;
                                                    selectedSpawner = i;
                                                    selectedEnemySlot = k;
                                                }
                                            }
                                            else
                                            {
                                                // The selected slot is tinted cyan in both the
                                                // tracking and the normal view.
                                                if (j == selectedGroup && i == selectedSpawner && k == selectedEnemySlot)
                                                {
                                                    GUI.color = Color.cyan;
                                                }
                                                else
                                                {
                                                    GUI.color = columnColors[i];
                                                }
                                                // Slots that are not current still show their
                                                // configured delay in tracking view.
                                                if (GUILayout.Button("count: " + manager.waves.spawners[i].groups[j].enemySlots[k].spawnCount + "\ntime: " + manager.waves.spawners[i].groups[j].enemySlots[k].timeDelay + "\n" + WaveManager.Instance.enemyPoolData.enemies[manager.waves.spawners[i].groups[j].enemySlots[k].selectedEnemy].go.name))
                                                {

                                                    selectedGroup = j;
                                                    selectedSpawner = i;
                                                    selectedEnemySlot = k;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (j == selectedGroup && i == selectedSpawner && k == selectedEnemySlot)
                                            {
                                                GUI.color = Color.cyan;
                                            }
                                            else
                                            {
                                                GUI.color = columnColors[i];
                                            }

                                            if (!manager.waves.spawners[i].groups[j].isSavepoint && !manager.waves.spawners[i].groups[j].isEventPoint)
                                            {
                                                if (GUILayout.Button("count: " + manager.waves.spawners[i].groups[j].enemySlots[k].spawnCount + "\ntime: " + manager.waves.spawners[i].groups[j].enemySlots[k].timeDelay + "\n" + WaveManager.Instance.enemyPoolData.enemies[manager.waves.spawners[i].groups[j].enemySlots[k].selectedEnemy].go.name))
                                                {

                                                    selectedGroup = j;
                                                    selectedSpawner = i;
                                                    selectedEnemySlot = k;
                                                }
                                            }
                                            else if (manager.waves.spawners[i].groups[j].isSavepoint)
                                            {
                                                GUILayout.Box("------------------ \n SAVEPOINT \n ------------------");
                                            }
                                            else if (manager.waves.spawners[i].groups[j].isEventPoint)
                                            {
                                                GUILayout.Box("------------------ \n EVENTPOINT \n ------------------");
                                            }
                                        }

                                        GUI.color = columnColors[i];
                                        GUILayout.BeginVertical(GUILayout.Width(25));
                                        // The slot arrows have no bounds guard. At either end of a
                                        // group, MoveSlotBack and MoveSlotForward carry the slot
                                        // into a neighbouring group instead.
                                        if (GUILayout.Button("▲", GUILayout.Width(25)))
                                        {
                                            MoveSlotBack(i, j, k);
                                        }

                                        if (GUILayout.Button("▼", GUILayout.Width(25)))
                                        {
                                            MoveSlotForward(i, j, k);
                                        }
                                        GUILayout.EndVertical();

                                        GUILayout.BeginVertical(GUILayout.Width(25));
                                        GUI.color = Color.red;
                                        if (GUILayout.Button("x", GUILayout.Width(25)))
                                        {
                                            RemoveSlot(i, j, k);
                                        }
                                        GUI.color = columnColors[i];
                                        // "d" inserts a copy just before this slot.
                                        if (GUILayout.Button("d", GUILayout.Width(25)))
                                        {
                                            DuplicateSlot(i, j, k);
                                        }
                            
                                        GUILayout.EndVertical();
                                        GUILayout.EndHorizontal();
                                    }
                                }
                            }
                            catch { }

                        }
                        GUILayout.EndVertical();
                        GUI.color = Color.yellow;
                        // Shows the cumulative spawner time through the end of this group. It is
                        // drawn under every regular group, whether or not the group is folded.
                        GUILayout.Label("------------------------------ "+ timesumFull + " ---------------------------", goldStyle);
                        GUI.color = Color.white;
                    }
                }
                GUILayout.EndVertical();
            }
        }

        GUILayout.EndHorizontal();

        GUILayout.EndScrollView();

        // Reset so the side panel is active regardless of the last column's state.
        GUI.enabled = true;
        GUILayout.BeginVertical("Box", GUILayout.Width(200));
        if (selectedGroup > -1 && selectedSpawner > -1 && selectedEnemySlot > -1)
        {
            GUILayout.BeginHorizontal(GUILayout.Width(100));
            GUI.color = Color.white;
            GUILayout.EndHorizontal();

            // Re-checks the bounds, because loading a file or moving slots can leave the indices
            // past the end of a shortened list.
            if (selectedSpawner > -1 && selectedSpawner < manager.waves.spawners.Count &&
                selectedGroup > -1 && selectedGroup < manager.waves.spawners[selectedSpawner].groups.Count &&
                selectedEnemySlot > -1 && selectedEnemySlot < manager.waves.spawners[selectedSpawner].groups[selectedGroup].enemySlots.Count)
            {
                GUI.color = Color.white;
                // Shows the selected enemy's image at 150 by 150.
                GUILayout.Label(WaveManager.Instance.enemyPoolData.enemies[manager.waves.spawners[selectedSpawner].groups[selectedGroup].enemySlots[selectedEnemySlot].selectedEnemy].image, GUILayout.Width(150), GUILayout.Height(150));

                GUI.color = columnColors[selectedSpawner];

                Wave.EnemySlot tmpSlot = manager.waves.spawners[selectedSpawner].groups[selectedGroup].enemySlots[selectedEnemySlot];

                GUILayout.BeginHorizontal();
                GUILayout.Label("spawn count:");
                 // Each frame, the text is rebuilt from the slot and parsed back. A failed parse
                 // stores 0, so an empty field means a spawn count of 0.
                 tmpSpawnCount = tmpSlot.spawnCount.ToString();
                tmpSpawnCount = GUILayout.TextField(tmpSpawnCount);
                int.TryParse(tmpSpawnCount, out tmpSlot.spawnCount);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("time delay:");
                  tmpTimeDelay = tmpSlot.timeDelay.ToString();
                tmpTimeDelay = GUILayout.TextField(tmpTimeDelay);
                int.TryParse(tmpTimeDelay, out tmpSlot.timeDelay);
                GUILayout.EndHorizontal();

                // The card delay row appears only while this is on. Turning it off leaves the
                // stored delay unchanged.
                tmpSlot.showNewEnemyCard = GUILayout.Toggle(tmpSlot.showNewEnemyCard, "show new enemy card");
                if(tmpSlot.showNewEnemyCard)
                {
                    GUILayout.BeginHorizontal();
                    tmpEnemyCardDelay = tmpSlot.enemyCardDelay.ToString();
                    GUILayout.Label("delay:");
                    tmpEnemyCardDelay = GUILayout.TextField(tmpEnemyCardDelay);
                    // Same round trip as the spawn count, but with float parsing.
                    float.TryParse(tmpEnemyCardDelay, out tmpSlot.enemyCardDelay);
                    GUILayout.EndHorizontal();
                }    

                // The path choice is shown only while the slot uses a path. Turning it off keeps
                // selectedPath.
                tmpSlot.usePath = GUILayout.Toggle(tmpSlot.usePath, "use path");
                if (tmpSlot.usePath)
                {
                    // Path names are rebuilt each frame from the scene spawner that has the same
                    // index as the selected wave spawner.
                    BuildSelectedPath(selectedSpawner);
                    if (pathSelection.Length > 0)
                    {
                        // Two-column grid. The chosen index is the position in that spawner's path
                        // list.
                        manager.waves.spawners[selectedSpawner].groups[selectedGroup].enemySlots[selectedEnemySlot].selectedPath = GUILayout.SelectionGrid(manager.waves.spawners[selectedSpawner].groups[selectedGroup].enemySlots[selectedEnemySlot].selectedPath, pathSelection, 2);
                    }
                    else
                    {
                        GUILayout.Label("no available paths for this spawner");
                    }
                }


                enemyScrollPosition = GUILayout.BeginScrollView(enemyScrollPosition);
                // Lists every enemy in the pool. Clicking one stores its index as the slot's
                // selectedEnemy, and the current choice is tinted cyan.
                for (int k = 0; k < WaveManager.Instance.enemyPoolData.enemies.Count; k++)
                {
                    if (k == tmpSlot.selectedEnemy)
                    {
                        GUI.color = Color.cyan;
                    }
                    else
                    {
                        GUI.color = columnColors[selectedSpawner];
                    }
                    if (GUILayout.Button(WaveManager.Instance.enemyPoolData.enemies[k].go.name))
                    {

                        manager.waves.spawners[selectedSpawner].groups[selectedGroup].enemySlots[selectedEnemySlot].selectedEnemy = k;
                    }
                }
                GUILayout.EndScrollView();
            }

            GUI.color = Color.white;
        }
        GUILayout.EndVertical();


        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Scratch text for the side panel fields. They are overwritten from the slot before each use,
    /// so they carry no state between frames.
    /// </summary>
    private string tmpTimeDelay = string.Empty;
    private string tmpSpawnCount = string.Empty;
    private string tmpEnemyCardDelay = string.Empty;

    void ShowHeader()
    {
        GUILayout.BeginHorizontal();
        // The difficulty shown comes from LevelName, not from this editor.
        GUILayout.Label("File: " + manager.waveFileName + "   ||   Difficulty: " + LevelName.Instance.levelDifficultyID);
        trackGroups = GUILayout.Toggle(trackGroups, "track groups");
        if (GUILayout.Button("convert old file to new"))
        {
            manager.WaveToWave2Transition();
        }
        GUILayout.Label("countdown before spawn:");
        string timeBeforeSpawn = manager.waves.timeBeforeRealSpawnShowIndicator.ToString();
        timeBeforeSpawn = GUILayout.TextField(timeBeforeSpawn);
        // Same text round trip as the slot fields: a failed parse stores 0.
        int.TryParse(timeBeforeSpawn, out manager.waves.timeBeforeRealSpawnShowIndicator);
        manager.SPAWNOLDSYSTEM = GUILayout.Toggle(manager.SPAWNOLDSYSTEM, "use old spawn sysytem");

        GUILayout.FlexibleSpace();
        // Minimises by closing the main window and raising DisableUIEvent with false, just as the
        // bottom button does when it closes the editor.
        if (GUILayout.Button("_"))
        {
            isOpen = false;
            EventManager.instance.Raise(new DisableUIEvent(isOpen));
        }
        // Restores the full-screen layout after the window has been dragged.
        if (GUILayout.Button("[ ]"))
        {
            waveManagerWindow = new Rect(0, 50, Screen.width, Screen.height - 100);
        }
        GUILayout.EndHorizontal();
    }
    void ShowToolbar()
    {
        GUILayout.BeginHorizontal("Box");
        if (GUILayout.Button("NEW"))
        {
            NewFile();
        }

        // LOAD and SAVE AS each close the other window before toggling their own, so at most one
        // of the two is open.
        if (GUILayout.Button("LOAD"))
        {
            showSaveAs = false;
            showLoadFile = !showLoadFile;
        }

        // Saves under the current file name. Each spawner's currentGroup and currentSlot are first
        // set to zero on the live data, so the written file starts at the first group and slot.
        // The live spawners lose their position too, which is what trackGroups displays.
        if (GUILayout.Button("SAVE"))
        {
            string savePath = WaveFunctions.BuildSaveLoadPath(manager.waveFileName, manager.levelNumber, manager.fileExtension);
            Wave saveWave = manager.waves;
            for (int i = 0; i < saveWave.spawners.Count; i++)
            {
                saveWave.spawners[i].currentGroup = 0;
                saveWave.spawners[i].currentSlot = 0;
            }
            WaveFunctions.SaveJson(saveWave, savePath);
        }

        if (GUILayout.Button("SAVE AS..."))
        {
            showLoadFile = false;
            showSaveAs = !showSaveAs;
        }

        GUI.enabled = true;
        // The Upload/Download button appears only when DebugManager allows data uploading.
        if (DebugManager.Instance.enableDataUploading)
        {
            if (GUILayout.Button("Upload/Download"))
            {
                waveUploader.isEnabled = !waveUploader.isEnabled;
            }
        }
        if (GUILayout.Button("Replay"))
        {
            Replay();
        }       
        if (GUILayout.Button("Restart"))
        {
            // The coroutine runs on this component, so it stops if this GameObject is deactivated
            // or destroyed.
            StartCoroutine(LevelManager.Instance.RestartGame()); 
        }
        GUILayout.EndHorizontal();
    }

    void SaveAsWindowGUI(int _id)
    {
        GUILayout.Label("Name:");
        // The field writes directly into manager.waveFileName. The typed name therefore stays even
        // after Cancel and is used by later SAVE clicks.
        manager.waveFileName = GUILayout.TextField(manager.waveFileName);

        // Same save steps as the toolbar SAVE, followed by closing the window.
        if (GUILayout.Button("Save"))
        {
            string savePath = WaveFunctions.BuildSaveLoadPath(manager.waveFileName, manager.levelNumber, manager.fileExtension);
            Wave saveWave = manager.waves;
            for (int i = 0; i < saveWave.spawners.Count; i++)
            {
                saveWave.spawners[i].currentGroup = 0;
                saveWave.spawners[i].currentSlot = 0;
            }
            WaveFunctions.SaveJson(saveWave, savePath);
            showSaveAs = false;
        }

        if (GUILayout.Button("Cancel"))
        {
            showSaveAs = false;
        }

        // Lets the window be dragged by any area not taken up by a control.
        GUI.DragWindow();
    }

    void LoadFileWindowGUI(int _id)
    {
        GUILayout.Label("Load file");
        // The folder is listed again on every OnGUI pass, so files added on disk show up without
        // reopening the window.
        string folder = WaveFunctions.BuildWaveFolderPath(manager.levelNumber);

        DirectoryInfo dir = new DirectoryInfo(folder);
        // Lists only the .json files that sit directly in the level's wave folder.
        FileInfo[] jsonFiles = dir.GetFiles("*.json");

        GUILayout.BeginVertical();
        foreach (FileInfo f in jsonFiles)
        {

            // Shows names without the .json suffix. The chosen name becomes waveFileName, and the
            // full path is rebuilt with the manager's extension.
            string fName = f.Name.Replace(".json", "");
            if (GUILayout.Button(fName))
            {
                manager.waveFileName = fName;
                string loadPath = WaveFunctions.BuildSaveLoadPath(fName, manager.levelNumber, manager.fileExtension);
                // Replaces the whole wave data. The selection indices are left as they were and
                // are bounds-checked before the side panel uses them.
                manager.waves = WaveFunctions.LoadJson(loadPath);

                showLoadFile = false;
            }
        }
        GUILayout.EndVertical();    

        if (GUILayout.Button("Cancel"))
        {
            showLoadFile = false;
        }

        GUI.DragWindow();
    }

    void SkirmishWindowGUI(int _id)
    {
    }

    /// <summary>
    /// Replaces only the spawner list, creating one empty spawner per scene spawner in spawnerPool
    /// so the column count matches the pool. timeBeforeRealSpawnShowIndicator and the other Wave
    /// fields are kept.
    /// </summary>
    private void NewFile()
    {
        selectedGroup = -1;
        selectedSpawner = -1;
        manager.waves.spawners =new List<Wave.Spawner>();
        for (int i = 0; i < spawnerPool.spawners.Count; i++)
        {
            manager.waves.spawners.Add(new Wave.Spawner());
        }
    }

    /// <summary>
    /// Appends at the end of the spawner's list. Clearing the group and spawner indices is enough
    /// to hide the side panel, which needs all three indices above -1.
    /// </summary>
    private void AddGroup(int _spawner)
    {
        manager.waves.spawners[_spawner].groups.Add(new Wave.Group());
        selectedGroup = -1;
        selectedSpawner = -1;
    }

    /// <summary>
    /// Same as AddGroup but passes (true, false) to the Group constructor; the button that calls it
    /// is labelled Add savepoint.
    /// </summary>
    private void AddSavepoint(int _spawner)
    {
        manager.waves.spawners[_spawner].groups.Add(new Wave.Group(true, false));
        selectedGroup = -1;
        selectedSpawner = -1;
    }

    /// <summary>
    /// Same as AddGroup but passes (false, true) to the Group constructor; the button that calls it
    /// is labelled Add eventpoint.
    /// </summary>
    private void AddEventPoint(int _spawner)
    {
        manager.waves.spawners[_spawner].groups.Add(new Wave.Group(false, true));
        selectedGroup = -1;
        selectedSpawner = -1;
    }

    /// <summary>
    /// Builds a group from the source group's slot list and inserts it at the source index, which
    /// pushes the source group one place later.
    /// </summary>
    private void DuplicateGroup(int _spawner, int _group, int _enemySlot)
    {
        List<Wave.EnemySlot> slots = manager.waves.spawners[_spawner].groups[_group].enemySlots;
        Wave.Group g = new Wave.Group(false, slots);
        manager.waves.spawners[_spawner].groups.Insert(_group, g);
    }

    /// <summary>
    /// Removing first and then inserting at _group - 1 swaps the group with the one above. Example:
    /// [A, B, C] with _group 2 gives [A, C, B]. It needs _group of 1 or more.
    /// </summary>
    private void MoveGroupBack(int _spawner, int _group)
    {
        Wave.Group tmp = manager.waves.spawners[_spawner].groups[_group];
        manager.waves.spawners[_spawner].groups.RemoveAt(_group);
        manager.waves.spawners[_spawner].groups.Insert(_group - 1, tmp);
    }

    /// <summary>
    /// The inverse of MoveGroupBack: [A, B, C] with _group 0 gives [B, A, C]. It needs _group below
    /// Count - 1, which the drawing code checks.
    /// </summary>
    private void MoveGroupForward(int _spawner, int _group)
    {
        Wave.Group tmp = manager.waves.spawners[_spawner].groups[_group];
        manager.waves.spawners[_spawner].groups.RemoveAt(_group);
        manager.waves.spawners[_spawner].groups.Insert(_group + 1, tmp);       
    }

    /// <summary>
    /// All three indices are cleared because the removal shifts the position of every later group.
    /// </summary>
    private void RemoveGroup(int _selectedSpawner, int _selectedGroup)
    {   
        manager.waves.spawners[_selectedSpawner].groups.RemoveAt(_selectedGroup);
        selectedEnemySlot = -1;
        selectedGroup = -1;
        selectedSpawner = -1;
    }

    /// <summary>
    /// Clears the selection for the same reason as RemoveGroup: later slots move up by one.
    /// </summary>
    private void RemoveSlot(int _selectedSpawner, int _selectedGroup, int _selectedEnemySlot)
    {
        manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
        selectedEnemySlot = -1;
        selectedGroup = -1;
        selectedSpawner = -1;
    }

    /// <summary>
    /// Builds a new EnemySlot and copies the enemy, path, spawn count, delay and path flag into it.
    /// Inserting at the source index puts the copy first and pushes the original one place down.
    /// </summary>
    private void DuplicateSlot(int _selectedSpawner, int _selectedGroup, int _selectedEnemySlot)
    {
        Wave.EnemySlot tmp = manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots[_selectedEnemySlot];

        Wave.EnemySlot newSlot = new Wave.EnemySlot();
        newSlot.selectedEnemy = tmp.selectedEnemy;
        newSlot.selectedPath = tmp.selectedPath;
        newSlot.spawnCount = tmp.spawnCount;
        newSlot.timeDelay = tmp.timeDelay;
        newSlot.usePath = tmp.usePath;
        manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.Insert(_selectedEnemySlot, newSlot);
        selectedEnemySlot = -1;
        selectedGroup = -1;
        selectedSpawner = -1;
    }

    /// <summary>
    /// Within a group, the slot swaps with the next one. From the last position, it moves to the
    /// front of the next regular group, skipping savepoints and event points. If no regular group
    /// follows, it moves into a new group appended at the end.
    /// </summary>
    private void MoveSlotForward(int _selectedSpawner, int _selectedGroup, int _selectedEnemySlot)
    {
        Wave.EnemySlot tmp = manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots[_selectedEnemySlot];

        //move slot to next group
        if (_selectedEnemySlot == manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.Count - 1)
        {
            //existing group after selected one
            if (_selectedGroup + 1 < manager.waves.spawners[_selectedSpawner].groups.Count)
            {
                bool devidedByCP = false;
                // Offset from _selectedGroup to the target group. It starts at 1 and grows by one
                // for each savepoint or event point passed. Example: at group 2, with a savepoint
                // at 3 and a regular group at 4, the loop counts to 2 and breaks, so the target is
                // 2 + 2 = 4.
                int checkPointsBewteen = 1;
                //look for the next regular group, skipping savepoints and eventpoints
                for (int i = _selectedGroup + 1; i < manager.waves.spawners[_selectedSpawner].groups.Count; i++)
                {
                    // A group counts as regular when it is neither a savepoint nor an event point.
                    if (!manager.waves.spawners[_selectedSpawner].groups[i].isSavepoint && !manager.waves.spawners[_selectedSpawner].groups[i].isEventPoint)
                    {
                        devidedByCP = true;
                        break;
                    }
                    else checkPointsBewteen++;
                }

                // A regular group was found: the slot leaves its group and becomes the first slot
                // of the target group.
                if (devidedByCP)
                {
                    manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
                    manager.waves.spawners[_selectedSpawner].groups[_selectedGroup + checkPointsBewteen].enemySlots.Insert(0, tmp);
                }
                else
                {
                    // No regular group follows the selection, so a new group is appended after the
                    // trailing points and takes the slot. The source group stays in place even if
                    // it is now empty.
                    manager.waves.spawners[_selectedSpawner].groups.Add(new Wave.Group());
                    manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
                    manager.waves.spawners[_selectedSpawner].groups[manager.waves.spawners[_selectedSpawner].groups.Count - 1].enemySlots.Add(tmp);
                }
             
            }
            //selected is last ine
            else
            {              
                // The selection is in the last group, so a new group is appended and receives the
                // slot.
                manager.waves.spawners[_selectedSpawner].groups.Add(new Wave.Group());
                manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
                manager.waves.spawners[_selectedSpawner].groups[manager.waves.spawners[_selectedSpawner].groups.Count - 1].enemySlots.Add(tmp);
             
            }
        }
        else if (_selectedEnemySlot + 1 < manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.Count)
        {
            // Swaps with the next slot: [a, b, c] at index 0 becomes [b, a, c].
            manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
            manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.Insert(_selectedEnemySlot + 1, tmp);
        }
        // selectedSpawner is not cleared, but with the group and slot at -1 the side panel stays
        // closed.
        selectedEnemySlot = -1;
        selectedGroup = -1;
    }

    /// <summary>
    /// Mirror of MoveSlotForward. Within a group, the slot swaps with the previous one. From the
    /// first position, it moves to the end of the previous regular group, or into a new group
    /// inserted at index 0.
    /// </summary>
    private void MoveSlotBack(int _selectedSpawner, int _selectedGroup, int _selectedEnemySlot)
    {
        Wave.EnemySlot tmp = manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots[_selectedEnemySlot];

        //move slot to previous group
        if (_selectedEnemySlot == 0)
        {
            //existing group before selected one
            if (_selectedGroup - 1 >= 0)
            {
                bool devidedByCP = false;
                // Same counting as in MoveSlotForward, but going down. Example: for groups [A,
                // savepoint, B] with the slot first in B, index 1 raises the count to 2 and index
                // 0 is regular, so the slot goes to the end of group 2 - 2 = 0, which is A.
                int checkPointsBewteen = 1;
                //look for the previous regular group, skipping savepoints and eventpoints
                for (int i = _selectedGroup - 1; i >= 0; i--)
                {
                    if (!manager.waves.spawners[_selectedSpawner].groups[i].isSavepoint && !manager.waves.spawners[_selectedSpawner].groups[i].isEventPoint)
                    {
                        devidedByCP = true;
                        break;
                    }
                    else checkPointsBewteen++;
                }
                if (devidedByCP)
                {
                    manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
                    // Inserting at Count appends the slot as the last one in the target group.
                    manager.waves.spawners[_selectedSpawner].groups[_selectedGroup - checkPointsBewteen].enemySlots
                        .Insert(manager.waves.spawners[_selectedSpawner].groups[_selectedGroup - checkPointsBewteen].enemySlots.Count,tmp);
                }
                else
                {
                    manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
                    // Inserting at 0 shifts every existing group one place later. The source slot
                    // has already been removed, so the shift does not affect it.
                    manager.waves.spawners[_selectedSpawner].groups.Insert(0, new Wave.Group());
                    manager.waves.spawners[_selectedSpawner].groups[0].enemySlots.Add(tmp);
                }

            }
            //selected is on the first line
            else
            {
                // The selection is in the first group, so a new group is inserted in front of it
                // and takes the slot.
                manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
                manager.waves.spawners[_selectedSpawner].groups.Insert(0, new Wave.Group());
                manager.waves.spawners[_selectedSpawner].groups[0].enemySlots.Add(tmp);
            }
        }
        else if (_selectedEnemySlot - 1 >= 0)
        {
            // Swaps with the previous slot: [a, b, c] at index 2 becomes [a, c, b].
            manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.RemoveAt(_selectedEnemySlot);
            manager.waves.spawners[_selectedSpawner].groups[_selectedGroup].enemySlots.Insert(_selectedEnemySlot - 1, tmp);
        }
        selectedEnemySlot = -1;
        selectedGroup = -1;
    }

    /// <summary>
    /// Flattens every enemy slot of every spawner into a TimeGroup that holds the spawner, the
    /// group index and that slot's delay, then sorts ascending by delay. OrderBy is stable, so
    /// entries with equal delays keep their spawner-then-group order.
    /// </summary>
    private void BuildGlobalGroupList()
    {
        spawnerTimeGroups = new List<TimeGroup>();

        if (manager.waves == null)
        {
            return;
        }

        for (int i = 0; i < manager.waves.spawners.Count; i++)
        {
            for (int j = 0; j < manager.waves.spawners[i].groups.Count; j++)
            {
                for (int k = 0; k < manager.waves.spawners[i].groups[j].enemySlots.Count; k++)
                {
                    // Each entry stores the slot's own delay, not the running sum that the editor
                    // displays.
                    spawnerTimeGroups.Add(new TimeGroup(i, j, manager.waves.spawners[i].groups[j].enemySlots[k].timeDelay));
                }
            }
        }
        spawnerTimeGroups = spawnerTimeGroups.OrderBy(x => x.timeDelay).ToList();
    }

    /// <summary>
    /// Fills pathSelection with the names of the paths on the scene spawner at the given index. An
    /// empty path list gives an empty array, which the side panel reports as having no available
    /// paths.
    /// </summary>
    private void BuildSelectedPath(int _selectedSpawner)
    {
        pathSelection = new string[spawnerPool.spawners[_selectedSpawner].paths.Count];
        for (int i = 0; i < spawnerPool.spawners[_selectedSpawner].paths.Count; i++)
        {
            pathSelection[i] = spawnerPool.spawners[_selectedSpawner].paths[i].name;
        }
    }

    private void Replay()
    {
        // The coroutine runs on this component, so it stops if this GameObject is deactivated or
        // destroyed.
        StartCoroutine(ReplayIE());
    }

    /// <summary>
    /// Stops the wave spawner and waits a second. It then despawns everything through
    /// DespawnGlobalEvent and runs the WaveManager setup again. After another second it raises
    /// StartGameManuallyEvent. WaitForSeconds uses scaled time, so the pauses last longer when
    /// timeScale is below 1 and never end when it is 0.
    /// </summary>
    IEnumerator ReplayIE()
    {
        WaveManager.Instance.StopWaveSpawner();
        yield return new WaitForSeconds(1);
        EventManager.instance.Raise(new DespawnGlobalEvent());
        WaveManager.Instance.Setup(new OnGameInitSetupReady());
        yield return new WaitForSeconds(1);
        EventManager.instance.Raise(new StartGameManuallyEvent());
    }

    /// <summary>
    /// Marked Serializable, which lets Unity serialize the public spawnerTimeGroups list and show
    /// it in the Inspector. There is one entry per enemy slot.
    /// </summary>
    [Serializable]
    public class TimeGroup
    {
        /// <summary>
        /// The delay of a single slot, used as the sort key in BuildGlobalGroupList.
        /// </summary>
        public int timeDelay;
        public int spawner;
        public int groupIndex;
        public TimeGroup(int _spawner, int _groupIndex, int _timeDelay)
        {
            spawner = _spawner;
            timeDelay = _timeDelay;
            groupIndex = _groupIndex;
        }
    }
}
