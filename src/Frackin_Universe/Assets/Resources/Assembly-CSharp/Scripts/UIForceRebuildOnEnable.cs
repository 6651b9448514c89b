/*
 * On each enable, applies contentFitter's horizontal sizing, then rebuilds rect's layout
 * immediately while the fitter is briefly disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIForceRebuildOnEnable : MonoBehaviour
{
	public RectTransform rect;

	public ContentSizeFitter contentFitter;

	private void OnEnable()
	{
		contentFitter.enabled = false;
		contentFitter.SetLayoutHorizontal();
		LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
		contentFitter.enabled = true;
	}
}
