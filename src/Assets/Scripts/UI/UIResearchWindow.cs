/*
 * Pops up a banner when research finishes, an uplink unlocks or a superweapon is ready, then fades
 * it out and reports back. ShowResearchCompleteWindow picks the icon and localized text, grows the
 * window from height 0 to 80 over 0.2 s on unscaled time, and stores the callback. When the growth
 * ends, HideWindow starts Wait, which shows gradientFX, waits timeToWait, starts the fade and
 * calls the callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;

public class UIResearchWindow : MonoBehaviour {

	public float timeToWait;
	public RectTransform window;
	public CanvasGroup group;
	public GameObject gradientFX;
	public Text txt;
	public Image icon;
	public Sprite techSprite;
	public Sprite superweaponSprite;
	public Sprite uplinkSprite;
	System.Action callback;

	public void ShowResearchCompleteWindow(Action _callback, bool _isUplink)
	{
		// Cancels a fade still running from an earlier popup, whose completion would otherwise
		// deactivate the window just shown.
		DOTween.Kill ("researchWindowHideTween" + gameObject.GetInstanceID());
		group.alpha = 1;
		window.gameObject.SetActive (true);
		if (gradientFX != null) {
			gradientFX.SetActive(false);
		}
		window.sizeDelta = new Vector2 (350, 0);
		if (_isUplink) {
			icon.sprite = uplinkSprite;
			txt.text = I2.Loc.LocalizationManager.GetTranslation ("Global/" + "UNLOCKED", true, 0, true, false, null, null);
		} else if (!_isUplink && techSprite != null) {
			icon.sprite = techSprite;
			txt.text = I2.Loc.LocalizationManager.GetTranslation ("Global/" + "RESEARCHCOMPLETE", true, 0, true, false, null, null);
		} else if (superweaponSprite != null) {
			icon.sprite = superweaponSprite;
			txt.text = I2.Loc.LocalizationManager.GetTranslation ("Global/" + "SUPERWEAPONREADY", true, 0, true, false, null, null);
		}

		Sequence s = DOTween.Sequence ();
		s.Append (window.DOSizeDelta (new Vector2(350, 80), 0.2f, false));
		s.SetUpdate (true);
		s.OnComplete (() => {
			HideWindow();	
		});
		s.Play ();
		callback = _callback;
	}
	void HideWindow()
	{
		Timing.RunCoroutine (Wait ());
	}
	IEnumerator<float> Wait()
	{
		if (gradientFX != null) {
			gradientFX.SetActive(true);
		}
		yield return Timing.WaitForSeconds (timeToWait);
		group.DOFade (0, 0.2f).OnComplete(() => {
			DeactivateWindow();
		}).SetUpdate(true).SetId("researchWindowHideTween" + gameObject.GetInstanceID());
		// The callback runs as soon as the fade starts, not when it finishes.
		if (callback != null) {
			callback.Invoke ();
		}
	}
	void DeactivateWindow()
	{
		window.gameObject.SetActive (false);
	}
}
