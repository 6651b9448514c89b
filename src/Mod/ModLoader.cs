/*
 * Shows an IMGUI mod picker only while a DebugModeEvent has switched it on. A corner button
 * rescans the Mods folder under streaming assets and opens the main window, whose list buttons
 * read each mod's info.txt into an editable description. "Load Mod" raises a second confirmation
 * window. Both "Do it" and "Reset to default" restart the game through LevelManager, and differ
 * only in the loadMod flag they leave set.
 */
using UnityEngine;
using System.IO;
using CodeControl;
using AbilitySystem;
using Perk;

public class ModLoader : MonoBehaviour
{
    string[] availableMods;
    private bool isOpen;
    private bool isLoaded;
    /// <summary>
    /// -1 means no mod has been picked yet; otherwise this is an index into availableMods.
    /// </summary>
    int selectedMod = -1;

    /// <summary>
    /// Centred on the screen size read when the component is created; for example, on a 1920x1080
    /// screen the window starts at (860, 465).
    /// </summary>
    Rect modWindow = new Rect(Screen.width/2-100,Screen.height/2-75, 200, 200);
    Rect restartWarningWindow = new Rect(Screen.width / 2 - 100, Screen.height / 2 - 75, 200, 100);
    bool showRestartWarning;
    string description = string.Empty;
    string modInfo = "all mods are loaded from Mods/.";
    bool loadMod;
    private bool isEnabled;

    void OnEnable()
    {
        EventManager.instance.AddListener<DebugModeEvent>(EnableEditor);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<DebugModeEvent>(EnableEditor);
    }

    void EnableEditor(DebugModeEvent _event)
    {
        isEnabled = _event.enabled;
    }

    public void EnableModLoader()
    {
        // Directory.GetDirectories returns each subfolder with the Mods path prefixed, so later
        // code uses the entries as full paths; the list is refreshed each time the window is
        // opened.
        availableMods = Directory.GetDirectories(Path.Combine(Application.streamingAssetsPath, "Mods"));
    }

    public void OnGUI()
    {
        if (!isEnabled)
        {
            return;
        }

        if (isOpen)
        {
            // Assigning the returned rect back keeps the position the user dragged to via
            // GUI.DragWindow; the distinct ids 0 and 1 let both windows be shown together.
            modWindow = GUILayout.Window(0, modWindow, ShowModWindow, "Mods");
            if (showRestartWarning)
            {
                restartWarningWindow = GUILayout.Window(1, restartWarningWindow, RestartWindow, "restart game?");
            }
        }
        else
        {
            if (GUI.Button(new Rect(0, Screen.height - 50, 100, 50), "Mods"))
            {
                // The scan must run before isOpen is set, because ShowModWindow indexes
                // availableMods on the next GUI pass.
                EnableModLoader();
                isOpen = true;
            }
        }
    }

    public void ShowModWindow(int _id)
    {
        GUILayout.Label(modInfo);
        if (selectedMod != -1 && isLoaded)
        {
            DirectoryInfo info = new DirectoryInfo(availableMods[selectedMod]);
            GUILayout.Label("current loaded: " + info.Name);
        }
        else
        {
            GUILayout.Label("current loaded: -");
        }

        for (int i = 0; i < availableMods.Length; i++)
        {
            DirectoryInfo info = new DirectoryInfo(availableMods[i]);

            if (GUILayout.Button(info.Name))
            {
                // Pressing a mod button only reads its info.txt and remembers the index; nothing
                // else changes until a restart is confirmed.
                LoadInfo(i);
                selectedMod = i;
            }
        }
        description = GUILayout.TextArea(description, GUILayout.Height(100));

        if (GUILayout.Button("Load Mod", GUILayout.Height(40)))
        {
            showRestartWarning = true;
        }

        if (GUILayout.Button("Reset to default", GUILayout.Height(40)))
        {
            loadMod = false;
            StartCoroutine(LevelManager.Instance.RestartGame());
        }

        if (GUILayout.Button("Close", GUILayout.Height(40)))
        {
            isOpen = false;
        }
        GUI.DragWindow();
    }

    private void LoadInfo(int _index)
    {
        // Each entry already carries the Mods prefix, so when the entry is rooted Path.Combine
        // drops the earlier parts, leaving the mod folder plus info.txt.
        string filePath = Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "Mods"), availableMods[_index]), "info.txt");
        using (StreamReader r = new StreamReader(filePath))
        {
            string text = r.ReadToEnd();
            description = text;
        }
    }

    void RestartWindow(int _id)
    {
        GUILayout.Label("Warning game will restart");
        if (GUILayout.Button("Do it"))
        {
            StartCoroutine(LevelManager.Instance.RestartGame());
            loadMod = true;
        }
        if (GUILayout.Button("Cancel"))
        {
            showRestartWarning = false;
        }
        GUI.DragWindow();
    }
}
