// Stand-in for Unity's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, TextMesh) (engine not rebuilt): they hold materials, shapes and flags; nothing is drawn. A renderer without art gets one blank material, as every renderer of the game's prefabs has one.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats;
		bool instanced;
		public bool enabled = true, receiveShadows = true, useLightProbes = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool castShadows { get { return this.shadowCastingMode != ShadowCastingMode.Off; } set { this.shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; } }

		public Material[] sharedMaterials
		{
			get { return this.mats ??= new[] { new Material((Shader)null) { name = "Default-Material" } }; }
			set { this.mats = value; this.instanced = false; }
		}
		public Material sharedMaterial
		{
			get { return this.sharedMaterials.FirstOrDefault(); }
			set { this.sharedMaterials = new[] { value }; }
		}
		// Like Unity: reading material gives this renderer its own copy once.
		public Material material
		{
			get
			{
				Material m = this.sharedMaterial;
				if (!this.instanced && m != null) { this.mats = (Material[])this.mats.Clone(); this.mats[0] = m = new Material(m) { name = m.name + " (Instance)" }; this.instanced = true; }
				return m;
			}
			set { this.sharedMaterial = value; this.instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[0];
		public AnimationCurve widthCurve = new AnimationCurve();
		public int positionCount { get { return this.points.Length; } set { var p = new Vector3[value]; System.Array.Copy(this.points, p, System.Math.Min(value, this.points.Length)); this.points = p; } }
		public void SetVertexCount(int count) { this.positionCount = count; }
		public void SetPosition(int index, Vector3 position) { this.points[index] = position; }
		public void SetPositions(Vector3[] positions) { System.Array.Copy(positions, this.points, System.Math.Min(positions.Length, this.points.Length)); }
	}

	public class TextMesh : Component
	{
		public Color color = Color.white;
	}
}
