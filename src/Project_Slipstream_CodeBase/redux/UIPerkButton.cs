/*
 * Handles the selection of one perk in a list. A click on a button in the Active state forces it
 * active and toggled on and asks each assigned perk screen to untoggle every other button. It then
 * sets the apply button's label, records the choice and plays a confirm sound. The ingame path
 * records the choice through PerksManager; the other path stores it as the profile's perk for the
 * current level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using calnelio.FlowReactor;

public class UIPerkButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler{

	public UIButton button;
	public string ID;
	public MissionPerkScreen perkScreen;
	public UIPerksWindow perkScreenIngame;
	public Text btnApplyText;
	public bool isIngame = false;

	public void OnPointerClick(PointerEventData eventData){

		if (button.buttonState == UIButton.ButtonStates.Active) {

			button.SetActiveForced ();
			button.SetToggle (true);

			if (perkScreen != null) {
				perkScreen.ResetToggles (ID);
			}

			if (perkScreenIngame != null) {
				perkScreenIngame.ResetToggles (ID);
			}

			if (isIngame) {
				// The label reads APPLY only when the clicked perk is neither the activated perk
				// nor the last applied one; clicking the perk already in use shows BACK instead.
				if (PerksManager.Instance.activatedPerk != ID && PerksManager.Instance.lastActivePerk != ID) {
					btnApplyText.text = I2.Loc.LocalizationManager.GetTranslation ("Global/APPLY").ToUpper ();
				} else {
					btnApplyText.text = I2.Loc.LocalizationManager.GetTranslation ("Global/BACK").ToUpper ();
				}
				PerksManager.Instance.ActivatePerkIngame (ID);
			} else {
				// The label is computed against the perk stored before this click, because
				// SetPerkIDToCurrentLevelID below overwrites it.
				string _currentCampaignPerk = ProfileManager.Instance.GetSelectedPerkFromLevelID (LevelName.Instance.levelID);
				Debug.Log (ID + " " + _currentCampaignPerk);
				if (_currentCampaignPerk != ID) {
					btnApplyText.text = I2.Loc.LocalizationManager.GetTranslation ("Global/APPLY").ToUpper ();
				} else {
					btnApplyText.text = I2.Loc.LocalizationManager.GetTranslation ("Global/BACK").ToUpper ();
				}

				ProfileManager.Instance.SetPerkIDToCurrentLevelID (ID);

			}

			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("buttonConfirm01");


		}
	}

	public void OnPointerEnter(PointerEventData eventData){

	}

	public void OnPointerExit(PointerEventData eventData){

	}






}
