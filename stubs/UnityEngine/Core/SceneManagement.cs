// Stand-in for Unity's UnityEngine.SceneManagement (engine not rebuilt): scenes are the ones the start program registers with Engine.RegisterScene.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int handle;
		internal Scene(int handle) { this.handle = handle; }

		public string name { get { return Engine.SceneName(this.handle); } }
		public int buildIndex { get { return Engine.SceneIndex(this.handle); } }
		public override bool Equals(object o) { return o is Scene s && s.handle == this.handle; }
		public override int GetHashCode() { return this.handle; }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
		/// <summary>Raised when a scene has loaded, after its objects' Awake and OnEnable (before Start).</summary>
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		internal static void Loaded(int handle, LoadSceneMode mode) { sceneLoaded?.Invoke(new Scene(handle), mode); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Engine.RequestLoad(Engine.SceneByIndex(sceneBuildIndex), mode, false); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.RequestLoad(Engine.SceneByIndex(sceneBuildIndex), mode, true); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.RequestLoad(Engine.SceneByName(sceneName), mode, true); }
	}
}
