/*
 * Sends the FlowReactor event BACK whenever this object receives a pointer click, leaving the
 * response to whatever handles that event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIMissionBlackOverlay : MonoBehaviour, IPointerClickHandler {

	public CanvasGroup panel;
	public UIPerksWindow perks;

	public void OnPointerClick(PointerEventData eventData){

		FlowReactorEvents.DoEvent("BACK");

	}


}
