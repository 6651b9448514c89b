/*
 * End-of-early-access screen on mission select. Enabling it fills the localized title and body
 * text, hides the menu button and sets the blur to full. Continue reverses this: it shows the
 * levels, hides the window and resets the UI bar to its origin. The Link methods open external
 * pages in the browser.
 */
using Colorful;
using calnelio.FlowReactor;
using I2.Loc;
using MK.Glow.Legacy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDemoWindow : MonoBehaviour {
	public MissionSelectScreen missionSelectScreen;
	public GaussianBlur gaussianBlur;
	public GameObject btnMenu;
	public GameObject levels;
	public TextMeshProUGUI mainText;
	public TextMeshProUGUI titleText;

	public void OnEnable() {
		mainText.text = LocalizationManager.GetTranslation( "Credits/EARLYACCESSENDTEXT", true, 0, true, false, null, null );
		titleText.text = LocalizationManager.GetTranslation( "Global/EARLYACCESSENDTITLE", true, 0, true, false, null, null );
		btnMenu.gameObject.SetActive( false );
		gaussianBlur.Amount = 1.0000f;
	}

	/// <summary>
	/// Hides both the mission panel and the level list.
	/// </summary>
	public void HideLevels() {
		missionSelectScreen.missionPanelGroup.gameObject.SetActive( false );
		levels.gameObject.SetActive( false );
	}

	public void LinkSteamPage() {
		Application.OpenURL( "https://store.example/app/game/" );
	}

	public void LinkDiscord() {
		Application.OpenURL( "https://chat.example/invite" );
	}

	public void LinkSteamCommunity() {
		Application.OpenURL( "https://community.example/app/game/discussions/" );
	}

	public void LinkFacebook() {
		Application.OpenURL( "https://social.example/game" );
	}

	public void LinkTwitter() {
		Application.OpenURL( "https://microblog.example/studio" );
	}

	public void LinkYoutube() {
		Application.OpenURL( "https://video.example/user/studio/videos" );
	}

	public void Continue() {
		gaussianBlur.Amount = 0f;
		btnMenu.gameObject.SetActive( true );
		levels.gameObject.SetActive( true );
		gameObject.SetActive( false );
		missionSelectScreen.uiBar.anchoredPosition = new Vector2( 0.0f, 0.0f );
	}

	/// <summary>
	/// Releasing Escape acts as Continue; because Continue deactivates this object, the check stops
	/// until the window is shown again.
	/// </summary>
	public void LateUpdate() {
		if( Input.GetKeyUp( KeyCode.Escape ) ) {
			Continue();
		}
	}
}
