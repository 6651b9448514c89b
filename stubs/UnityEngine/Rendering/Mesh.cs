// Stand-in for Unity's UnityEngine.Mesh and MeshFilter (engine not rebuilt): a mesh keeps copies of its arrays, as Unity does, and works out normals and bounds for real.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		int[] tris = new int[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		public Bounds bounds;

		public Vector3[] vertices { get { return (Vector3[])this.verts.Clone(); } set { this.verts = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])this.norms.Clone(); } set { this.norms = (Vector3[])value.Clone(); } }
		public int[] triangles { get { return (int[])this.tris.Clone(); } set { this.tris = (int[])value.Clone(); this.RecalculateBounds(); } } // as in Unity, setting triangles recalculates the bounds
		public Vector2[] uv { get { return (Vector2[])this.uvs.Clone(); } set { this.uvs = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])this.cols.Clone(); } set { this.cols = (Color[])value.Clone(); } }

		public void RecalculateBounds()
		{
			if (this.verts.Length == 0) { this.bounds = default(Bounds); return; }
			Vector3 min = this.verts[0], max = min;
			foreach (Vector3 v in this.verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			this.bounds = new Bounds((min + max) * 0.5f, max - min);
		}
		public void RecalculateNormals()
		{
			Vector3[] v = this.verts, n = new Vector3[v.Length];
			for (int i = 0; i + 2 < this.tris.Length; i += 3)
			{
				int a = this.tris[i], b = this.tris[i + 1], c = this.tris[i + 2];
				Vector3 face = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			this.norms = n;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, or a new empty one when there is none, so edits reach
		/// every filter that shares it, unlike Unity, which gives the filter its own copy on first
		/// access.
		/// </summary>
		public Mesh mesh { get { return this.sharedMesh ??= new Mesh(); } set { this.sharedMesh = value; } }
	}
}
