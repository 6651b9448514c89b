// Stand-in for Unity's UnityEngine.Terrain, TerrainData and TerrainCollider (engine not rebuilt): nothing is drawn;
// the heightmap is kept for real (normalised heights scaled by size.y) and the collider answers Physics queries from it.
using System;

namespace UnityEngine
{
	public class TerrainData : Object
	{
		float[,] heights = new float[33, 33];

		public Vector3 size { get; set; }
		// Unity keeps 2^n + 1 samples a side, 33 to 4097; changing it clears the heights.
		public int heightmapResolution
		{
			get => this.heights.GetLength(0);
			set
			{
				int r = 33;
				while (r < 4097 && r < value) r = (r - 1) * 2 + 1;
				if (r != this.heights.GetLength(0)) this.heights = new float[r, r];
			}
		}
		public int heightmapWidth => this.heightmapResolution;
		public int heightmapHeight => this.heightmapResolution;

		// Arrays are [y, x], as Unity's are.
		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			float[,] r = new float[height, width];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) r[y, x] = this.heights[yBase + y, xBase + x];
			return r;
		}
		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			int res = this.heightmapResolution;
			if (xBase < 0 || yBase < 0 || xBase + heights.GetLength(1) > res || yBase + heights.GetLength(0) > res) throw new ArgumentException("X or Y base out of bounds. Setting up to " + (xBase + heights.GetLength(1)) + "x" + (yBase + heights.GetLength(0)) + " while map size is " + res + "x" + res);
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++) this.heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}
		public void SetHeightsDelayLOD(int xBase, int yBase, float[,] heights) { this.SetHeights(xBase, yBase, heights); }
		// Bilinear height at normalised coordinates (0..1 across the terrain).
		public float GetInterpolatedHeight(float x, float y)
		{
			int m = this.heightmapResolution - 1;
			float fx = Mathf.Clamp01(x) * m, fy = Mathf.Clamp01(y) * m;
			int x0 = Math.Min((int)fx, m - 1), y0 = Math.Min((int)fy, m - 1);
			float tx = fx - x0, ty = fy - y0;
			float a = Mathf.LerpUnclamped(this.heights[y0, x0], this.heights[y0, x0 + 1], tx), b = Mathf.LerpUnclamped(this.heights[y0 + 1, x0], this.heights[y0 + 1, x0 + 1], tx);
			return Mathf.LerpUnclamped(a, b, ty) * this.size.y;
		}
		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			float ex = 1f / (this.heightmapResolution - 1), sx = this.size.x, sz = this.size.z;
			float dx = (this.GetInterpolatedHeight(x + ex, y) - this.GetInterpolatedHeight(x - ex, y)) / (2f * ex * (sx == 0f ? 1f : sx));
			float dz = (this.GetInterpolatedHeight(x, y + ex) - this.GetInterpolatedHeight(x, y - ex)) / (2f * ex * (sz == 0f ? 1f : sz));
			return new Vector3(-dx, 1f, -dz).normalized;
		}
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }
		public Material materialTemplate { get; set; }
		public static Terrain activeTerrain => Object.FindObjectOfType<Terrain>();
		/// <summary>
		/// Empty: SetHeightsDelayLOD already stores the heights through SetHeights, so nothing
		/// waits here, where Unity applies the delayed terrain update in this call.
		/// </summary>
		public void ApplyDelayedHeightmapModification() { }
	}

	// Rays march over the heightfield and are refined by bisection; a swept sphere is taken as a ray;
	// overlaps measure to the surface point straight above or below.
	public class TerrainCollider : Collider
	{
		public TerrainData terrainData { get; set; }
		float Height(Vector3 p) { return this.Height(p, this.transform.position); }
		float Height(Vector3 p, Vector3 o)
		{
			Vector3 s = this.terrainData.size;
			return o.y + this.terrainData.GetInterpolatedHeight((p.x - o.x) / s.x, (p.z - o.z) / s.z);
		}
		public override Bounds bounds
		{
			get
			{
				if (this.terrainData == null) return base.bounds;
				Vector3 s = this.terrainData.size;
				return new Bounds(this.transform.position + s * 0.5f, s);
			}
		}
		internal override Vector3 Closest(Vector3 p)
		{
			if (this.terrainData == null || this.terrainData.size.x <= 0f || this.terrainData.size.z <= 0f) return base.Closest(p);
			Bounds b = this.bounds;
			Vector3 q = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), 0f, Mathf.Clamp(p.z, b.min.z, b.max.z));
			q.y = this.Height(q);
			return q.x == p.x && q.z == p.z && p.y <= q.y ? p : q;
		}
		Vector3 at; // the terrain's position during a cast
		float Above(Vector3 o, Vector3 d, float t) { Vector3 p = o + d * t; return p.y - this.Height(p, this.at); }
		internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t, out Vector3 n)
		{
			t = 0f; n = Vector3.zero;
			TerrainData td = this.terrainData;
			if (td == null || td.size.x <= 0f || td.size.z <= 0f) return false;
			this.at = this.transform.position;
			Bounds b = this.bounds;
			b.Expand(0.01f);
			if (!b.IntersectRay(new Ray(o, d), out float t0)) return false;
			float far = t0 + b.size.magnitude;
			b.IntersectRay(new Ray(o + d * far, -d), out float back);
			float t2 = far - back, step = Math.Min(td.size.x, td.size.z) / (td.heightmapResolution - 1) * 0.5f, prev = t0;
			if (this.Above(o, d, t0) <= 0f) return false;
			while (prev < t2)
			{
				float t1 = Math.Min(prev + step, t2);
				if (this.Above(o, d, t1) <= 0f)
				{
					for (int i = 0; i < 20; i++) { float m = (prev + t1) * 0.5f; if (this.Above(o, d, m) > 0f) prev = m; else t1 = m; }
					Vector3 p = o + d * t1, to = this.at;
					t = t1;
					n = td.GetInterpolatedNormal((p.x - to.x) / td.size.x, (p.z - to.z) / td.size.z);
					return true;
				}
				prev = t1;
			}
			return false;
		}
	}
}
