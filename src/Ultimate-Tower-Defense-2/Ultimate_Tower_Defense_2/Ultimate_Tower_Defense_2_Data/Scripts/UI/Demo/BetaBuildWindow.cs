/*
 * Shows a localized beta-build notice on start; Close hides its canvas group and stops it from
 * taking input.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class BetaBuildWindow : MonoBehaviour {

    public CanvasGroup cg;
    public TextMeshProUGUI text;

	// Use this for initialization
	void Start () {
        text.text = LocalizationManager.GetTranslation("Global/BETABUILDINFO");
    }
	
	public void Close()
    {
        cg.alpha = 0;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }

}
