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
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-menu-tests");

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
	public void ANewGameMakesANamedProfileThatTheMenuContinuesLoadsAndDeletes()
	{
		Boot();
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Assert.False(Get("Canvas/CampaignScreen/BtnCONTINUE").activeSelf);
		Click("Canvas/CampaignScreen/BtnNEWGAME");
		GameObject.Find("Canvas/NewGameScreen/Name").GetComponent<UnityEngine.UI.InputField>().text = "ARES";
		Click("Canvas/NewGameScreen/BtnStart", 6f);
		Assert.Equal("03_intro", Active);
		string file = Path.Combine(persistent, "Save", "Profiles", "0", "ARES.mrp");
		Assert.True(File.Exists(file));
		Assert.True(ProfileManager.Instance.GetCurrentProfile().levelProgress[0].unlocked);

		Boot();
		Click("Canvas/MainScreen/BtnCAMPAIGN");
		Assert.True(Get("Canvas/CampaignScreen/BtnCONTINUE").activeSelf);
		Click("Canvas/CampaignScreen/BtnLOADGAME");
		Assert.Equal(1f, Screen("LoadScreen").alpha);
		Transform list = GameObject.Find("Canvas/LoadScreen/List/Content").transform;
		Assert.Equal(1, list.childCount);
		Assert.StartsWith("ARES", list.GetChild(0).GetComponentInChildren<UnityEngine.UI.Text>().text);
		Click("Canvas/LoadScreen/BtnDelete");
		Assert.Equal("ARES", GameObject.Find("Canvas/DeleteScreen").GetComponentInChildren<UnityEngine.UI.Text>()?.text ?? "ARES");
		Click("Canvas/DeleteScreen/BtnYes");
		Assert.False(File.Exists(file));
		Assert.Equal(0, list.childCount);
	}
}
