/*
 * Drives the uplink entry of the ring menu. Hover reads the cost from the global UPLINK record,
 * shows info and a card for the currently selected object according to button state, then raises a
 * SubtractResourcesEvent with that cost; leaving hides both and raises it with zeros. Clicking an
 * Active button while the uplink is not ready pays the cost and starts uplink research.
 */
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel.Design;
using Calnolio;

using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;

public class UIUplinkButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

	// variablen
	public RingCardManager ringCardManager;
	public RectTransform ringMenuRect;

	public string ID;
	public string dbSystemID;
	public UIButton button;
	public RingMenu ringMenu;


	// Button credits
	public void OnPointerClick(PointerEventData eventData)
	{
		// play noMoney Sound
		if (button.buttonState == UIButton.ButtonStates.Deactive)
		{
			MasterAudio.PlaySoundAndForget("notenoughmass");
		}
		// A Deactive click only plays the error sound, since this branch needs Active. The cost is
		// truncated toward zero, e.g. 249.9 costs 249.
		if (!UplinkManager.instance.uplinkReady && button.buttonState == UIButton.ButtonStates.Active)
		{

			MasterAudio.PlaySoundAndForget("buttonConfirm01");
			UIManager.Instance.CloseRingMenu();
			int resCost;
			resCost = (int) DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "UPLINK", "_ResearchCosts");

			ResourcesManager.Instance.RemoveCredits(resCost);
			UplinkManager.Instance.StartResearch();
			AudioManager.Instance.PlaySystemVoice("researching");
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
        float credits = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "UPLINK", "_ResearchCosts");

        switch (button.buttonState)
		{
			case UIButton.ButtonStates.Active:
				ringMenu.ShowValueInfo((int)credits, false);
				// The card describes UIManager's selected script through its first dataID, so a
				// selection must exist when hovering.
				ringCardManager.ShowCard(UIManager.Instance.selectedScript.dataID[0], UIManager.Instance.selectedScript.dbSystemID, true, false, true, ringMenuRect);
				break;


			case UIButton.ButtonStates.Locked:
				ringMenu.ShowValueInfo((int)credits, true);
				break;


			case UIButton.ButtonStates.Freezed:
				ringCardManager.ShowCard(UIManager.Instance.selectedScript.dataID[0], UIManager.Instance.selectedScript.dbSystemID, true, false, true, ringMenuRect);
				break;

			case UIButton.ButtonStates.Deactive:
				// Shows the cost when credits fall short, e.g. 100 credits against 150; with
				// enough credits the no-crew info appears instead.
				if (ResourcesManager.Instance.prop.credits < credits)
				{
					ringMenu.ShowValueInfo((int)credits, false);
				}
				else
				{
					ringMenu.ShowDefaultInfoStateNoCrew();
				}
				ringCardManager.ShowCard(UIManager.Instance.selectedScript.dataID[0], UIManager.Instance.selectedScript.dbSystemID, false, false, true, ringMenuRect);
				break;

			default:
				ringMenu.ShowValueInfo((int)credits, false);
				ringCardManager.ShowCard(UIManager.Instance.selectedScript.dataID[0], UIManager.Instance.selectedScript.dbSystemID, false, false, true, ringMenuRect);
				break;
		}
        // Raised after the switch, so every state, including Locked, sends the cost.
        EventManager.instance.Raise(new SubtractResourcesEvent((int)credits, 0, 0, 0));
    }

	public void OnPointerExit(PointerEventData eventData)
	{
		ringMenu.HideInfo();
		ringCardManager.HideCard();
		EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
	}
}
