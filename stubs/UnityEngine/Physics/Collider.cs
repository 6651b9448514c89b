// Stand-in for Unity's UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider
// (engine not rebuilt): shapes in world space from the transform, for bounds, ClosestPoint and the Physics queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		// every collider made, for the physics queries (destroyed ones are dropped as they are met)
		internal static readonly List<Collider> all = new List<Collider>();
		public Collider() { all.Add(this); }
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => this.GetComponentInParent<Rigidbody>();
		public virtual Bounds bounds => new Bounds(this.transform.position, Vector3.zero);
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			bool hit = this.Cast(ray.origin, ray.direction, 0f, out float t, out Vector3 n) && t <= maxDistance;
			hitInfo = hit ? new RaycastHit { m_Collider = this, distance = t, normal = n, point = ray.GetPoint(t) } : default(RaycastHit);
			return hit;
		}

		// A ray (radius 0) or swept sphere from o along unit d: entry distance and surface normal. Starting inside is no hit.
		internal virtual bool Cast(Vector3 o, Vector3 d, float radius, out float t, out Vector3 n) { t = 0f; n = Vector3.zero; return false; }
		// The point of the shape nearest p (p itself when inside).
		internal virtual Vector3 Closest(Vector3 p) => Vector3.positiveInfinity;

		internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));

		internal static Bounds BoxBounds(Vector3 c, Quaternion q, Vector3 h)
		{
			Vector3 e = Abs(q * new Vector3(h.x, 0f, 0f)) + Abs(q * new Vector3(0f, h.y, 0f)) + Abs(q * new Vector3(0f, 0f, h.z));
			return new Bounds(c, e * 2f);
		}
		internal static Vector3 ClosestOnBox(Vector3 c, Quaternion q, Vector3 h, Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(q) * (p - c);
			return c + q * new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
		}
		internal static bool CastBox(Vector3 c, Quaternion q, Vector3 h, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			Quaternion iq = Quaternion.Inverse(q);
			Vector3 lo = iq * (o - c), ld = iq * d;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			t = 0f; n = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ld[i]) < 1E-9f) { if (Math.Abs(lo[i]) > h[i]) return false; continue; }
				float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
			}
			if (axis < 0 || tmin > tmax || tmin < 0f) return false;
			Vector3 ln = Vector3.zero;
			ln[axis] = ld[axis] > 0f ? -1f : 1f;
			t = tmin; n = q * ln;
			return true;
		}
		internal static bool CastSphere(Vector3 c, float r, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r, disc = b * b - cc;
			t = 0f; n = Vector3.zero;
			if (cc <= 0f || b > 0f || disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			n = (o + d * t - c) / r;
			return true;
		}
		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			return l < 1E-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}
		internal static bool CastCapsule(Vector3 a, Vector3 b, float r, Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = float.PositiveInfinity; n = Vector3.zero;
			if ((ClosestOnSegment(a, b, o) - o).sqrMagnitude <= r * r) return false;
			bool hit = false;
			Vector3 ba = b - a, oa = o - a;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa), oaoa = Vector3.Dot(oa, oa);
			float A = baba - bard * bard;
			if (A > 1E-9f)
			{
				float B = baba * rdoa - baoa * bard, C = baba * oaoa - baoa * baoa - r * r * baba, h = B * B - A * C;
				if (h >= 0f)
				{
					float tt = (-B - (float)Math.Sqrt(h)) / A, y = baoa + tt * bard;
					if (tt >= 0f && y > 0f && y < baba) { t = tt; n = (oa + d * tt - ba * (y / baba)) / r; hit = true; }
				}
			}
			foreach (Vector3 e in new[] { a, b })
				if (CastSphere(e, r, o, d, out float ts, out Vector3 ns) && ts < t) { t = ts; n = ns; hit = true; }
			return hit;
		}
	}

	// Swept spheres meet the box grown by their radius (edges and corners are not rounded).
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		Vector3 C => this.transform.TransformPoint(this.center);
		Vector3 H => Abs(Vector3.Scale(this.transform.lossyScale, this.size)) * 0.5f;
		public override Bounds bounds => BoxBounds(this.C, this.transform.rotation, this.H);
		internal override Vector3 Closest(Vector3 p) => ClosestOnBox(this.C, this.transform.rotation, this.H, p);
		internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t, out Vector3 n) => CastBox(this.C, this.transform.rotation, this.H + Vector3.one * radius, o, d, out t, out n);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		Vector3 C => this.transform.TransformPoint(this.center);
		float R => this.radius * MaxAbs(this.transform.lossyScale);
		public override Bounds bounds => new Bounds(this.C, Vector3.one * (2f * this.R));
		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 c = this.C, v = p - c;
			return v.magnitude <= this.R ? p : c + v.normalized * this.R;
		}
		internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t, out Vector3 n) => CastSphere(this.C, this.R + radius, o, d, out t, out n);
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		// World end points of the inner segment and the world radius.
		void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = Abs(this.transform.lossyScale), axis = Vector3.zero;
			axis[this.direction] = 1f;
			r = this.radius * Math.Max(s[(this.direction + 1) % 3], s[(this.direction + 2) % 3]);
			float half = Math.Max(this.height * s[this.direction] * 0.5f, r) - r;
			Vector3 c = this.transform.TransformPoint(this.center), w = this.transform.rotation * axis * half;
			a = c - w; b = c + w;
		}
		public override Bounds bounds
		{
			get
			{
				this.Shape(out Vector3 a, out Vector3 b, out float r);
				Bounds bb = new Bounds(a, Vector3.one * (2f * r));
				bb.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
				return bb;
			}
		}
		internal override Vector3 Closest(Vector3 p)
		{
			this.Shape(out Vector3 a, out Vector3 b, out float r);
			Vector3 s = ClosestOnSegment(a, b, p), v = p - s;
			return v.magnitude <= r ? p : s + v.normalized * r;
		}
		internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t, out Vector3 n)
		{
			this.Shape(out Vector3 a, out Vector3 b, out float r);
			return CastCapsule(a, b, r + radius, o, d, out t, out n);
		}
	}

	// Rays meet the mesh's triangles (front faces); swept spheres are taken as rays; overlaps use the mesh's box.
	public class MeshCollider : Collider
	{
		/// <summary>
		/// Unity's MeshCollider has a convex property; none is declared here, and Cast always tests
		/// the mesh's triangles.
		/// </summary>
		Mesh mesh;
		bool meshSet;
		// until one is set, the mesh of the object's MeshFilter (Unity gives a mesh collider added next to a filter its mesh)
		public Mesh sharedMesh { get { return this.meshSet ? this.mesh : this.GetComponent<MeshFilter>()?.sharedMesh; } set { this.mesh = value; this.meshSet = true; } }
		Vector3 C => this.transform.TransformPoint(this.sharedMesh.bounds.center);
		Vector3 H => Abs(Vector3.Scale(this.transform.lossyScale, this.sharedMesh.bounds.extents));
		public override Bounds bounds => this.sharedMesh == null ? base.bounds : BoxBounds(this.C, this.transform.rotation, this.H);
		internal override Vector3 Closest(Vector3 p) => this.sharedMesh == null ? base.Closest(p) : ClosestOnBox(this.C, this.transform.rotation, this.H, p);
		internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t, out Vector3 n)
		{
			t = float.PositiveInfinity; n = Vector3.zero;
			Mesh m = this.sharedMesh;
			if (m == null) return false;
			Transform tf = this.transform;
			Vector3 lo = tf.InverseTransformPoint(o), ld = tf.InverseTransformPoint(o + d) - lo, ln = Vector3.zero;
			Bounds lb = m.bounds;
			lb.Expand(1E-04f);
			if (!lb.IntersectRay(new Ray(lo, ld))) return false;
			Vector3[] v = m.vertices;
			int[] tri = m.triangles;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 v0 = v[tri[i]], e1 = v[tri[i + 1]] - v0, e2 = v[tri[i + 2]] - v0, fn = Vector3.Cross(e1, e2);
				if (Vector3.Dot(fn, ld) >= 0f) continue;
				Vector3 pv = Vector3.Cross(ld, e2), s = lo - v0;
				float inv = 1f / Vector3.Dot(e1, pv), u = Vector3.Dot(s, pv) * inv;
				if (u < 0f || u > 1f) continue;
				Vector3 qv = Vector3.Cross(s, e1);
				float w = Vector3.Dot(ld, qv) * inv, tt = Vector3.Dot(e2, qv) * inv;
				if (w < 0f || u + w > 1f || tt < 0f || tt >= t) continue;
				t = tt; ln = fn;
			}
			if (float.IsPositiveInfinity(t)) return false;
			Vector3 sc = tf.lossyScale;
			n = (tf.rotation * new Vector3(ln.x / sc.x, ln.y / sc.y, ln.z / sc.z)).normalized;
			return true;
		}
	}
}
