/*
 * An in-game debug window for tuning color correction live. A DebugModeEvent shows or hides a "CC"
 * button, and Start turns the whole component off outside dev mode. Clicking the button reloads
 * the values from disk through the manager, toggles the window and slows game time while it is
 * open. The window's sliders write straight into the manager's colorCorrection object. Each window
 * pass then applies either those values or the neutral ones, depending on the A/B toggle.
 */
using UnityEngine;

public class ColorCorrectionEditor : MonoBehaviour {

    public ColorCorrectionManager manager;
    bool isEnabled;
    bool isOpen;
    bool preview;

    /// <summary>
    /// Centered from the screen size at creation: at 1920x1080 this gives x = 760, y = 340 for the
    /// 400x400 window.
    /// </summary>
    Rect ccEditorWindow = new Rect(Screen.width / 2 - 200, Screen.height / 2 - 200, 400, 400);

    /// <summary>
    /// Shows titleB, with its asterisk, once a control changes, and goes back to titleA when Save
    /// is pressed.
    /// </summary>
    string title = "color correction";
    string titleA = "color correction";
    string titleB = "color correction *";

    void OnEnable()
    {
        EventManager.instance.AddListener<DebugModeEvent>(EnableEditor);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<DebugModeEvent>(EnableEditor);
    }

    private void EnableEditor(DebugModeEvent _event)
    {
        isEnabled = _event.enabled;
    }

    void Start()
    {
        if (!CommandLineReader.DevMode)
        {
            // Turning the component off stops OnGUI, and OnDisable then removes the debug
            // listener.
            this.enabled = false;
        }
    }

    public void OnGUI()
    {
        if (!isEnabled)
            return;

        if (isOpen)
        {
            // Storing the returned rect keeps the position the window was dragged to.
            ccEditorWindow = GUILayout.Window(654, ccEditorWindow, ShowCCEditorWindow, title);
        }

        if (GUI.Button(new Rect(900, Screen.height - 50, 100, 50), "CC"))
        {
            // Runs on both open and close, so stored values revert to the file and unsaved slider
            // edits are lost; closing does not reapply them to the effects.
            manager.LoadCCFile();
            isOpen = !isOpen;
            if(isOpen)
            {
                // Slows the game almost to a stop while editing without fully freezing time.
                Time.timeScale = 0.01f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
    }

    void ShowCCEditorWindow(int id)
    {
        GUILayout.BeginVertical();
        GUILayout.Label("red steepness "+manager.colorCorrection.redSteepness.ToString());
        // Each slider clamps its value to -0.5..1.5 (global gamma 0..2) and writes it into the
        // manager's object at once.
        manager.colorCorrection.redSteepness = GUILayout.HorizontalSlider(manager.colorCorrection.redSteepness, -0.5f, 1.5f);
        GUILayout.Label("red gamma "+manager.colorCorrection.redGamma.ToString());
        manager.colorCorrection.redGamma = GUILayout.HorizontalSlider(manager.colorCorrection.redGamma, -0.5f, 1.5f);
        GUILayout.Label("green steepness "+manager.colorCorrection.greenSteepness.ToString());
        manager.colorCorrection.greenSteepness = GUILayout.HorizontalSlider(manager.colorCorrection.greenSteepness, -0.5f, 1.5f);
        GUILayout.Label("green gamma "+manager.colorCorrection.greenGamma.ToString());
        manager.colorCorrection.greenGamma = GUILayout.HorizontalSlider(manager.colorCorrection.greenGamma, -0.5f, 1.5f);
        GUILayout.Label("blue steepness "+manager.colorCorrection.blueSteepness.ToString());
        manager.colorCorrection.blueSteepness = GUILayout.HorizontalSlider(manager.colorCorrection.blueSteepness, -0.5f, 1.5f);
        GUILayout.Label("blue gamma "+manager.colorCorrection.blueGamma.ToString());
        manager.colorCorrection.blueGamma = GUILayout.HorizontalSlider(manager.colorCorrection.blueGamma, -0.5f, 1.5f);
        GUILayout.Label("global gamma "+manager.colorCorrection.gamma.ToString());
        manager.colorCorrection.gamma = GUILayout.HorizontalSlider(manager.colorCorrection.gamma, 0f, 2f);

        preview = GUILayout.Toggle(preview, "A / B", "Button");

        if (GUILayout.Button("Reset"))
        {
            // The new instance has every field at 1; nothing is saved until Save is pressed.
            manager.colorCorrection = new ColorCorrectionManager.ColorCorrection();
            manager.SetColorCorrection();
        }

        if (GUILayout.Button("Save"))
        {
            title = titleA;
            manager.SaveCCFile();
        }

        // Closes without reloading or saving, so edits stay in memory until the next load.
        if (GUILayout.Button("Cancel"))
        {
            isOpen = false;
            Time.timeScale = 1f;
        }
        GUILayout.EndVertical();

        // Any slider or A/B toggle change in this pass marks the values as unsaved.
        if(GUI.changed)
        {
            title = titleB;
        }

        // Applied on every pass so slider moves show at once; A/B swaps in neutral values without
        // touching the edited ones.
        if (preview)
        {
            manager.PreviewOriginal();
        }
        else
        {
            manager.SetColorCorrection();
        }

        // Called last so the controls above take their clicks before the window drag does.
        GUI.DragWindow();
    }
}
