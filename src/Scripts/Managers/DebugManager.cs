/*
 * Holds build flags set in the inspector and a static debug toggle; when CommandLineReader reports
 * dev mode, it announces the toggle's state once at Start and again each time F11 is released, as
 * a DebugModeEvent through EventManager.
 */
using UnityEngine;

// The build flags (demo, press, build lock...) and, in dev mode, the debug mode that the developer tools follow (F11).
public class DebugManager : MonoBehaviour
{
	public static bool easyModeOnly;
	/// <summary>
	/// Static, so the toggle keeps its value across scene loads and is shared by every DebugManager
	/// instance.
	/// </summary>
	public static bool isDebugModeEnabled;

	public string version = string.Empty;
	public bool demoVersion;
	public bool pressVersion;
	public bool trailerEnabled;
	public bool deactivateSteam;
	public bool enableDataUploading;
	public bool useStreamingFolderForSave;
	public bool enableBuildLockCheck;
	public bool requireInternet;
	public string buildLockCheckFilename = string.Empty;
	public bool enableBuildKillCheck;
	public int buildKillDate;

	private static DebugManager instance;

	public static DebugManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<DebugManager>();
				if (instance == null)
				{
					instance = new GameObject("DebugManager").AddComponent<DebugManager>();
				}
			}
			return instance;
		}
	}

	private void Start()
	{
		// Sends the current state once, so listeners start in step even if F11 is never pressed.
		if (CommandLineReader.DevMode)
		{
			EventManager.instance.Raise(new DebugModeEvent(isDebugModeEnabled));
		}
	}

	private void Update()
	{
		// GetKeyUp is true only on the release frame, so one press flips the flag once.
		if (CommandLineReader.DevMode && Input.GetKeyUp(KeyCode.F11))
		{
			isDebugModeEnabled = !isDebugModeEnabled;
			EventManager.instance.Raise(new DebugModeEvent(isDebugModeEnabled));
		}
	}
}
