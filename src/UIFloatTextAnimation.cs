/*
 * Floats a pooled text label up from a world object and returns it to the "UI" pool. Animate
 * anchors the label at the target's viewport position and resets the gradient image. It then runs
 * a sequence that raises the text to posY, widens and fades the gradient, waits for delay and
 * calls Done. LateUpdate keeps the anchor on the target while the tween moves the label relative
 * to it.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class UIFloatTextAnimation : MonoBehaviour {
    public Text textComponent;
    public RectTransform textRectTransform;
    public RectTransform parentRectTransform;
    public Image imgGradient;

    public Vector2 offset;
    private Vector2 pos;
    private GameObject target;

    public float posY = 10;
    public float delay = 1;
    public float speed = 0.5f;

    public void Animate(string _text, GameObject _target) {
        textComponent.text = _text;
        target = _target;

        pos = Camera.main.WorldToViewportPoint(_target.transform.position);
        textRectTransform.anchorMax = pos;
        textRectTransform.anchorMin = pos;
        textRectTransform.anchoredPosition = offset;
        

        // Pooled instances keep the previous run's faded, widened gradient, so it is reset to 1 by
        // 6 and opaque before animating.
        imgGradient.rectTransform.sizeDelta = new Vector2(1,6);
        imgGradient.color = Color.white;

        // With the defaults, the move and the widening end at 0.5 s and the fade runs from 0.1 s
        // to 0.6 s. The interval therefore starts at 0.6 s, and Done fires at about 1.6 s.
        Sequence mySequence = DOTween.Sequence();
        Vector2 targetPos = new Vector2(0, posY);
        mySequence.Append(textRectTransform.DOAnchorPos(targetPos, speed));
        mySequence.Insert(0, imgGradient.rectTransform.DOSizeDelta(new Vector2(posY, 6), speed));
        mySequence.Insert(0.1f, imgGradient.DOFade(0, speed));
        mySequence.AppendInterval(delay);
        mySequence.AppendCallback(Done);
        mySequence.Play();
    }

    private void Done() {
        try {
            textRectTransform.anchoredPosition = new Vector2(0, 0);
            // Any exception from the despawn is swallowed, so a failed despawn leaves the object
            // in the scene silently.
            PoolManager.Pools["UI"].Despawn(transform);
        } catch {

        }
    }

    private void LateUpdate() {
        if (target == null) return;
        pos = Camera.main.WorldToViewportPoint(target.transform.position);
        textRectTransform.anchorMax = pos;
        textRectTransform.anchorMin = pos;
    }
}
