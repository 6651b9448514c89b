// Stand-in for DOTween's shortcut extensions (DOFade, DOScale, DOMove, DOPath...) on engine objects (package not shipped).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static readonly System.Random rnd = new System.Random();

		internal static float Lerp(float a, float b, float v) => a + (b - a) * v;
		internal static Vector2 Lerp(Vector2 a, Vector2 b, float v) => a + (b - a) * v;
		internal static Vector3 Lerp(Vector3 a, Vector3 b, float v) => a + (b - a) * v;
		internal static Color Lerp(Color a, Color b, float v) => new Color(Lerp(a.r, b.r, v), Lerp(a.g, b.g, v), Lerp(a.b, b.b, v), Lerp(a.a, b.a, v));

		static Tweener F(object target, Func<float> get, Action<float> set, float end, float d) => Tweener.Make(target, get, set, end, d, Lerp, (a, b) => Math.Abs(b - a));
		static Tweener V2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float d) => Tweener.Make(target, get, set, end, d, Lerp, Vector2.Distance);
		static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d) => Tweener.Make(target, get, set, end, d, Lerp, Vector3.Distance);
		static Tweener C(object target, Func<Color> get, Action<Color> set, Color end, float d) => Tweener.Make(target, get, set, end, d, Lerp);
		static Tweener Alpha(object target, Func<Color> get, Action<Color> set, float end, float d)
			=> F(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, d);

		// Transform
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => V3(t, () => t.position, v => t.position = v, endValue, duration);
		/// <summary>
		/// snapping is ignored by every shortcut in this stub; in DOTween, true rounds the tweened
		/// values to whole numbers.
		/// </summary>
		public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
			=> F(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, endValue, duration);
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
			=> F(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration);
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
			=> F(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);
		public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
			=> F(t, () => t.localPosition.z, z => { var p = t.localPosition; p.z = z; t.localPosition = p; }, endValue, duration);
		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
		public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
		public static Tweener DOScaleX(this Transform t, float endValue, float duration)
			=> F(t, () => t.localScale.x, x => { var s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration);
		public static Tweener DOScaleY(this Transform t, float endValue, float duration)
			=> F(t, () => t.localScale.y, y => { var s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration);
		public static Tweener DOScaleZ(this Transform t, float endValue, float duration)
			=> F(t, () => t.localScale.z, z => { var s = t.localScale; s.z = z; t.localScale = s; }, endValue, duration);
		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> Rotate(t, false, endValue, duration, mode);
		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> Rotate(t, true, endValue, duration, mode);

		// Fast: shortest way to the end rotation; FastBeyond360: through the euler values; *AxisAdd: adds the euler angles.
		static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
			=> new Tweener(t, duration, tw =>
			{
				Quaternion q0 = local ? t.localRotation : t.rotation;
				Vector3 e0 = local ? t.localEulerAngles : t.eulerAngles;
				Action<Quaternion> set = q => { if (local) t.localRotation = q; else t.rotation = q; };
				switch (mode)
				{
					case RotateMode.Fast: var q1 = Quaternion.Euler(end); return v => set(Quaternion.Slerp(q0, q1, v));
					case RotateMode.FastBeyond360: return v => set(Quaternion.Euler(Lerp(e0, end, v)));
					case RotateMode.WorldAxisAdd: return v => set(Quaternion.Euler(end * v) * q0);
					default: return v => set(q0 * Quaternion.Euler(end * v));
				}
			});

		// Moves along the waypoints from the current position at constant speed; CatmullRom is sampled `resolution` times per segment.
		public static PathTweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
			=> new PathTweener(t, duration, tw =>
			{
				var pt = (PathTweener)tw;
				// pathMode and gizmoColor are ignored in this stub. In DOTween, pathMode sets how
				// a look-ahead orientation is worked out (3D, top-down 2D or side-scrolling 2D),
				// and gizmoColor colours the path drawn in the editor.
				var w = new List<Vector3> { t.position };
				w.AddRange(path);
				if (pt.closed) w.Add(w[0]);
				var pts = w;
				// Only CatmullRom is curved in this stub; any other pathType is followed as
				// straight lines between the points.
				if (pathType == PathType.CatmullRom && w.Count > 2)
				{
					pts = new List<Vector3> { w[0] };
					for (int i = 0; i < w.Count - 1; i++)
					{
						Vector3 p0 = w[Math.Max(i - 1, 0)], p1 = w[i], p2 = w[i + 1], p3 = w[Math.Min(i + 2, w.Count - 1)];
						for (int s = 1; s <= Math.Max(1, resolution); s++)
						{
							float u = s / (float)Math.Max(1, resolution), u2 = u * u, u3 = u2 * u;
							pts.Add(0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3));
						}
					}
				}
				var len = new float[pts.Count];
				for (int i = 1; i < pts.Count; i++) len[i] = len[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
				float total = len[len.Length - 1];
				Func<float, Vector3> at = v =>
				{
					float d = Math.Clamp(v, 0f, 1f) * total;
					int i = 1;
					while (i < pts.Count - 1 && len[i] < d) i++;
					if (pts.Count < 2) return pts[0];
					float seg = len[i] - len[i - 1];
					return Lerp(pts[i - 1], pts[i], seg > 0f ? (d - len[i - 1]) / seg : 1f);
				};
				if (tw.speedBased) tw.duration = tw.duration > 0f ? total / tw.duration : 0f;
				return v =>
				{
					t.position = at(v);
					if (pt.lookAhead >= 0f && total > 0f)
					{
						Vector3 ahead = at(v + Math.Max(pt.lookAhead, 0.01f));
						if (ahead != t.position) t.rotation = Quaternion.LookRotation(ahead - t.position) * Quaternion.Inverse(Quaternion.LookRotation(pt.forward));
					}
				};
			});

		// Random shake around the start rotation, decaying to nothing over the duration.
		public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
			=> new Tweener(t, duration, tw =>
			{
				Quaternion q0 = t.localRotation;
				int n = Math.Max(2, (int)(vibrato * duration));
				var offs = new Vector3[n + 1];
				Vector3 dir = new Vector3(1f, 0f, 0f);
				for (int i = 1; i < n; i++)
				{
					var r = new Vector3((float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() - 0.5f);
					dir = -dir + r * (randomness / 45f);
					float m = dir.magnitude;
					dir = m > 0f ? dir / m : new Vector3(0f, 1f, 0f);
					offs[i] = dir * strength * (fadeOut ? 1f - i / (float)n : 1f);
				}
				return v =>
				{
					float f = Math.Clamp(v, 0f, 1f) * n;
					int i = Math.Min((int)f, n - 1);
					t.localRotation = q0 * Quaternion.Euler(Lerp(offs[i], offs[i + 1], f - i));
				};
			}).SetEase(Ease.Linear);

		public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

		// RectTransform
		public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) => V2(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration);
		public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) => V2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
		public static Tweener DOAnchorPos3D(this RectTransform t, Vector3 endValue, float duration, bool snapping = false) => V3(t, () => t.anchoredPosition3D, v => t.anchoredPosition3D = v, endValue, duration);
		public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
			=> F(t, () => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, endValue, duration);
		public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
			=> F(t, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, endValue, duration);

		// UI
		public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) => F(g, () => g.alpha, a => g.alpha = a, endValue, duration);
		public static Tweener DOFade(this Graphic g, float endValue, float duration) => Alpha(g, () => g.color, c => g.color = c, endValue, duration);
		public static Tweener DOColor(this Graphic g, Color endValue, float duration) => C(g, () => g.color, c => g.color = c, endValue, duration);
		public static Tweener DOFillAmount(this Image i, float endValue, float duration) => F(i, () => i.fillAmount, f => i.fillAmount = f, Math.Clamp(endValue, 0f, 1f), duration);

		// Material, Light, Camera, AudioSource, AudioMixer
		public static Tweener DOFade(this Material m, float endValue, float duration) => Alpha(m, () => m.color, c => m.color = c, endValue, duration);
		public static Tweener DOColor(this Material m, Color endValue, string property, float duration) => C(m, () => m.GetColor(property), c => m.SetColor(property, c), endValue, duration);
		public static Tweener DOFloat(this Material m, float endValue, string property, float duration) => F(m, () => m.GetFloat(property), f => m.SetFloat(property, f), endValue, duration);
		public static Tweener DOColor(this Light l, Color endValue, float duration) => C(l, () => l.color, c => l.color = c, endValue, duration);
		public static Tweener DOIntensity(this Light l, float endValue, float duration) => F(l, () => l.intensity, f => l.intensity = f, endValue, duration);
		public static Tweener DOFieldOfView(this Camera c, float endValue, float duration) => F(c, () => c.fieldOfView, f => c.fieldOfView = f, endValue, duration);
		public static Tweener DOFade(this AudioSource a, float endValue, float duration) => F(a, () => a.volume, v => a.volume = v, Math.Clamp(endValue, 0f, 1f), duration);
		public static Tweener DOSetFloat(this AudioMixer m, string floatName, float endValue, float duration)
			=> F(m, () => m.GetFloat(floatName, out float f) ? f : 0f, f => m.SetFloat(floatName, f), endValue, duration);
	}
}
