// Job 30: the Steam ownership check and its notice over the main menu (01_main), through SteamManager and SteamNotificationWindow on the
// Steam stand-in (no client: not owned).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SteamTests
{
	const string ValidKey = "valnenex.MarZRising.isValid";

	public SteamTests()
	{
		string dir = Path.Combine(Path.GetTempPath(), "mars-tests-steam");
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", dir);
		Directory.CreateDirectory(dir);
		// Deleted so no stored validity from an earlier run is read.
		File.Delete(Path.Combine(dir, "PlayerPrefs.txt"));
		Engine.Reset();
		Scenes.Register();
	}

	// From the preload scene to the main menu, where the notice's Start runs the check.
	static SteamNotificationWindow Menu()
	{
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		return UnityEngine.Object.FindObjectOfType<SteamNotificationWindow>();
	}

	[Fact]
	public void NotOwnedTheMenuShowsTheNoticeOverItThatBlocksItsClicksAndQuitsAfterItsCountdown()
	{
		SteamNotificationWindow notice = Menu();
		Assert.False(SteamManager.Initialized);
		Assert.False(SteamManager.Instance.gameIsValid);
		// Nothing is stored under the validity key when the game is not owned.
		Assert.Equal("", PlayerPrefs.GetString(ValidKey));
		Assert.Equal(1f, notice.group.alpha);
		Assert.Equal("Steam could not confirm that you own this game.", notice.txt.text);
		PointerInput.Click(GameObject.Find("Canvas/MainScreen/BtnCAMPAIGN"));
		Engine.RunSeconds(1f);
		// The campaign screen stays hidden and the main screen stays shown: the notice takes the
		// click.
		Assert.Equal(0f, GameObject.Find("Canvas/CampaignScreen").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(1f, GameObject.Find("Canvas/MainScreen").GetComponent<CanvasGroup>().alpha);
		// The game quits between 27 and 28.5 seconds after the countdown shows 28.
		Assert.Equal("The game closes in 28", notice.countdownTxt.text);
		Engine.RunSeconds(27f);
		Assert.False(Engine.QuitRequested);
		Engine.RunSeconds(1.5f);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void TheNoticesExitButtonQuitsAtOnce()
	{
		Menu();
		PointerInput.Click(GameObject.Find("NoticeCanvas/SteamNotificationWindow/BtnExit"));
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ADemoBuildSkipsTheOwnershipCheck()
	{
		// Setting the demo flag alone makes the game valid, without any check.
		DebugManager.Instance.demoVersion = true;
		Assert.True(SteamManager.Instance.gameIsValid);
	}
}
