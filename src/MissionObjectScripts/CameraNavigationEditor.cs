/*
 * Runs a developer-only IMGUI window for editing the camera navigation settings. Start turns the
 * component off outside dev mode, and OnGUI draws nothing until a debug-mode event has switched
 * isEnabled on. Toggling the bottom button calls Load, which copies the live settings into
 * tmpSettings and writes each value as text into its own string. Each GUI pass then parses every
 * text field back into tmpSettings and can preview the start position on the camera. Save is the
 * only step that writes tmpSettings back to CameraNavigation.Instance and persists it.
 */
using UnityEngine;

public class CameraNavigationEditor : MonoBehaviour {
    private bool isOpen;
    /// <summary>
    /// Working copy edited by the window; Load fills it and only Save pushes it to the live
    /// settings.
    /// </summary>
    private CameraNavigation.CameraSettings tmpSettings;
    public CameraNavigation cameraNavigation;
    /// <summary>
    /// Centred 400x400 window rect, computed once from the screen size when the component is
    /// created; at 1920x1080 it starts at (760, 340). GUILayout.Window hands the dragged rect back
    /// into it.
    /// </summary>
    private Rect cameraEditorWindow = new Rect(Screen.width / 2-200, Screen.height / 2-200, 400, 400);
    /// <summary>
    /// These text buffers keep what the user typed between passes, while the parsed number goes
    /// into tmpSettings.
    /// </summary>
    private string startZoom;
    private string startPositionX;
    private string startPositionY;
    private string startPositionZ;
    private string yRotation;
    private string ap;
    private string ar;
    private string mouseSensitivity;
    private string panSpeed;
    private string minDistanceX;
    private string minDistanceZ;
    private string maxDistanceX;
    private string maxDistanceZ;
    private string scrollSpeed;
    private string defaultZoom;
    private string minZoom;
    private string maxZoom;
    private string orbitYMinLimit;
    private string orbitYMaxLimit;
    private string orbitSpeed;
    private string orbitDampening;
    /// <summary>
    /// Set only by DebugModeEvent; OnGUI draws nothing while it is false.
    /// </summary>
    private bool isEnabled = false;
    /// <summary>
    /// While true, every GUI pass moves the camera rig to the start position being edited.
    /// </summary>
    private bool viewCameraStartPosition = false;

    void OnEnable() {
        EventManager.instance.AddListener<DebugModeEvent>(EnableEditor);
    }

    void OnDisable() {
        EventManager.instance.RemoveListener<DebugModeEvent>(EnableEditor);
    }

    void EnableEditor (DebugModeEvent _event) {
        isEnabled = _event.enabled;
    }

    void Start() {
        if (!CommandLineReader.DevMode) {
            // Outside dev mode the component is switched off, so OnGUI and its window never run,
            // even if debug mode is turned on later.
            enabled = false;
        }
    }

    public void OnGUI() {
        if (!isEnabled) {
            return;
        }
        if (isOpen) {
            // The fixed window id 654 lets IMGUI track the same window from frame to frame, and
            // the returned rect keeps any drag.
            cameraEditorWindow = GUILayout.Window(654, cameraEditorWindow, ShowCameraEditorWindow, "camera settings");
        }
        if (GUI.Button(new Rect(600, Screen.height - 50, 100, 50), "Camera settings")) {
            // Load runs on both opening and closing, so closing without Save throws the edits away
            // and reopening shows the live values again.
            isOpen = !isOpen;
            Load();
        }
    }

