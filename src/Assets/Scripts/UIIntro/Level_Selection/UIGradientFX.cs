using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// A shine over a difficulty badge: FX sweeps the gradient image across the badge once, fading in and out.
public class UIGradientFX : MonoBehaviour
{
	public Image gradient;
	public float sweepWidth = 100f;
	public float duration = 0.6f;

	public void FX()
	{
		gradient.DOKill();
		gradient.rectTransform.DOKill();
		gradient.color = new Color(gradient.color.r, gradient.color.g, gradient.color.b, 0);
		gradient.rectTransform.anchoredPosition = new Vector2(-sweepWidth, gradient.rectTransform.anchoredPosition.y);
		gradient.rectTransform.DOAnchorPosX(sweepWidth, duration).SetEase(Ease.Linear);
		gradient.DOFade(1, duration / 2).SetLoops(2, LoopType.Yoyo);
	}
}
