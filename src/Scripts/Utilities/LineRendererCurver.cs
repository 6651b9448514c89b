using System.Collections.Generic;
using UnityEngine;

// Smooths the points of a line: Chaikin corner cutting (ends kept), and a Bezier curve through the points' hull.
public static class LineRendererCurver
{
	// One pass: each segment is replaced by its points at 1/4 and 3/4; the first and last points stay.
	public static Vector3[] Chaikin(Vector3[] _points)
	{
		if (_points.Length < 3)
		{
			return _points;
		}
		Vector3[] result = new Vector3[(_points.Length - 1) * 2 + 2];
		result[0] = _points[0];
		for (int i = 0; i < _points.Length - 1; i++)
		{
			result[i * 2 + 1] = Vector3.Lerp(_points[i], _points[i + 1], 0.25f);
			result[i * 2 + 2] = Vector3.Lerp(_points[i], _points[i + 1], 0.75f);
		}
		result[result.Length - 1] = _points[_points.Length - 1];
		return result;
	}

	// The Bezier curve with the points as control points, sampled at points * smoothness positions (from the first to the last point).
	public static List<Vector3> MakeSmoothCurve(List<Vector3> _points, float _smoothness)
	{
		int count = Mathf.Max(2, _points.Count * Mathf.RoundToInt(Mathf.Max(1f, _smoothness)));
		List<Vector3> curve = new List<Vector3>(count);
		Vector3[] work = new Vector3[_points.Count];
		for (int s = 0; s < count; s++)
		{
			float t = s / (float)(count - 1);
			_points.CopyTo(work);
			for (int n = work.Length - 1; n > 0; n--)
			{
				for (int i = 0; i < n; i++)
				{
					work[i] = Vector3.LerpUnclamped(work[i], work[i + 1], t);
				}
			}
			curve.Add(work[0]);
		}
		return curve;
	}
}
