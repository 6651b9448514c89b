// Stand-in for Unity's UnityEngine.UI graphics (engine not rebuilt): Graphic, Image, RawImage, Text hold their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return this.transform as RectTransform; } }
		public virtual void SetAllDirty() { }
		public virtual void SetNativeSize() { }
		// Not rendered: a cross-fade lands at once on the target (alpha only or whole color).
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			this.color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, this.color.a);
		}
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			var c = this.color;
			this.color = new Color(c.r, c.g, c.b, alpha);
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		float fill = 1f;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get { return this.overridden ?? this.sprite; } set { this.overridden = value; } }
		Sprite overridden;
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; }
		public float fillAmount { get { return this.fill; } set { this.fill = Mathf.Clamp01(value); } }
		public bool preserveAspect { get; set; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	}

	public class Text : MaskableGraphic
	{
		string value = "";
		public virtual string text { get { return this.value; } set { this.value = value ?? ""; } }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public bool resizeTextForBestFit { get; set; }
		public bool supportRichText { get; set; } = true;
	}
}
