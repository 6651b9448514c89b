/*
 * Animates an exit confirmation window in and out with DOTween. Enabling it hides the level select
 * panel, fades the background to 0.9 alpha, scales the window up and only then shows its content.
 * CloseExit runs the same steps in reverse and deactivates the object at the end, and Quit ends
 * the application.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using calnelio.FlowReactor;

public class UIMissionExitWindow : MonoBehaviour {

	public Image blackBg;
	public Image exitWindow;
	public GameObject content;
	public GameObject levelSelectPanel;

	void OnEnable(){

		ShowExit();

	}

	void ShowExit(){
		
		levelSelectPanel.gameObject.SetActive(false);

		DG.Tweening.Sequence _seq = DOTween.Sequence();
		_seq.Append(blackBg.DOFade(0.9f, 0.2f));
		_seq.Append(exitWindow.rectTransform.DOScaleY(1.0f, 0.2f));
		// The steps are appended one after another, so the content appears only after both 0.2 s
		// tweens finish, about 0.4 s after enable.
		_seq.AppendCallback(() => { content.gameObject.SetActive(true); });
		_seq.Play();

	}

	public void CloseExit(){
		levelSelectPanel.gameObject.SetActive(true);

		DG.Tweening.Sequence _seq = DOTween.Sequence();
		_seq.AppendCallback(() => { content.gameObject.SetActive(false); });
		_seq.Append(exitWindow.rectTransform.DOScaleY(0.0f, 0.2f));
		_seq.Append(blackBg.DOFade(0.0f, 0.2f));
		_seq.AppendCallback(() => { this.gameObject.SetActive (false); });
		_seq.Play();

	}

	public void Quit(){
		Application.Quit();
	}

}
