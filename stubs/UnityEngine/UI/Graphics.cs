// Stand-in for Unity's UnityEngine.UI graphics (engine not rebuilt): Graphic, Image, RawImage, Text hold their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Graphics here only hold their values; SetNativeSize does nothing, unlike Unity's Image,
	/// which fits its sprite.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return this.transform as RectTransform; } }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		float fill = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return this.fill; } set { this.fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Text : MaskableGraphic
	{
		string value = "";
		public virtual string text { get { return this.value; } set { this.value = value ?? ""; } }
		public int fontSize { get; set; } = 14;
	}
}
