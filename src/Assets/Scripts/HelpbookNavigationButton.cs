using UnityEngine;
using UnityEngine.EventSystems;

// A chapter button of the helpbook's navigation: clicking it selects it and clears the other chapter buttons beside it
// (the helpbook also selects the chapter it opens).
public class HelpbookNavigationButton : MonoBehaviour, IPointerClickHandler
{
	public bool isSelected;

	public void OnPointerClick(PointerEventData _data)
	{
		foreach (HelpbookNavigationButton button in transform.parent.GetComponentsInChildren<HelpbookNavigationButton>())
		{
			button.isSelected = button == this;
		}
	}
}
