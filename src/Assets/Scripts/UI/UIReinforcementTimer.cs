/*
 * Follows a building with a bar that fills over the level's reinforcement countdown, then flashes
 * and hides itself. The fill's completion starts Complete, and the end of Complete's sequence
 * calls Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIReinforcementTimer : MonoBehaviour {
	public UIFollowHealthbarBuildingMenu uiFollow;
	public Image loadingBar, flashImage;

	public void Activate(string _id, int _level, GameObject _target)
	{
		uiFollow.target = _target.GetComponent<Collider> ().bounds.center;
		uiFollow.targetGO = _target.transform;

		// For example, level 2 reads "_ReinforcementCountdown_2".
		float delay = BuildManager.Instance.landerBuildingInfo.building.GetFloat ("_ReinforcementCountdown_" + _level.ToString());

		loadingBar.fillAmount = 0;
		loadingBar.DOFillAmount (1, delay).SetEase (Ease.Linear).OnComplete(() => {
			Complete();
		});
	}
	void Complete()
	{
		Sequence s = DOTween.Sequence ();
		flashImage.color = Color.white;
		// The fade inserted at time 0 outlasts the 0.3 s scale, so the appended Hide runs after
		// 0.5 s.
		s.Append (flashImage.rectTransform.DOScale (3, 0.3f));
		s.Insert (0, flashImage.DOFade (0, 0.5f));
		s.AppendCallback (() => { 
			Hide();
		});
		s.Play ();
	}
	void Hide()
	{
		gameObject.SetActive (false);
	}
}
