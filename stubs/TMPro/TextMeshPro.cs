// Stand-in for Unity's TextMesh Pro (TMPro, renderer not rebuilt): the text components keep their text; colour comes from Graphic.
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		string value = "";

		public virtual string text { get { return this.value; } set { this.value = value ?? ""; } }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