    void ShowCameraEditorWindow(int _id) {
        GUILayout.BeginVertical();
        GUILayout.BeginVertical("Box");
        GUILayout.BeginHorizontal();
        GUILayout.Label("start zoom");
        startZoom = GUILayout.TextField(startZoom);
        // TryParse writes 0 on failure, so an empty or non-numeric field sets that setting to 0 at
        // once; every field is parsed again on each GUI pass.
        float.TryParse(startZoom, out tmpSettings.startZoom);
        GUILayout.EndHorizontal();
        GUILayout.Label("start position");
        GUILayout.BeginHorizontal();
        GUILayout.Label("x:");
        startPositionX = GUILayout.TextField(startPositionX);
        GUILayout.Label("y:");
        startPositionY = GUILayout.TextField(startPositionY);
        GUILayout.Label("z:");
        startPositionZ = GUILayout.TextField(startPositionZ);
        GUILayout.EndHorizontal();
        viewCameraStartPosition = GUILayout.Toggle(viewCameraStartPosition, "view camera position", "Button");
        if (GUILayout.Button("reset camera position")) {
            viewCameraStartPosition = false;
            // Reset puts the rig back on the centre with the saved default zoom as field of view.
            // It also switches the preview off, so the next pass doesn't move the rig again.
            cameraNavigation.animationOverride.transform.position = cameraNavigation.center;
            cameraNavigation.animationOverride.transform.localEulerAngles = new Vector3(1, 45, 0);
            cameraNavigation.mainCam.fieldOfView = cameraNavigation.cameraSettings.defaultZoom;
        }
        GUILayout.EndVertical();
        float.TryParse(startPositionX, out tmpSettings.startPositionX);
        float.TryParse(startPositionY, out tmpSettings.startPositionY);
        float.TryParse(startPositionZ, out tmpSettings.startPositionZ);
        if (viewCameraStartPosition) {
            // The start position is an x/z offset from the navigation centre but an absolute
            // height: centre (100, 0, 50) with 5, 20, -10 gives (105, 20, 40). The field of view
            // takes the start zoom and the pitch is set to -10 degrees.
            cameraNavigation.animationOverride.transform.position = new Vector3(cameraNavigation.center.x + tmpSettings.startPositionX, tmpSettings.startPositionY, cameraNavigation.center.z + tmpSettings.startPositionZ);
            cameraNavigation.mainCam.fieldOfView = tmpSettings.startZoom;
            cameraNavigation.animationOverride.transform.localEulerAngles = new Vector3(-10, 45, 0);
        }
        GUILayout.BeginHorizontal();
        GUILayout.Label("y camera rotation:");
        yRotation = GUILayout.TextField(yRotation);
        float.TryParse(yRotation, out tmpSettings.yRotation);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("ap:");
        ap = GUILayout.TextField(ap);
        float.TryParse(ap, out tmpSettings.aP);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("ar:");
        ar = GUILayout.TextField(ar);
        float.TryParse(ar, out tmpSettings.aR);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("mouse sensitivity:");
        mouseSensitivity = GUILayout.TextField(mouseSensitivity);
        float.TryParse(mouseSensitivity, out tmpSettings.mouseSensitivity);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("pan speed:");
        panSpeed = GUILayout.TextField(panSpeed);
        float.TryParse(panSpeed, out tmpSettings.panSpeed);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("min distance X:");
        minDistanceX = GUILayout.TextField(minDistanceX);
        float.TryParse(minDistanceX, out tmpSettings.minDistanceX);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("min distance z:");
        minDistanceZ = GUILayout.TextField(minDistanceZ);
        float.TryParse(minDistanceZ, out tmpSettings.minDistanceZ);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("max distance x:");
        maxDistanceX = GUILayout.TextField(maxDistanceX);
        float.TryParse(maxDistanceX, out tmpSettings.maxDistanceX);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("max distance Z:");
        maxDistanceZ = GUILayout.TextField(maxDistanceZ);
        float.TryParse(maxDistanceZ, out tmpSettings.maxDistanceZ);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("scrollspeed:");
        scrollSpeed = GUILayout.TextField(scrollSpeed);
        float.TryParse(scrollSpeed, out tmpSettings.scrollSpeed);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("default zoom:");
        defaultZoom = GUILayout.TextField(defaultZoom);
        // Zoom values are parsed as integers, so a decimal entry such as "45.5" fails and stores
        // 0.
        int.TryParse(defaultZoom, out tmpSettings.defaultZoom);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("min zoom:");
        minZoom = GUILayout.TextField(minZoom);
        int.TryParse(minZoom, out tmpSettings.minZoom);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("max zoom:");
        maxZoom = GUILayout.TextField(maxZoom);
        int.TryParse(maxZoom, out tmpSettings.maxZoom);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("orbit y min limit:");
        orbitYMinLimit = GUILayout.TextField(orbitYMinLimit);
        float.TryParse(orbitYMinLimit, out tmpSettings.orbitYMinLimit);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("orbit y max limit:");
        orbitYMaxLimit = GUILayout.TextField(orbitYMaxLimit);
        float.TryParse(orbitYMaxLimit, out tmpSettings.orbitYMaxLimit);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("orbit speed:");
        orbitSpeed = GUILayout.TextField(orbitSpeed);
        float.TryParse(orbitSpeed, out tmpSettings.orbitSpeed);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("orbit speed:");
        orbitSpeed = GUILayout.TextField(orbitSpeed);
        float.TryParse(orbitSpeed, out tmpSettings.orbitSpeed);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label("orbit damp:");
        orbitDampening = GUILayout.TextField(orbitDampening);
        float.TryParse(orbitDampening, out tmpSettings.orbitDampening);
        GUILayout.EndHorizontal();
        // Save is the only path back to the live camera settings.
        if (GUILayout.Button("Save")) {
            Save();
        }
        GUILayout.EndVertical();
        // Called with no rect, so the whole window area acts as a drag handle.
        GUI.DragWindow();
    }

