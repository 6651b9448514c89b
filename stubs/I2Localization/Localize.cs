// Stand-in for Inter Illusion's I2.Loc.Localize: puts the translation of its term into the Text or TextMeshPro text on its GameObject.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string mTerm = "";

		public string Term { get { return this.mTerm; } set { this.SetTerm(value); } }

		public void SetTerm(string primary)
		{
			this.mTerm = primary;
			this.OnLocalize(true);
		}

		void OnEnable() { this.OnLocalize(); }

		// A term the source does not hold leaves the text as it is.
		public void OnLocalize(bool Force = false)
		{
			if (!Force && !this.isActiveAndEnabled) return;
			string translation = LocalizationManager.GetTranslation(this.mTerm);
			if (translation == null) return;
			Text text = this.GetComponent<Text>();
			if (text != null) text.text = translation;
			TMP_Text tmp = this.GetComponent<TMP_Text>();
			if (tmp != null) tmp.text = translation;
		}
	}
}
