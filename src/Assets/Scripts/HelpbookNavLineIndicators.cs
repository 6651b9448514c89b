using UnityEngine;

// The indicator lines beside the helpbook's navigation: they glide to the height of the chapter last opened (clickedYPos,
// the chapter button's y, set by the helpbook).
public class HelpbookNavLineIndicators : MonoBehaviour
{
	public RectTransform lines;
	public float clickedYPos;
	public float speed = 10f;

	void Update()
	{
		float target = -(230.0f - clickedYPos - 17.0f);
		lines.anchoredPosition = new Vector2(lines.anchoredPosition.x, Mathf.Lerp(lines.anchoredPosition.y, target, Mathf.Clamp01(speed * Time.unscaledDeltaTime)));
	}
}