    private void Load() {
        // Values are read from the singleton CameraNavigation.Instance, not from the
        // cameraNavigation field that the preview and reset use.
        tmpSettings = CameraNavigation.Instance.cameraSettings;
        // Each value is turned into text with the current culture, which is also the culture
        // TryParse reads it back with.
        startZoom = tmpSettings.startZoom.ToString();
        startPositionX = tmpSettings.startPositionX.ToString();
        startPositionY = tmpSettings.startPositionY.ToString();
        startPositionZ = tmpSettings.startPositionZ.ToString();
        yRotation = tmpSettings.yRotation.ToString();
        ar = tmpSettings.aR.ToString();
        ap = tmpSettings.aP.ToString();
        mouseSensitivity = tmpSettings.mouseSensitivity.ToString();
        panSpeed = tmpSettings.panSpeed.ToString();
        minDistanceX = tmpSettings.minDistanceX.ToString();
        minDistanceZ = tmpSettings.minDistanceZ.ToString();
        maxDistanceX = tmpSettings.maxDistanceX.ToString();
        maxDistanceZ = tmpSettings.maxDistanceZ.ToString();
        scrollSpeed = tmpSettings.scrollSpeed.ToString();
        defaultZoom = tmpSettings.defaultZoom.ToString();
        minZoom = tmpSettings.minZoom.ToString();
        maxZoom = tmpSettings.maxZoom.ToString();
        orbitSpeed = tmpSettings.orbitSpeed.ToString();
        orbitYMaxLimit = tmpSettings.orbitYMaxLimit.ToString();
        orbitYMinLimit = tmpSettings.orbitYMinLimit.ToString();
        orbitDampening = tmpSettings.orbitDampening.ToString();
    }

    private void Save() {
        // Turns this object about the y axis to the edited yRotation before the settings are
        // stored.
        transform.rotation = Quaternion.Euler(0, tmpSettings.yRotation, 0);
        // The settings are assigned before SaveSettings runs, so the edited values are the ones
        // persisted.
        CameraNavigation.Instance.cameraSettings = tmpSettings;
        CameraNavigation.Instance.SaveSettings();
    }
}
