/*
 * Dev-mode IMGUI picker, toggled with F12, for choosing a DLC and level from the DLCManager and
 * starting it. Opening the window rescans the DLC folders. A DLC button sets the manager's
 * currentDLC and LevelName's dlcName, the grid sets currentLevel, and Play calls LoadLevel once
 * both are set.
 */
using UnityEngine;

public class DLCManagerEditor : MonoBehaviour
{
    public DLCManager manager;
    public int windowWidth;
    public int windowHeight;
    private bool isActive;
    private int hg;
    private Rect windowRect = new Rect(20, 20, 10, 10);

    private void Start()
    {
        // Outside dev mode the component is disabled, so LateUpdate and OnGUI never run.
        if(!CommandLineReader.DevMode)
        {
            enabled = false;
        }
    }

    private void LateUpdate()
    {
        if(Input.GetKeyUp(KeyCode.F12))
        {
            isActive = !isActive;
            if(isActive)
            {
                // The window is resized from windowWidth and windowHeight each time it opens, with
                // 20 extra pixels of width.
                windowRect = new Rect(20, 20, windowWidth + 20, windowHeight);
                manager.GetAllDLCs();
            }
        }
    }

    private void OnGUI()
    {
        if(!isActive) { return; }
        // 653425 is this window's ID, separate from the console's.
        windowRect = GUI.Window(653425, windowRect, Window, "DLC");
    }

    private void Window(int id)
    {
        GUILayout.BeginArea(new Rect(10, 30, windowWidth, windowHeight));
            GUILayout.BeginHorizontal();
                GUILayout.BeginVertical();
                    for (int i = 0; i < manager.dlcs.Count; i++)
                    {
                        // The currently selected DLC's button is tinted green, and the colour is
                        // reset after each button.
                        if (i == manager.currentDLC)
                        {
                            GUI.color = Color.green;
                        }
                        else
                        {
                            GUI.color = Color.white;
                        }

                        if (GUILayout.Button(manager.dlcs[i].id, GUILayout.MaxWidth(100)))
                        {
                            manager.currentDLC = i;
                            LevelName.Instance.dlcName = manager.dlcs[i].id;
                        }
                        GUI.color = Color.white;
                    }
                GUILayout.EndVertical();

                GUILayout.BeginVertical();
                    if(manager.currentDLC>-1)
                        {
                            // Grid cells are labelled with level indexes 0 to n-1, four per row;
                            // while currentLevel is -1 no cell is highlighted.
                            string[] arr = new string[manager.dlcs[manager.currentDLC].levels.Count];
                            for (int j = 0; j < arr.Length; j++)
                            {
                                arr[j] = j.ToString();
                            }
                            manager.currentLevel = GUILayout.SelectionGrid(manager.currentLevel, arr, 4);
                        }
                GUILayout.EndVertical();

                GUILayout.BeginVertical();
                    if (manager.currentLevel > -1)
                    {
                    }
                GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            // Play is greyed out until both a DLC and a level are chosen; GUI.enabled is restored
            // afterwards so Close stays clickable.
            if (manager.currentDLC > -1 && manager.currentLevel > -1)
            {
                GUI.enabled = true;
            }
            else
            {
                GUI.enabled = false;
            }

            if (GUILayout.Button("Play"))
            {
                // The window closes right after the level load begins.
                manager.LoadLevel();
                isActive = false;
            }


            GUI.enabled = true;

            if (GUILayout.Button("Close"))
            {
                isActive = false;
            }

        GUILayout.EndArea();

        // Dragging on any part of the window moves it.
        GUI.DragWindow();
    }
}
