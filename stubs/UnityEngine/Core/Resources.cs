// Stand-in for Unity's UnityEngine.Resources (engine not rebuilt): no resources are shipped, so a load gives a blank asset. The game
// loads only sound clips by path (the soundtrack), so the asset is a silent AudioClip a minute long, named after the file.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return new AudioClip { name = System.IO.Path.GetFileName(path), length = 60f }; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
	}
}
