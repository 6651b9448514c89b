/*
 * Shows an end-of-build notice over the mission select screen. Enabling it fills the title and
 * body from localization, hides the menu button and sets the blur to full. Continue reverses this,
 * deactivates the window and resets the UI bar position, and releasing Escape also calls Continue.
 * HideLevels hides the mission panel group and the levels object, and each Link method opens one
 * fixed external URL.
 */
using UnityEngine;
using calnelio.FlowReactor;
using Colorful;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class UIEarlyAccessWindow : MonoBehaviour {

	public MissionSelectScreen missionSelectScreen;
	public GaussianBlur gaussianBlur;
	public GameObject	btnMenu;
	public GameObject	levels;
	public TextMeshProUGUI mainText;
	public TextMeshProUGUI titleText;


	/// <summary>
	/// Runs on every activation, so the texts are fetched again in whatever language is current
	/// each time the window appears.
	/// </summary>
	public void OnEnable(){
		mainText.text = I2.Loc.LocalizationManager.GetTranslation("Credits/EARLYACCESSENDTEXT");
		titleText.text = I2.Loc.LocalizationManager.GetTranslation("Global/EARLYACCESSENDTITLE");

		btnMenu.gameObject.SetActive (false);
		gaussianBlur.Amount = 1.0f;

	}


	public void HideLevels(){

		missionSelectScreen.missionPanelGroup.gameObject.SetActive (false);
		levels.gameObject.SetActive (false);

	}

	public void LinkSteamPage(){
		Application.OpenURL("https://store.example/app/000000/game/");
	
	}

	public void LinkDiscord(){
		Application.OpenURL("https://chat.example/invite/game");
	
	}

	public void LinkSteamCommunity(){
		Application.OpenURL("https://community.example/app/000000/discussions/");
	
	}

	public void LinkFacebook(){
		Application.OpenURL("https://social.example/gamepage");
	
	}

	public void LinkTwitter(){
		Application.OpenURL("https://microblog.example/studio");
	
	}

	public void LinkYoutube(){
		Application.OpenURL("https://video.example/user/studio/videos");
	
	}

	public void Continue(){

		gaussianBlur.Amount = 0.0f;
		btnMenu.gameObject.SetActive (true);
		levels.gameObject.SetActive (true);
		this.gameObject.SetActive (false);
		missionSelectScreen.uiBar.anchoredPosition = new Vector2(0,0);

	}

	/// <summary>
	/// Because Continue deactivates this object, LateUpdate stops running afterwards and a later
	/// Escape does nothing here.
	/// </summary>
	public void LateUpdate(){
		if (Input.GetKeyUp (KeyCode.Escape)) {

			Continue();


		}
	}


}
