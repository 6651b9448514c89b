/*
 * Ring-menu button for one tech ID. Hovering shows the research cost and a card whose flags depend
 * on the button state, and raises a SubtractResourcesEvent that previews the cost; leaving the
 * button raises it again with zero. A click on an Active button whose tech is unlocked but not yet
 * researched starts the research, closes the ring menu and deducts the cost.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

public class UITechtreeButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	public RingCardManager ringCardManager;
	public RectTransform ringMenuRect;
	public string ID;
	public string dbSystemID;
	public UIButton button;
	public RingMenu ringMenu;

	public void OnPointerClick(PointerEventData eventData) {
		// A Deactive button only plays the warning sound, because the research branch below
		// requires Active.
		if (button.buttonState == UIButton.ButtonStates.Deactive) {
			MasterAudio.PlaySoundAndForget("notenoughmass");
		}
		if (TechManager2.Instance.isUnlocked(ID) && !TechManager2.Instance.isResearched(ID) && button.buttonState == UIButton.ButtonStates.Active) {
			MasterAudio.PlaySoundAndForget("buttonConfirm01");
			TechManager2.Instance.Unlock(ID, dbSystemID);
			UIManager.Instance.CloseRingMenu();

			// The cost is stored as a float and truncated to an int, so 149.9 becomes 149 credits.
			// It is removed after Unlock.
			int _costs = (int)DBSystemManager.Instance.ReturnFloatValue(dbSystemID, ID, "_ResearchCosts");
			ResourcesManager.Instance.RemoveCredits(_costs);
			AudioManager.Instance.PlaySystemVoice("researching");
		}
	}

	public void OnPointerEnter(PointerEventData eventData) {
		float _costs = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, ID, "_ResearchCosts");
		// Only Locked passes true as ShowValueInfo's second argument, and Freezed shows the card
		// without any value info.
		switch (button.buttonState) {
			case UIButton.ButtonStates.Active:
				ringMenu.ShowValueInfo((int)_costs, false);
				ringCardManager.ShowCard(ID, dbSystemID, true, false, true, button, ringMenuRect);
			break;
			case UIButton.ButtonStates.Locked:
				ringMenu.ShowValueInfo((int)_costs, true);
				ringCardManager.ShowCard(ID, dbSystemID, false, false, true, button, ringMenuRect);
			break;
			case UIButton.ButtonStates.Freezed:
				ringCardManager.ShowCard(ID, dbSystemID, true, false, false, button, ringMenuRect);
			break;
			case UIButton.ButtonStates.Deactive:
				ringMenu.ShowValueInfo((int)_costs, false);
				ringCardManager.ShowCard(ID, dbSystemID, false, false, true, button, ringMenuRect);
			break;
			default:
				ringMenu.ShowValueInfo((int)_costs, false);
				ringCardManager.ShowCard(ID, dbSystemID, false, false, true, button, ringMenuRect);
			break;
		}
		// The cost preview is raised for every state, including Freezed.
		EventManager.instance.Raise(new SubtractResourcesEvent((int)_costs, 0, 0, 0));
	}

	public void OnPointerExit(PointerEventData eventData) {
		ringMenu.HideInfo();
		ringCardManager.HideCard();
		EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
	}
}
