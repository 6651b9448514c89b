/*
 * Fades a tutorial panel and its video in or out over 0.2 seconds with DOTween, and fills the
 * panel text with a localized string chosen by step number. Showing the panel enables input at
 * once. Ending it turns input off immediately while the fade runs.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using I2.Loc;

public class MarsformTutorial : MonoBehaviour {

	public CanvasGroup tutorialGroup;
	public CanvasGroup tutorialVideo;

	public TextMeshProUGUI tutorialText;

	public bool tutorialVisible;

	public int currentTutorialStep = 1;

	public int maxSteps = 7;

	public void ShowTutorial (int _tutorialIndex) {
		tutorialVisible = true;
		tutorialGroup.DOFade(1, 0.2f);
		tutorialGroup.interactable = true;
		tutorialGroup.blocksRaycasts = true;

		tutorialVideo.DOFade(1, 0.2f);

		currentTutorialStep = _tutorialIndex;

		// The step number is appended to the key prefix, so step 3 reads the key ending in
		// "TUTORIALTXT3".
		tutorialText.text = LocalizationManager.GetTranslation("Marsform/TUTORIALTXT" + currentTutorialStep);

	}

	public void EndTutorial()
	{
		tutorialGroup.DOFade(0, 0.2f).OnComplete(() => {
			tutorialGroup.blocksRaycasts = false;
		});
		tutorialGroup.interactable = false;
		
		tutorialGroup.blocksRaycasts = false;

		tutorialVideo.DOFade(0, 0.2f);

		tutorialVisible = false;
	}
}
