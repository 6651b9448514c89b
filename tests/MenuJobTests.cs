// Jobs 2, 3, 5, 6, 7 and 22: main menu, profiles, campaign map, perks, loading and briefing, end of mission; through the
// start program's scenes, clicking the menu's buttons and pressing its keys.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuJobTests
{
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-menu-tests-" + Environment.ProcessId);

	public MenuJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Scenes.Register();
		Application.logMessageReceived += (m, st, ty) => System.Console.WriteLine("LOG " + ty + ": " + m + (ty == LogType.Exception ? st : ""));
	}

	static string Active { get { return SceneManager.GetActiveScene().name; } }

	// An object by its path, active or not.
	static GameObject Get(string path)
	{
		int cut = path.IndexOf('/');
		return GameObject.Find(path.Substring(0, cut)).transform.Find(path.Substring(cut + 1)).gameObject;
	}

	static CanvasGroup Screen(string name) { return Get("Canvas/" + name).GetComponent<CanvasGroup>(); }

	static void Click(string path, float seconds = 1f)
	{
		GameObject go = GameObject.Find(path);
		Assert.True(go != null, path);
		PointerInput.Click(go);
		Engine.RunSeconds(seconds);
	}

	static void Press(KeyCode key, float seconds = 1f)
	{
		Input.SimulateKeyDown(key);
		Engine.RunSeconds(seconds);
	}

	// From the preload scene to the main menu, shown.
	static void Boot()
	{
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Assert.Equal("01_main", Active);
	}

	// A new profile with the first missions unlocked, then the campaign map.
	static Profile.Data Map(int unlocked)
	{
		Boot();
		ProfileManager.Instance.CreateNewProfile("ARES");
		Profile.Data data = ProfileManager.Instance.GetCurrentProfile();
		for (int i = 0; i < unlocked; i++) data.levelProgress[i].unlocked = true;
		Engine.LoadScene("02_missionScene");
		Engine.RunSeconds(2f);
		return data;
	}

	[Fact]
	public void MenuButtonsAndEscapeOpenTheScreensAndQuit()
	{
		Boot();
		Assert.Equal(1f, Screen("MainScreen").alpha);
		Click("Canvas/MainScreen/BtnCREDITS");
		Assert.Equal(1f, Screen("CreditsScreen").alpha);
		Assert.Equal(0f, Screen("MainScreen").alpha);
		Press(KeyCode.Escape);
		Assert.Equal(0f, Screen("CreditsScreen").alpha);
		Assert.Equal(1f, Screen("MainScreen").alpha);
		Press(KeyCode.Escape);
		Assert.Equal(1f, Screen("QuitScreen").alpha);
		Click("Canvas/QuitScreen/BtnQuit");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ANewGameMakesANamedProfileThatTheMenuContinuesAndLoads()
	{
		Boot();
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Assert.False(Get("Canvas/CampaignScreen/BtnCONTINUE").activeSelf);
		Click("Canvas/CampaignScreen/BtnNEWGAME");
		GameObject.Find("Canvas/NewGameScreen/Name").GetComponent<UnityEngine.UI.InputField>().text = "ARES";
		Click("Canvas/NewGameScreen/BtnStart", 6f);
		Assert.Equal("03_intro", Active);
		Assert.True(File.Exists(Path.Combine(persistent, "Save", "Profiles", "0", "ARES.mrp")));

		Boot();
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Assert.True(Get("Canvas/CampaignScreen/BtnCONTINUE").activeSelf);
		Click("Canvas/CampaignScreen/BtnLOADGAME");
		Transform list = GameObject.Find("Canvas/LoadScreen/List/Content").transform;
		Assert.Equal(1, list.childCount);
		Assert.StartsWith("ARES<color=#3C4646FF><size=18> BORDER ZONE - ", list.GetChild(0).GetComponentInChildren<UnityEngine.UI.Text>().text);
		Click("Canvas/LoadScreen/BtnDelete");
		Assert.Equal("ARES", GameObject.Find("Canvas/DeleteScreen/Title").GetComponent<UnityEngine.UI.Text>().text);
		Click("Canvas/DeleteScreen/BtnNo");
		PointerInput.Click(list.GetChild(0).gameObject);
		Click("Canvas/LoadScreen/List/BtnLoad", 6f);
		Assert.Equal("02_missionScene", Active);
		Assert.Equal("ARES", ProfileManager.Instance.GetCurrentProfile().global.name);
	}

	[Fact]
	public void ContinueTakesTheNewestProfileAndDeletingOneLeavesTheOthers()
	{
		Boot();
		ProfileManager.Instance.CreateNewProfile("ARES");
		ProfileManager.Instance.CreateNewProfile("ZEUS");
		File.SetLastWriteTime(Path.Combine(persistent, "Save", "Profiles", "0", "ARES.mrp"), DateTime.Now.AddHours(-1)); // played an hour ago
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Click("Canvas/CampaignScreen/BtnCONTINUE", 6f);
		Assert.Equal("02_missionScene", Active);
		Assert.Equal("ZEUS", ProfileManager.Instance.GetCurrentProfile().global.name);

		Boot();
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Click("Canvas/CampaignScreen/BtnLOADGAME");
		Transform list = GameObject.Find("Canvas/LoadScreen/List/Content").transform;
		Assert.Equal(2, list.childCount);
		Click("Canvas/LoadScreen/List/Content/Profile(Clone)/Delete");
		Click("Canvas/LoadScreen/Confirm/BtnYes");
		Assert.False(Directory.Exists(Path.Combine(persistent, "Save", "Profiles", "1")));
		Assert.True(File.Exists(Path.Combine(persistent, "Save", "Profiles", "0", "ARES.mrp")));
		Assert.Equal(1, list.childCount);
	}

	[Fact]
	public void TheMapOffersTheUnlockedMissionsAndStartsTheChosenOne()
	{
		Map(3);
		Assert.NotNull(GameObject.Find("MissionCanvas/LevelSelectPanel/BROKENPLAINS"));
		Assert.Null(GameObject.Find("MissionCanvas/LevelSelectPanel/DEPTHSOFHOLLOWLAKE"));
		Click("MissionCanvas/LevelSelectPanel/DUSTATTWINCRATERS");
		Assert.Equal("MISSION 2 - DUST AT TWIN CRATERS", Get("MissionCanvas/MissionPanel/Content/Title").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("02", LevelName.Instance.level);
		Click("MissionCanvas/MissionPanel/Content/BtnNEXTMISSION");
		Assert.Equal("BROKENPLAINS", LevelName.Instance.levelID);
		Click("MissionCanvas/MissionPanel/Content/BtnPREVMISSION");
		Click("MissionCanvas/MissionPanel/Content/BtnPREVMISSION");
		Assert.Equal("BORDERZONE", LevelName.Instance.levelID);
		Click("MissionCanvas/MissionPanel/Content/BtnSTARTMISSION");
		Assert.Equal("XX_loadingScene", Active);
	}

	[Fact]
	public void TheLoadingScreenBuildsTheLevelAndStartsItOnSpace()
	{
		Map(1);
		Click("MissionCanvas/LevelSelectPanel/BORDERZONE");
		Click("MissionCanvas/MissionPanel/Content/BtnSTARTMISSION");
		bool started = false;
		EventManager.EventDelegate<OnStartGameEvent> start = e => started = true;
		EventManager.instance.AddListener(start);
		Engine.RunSeconds(5f);
		Assert.Equal("Init", Active);
		Assert.NotNull(GameObject.Find("_Environment/_NavigationVolume"));
		Assert.NotNull(GameObject.Find("GridHost"));
		Assert.Equal("1500", GameObject.Find("XX_loadingScreen/Canvas/txtMass").GetComponent<UnityEngine.UI.Text>().text);
		Assert.False(started);
		Press(KeyCode.Space, 2f);
		EventManager.instance.RemoveListener(start);
		Assert.True(started);
		Assert.Null(GameObject.Find("XX_loadingScreen"));
	}
}
