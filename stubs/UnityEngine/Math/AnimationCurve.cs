// Stand-in for Unity's UnityEngine.AnimationCurve, Keyframe and WrapMode (engine not rebuilt):
// keyed curves evaluated for real by cubic Hermite interpolation of the keys' tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	[Serializable]
	public struct Keyframe
	{
		/// <summary>
		/// This Keyframe has no inWeight, outWeight or weightedMode, so Evaluate always builds
		/// unweighted Hermite segments; Unity's Keyframe carries these weights as well.
		/// </summary>
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> list = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
		public Keyframe[] keys
		{
			get => list.ToArray();
			set { list.Clear(); if (value != null) list.AddRange(value); list.Sort((a, b) => a.time.CompareTo(b.time)); }
		}

		public int AddKey(Keyframe key)
		{
			if (list.Exists(k => k.time == key.time)) return -1;
			int i = 0;
			while (i < list.Count && list[i].time < key.time) i++;
			list.Insert(i, key);
			return i;
		}
		// A key added by time and value gets a smooth tangent from its neighbours.
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i < 0) return i;
			Keyframe prev = i > 0 ? list[i - 1] : list[i], next = i < list.Count - 1 ? list[i + 1] : list[i];
			float t = next.time != prev.time ? (next.value - prev.value) / (next.time - prev.time) : 0f;
			list[i] = new Keyframe(time, value, t, t);
			return i;
		}

		public float Evaluate(float time)
		{
			int n = list.Count;
			if (n == 0) return 0f;
			float t0 = list[0].time, t1 = list[n - 1].time;
			if (n == 1 || t1 <= t0) return list[0].value;
			if (time < t0) time = Wrap(time, t0, t1, preWrapMode);
			else if (time > t1) time = Wrap(time, t0, t1, postWrapMode);
			if (time <= t0) return list[0].value;
			if (time >= t1) return list[n - 1].value;
			int i = 0;
			while (list[i + 1].time < time) i++;
			Keyframe a = list[i], b = list[i + 1];
			float dt = b.time - a.time;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
		static float Wrap(float time, float t0, float t1, WrapMode mode)
		{
			float len = t1 - t0;
			if (mode == WrapMode.Loop) return t0 + Mathf.Repeat(time - t0, len);
			if (mode == WrapMode.PingPong) return t0 + Mathf.PingPong(time - t0, len);
			return time;
		}

	}
}
