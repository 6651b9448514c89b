/*
 * Shows a base-under-attack alert and hides it 3 seconds after the last call. Every call restarts
 * that countdown, but the open animation only plays when the alert is hidden. The countdown uses
 * scaled Time.time, while the tweens run unscaled.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;
using MovementEffects;

public class UIBaseUnderAttackWindow : MonoBehaviour {
    public RectTransform window;
    public CanvasGroup group;
    float nextCheck;
    bool isVisible;
    private float waitTime = 3.0f;

    public void ShowBaseUnderAttackWindow () {
        nextCheck = Time.time;
        if (!isVisible) {
            isVisible = true;
            // Stops a pending fade without completing it, so its callback cannot deactivate the
            // window that is reopening.
            DOTween.Kill("researchWindowHideTween" + gameObject.GetInstanceID(), false);
            group.alpha = 1.0f;
            window.gameObject.SetActive(true);
            window.sizeDelta = new Vector2(350.0f, 0.0f);

            //SEQUENCE
            Sequence seq = DOTween.Sequence();

            seq.Append(window.DOSizeDelta(new Vector2(350.0f, 80.0f), 0.2f));
            seq.SetUpdate(true);
            seq.Play();
        }
    }

    private void LateUpdate () {
        if (Time.time > nextCheck + waitTime) {
            HideWindow();
        }
    }

    private void HideWindow () {
        if (!isVisible) return;
        isVisible = false;
        group.DOFade(0.0f, 0.2f).OnComplete(() => window.gameObject.SetActive(false)).SetUpdate(true).SetId("researchWindowHideTween" + gameObject.GetInstanceID());
    }
}
