// Stand-in for DOTween's DG.Tweening.DOTween and tween settings/control extensions (package not shipped).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent driver;

		// An engine reset drops every tween (their targets are gone).
		static DOTween() => Engine.OnReset += () => { foreach (var t in tweens.ToArray()) t.KillCore(); driver = null; };

		internal static void Add(Tween t)
		{
			tweens.Add(t);
			if (driver == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<DOTweenComponent>();
			}
		}
		internal static void Remove(Tween t) => tweens.Remove(t);

		// Advances every playing root tween; called once per frame by the engine's frame loop. As DOTween's safe mode, a tween
		// whose target or callback fails is logged and killed; the others go on.
		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			foreach (var t in tweens.ToArray())
				if (t.active && t.playing)
					try { t.Advance(t.independent ? unscaledDeltaTime : deltaTime); }
					catch (Exception e) { UnityEngine.Debug.LogWarning("DOTween safe mode: a tween was killed after an error: " + e); t.KillCore(); }
		}

		static int Each(object targetOrId, Func<Tween, bool> op)
		{
			int n = 0;
			foreach (var t in tweens.ToArray())
				if (t.active && (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId) || ReferenceEquals(t, targetOrId)) && op(t)) n++;
			return n;
		}

		public static Sequence Sequence() => new Sequence();

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
			=> Tweener.Make(null, () => getter(), x => setter(x), endValue, duration, (a, b, v) => a + (b - a) * v, (a, b) => Math.Abs(b - a));
		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
			=> Tweener.Make(null, () => getter(), x => setter(x), endValue, duration, ShortcutExtensions.Lerp, Vector3.Distance);
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
			=> Tweener.Make(null, () => getter(), x => setter(x), endValue, duration, ShortcutExtensions.Lerp);

		public static int Kill(object targetOrId, bool complete = false)
			=> Each(targetOrId, t => { if (complete) t.Complete(); t.KillCore(); return true; });
		public static int Pause(object targetOrId) => Each(targetOrId, t => { bool was = t.playing; t.playing = false; return was; });
		public static int Play(object targetOrId) => Each(targetOrId, t => { bool was = t.playing; t.Play(); return !was && t.playing; });
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) => Each(targetOrId, t => !alsoCheckIfIsPlaying || t.playing) > 0;
	}

	// Hidden object that feeds the frame loop's delta times to the tweens.
	sealed class DOTweenComponent : MonoBehaviour
	{
		void Update() => DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (!t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
			return t;
		}
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (!t.started) t.speedBased = isSpeedBased; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		/// <summary>
		/// Only closePath is taken here; DOTween's SetOptions for path tweens also accepts optional
		/// axis locks for position and rotation.
		/// </summary>
		public static PathTweener SetOptions(this PathTweener t, bool closePath) { t.closed = closePath; return t; }
		public static PathTweener SetLookAt(this PathTweener t, float lookAhead, Vector3? forwardDirection = null)
		{
			t.lookAhead = lookAhead;
			t.forward = forwardDirection ?? Vector3.forward;
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween { if (t.active && !t.complete) t.playing = true; return t; }
		public static bool IsPlaying(this Tween t) => t.active && t.playing;
	}
}
