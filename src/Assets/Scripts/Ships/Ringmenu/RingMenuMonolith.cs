/*
 * Animates a ring menu that follows the monolith. OpenRing points the follower at the target and
 * grows the rect to 240×240 over 0.2 s; CloseRing shrinks it to 50×50 and deactivates the object
 * when that tween finishes. Both tweens run on unscaled time, so they also play while the game is
 * paused. isOpen changes at once, before the animation ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RingMenuMonolith : MonoBehaviour
{
    public RectTransform ringMenuRect;
    public UIFollowWorldObject followObject;
    private Transform target;
    public bool isOpen = false;
    public Monolith monolith;

    public void OpenRing(Transform _target)
    {
        if (monolith == null)
        {
            // Found by object name on the first opening and cached in the field.
            monolith = GameObject.Find("Monolith").GetComponent<Monolith>();
        }
        target = _target;
        followObject.target = _target.transform.position;
        followObject.targetGO = _target;

        Sequence tween = DOTween.Sequence();
        tween.Append(ringMenuRect.DOSizeDelta(new Vector2(240,240), 0.2f));
        tween.SetUpdate(true);
        tween.SetEase(Ease.InSine);
        tween.SetId("ringMenuMonolithTweenOpen");
        tween.Play();
        isOpen = true;
    }

    public void CloseRing()
    {
        Sequence tween = DOTween.Sequence();
        tween.Append(ringMenuRect.DOSizeDelta(new Vector2(50, 50), 0.2f));
        tween.SetUpdate(true);
        tween.SetEase(Ease.OutSine);
        tween.SetId("ringMenuMonolithTweenClose");
        tween.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        tween.Play();
        isOpen = false;
    }
}
