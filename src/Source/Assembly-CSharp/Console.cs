/*
 * Captures each Unity log message into a rolling list and shows it in an IMGUI window, toggled by
 * a key or, once a DebugModeEvent turns it on, by an on-screen button. Pressing Return in the
 * window either logs DebugManager's void methods for "ls cmd" or forwards the typed text to the
 * DebugManager's GameObject with SendMessage, where "name:argument" passes one string argument.
 * Outside dev mode, Start disables the component. That stops Update and OnGUI, and OnDisable then
 * removes the log handler and event listener that OnEnable added.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Console : MonoBehaviour
{
    /// <summary>
    /// One captured entry; stackTrace is stored, but only message and type are drawn.
    /// </summary>
    struct Log
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }

    public DebugManager debugManager;
    public KeyCode toggleKey = KeyCode.BackQuote;
    List<Log> logs = new List<Log>();
    Vector2 scrollPosition;
    string command = string.Empty;
    bool show, collapse, isEnabled;
    /// <summary>
    /// Text colour for each log type; all five LogType values have an entry, so the lookup in
    /// ConsoleWindow always succeeds.
    /// </summary>
    static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color>
        {
            { LogType.Assert, Color.white },
            { LogType.Error, Color.red },
            { LogType.Exception, Color.red },
            { LogType.Log, Color.white },
            { LogType.Warning, Color.yellow },
        };
    /// <summary>
    /// Serves as the cap on stored log entries in HandleLog; the 20-pixel window inset is written
    /// out as a literal.
    /// </summary>
    const int margin = 20;

    /// <summary>
    /// The window spans the screen width minus 20 pixels on each side and half the height minus 40;
    /// at 1920x1080 that is 1880 by 500.
    /// </summary>
    Rect windowRect = new Rect(20, 20, Screen.width - (2 * 20), Screen.height / 2 - (2 * 20));
    /// <summary>
    /// Drag handle covering the top 20 pixels; the large width spans any window size.
    /// </summary>
    Rect titleBarRect = new Rect(0, 0, 10000, 20);
    private GUIContent clearLabel = new GUIContent( "Clear", "Clear the contents of the console." );
    private GUIContent collapseLabel = new GUIContent( "Collapse", "Hide repeated messages." );

    private void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
        EventManager.instance.AddListener<DebugModeEvent>(EnableConsole);
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
        EventManager.instance.RemoveListener<DebugModeEvent>(EnableConsole);
    }

    private void Start()
    {
        if (!CommandLineReader.DevMode)
        {
            enabled = false;
        }
    }

    private void EnableConsole(DebugModeEvent _event)
    {
        isEnabled = _event.enabled;
    }

    void Update()
    {
        if (Input.GetKeyDown(toggleKey))
        {
            show = !show;
            windowRect = new Rect(20, 20, Screen.width - (2 * 20), Screen.height / 2 - (2 * 20));
        }
    }

    void OnGUI()
    {
        if (isEnabled)
        {
            if (GUI.Button(new Rect(400, Screen.height - 50, 100, 50), "Console"))
            {
                show = !show;
            }
        }

        if (!show) { return; }

        // Recomputing the rect every frame keeps the window sized to the current screen.
        windowRect = new Rect(20, 20, Screen.width - (2 * 20), Screen.height / 2 - (2 * 20));
        // 123456 is this window's ID, and ConsoleWindow draws its contents.
        windowRect = GUILayout.Window(123456, windowRect, ConsoleWindow, "Console");

        Event e = Event.current;
        // Return is handled after the window has drawn, so command already holds the text field's
        // latest contents.
        if (e.type == EventType.KeyUp && e.keyCode == KeyCode.Return)
        {
            if (command == "ls cmd")
            {
                // Includes non-public instance methods; methods whose signature text contains
                // "void" are logged, so they appear in this console.
                BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                MethodInfo[] methodInfos = typeof(DebugManager).GetMethods(bindingFlags);
                for (int i = 0; i < methodInfos.Length; i++)
                {
                    if (methodInfos[i].ToString().ToLower().Contains("void"))
                    {
                        Debug.Log(methodInfos[i]);
                    }
                }
            }
            else
            {
                // Example: "SetSpeed:2" calls SetSpeed with the string "2", and anything after a
                // second colon is dropped. DontRequireReceiver means an unknown name does nothing
                // instead of logging an error.
                string[] map = command.Split(':');
                if(map.Length > 1)
                {
                    debugManager.gameObject.SendMessage(map[0], map[1], SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    debugManager.gameObject.SendMessage(command, SendMessageOptions.DontRequireReceiver);
                }
            }

            // The input is cleared after every Return, whatever the command did.
            command = string.Empty;
        }
    }

    void ConsoleWindow(int windowID)
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        for (int i = 0; i < logs.Count; i++)
        {
            var log = logs[i];

            // Combine identical messages if collapse option is chosen.
            if (collapse)
            {
                // Collapse hides a message only when it equals the entry directly before it, so
                // repeats separated by another message still show.
                var isSame = i > 0 && log.message == logs[i - 1].message;
                if (isSame)
                {
                    continue;
                }
            }

            GUI.contentColor = logTypeColors[log.type];
            GUILayout.Label(log.message);
        }

        GUILayout.EndScrollView();

        // Resets the tint so the input field and buttons are not drawn in the last log's colour.
        GUI.contentColor = Color.white;
        GUI.SetNextControlName("command");
        command = GUILayout.TextField(command);

        GUILayout.BeginHorizontal();
        if (GUILayout.Button(clearLabel))
        {
            logs.Clear();
        }
        collapse = GUILayout.Toggle(collapse, collapseLabel, GUILayout.ExpandWidth(false));
        GUILayout.EndHorizontal();

        GUI.DragWindow(titleBarRect);
    }

    void HandleLog(string message, string stackTrace, LogType type)
    {
        logs.Add(new Log()
        {
            message = message,
            stackTrace = stackTrace,
            type = type
        });

        // Delete old messages.
        if (logs.Count > margin)
        {
            // Keeps only the newest 20 entries: each log beyond that drops the oldest one.
            logs.RemoveAt(0);
        }
    }
}
