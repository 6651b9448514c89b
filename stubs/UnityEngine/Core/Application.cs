// Stand-in for Unity's UnityEngine.Application (engine not rebuilt): data folders of the repository, scene loading, quit, URLs (logged only).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static bool quitCancelled;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void Logged(string text, string stack, LogType type) { logMessageReceived?.Invoke(text, stack, type); }
		internal static void ClearEvents() { logMessageReceived = null; }

		/// <summary>The repository's StreamingAssets/ folder (found upwards from the program), or the folder in MARS_STREAMING.</summary>
		public static string streamingAssetsPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("MARS_STREAMING");
				if (!string.IsNullOrEmpty(env)) return env;
				for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "StreamingAssets"))) return Path.Combine(d.FullName, "StreamingAssets");
				return Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			}
		}
		/// <summary>PersistentData/ next to StreamingAssets/, or the folder in MARS_PERSISTENT; created when asked for.</summary>
		public static string persistentDataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("MARS_PERSISTENT");
				string p = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetDirectoryName(streamingAssetsPath.TrimEnd('/', '\\')), "PersistentData");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Fixed false here; Unity gives true while the game runs inside its editor.
		/// </summary>
		public static bool isEditor { get { return false; } }

		/// <summary>
		/// Only logs the address; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			quitCancelled = false;
			Engine.SendAll("OnApplicationQuit");
			if (!quitCancelled) Engine.QuitRequested = true;
		}
		public static void CancelQuit() { quitCancelled = true; }

		public static bool CanStreamedLevelBeLoaded(string levelName) { return Engine.HasScene(levelName); }
		public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
		public static AsyncOperation LoadLevelAsync(int index) { return SceneManagement.SceneManager.LoadSceneAsync(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive); }
	}
}
