/*
 * A ring-menu button that activates the infirmary on the ring menu's building and, on hover, shows
 * infirmary info and a card whose flags depend on the button state.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Commands;
using BuildingFunctionality;
using Lander;

public class UIRingInfirmaryBtn : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	public RingMenu ringMenu;
	public UIButton button;
	public RingCardManager ringCardManager;
	public RectTransform ringMenuRect;

	public void Click()
	{
		OnPointerClick (null);
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if ((eventData != null) && (eventData.button != PointerEventData.InputButton.Left))
		{
			return;
		}

		// Only the Normal state acts; Locked returns early, and Deactive or Freezed clicks do
		// nothing.
		if (button.buttonState == UIButton.ButtonStates.Locked) {
			return;
		}

		if (button.buttonState == UIButton.ButtonStates.Normal) {
			ringMenu.building.ActivateInfirmary ();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Locked shows the info only. Normal and Freezed show the card with its first flag true,
		// and Deactive with it false. Freezed uses ShowOnlyOnce instead of the infirmary info.
		if (button.buttonState == UIButton.ButtonStates.Locked) {
			ringMenu.ShowInfirmaryInfo (true);
		} else if (button.buttonState == UIButton.ButtonStates.Normal) {
			ringMenu.ShowInfirmaryInfo (false);
			ringCardManager.ShowCard ("INFIRMARY", "DBGlobal", true, false, ringMenuRect);
		} else if (button.buttonState == UIButton.ButtonStates.Deactive) {
			ringMenu.ShowInfirmaryInfo (false);
			ringCardManager.ShowCard ("INFIRMARY", "DBGlobal", false, false, ringMenuRect);
		} else if (button.buttonState == UIButton.ButtonStates.Freezed) {
			ringMenu.ShowOnlyOnce ();
			ringCardManager.ShowCard ("INFIRMARY", "DBGlobal", true, false, ringMenuRect);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ringMenu.HideInfo ();
		ringCardManager.HideCard ();
		// Clears any cost preview, even though hovering this button never raises one.
		EventManager.instance.Raise (new SubtractResourcesEvent (0, 0, 0, 0));
	}
}
