// Replacement for Dreamteck Splines: a spline evaluates its points for real (Hermite with Catmull-Rom tangents, linear for two points);
// a SplineComputer holds world or local points; a TubeGenerator builds a tube mesh (radius = point size, sampleRate rings per segment) along its computer's spline up to clipTo.
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
	public struct SplinePoint
	{
		public Vector3 position;
		public float size;
		public SplinePoint(Vector3 position) { this.position = position; this.size = 1f; }
	}

	public class Spline
	{
		public enum Type { Hermite }

		public Type type;
		public double sampleRate, precision;
		public SplinePoint[] points = new SplinePoint[0];

		public Spline(Type type, double sampleRate) { this.type = type; this.sampleRate = sampleRate; }

		// position and size at percent 0..1 of the points
		public SplinePoint Evaluate(double percent)
		{
			int n = this.points.Length;
			if (n == 0) return default(SplinePoint);
			if (n == 1) return this.points[0];
			double t = Mathf.Clamp01((float)percent) * (n - 1);
			int i = Mathf.Min((int)t, n - 2);
			float f = (float)(t - i);
			Vector3 p0 = this.points[Mathf.Max(i - 1, 0)].position, p1 = this.points[i].position, p2 = this.points[i + 1].position, p3 = this.points[Mathf.Min(i + 2, n - 1)].position;
			Vector3 m1 = (p2 - p0) * 0.5f, m2 = (p3 - p1) * 0.5f;
			float f2 = f * f, f3 = f2 * f;
			var result = new SplinePoint((2 * f3 - 3 * f2 + 1) * p1 + (f3 - 2 * f2 + f) * m1 + (-2 * f3 + 3 * f2) * p2 + (f3 - f2) * m2);
			result.size = Mathf.Lerp(this.points[i].size, this.points[i + 1].size, f);
			return result;
		}
	}

	public class SplineComputer : MonoBehaviour
	{
		public enum Space { World, Local }

		public Spline spline = new Spline(Spline.Type.Hermite, 10);
		public Space space;

		public void SetPoints(SplinePoint[] points, Space space = Space.World)
		{
			this.spline.points = (SplinePoint[])points.Clone();
			this.space = space;
		}

		// the world position and size at percent 0..1
		public SplinePoint Evaluate(double percent)
		{
			SplinePoint p = this.spline.Evaluate(percent);
			if (this.space == Space.Local) p.position = this.transform.TransformPoint(p.position);
			return p;
		}
	}

	public class TubeGenerator : MonoBehaviour
	{
		public SplineComputer computer;
		public int sides = 6;
		public double clipTo = 1;
		double builtTo = -1;

		void LateUpdate()
		{
			// Here a rebuild happens only when clipTo changes (or Rebuild is called), so new
			// points or a new side count leave the old mesh. Dreamteck's generators rebuild
			// whenever their SplineComputer changes.
			if (this.builtTo != this.clipTo) this.Rebuild();
		}

		public void Rebuild()
		{
			this.builtTo = this.clipTo;
			SplineComputer sc = this.computer != null ? this.computer : this.GetComponent<SplineComputer>();
			var filter = this.GetComponent<MeshFilter>() ?? this.gameObject.AddComponent<MeshFilter>();
			var mesh = filter.mesh;
			if (sc == null || sc.spline.points.Length < 2 || this.clipTo <= 0) { mesh.vertices = new Vector3[0]; mesh.triangles = new int[0]; return; }
			int rings = Mathf.Max(2, (int)((sc.spline.points.Length - 1) * sc.spline.sampleRate * this.clipTo) + 1);
			var verts = new List<Vector3>();
			var tris = new List<int>();
			for (int r = 0; r < rings; r++)
			{
				double t = this.clipTo * r / (rings - 1);
				SplinePoint p = sc.Evaluate(t);
				Vector3 dir = sc.Evaluate(System.Math.Min(t + 0.01, 1)).position - sc.Evaluate(System.Math.Max(t - 0.01, 0)).position;
				Quaternion rot = dir.sqrMagnitude > 1e-8f ? Quaternion.LookRotation(dir) : Quaternion.identity;
				for (int s = 0; s < this.sides; s++)
				{
					float a = s * Mathf.PI * 2f / this.sides;
					verts.Add(this.transform.InverseTransformPoint(p.position + rot * new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * p.size));
					if (r == 0) continue;
					int cur = r * this.sides + s, prev = cur - this.sides, next = r * this.sides + (s + 1) % this.sides;
					tris.AddRange(new[] { prev, cur, next, prev, next, next - this.sides });
				}
			}
			mesh.vertices = verts.ToArray();
			mesh.triangles = tris.ToArray();
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
		}
	}
}
