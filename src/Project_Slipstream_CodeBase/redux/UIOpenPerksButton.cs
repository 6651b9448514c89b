/*
 * Raises the FlowReactor event PERKS on every pointer click on this object, whichever mouse button
 * caused it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using calnelio.FlowReactor;

public class UIOpenPerksButton : MonoBehaviour, IPointerClickHandler{

	public UIPerksWindow perks;

	public void OnPointerClick(PointerEventData eventData){

		FlowReactorEvents.DoEvent("PERKS");
	}


}
