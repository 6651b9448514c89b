// Stand-in for Trinary's More Effective Coroutines (MovementEffects): float coroutines run on the frame loop by a persistent Timing object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
	public enum Segment { Update, FixedUpdate, LateUpdate }

	public struct CoroutineHandle
	{
		internal int id;
	}

	public class Timing : MonoBehaviour
	{
		class Routine
		{
			public int id;
			public IEnumerator<float> e;
			public Segment segment;
			public string tag;
			public float waitUntil;
			public int frame;
		}

		static Timing instance;
		static int lastId;
		readonly List<Routine> routines = new List<Routine>();

		// The time a yielded value is compared with: resume once LocalTime reaches it (0 = next frame).
		public static float LocalTime { get { return Time.time; } }

		static Timing Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("Movement Effects");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Timing>();
				}
				return instance;
			}
		}

		public static float WaitForSeconds(float waitTime) { return LocalTime + waitTime; }

		public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) { return RunCoroutine(coroutine, Segment.Update, null); }
		public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag) { return RunCoroutine(coroutine, Segment.Update, tag); }
		public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment, string tag)
		{
			if (coroutine == null) return default(CoroutineHandle);
			var r = new Routine { id = ++lastId, e = coroutine, segment = segment, tag = tag };
			Instance.routines.Add(r);
			Step(r);
			return new CoroutineHandle { id = r.id };
		}

		public static int KillCoroutines(CoroutineHandle handle) { return instance == null ? 0 : instance.routines.RemoveAll(r => r.id == handle.id && handle.id != 0); }
		public static int KillCoroutines(string tag) { return instance == null ? 0 : instance.routines.RemoveAll(r => r.tag == tag); }

		// Runs the routine to its next yield; it leaves the list when it ends or throws.
		static void Step(Routine r)
		{
			bool more;
			r.frame = Time.frameCount;
			try { more = r.e.MoveNext(); }
			catch (Exception ex) { Debug.LogException(ex); more = false; }
			if (more) r.waitUntil = r.e.Current;
			else instance.routines.Remove(r);
		}

		void Process(Segment segment)
		{
			float now = LocalTime;
			foreach (Routine r in this.routines.ToArray())
				if (r.segment == segment && r.frame != Time.frameCount && !(now < r.waitUntil) && this.routines.Contains(r)) Step(r);
		}

		void Update() { this.Process(Segment.Update); }
		void FixedUpdate() { this.Process(Segment.FixedUpdate); }
		void LateUpdate() { this.Process(Segment.LateUpdate); }
	}

	public static class MECExtensionMethods
	{
		// Ends the coroutine once the object is destroyed or inactive.
		public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
		{
			while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext()) yield return coroutine.Current;
		}
	}
}
