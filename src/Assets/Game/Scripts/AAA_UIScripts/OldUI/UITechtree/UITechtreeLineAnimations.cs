/*
 * Animates the lines and icons that link tech-tree entries with DOTween sequences. Activate draws
 * each gfxLines entry in (first line fills, icon fades in, second line fills) and Deactivate fades
 * them back, each first killing the opposite animation's tweens so a quick hover in and out stops
 * the earlier one midway. Once researched is set, both calls return early and the lines stay fully
 * drawn.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class UITechtreeLineAnimations : MonoBehaviour
{
	// gobal variablen
	private int id;
	public bool isResearched
	{

		get
		{
			return researched;
		}
		// Only true is acted on: it paints every entry opaque and fully filled, then sets the
		// flag; assigning false changes nothing, so the state cannot be cleared here.
		set
		{
			if (value)
			{
				if (linesAnims.Count > 0)
				{
					for (int i = 0; i < linesAnims.Count; i++)
					{
						linesAnims[i].line1.color = new Color(1f, 1f, 1f, 1f);
						linesAnims[i].line2.color = new Color(1f, 1f, 1f, 1f);
						linesAnims[i].icon.color = new Color(1f, 1f, 1f, 1f);
						linesAnims[i].line1.fillAmount = 1f;
						linesAnims[i].line2.fillAmount = 1f;
						linesAnims[i].icon.fillAmount = 1f;
					}
				}
				researched = value;
			}
		}

	}
	private bool researched;
	[System.Serializable]
	public class gfxLines
	{
		public Image line1;
		public Image line2;
		public Image icon;
	}
	public List<gfxLines> linesAnims = new List<gfxLines>();


	void Awake()
	{
		// The instance ID prefixes each tween ID; id + i is integer addition before string
		// concatenation, so id 4200 and entry 3 give "4203lineAnimTweenActivate".
		id = GetInstanceID();
	}


	public void Activate()
	{
		if (researched) return;

		for (int i = 0; i < linesAnims.Count; i++)
		{
			DOTween.Kill(id + i + "lineAnimTweenDeactivate");
		}

		for (int i = 0; i < linesAnims.Count; i++)
		{
			linesAnims[i].line1.color = new Color(1f, 1f, 1f, 1f);
			linesAnims[i].line2.color = new Color(1f, 1f, 1f, 1f);
			linesAnims[i].line1.fillAmount = 0f;
			linesAnims[i].line2.fillAmount = 0f;
			Sequence mySequence = DOTween.Sequence();
			mySequence.Append(linesAnims[i].line1.DOFillAmount(1f, 0.05f));
			mySequence.Append(linesAnims[i].icon.DOFade(1f, 0.05f));
			mySequence.Append(linesAnims[i].line2.DOFillAmount(1f, 0.10f));
			mySequence.SetEase(Ease.Linear);
			// SetUpdate(true) runs the sequence on unscaled time, so it still plays while the game
			// is paused or slowed; its length is 0.05 + 0.05 + 0.10 = 0.2 seconds.
			mySequence.SetId(id + i + "lineAnimTweenActivate").SetUpdate(true);
			mySequence.Play();

		}
	}


	public void Deactivate()
	{
		if (researched) return;

		for (int i = 0; i < linesAnims.Count; i++)
		{
			DOTween.Kill(id + i + "lineAnimTweenActivate");
		}


		for (int i = 0; i < linesAnims.Count; i++)
		{
			Sequence mySequence = DOTween.Sequence();
			mySequence.Append(linesAnims[i].line2.DOFade(0f, 0.05f));
			mySequence.Append(linesAnims[i].icon.DOFade(0.5f, 0.05f));
			mySequence.Append(linesAnims[i].line1.DOFade(0f, 0.10f));
			mySequence.SetEase(Ease.Linear);
			mySequence.SetId(id + i + "lineAnimTweenDeactivate").SetUpdate(true);
			mySequence.Play();
		}

	}


}
