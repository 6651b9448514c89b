/*
 * Handles a superweapon entry of the ring menu. Hovering raises a SubtractResourcesEvent carrying
 * the research cost, fills the menu's info area and shows a card whose flags depend on the button
 * state; leaving clears all three and raises the event with zeros. Clicking an Active,
 * unresearched entry unlocks it through SuperweaponManager for the selected script, closes the
 * menu and removes its cost from credits.
 */
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel.Design;
using Calnolio;
using UnityEngine.EventSystems;
using PathologicalGames;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using DarkTonic.MasterAudio;


public class UITechtreeSuperweaponButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	// variablen
	public RingCardManager ringCardManager;
	public RectTransform ringMenuRect;

	public RingMenuSuperweapon.SuperweaponButton buttonID;
	public string ID;
	public string dbSystemID;
	public UIButton button;
	public RingMenuSuperweapon ringMenu;


	// Button Click
	public void OnPointerClick(PointerEventData eventData)
	{
		// play noMoney Sound
		if (button.buttonState == UIButton.ButtonStates.Deactive)
		{
			// A Deactive button whose ID is already in the research queue stays silent; any other
			// Deactive click plays the sound. A Deactive click never reaches the unlock branch,
			// which needs Active.
			bool soundFlag = true;
			for (int i = 0; i < SuperweaponManager.Instance.researchQueue.Count; i++)
			{
				if (SuperweaponManager.Instance.researchQueue[i].researchID == ID)
				{
					soundFlag = false;
				}
			}
			if (soundFlag)
			{
				MasterAudio.PlaySoundAndForget("notenoughmass");
			}
		}
		if (!SuperweaponManager.Instance.isResearched(ID) && button.buttonState == UIButton.ButtonStates.Active)
		{
			MasterAudio.PlaySoundAndForget("buttonConfirm01");
			SuperweaponManager.Instance.Unlock(ID, UIManager.Instance.selectedScript);

			UIManager.Instance.CloseRingMenu();
			// -1 means no perk value. Only ATOMBOMB reads the NUKE perk, and any value above -1,
			// even 0, makes it free; every other ID keeps -1 and pays _ResearchCosts from the
			// database, truncated to int.
			float particleLimit = -1f;
			int resCost = 0;
			if (ID == "ATOMBOMB")
			{
				particleLimit = PerksManager.Instance.GetValue("NUKE", string.Empty);
			}
			if (particleLimit > -1f)
			{
				resCost = 0;
			}
			else
			{
				resCost = (int)DBSystemManager.Instance.ReturnFloatValue(dbSystemID, ID, "_ResearchCosts");
			}
			ResourcesManager.Instance.RemoveCredits(resCost);

			AudioManager.Instance.PlaySystemVoice("producing");
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		ringMenu.currentButtonHover = buttonID;

		// Floored here but truncated on click; for non-negative costs both agree, e.g. 149.7
		// becomes 149.
		int credits = Mathf.FloorToInt(DBSystemManager.Instance.ReturnFloatValue(dbSystemID, ID, "_ResearchCosts"));
		EventManager.instance.Raise(new SubtractResourcesEvent(credits, 0, 0, 0));

		switch (button.buttonState)
		{
			case UIButton.ButtonStates.Active:
				ringMenu.ShowValueInfo(credits, false);
				ringCardManager.ShowCard(ID, dbSystemID, true, false, true, button, ringMenuRect);
				break;

			case UIButton.ButtonStates.Locked:
				ringMenu.ShowValueInfo(credits, true);
				ringCardManager.ShowCard(ID, dbSystemID, false, false, true, button, ringMenuRect);
				break;

			// Unresearched entries show their position in the research queue; researched ones hide
			// the info area.
			case UIButton.ButtonStates.Freezed:
				if (!SuperweaponManager.Instance.isResearched(ID))
				{
					ringMenu.ShowDefaultInProduction(SuperweaponManager.Instance.GetResearchQueueIndex(ID));
				}
				else
				{
					ringMenu.HideInfo();
				}



				ringCardManager.ShowCard(ID, dbSystemID, true, false, false, button, ringMenuRect);
				break;

			default:
				ringMenu.ShowValueInfo(credits, false);
				ringCardManager.ShowCard(ID, dbSystemID, false, false, true, button, ringMenuRect);
				break;
		}

	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ringMenu.currentButtonHover = RingMenuSuperweapon.SuperweaponButton.none;
		ringMenu.HideInfo();
		ringCardManager.HideCard();
		EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
	}

}
