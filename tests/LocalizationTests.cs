/*
 * Drives the main menu through its options screen to switch the interface language, then reads the
 * labels' Text components to check each switch. After German is picked, F8 held shows English and
 * its release shows German again. The language also stays German across a later Engine.Reset.
 */
using System;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests
{
	static void Click(GameObject go)
	{
		Assert.NotNull(go);
		PointerInput.Click(go);
		// Half a second is run after each click so the screen the click opens is shown before the
		// next lookup.
		Engine.RunSeconds(0.5f);
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so each path must lead to a label that is
	/// currently shown.
	/// </summary>
	static string Shown(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

	[Fact]
	public void ALanguageChosenOnTheOptionsScreenShowsTheMenuInItAndHoldingF8ShowsEnglish()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-localization-tests"));
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		// Set to English explicitly, because the chosen language outlives a reset (see the end of
		// the test).
		LocalizationManager.CurrentLanguage = "English";
		Scenes.Register();
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Assert.Equal(("Campaign", "Options"), (Shown("Canvas/MainScreen/BtnCAMPAIGN/Text"), Shown("Canvas/MainScreen/BtnOPTIONS/Text")));
		Click(GameObject.Find("Canvas/MainScreen/BtnOPTIONS"));
		Assert.Equal("ENGLISH", Shown("Canvas/OptionsScreen/Language/Value"));
		Click(GameObject.Find("Canvas/OptionsScreen/Language"));
		// The German entry is picked by its language field, and Single fails if the list holds
		// none or more than one.
		Click(GameObject.Find("Canvas/OptionsScreen/Language/List").GetComponentsInChildren<UIBtnMainMenuOptionsSetLanguage>().Single(l => l.language == "German").gameObject);
		Assert.Equal("German", LocalizationManager.CurrentLanguage);
		Assert.Equal(("DEUTSCH", "Zurück", "Kampagne"), (Shown("Canvas/OptionsScreen/Language/Value"), Shown("Canvas/OptionsScreen/BtnBack/Text"), Shown("Canvas/MainScreen/BtnCAMPAIGN/Text")));

		Input.SimulateKeyHold(KeyCode.F8);
		Engine.RunFrames(2);
		Assert.Equal("Campaign", Shown("Canvas/MainScreen/BtnCAMPAIGN/Text"));
		Input.SimulateKeyRelease(KeyCode.F8);
		Engine.RunFrames(2);
		Assert.Equal("Kampagne", Shown("Canvas/MainScreen/BtnCAMPAIGN/Text"));
		Engine.Reset();
		Assert.Equal("German", LocalizationManager.CurrentLanguage);
	}
}
