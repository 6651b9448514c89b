/*
 * Animates an info panel that opens and closes at one of four screen edges. ShowInfo starts a
 * coroutine that cancels any running close animation, orients the frame, pivot and position for
 * the chosen edge, then grows the frame first in width and then in height. Close cancels the
 * opening animation and shrinks the frame in the reverse order. The two string ids let each
 * animation kill the other, and SetUpdate(true) keeps both running regardless of Time.timeScale.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpawnIndicatorTextRect : MonoBehaviour {

	public RectTransform textRect;
	public RectTransform gfxRectFrame;
	public RectTransform gfxBG;
	public Text infoText;
	public float paddingHorizontal;
	public float paddingVertical;

	public Vector3 positionLeft;
	public Vector3 positionRight;
	public Vector3 positionUp;
	public Vector3 positionDown;

	public enum screenPos {
		left,
		right,
		up,
		down
	}
	public screenPos screenPosition;

    public void ShowInfo(int _spawnerIndex, screenPos _pos) {
		StartCoroutine(ShowInfoIE(_spawnerIndex, _pos));
    }

	private IEnumerator ShowInfoIE(int _spawnerIndex, screenPos _pos) {
		// Killing without completing leaves the frame at whatever size the close tween reached, so
		// the opening tweens start from there.
		DOTween.Kill("showSpawnerInformationCloseTween", false);
		WaveManager _waveManager = WaveManager.Instance;
		string _txt = string.Empty;

		infoText.text = string.Empty;
		Sequence _seq = DOTween.Sequence();
		Vector2 _endSize = new Vector2(0,0);

		// Left and right rotate the frame 90 degrees, so the paddings swap axes: with
		// paddingHorizontal 20 and paddingVertical 10, left gives an end size of (70, 80) while up
		// gives (80, 70).
		switch (_pos) {
			case screenPos.left:
				gfxRectFrame.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
				textRect.pivot = new Vector2(0f, 0.5f);
				_endSize = new Vector2(60+paddingVertical, 60+paddingHorizontal);
				textRect.anchoredPosition = positionLeft;
				break;
			case screenPos.right:
				gfxRectFrame.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
				textRect.pivot = new Vector2(1f, 0.5f);
				_endSize = new Vector2(60 + paddingVertical, 60 + paddingHorizontal);
				textRect.anchoredPosition = positionRight;
				break;
			case screenPos.up:
				gfxRectFrame.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
				textRect.pivot = new Vector2(0.5f, 1f);
				_endSize = new Vector2(60 + paddingHorizontal, 60 + paddingVertical);
				textRect.anchoredPosition = positionUp;
				break;
			case screenPos.down:
				gfxRectFrame.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
				textRect.pivot = new Vector2(0.5f, 0f);
				_endSize = new Vector2(60 + paddingHorizontal, 60 + paddingVertical);
				textRect.anchoredPosition = positionDown;
				break;
		}
		// The background is set at once, not tweened, 20 narrower and 40 shorter than the frame's
		// final size, e.g. (50, 40) for (70, 80).
		gfxBG.sizeDelta = new Vector2(_endSize.x - 20, _endSize.y - 40);
		_seq.Append(gfxRectFrame.DOSizeDelta(new Vector2(_endSize.x, 0), 0.1f));
		_seq.Append(gfxRectFrame.DOSizeDelta(new Vector2(_endSize.x, _endSize.y), 0.1f));
		_seq.OnComplete(() => { ActivateDone(_txt); });
		_seq.SetId("showSpawnerInformationTween");
		_seq.SetUpdate(true);
		_seq.Play();
		yield return null;
	}

	private void ActivateDone(string _txt) {
		infoText.text = _txt;
	}

    public void Close() {
		DOTween.Kill("showSpawnerInformationTween", false);
		infoText.text = string.Empty;
		Sequence _seq = DOTween.Sequence();
		// Height drops to zero at the current width first, then width, mirroring the opening
		// sequence.
		_seq.Append(gfxRectFrame.DOSizeDelta(new Vector2(gfxRectFrame.sizeDelta.x, 0), 0.2f));
		_seq.Append(gfxRectFrame.DOSizeDelta(new Vector2(0, 0), 0.2f));
		_seq.SetUpdate(true);
		_seq.SetId("showSpawnerInformationCloseTween");
		_seq.Play();
    }
}
