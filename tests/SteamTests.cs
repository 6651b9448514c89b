// Job 30: the Steam ownership check and its notice, through SteamManager and SteamNotificationWindow on the Steam stand-in (no client: not owned).
using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

public class SteamTests
{
	const string ValidKey = "valnenex.MarZRising.isValid";

	public SteamTests()
	{
		string dir = Path.Combine(Path.GetTempPath(), "mars-tests-steam");
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", dir);
		Directory.CreateDirectory(dir);
		File.Delete(Path.Combine(dir, "PlayerPrefs.txt"));
		Engine.Reset();
	}

	// the notice as the menu scene holds it: hidden until the check fails
	static SteamNotificationWindow Notice()
	{
		var go = new GameObject("SteamNotificationWindow");
		var w = go.AddComponent<SteamNotificationWindow>();
		w.group = go.AddComponent<CanvasGroup>();
		w.group.alpha = 0f;
		w.group.interactable = w.group.blocksRaycasts = false;
		w.txt = new GameObject("txt").AddComponent<TextMeshProUGUI>();
		w.countdownTxt = new GameObject("countdown").AddComponent<TextMeshProUGUI>();
		return w;
	}

	[Fact]
	public void NotOwnedShowsTheNoticeAndQuitsAfterItsCountdown()
	{
		SteamNotificationWindow w = Notice();
		Engine.RunFrames(1);
		Assert.False(SteamManager.Initialized);
		Assert.False(SteamManager.Instance.gameIsValid);
		Assert.Equal(1f, w.group.alpha);
		Assert.True(w.group.interactable && w.group.blocksRaycasts);
		Assert.Equal("", PlayerPrefs.GetString(ValidKey));
		Engine.RunSeconds(29f);
		Assert.False(Engine.QuitRequested);
		Engine.RunSeconds(1.5f);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void DemoBuildSkipsTheOwnershipCheck()
	{
		DebugManager.Instance.demoVersion = true;
		SteamNotificationWindow w = Notice();
		Engine.RunSeconds(31f);
		Assert.True(SteamManager.Instance.gameIsValid);
		Assert.Equal(0f, w.group.alpha);
		Assert.False(Engine.QuitRequested);
	}
}
