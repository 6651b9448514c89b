/*
 * Runs one reinforcement tier button in the lander ring menu. Hovering previews the tier's cost
 * and income through a SubtractResourcesEvent and shows the info text and card that match the
 * button state. Clicking an active button requests the reinforcement and pays for it. Enter and
 * exit also set and clear the hover flag for tiers 0 to 2 on RingMenuLander.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonReinforcement : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler
{
	public RingCardManager ringCardManager;

	public RectTransform ringMenuRect;

	public RingMenuLander ringMenuLander;

	public RingMenu ringMenu;

	public UIButton button;

	/// <summary>
	/// Zero-based tier; stat keys use level + 1, so level 0 reads _ReinforcementCosts_1 and
	/// _ReinforcementIncome_1.
	/// </summary>
	public int level;

	public void OnPointerClick(PointerEventData eventData)
	{
		// Only the warning sound plays here; the active check below runs for any mouse button.
		if (eventData.button == PointerEventData.InputButton.Left && button.buttonState == UIButton.ButtonStates.Deactive && !UIManager.Instance.reinforcementActive)
		{
			MasterAudio.PlaySoundAndForget("notenoughmass");
		}
		if (button.buttonState == UIButton.ButtonStates.Active)
		{
			UIManager.Instance.CallForReinforcement(level);
			// The int cast truncates the float cost, so 149.7 charges 149, and the charge comes
			// after the request.
			int num = (int)UIManager.Instance.selectedScript.GetFloat("_ReinforcementCosts_" + (level + 1));
			ResourcesManager.Instance.RemoveCredits(num);
			button.SetDeactive();
			MasterAudio.PlaySoundAndForget("reinforcementsrequested");
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		int num = (int)UIManager.Instance.selectedScript.GetFloat("_ReinforcementCosts_" + (level + 1));
		int num2 = (int)UIManager.Instance.selectedScript.GetFloat("_ReinforcementIncome_" + (level + 1));
		// Passes the cost first and the income last for the preview; OnPointerExit raises all
		// zeros to clear it.
		EventManager.instance.Raise(new SubtractResourcesEvent(num, 0, 0, num2));
		if (button.buttonState == UIButton.ButtonStates.Locked)
		{
			ringMenu.ShowCrewRequestValueInfo(num, true);
		}
		else if (button.buttonState == UIButton.ButtonStates.Deactive)
		{
			ringMenu.ShowCrewRequestValueInfo(num);
			ringCardManager.ShowCard("LANDER", "DBGlobal", false, false, true, button, ringMenuRect, level);
		}
		else
		{
			if (UIManager.Instance.reinforcementActive)
			{
				ringMenu.ShowDefaultReinforcementIncoming(level);
			}
			else
			{
				ringMenu.ShowCrewRequestValueInfo(num);
			}
			ringCardManager.ShowCard("LANDER", "DBGlobal", true, false, ringMenuRect, level);
		}
		// A level outside 0 to 2 sets no flag.
		switch (level)
		{
		case 0:
			ringMenuLander.isOverButtonCrew1 = true;
			break;
		case 1:
			ringMenuLander.isOverButtonCrew2 = true;
			break;
		case 2:
			ringMenuLander.isOverButtonCrew3 = true;
			break;
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ringMenu.HideInfo();
		ringCardManager.HideCard();
		EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
		switch (level)
		{
		case 0:
			ringMenuLander.isOverButtonCrew1 = false;
			break;
		case 1:
			ringMenuLander.isOverButtonCrew2 = false;
			break;
		case 2:
			ringMenuLander.isOverButtonCrew3 = false;
			break;
		}
	}
}
