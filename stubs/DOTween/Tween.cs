// Stand-in for DOTween's DG.Tweening.Tween/Tweener/Sequence (package not shipped): tweens that really run over frames.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	/// <summary>
	/// Only these easings are defined here; DOTween's Ease enum also has others, such as InQuad,
	/// InCubic, OutBounce and Elastic, which this stub cannot name.
	/// </summary>
	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, OutQuad, InOutQuad, OutExpo, InOutExpo, InBack, OutBack }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	public enum PathType { Linear, CatmullRom }
	/// <summary>
	/// Only Full3D is defined here, while DOTween's PathMode also has Ignore, TopDown2D and
	/// Sidescroller2D.
	/// </summary>
	public enum PathMode { Full3D }

	// Timeline of a tween: optional delay, then `loops` runs of `duration` each, eased, handed to Render.
	public abstract class Tween
	{
		internal object id, target;
		internal float duration, delay, elapsed;
		internal int loops = 1, completedLoops;
		internal LoopType loopType;
		internal Ease ease;
		internal bool active = true, playing = true, started, complete, independent, speedBased;
		internal Sequence owner;
		internal TweenCallback onComplete, onUpdate;

		internal Tween(Ease ease) { this.ease = ease; DOTween.Add(this); }

		internal float Full => this.delay + this.duration * (this.loops < 0 ? 1 : this.loops);
		internal bool TargetDestroyed => this.target is UnityEngine.Object o && o == null;

		internal virtual void Startup() { }
		internal abstract void Render(float v);
		internal virtual void Restarted() { }

		internal void Advance(float dt) => this.GotoCore(this.elapsed + dt);

		// Puts the tween at `e` seconds of its timeline (delay included), firing callbacks when moving forward.
		internal void GotoCore(float e)
		{
			if (this.TargetDestroyed) { if (this.owner == null) this.KillCore(); return; }
			bool forward = e >= this.elapsed;
			this.elapsed = e;
			if (e < this.delay && !this.started) return;
			if (!this.started)
			{
				this.started = true;
				this.Startup();
				if (!this.active) return;
			}
			float d = this.duration, t = Math.Max(0f, e - this.delay);
			float full = this.loops < 0 ? float.PositiveInfinity : d * this.loops;
			bool end = d <= 0f || t >= full;
			int k = end ? Math.Max(0, this.loops - 1) : (int)(t / d);
			float local = end ? d : t - k * d;
			int done = end ? Math.Max(1, this.loops) : k;
			if (!forward || done < this.completedLoops) this.completedLoops = Math.Min(done, this.completedLoops);
			while (forward && this.completedLoops < done && this.active)
			{
				this.Apply(this.completedLoops, d);
				this.completedLoops++;
				if (this.loopType != LoopType.Yoyo && (this.completedLoops < done || !end)) this.Restarted();
			}
			if (!this.active) return;
			this.Apply(k, local);
			this.onUpdate?.Invoke();
			bool was = this.complete;
			this.complete = end;
			if (end && !was && forward)
			{
				if (this.owner == null) this.playing = false;
				this.onComplete?.Invoke();
				if (this.owner == null) this.KillCore();
			}
		}

		void Apply(int loop, float local)
		{
			float x = this.duration > 0f ? local / this.duration : 1f;
			if (this.loopType == LoopType.Yoyo && loop % 2 == 1) x = 1f - x;
			float v = Eval(this.ease, x);
			this.Render(this.loopType == LoopType.Incremental ? v + loop : v);
		}

		internal static float Eval(Ease e, float t)
		{
			const float c1 = 1.70158f, c3 = c1 + 1f;
			switch (e)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
				case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
				case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
				case Ease.InOutExpo: return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
				case Ease.InBack: return c3 * t * t * t - c1 * t * t;
				case Ease.OutBack: return 1f + c3 * MathF.Pow(t - 1f, 3f) + c1 * MathF.Pow(t - 1f, 2f);
				default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default
			}
		}

		internal void KillCore()
		{
			if (!this.active) return;
			this.active = this.playing = false;
			DOTween.Remove(this);
			if (this is Sequence s) foreach (var c in s.items) c.tween?.KillCore();
		}

		// Jumps to the end, firing the callbacks (infinite loops never end).
		internal void Complete() { if (this.active && this.loops >= 0 && !this.complete) this.GotoCore(this.Full); }
	}

	public class Tweener : Tween
	{
		readonly Func<Tweener, Action<float>> startup;
		Action<float> apply;

		internal Tweener(object target, float duration, Func<Tweener, Action<float>> startup) : base(Ease.OutQuad)
		{
			this.target = target;
			this.duration = duration;
			this.startup = startup;
		}

		internal override void Startup() => this.apply = this.startup(this);
		internal override void Render(float v) { if (!this.TargetDestroyed) this.apply(v); }

		// Tween from the value read at start to `end`; speed-based turns the duration into units per second.
		internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, float> dist = null)
			=> new Tweener(target, duration, tw =>
			{
				T s = get();
				if (tw.speedBased && dist != null) tw.duration = tw.duration > 0f ? dist(s, end) / tw.duration : 0f;
				return v => set(lerp(s, end, v));
			});
	}

	public sealed class PathTweener : Tweener
	{
		internal bool closed;
		internal float lookAhead = -1f;
		internal UnityEngine.Vector3 forward = UnityEngine.Vector3.forward;
		internal PathTweener(object target, float duration, Func<Tweener, Action<float>> startup) : base(target, duration, startup) { }
	}

	public sealed class Sequence : Tween
	{
		internal struct Item { public float pos; public Tween tween; public TweenCallback cb; }
		internal readonly List<Item> items = new List<Item>();
		float lastP = -1f;

		internal Sequence() : base(Ease.Linear) { }

		public Sequence Append(Tween t) => this.Insert(this.duration, t);
		public Sequence AppendInterval(float interval) { this.duration += interval; return this; }
		public Sequence AppendCallback(TweenCallback cb) => this.InsertCallback(this.duration, cb);
		public Sequence InsertCallback(float atPosition, TweenCallback cb)
		{
			this.items.Add(new Item { pos = atPosition, cb = cb });
			this.duration = Math.Max(this.duration, atPosition);
			return this;
		}
		public Sequence Insert(float atPosition, Tween t)
		{
			if (t == null || t.owner != null) return this;
			DOTween.Remove(t);
			t.owner = this;
			t.playing = true;
			this.items.Add(new Item { pos = atPosition, tween = t });
			this.duration = Math.Max(this.duration, atPosition + t.Full);
			return this;
		}

		// Back to the start of a loop: children reset in reverse order so the earliest ones' start values win.
		internal override void Restarted()
		{
			for (int n = this.items.Count - 1; n >= 0; n--)
				if (this.items[n].tween is Tween t && t.started) t.GotoCore(0f);
			this.lastP = -1f;
		}

		internal override void Render(float v)
		{
			float p = v * this.duration;
			bool back = p < this.lastP;
			for (int n = 0; n < this.items.Count && this.active; n++)
			{
				var it = this.items[back ? this.items.Count - 1 - n : n];
				if (it.tween == null)
				{
					if (!back && it.pos > this.lastP && it.pos <= p) it.cb?.Invoke();
					continue;
				}
				float c = Math.Clamp(p - it.pos, 0f, it.tween.Full);
				if ((c > 0f || it.tween.started || p >= it.pos) && (c != it.tween.elapsed || !it.tween.started)) it.tween.GotoCore(c);
			}
			this.lastP = p;
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}
