// Stand-in for Unity's UnityEngine.RectTransform (engine not rebuilt): anchors, pivot and size of a UI rectangle; no layout pass.

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f), size = new Vector2(100f, 100f);

		Vector2 ParentSize { get { return this.parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height); } }
		Vector2 AnchorRef
		{
			get
			{
				if (!(this.parent is RectTransform p)) return Vector2.zero;
				Rect r = p.rect;
				return new Vector2(r.x + r.width * Mathf.Lerp(this.min.x, this.max.x, this.piv.x), r.y + r.height * Mathf.Lerp(this.min.y, this.max.y, this.piv.y));
			}
		}
		public Vector2 anchoredPosition
		{
			get { return (Vector2)this.localPosition - this.AnchorRef; }
			set { Vector2 a = this.AnchorRef; this.localPosition = new Vector3(a.x + value.x, a.y + value.y, this.localPosition.z); }
		}
		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = this.anchoredPosition; return new Vector3(a.x, a.y, this.localPosition.z); }
			set { this.anchoredPosition = value; this.localPosition = new Vector3(this.localPosition.x, this.localPosition.y, value.z); }
		}
		Vector2 Keep(Vector2 v, ref Vector2 field) { Vector2 a = this.anchoredPosition; field = v; this.anchoredPosition = a; return v; }
		public Vector2 anchorMin { get { return this.min; } set { this.Keep(value, ref this.min); } }
		public Vector2 anchorMax { get { return this.max; } set { this.Keep(value, ref this.max); } }
		public Vector2 pivot { get { return this.piv; } set { this.Keep(value, ref this.piv); } }
		public Vector2 sizeDelta { get { return this.size; } set { this.size = value; } }
		public Rect rect
		{
			get
			{
				Vector2 ps = this.ParentSize;
				float w = this.size.x + (this.max.x - this.min.x) * ps.x, h = this.size.y + (this.max.y - this.min.y) * ps.y;
				return new Rect(-this.piv.x * w, -this.piv.y * h, w, h);
			}
		}
		public Vector2 offsetMin
		{
			get { Vector2 a = this.anchoredPosition; return new Vector2(a.x - this.size.x * this.piv.x, a.y - this.size.y * this.piv.y); }
			set
			{
				Vector2 o = value - this.offsetMin;
				this.size -= o;
				this.anchoredPosition += new Vector2(o.x * (1f - this.piv.x), o.y * (1f - this.piv.y));
			}
		}
		public Vector2 offsetMax
		{
			get { Vector2 a = this.anchoredPosition; return new Vector2(a.x + this.size.x * (1f - this.piv.x), a.y + this.size.y * (1f - this.piv.y)); }
			set
			{
				Vector2 o = value - this.offsetMax;
				this.size += o;
				this.anchoredPosition += new Vector2(o.x * this.piv.x, o.y * this.piv.y);
			}
		}
	}
}
