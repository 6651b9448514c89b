// Stand-in for Unity's display and render settings (Screen, Resolution, Cursor, QualitySettings, RenderSettings, Gizmos, ScreenCapture) (engine not rebuilt): they hold what the game sets; a 1920x1080 screen; a screenshot is a blank PNG of the screen size.
using System.IO;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static bool fullScreen = true, lockCursor;
		public static Resolution[] resolutions =
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		/// <summary>
		/// The new size takes effect at once, where Unity applies a resolution change only when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static Texture2D texture;
		/// <summary>
		/// Only the texture is kept: the hotspot and cursor mode are ignored, unlike Unity, which
		/// uses them to place and draw the cursor.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		public static int vSyncCount = 1;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

	public static class RenderSettings
	{
		public static bool fog;
		public static float fogDensity = 0.01f;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor = Color.gray;
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename, int superSize = 1)
		{
			int s = System.Math.Max(1, superSize);
			File.WriteAllBytes(filename, new Texture2D(Screen.width * s, Screen.height * s).EncodeToPNG());
		}
	}
}
