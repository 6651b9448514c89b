/*
 * A ring-menu button that starts crew selection for the selected building and shows crew info on
 * hover.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Commands;
using BuildingFunctionality;

public class UIRingCrewButtonRequest : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	public RingMenu ringMenu;

	public void OnPointerClick (PointerEventData eventData)
	{
		//setup the HUD for crew selection
		if (!UIManager.Instance.selectedScript.crewIncoming) {
			// The click is ignored while crew is already incoming; any pointer button triggers it,
			// and the ring closes before the HUD switches.
			UIManager.Instance.CloseRingMenu ();
			EventManager.instance.Raise (new SetHUDRequiredCrew ());
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		ringMenu.ShowCrewInfo (true, true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ringMenu.HideInfo ();
	}
}
