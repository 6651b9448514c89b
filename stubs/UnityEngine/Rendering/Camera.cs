// Stand-in for Unity's UnityEngine.Camera (engine not rebuilt): holds its settings and maps points between world, viewport and screen (perspective) from its transform, field of view and the screen or target size; draws nothing.
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit, Forward, DeferredLighting, DeferredShading }

	public class Camera : Behaviour
	{
		static Camera cachedMain;
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool clearStencilAfterLightingPass;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

		// The enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				if (cachedMain != null && cachedMain.isActiveAndEnabled && cachedMain.CompareTag("MainCamera")) return cachedMain;
				Camera[] all = FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
				// When no enabled camera is tagged MainCamera this falls back to the first enabled
				// camera, unlike Unity, which gives null.
				return cachedMain = all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		int pixelWidth { get { return this.targetTexture != null ? this.targetTexture.width : Screen.width; } }
		int pixelHeight { get { return this.targetTexture != null ? this.targetTexture.height : Screen.height; } }
		float aspect { get { return this.pixelWidth / (float)this.pixelHeight; } }
		float HalfHeight(float dist) { return dist * Mathf.Tan(this.fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(this.transform.rotation) * (position - this.transform.position);
			float h = this.HalfHeight(l.z);
			return new Vector3(0.5f + l.x / (2f * h * this.aspect), 0.5f + l.y / (2f * h), l.z);
		}
		Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = this.HalfHeight(position.z);
			return this.transform.position + this.transform.rotation * new Vector3((position.x - 0.5f) * 2f * h * this.aspect, (position.y - 0.5f) * 2f * h, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return this.ViewportToScreenPoint(this.WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return this.ViewportToWorldPoint(this.ScreenToViewportPoint(position)); }
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / this.pixelWidth, position.y / this.pixelHeight, position.z); }
		Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * this.pixelWidth, position.y * this.pixelHeight, position.z); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = this.ViewportToWorldPoint(new Vector3(position.x, position.y, this.nearClipPlane));
			return new Ray(origin, (origin - this.transform.position).normalized);
		}
		public Ray ScreenPointToRay(Vector3 position) { return this.ViewportPointToRay(this.ScreenToViewportPoint(position)); }
		public void Render() { }
	}
}
