/*
 * Shows an achievement popup and keeps AchievementManager marked busy until it has fully gone. A
 * DOTween sequence grows the window, scales the ring, reveals the icon and title at 0.2 s, and
 * shrinks the icon from 2 to 1. On completion a coroutine waits timeToWait and then fades the
 * group out. Only the end of that fade clears the busy flag. Both tweens run on unscaled time, so
 * they also play while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;
using MovementEffects;
using DarkTonic.MasterAudio;

public class UIAchievementWindow : MonoBehaviour {
    public float timeToWait;
    public RectTransform window;
    public CanvasGroup group;
    public GameObject gradientFX;
    public RectTransform achievement;
    public Image ringFX;
    public RawImage icon;
    public Text txtTitle;
    public Text txtDesc;

    public void ShowAchievementUnlockedWindow (string _id, Texture2D _icon) {
        //IS BUSY
        AchievementManager.Instance.IsBusy = true;

        //KILL HIDE WINDOW TWEEN
        DOTween.Kill("researchWindowHideTween" + gameObject.GetInstanceID(), false);

        //ACTIVATE
        group.alpha = 1.0f;
        window.sizeDelta = new Vector2(350.0f, 0.0f);
        achievement.sizeDelta = new Vector2(350.0f, 0.0f);
        icon.gameObject.SetActive(false);
        txtTitle.gameObject.SetActive(false);

        //RESET VALUES
        ringFX.rectTransform.localScale = Vector3.zero;
        icon.rectTransform.localScale = new Vector3(2.0f, 2.0f, 2.0f);

        icon.texture = _icon;
        // The title key is built as "Achievements/" + id + "_TITLE" and shown in upper case.
        txtTitle.text = LocalizationManager.GetTranslation("Achievements/" + _id + "_TITLE").ToUpper();

        window.gameObject.SetActive(true);

        //SEQUENCE
        Sequence seq = DOTween.Sequence();

        seq.Append(window.DOSizeDelta(new Vector2(350.0f, 80.0f), 0.2f));
        seq.Insert(0.0f, achievement.DOSizeDelta(new Vector2(350.0f, 130.0f), 0.2f));
        // Appended after the 0.2 s grow, so the ring scales from 0.2 s to 2.2 s, and the sequence
        // lasts 2.2 s.
        seq.Append(ringFX.rectTransform.DOScale(new Vector3(2.0f, 2.0f, 2.0f), 2.0f));
        seq.InsertCallback(0.2f, delegate () {
            icon.gameObject.SetActive(true);
        });
        seq.InsertCallback(0.2f, delegate () {
            txtTitle.gameObject.SetActive(true);
        });
        seq.Insert(0.3f, icon.rectTransform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 1.0f)).SetEase(Ease.OutSine);
        seq.SetUpdate(true);
        seq.OnComplete(() => HideWindow());
        seq.Play();

        MasterAudio.PlaySoundAndForget("guiHit02");
    }

    private void HideWindow () {
        Timing.RunCoroutine(Wait());
    }

    IEnumerator<float> Wait () {
        yield return Timing.WaitForSeconds(timeToWait);
        // The id here is the one that the kill at the start of the show method looks for.
        group.DOFade(0.0f, 0.2f).OnComplete(() => DeactivateWindow()).SetUpdate(true).SetId("researchWindowHideTween" + gameObject.GetInstanceID());
    }

    private void DeactivateWindow () {
        AchievementManager.Instance.IsBusy = false;
    }
}
