/*
 * Clear button beside a hotkey. Clicking removes hotkey id through OptionsManager and sets the
 * label to the localized, upper-cased Options/NONE text in a fixed colour. Hovering scales xLabel
 * with tweens that ignore time scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;

public class UIBtnMainMenuOptionsRemoveHotkey : MonoBehaviour,IPointerClickHandler,IPointerExitHandler,IPointerEnterHandler {

	public Text xLabel;
	public Text label;

	public string id;

	public void OnPointerClick(PointerEventData _pointerData)
	{
		OptionsManager.Instance.RemoveHotkey (id);
		label.text = LocalizationManager.GetTranslation ("Options/NONE").ToUpper();
		label.color = new Color (0.6666667f, 0.23529412f, 0.19607843f);
	}
	public void OnPointerEnter(PointerEventData data)
	{
		xLabel.rectTransform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.2f).SetUpdate(true);
	}
	public void OnPointerExit(PointerEventData data)
	{
		xLabel.rectTransform.DOScale (new Vector3 (1, 1, 1), 0.2f).SetUpdate(true);
	}
}
