using System;
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests
{
	static Text LocalizedText(string term)
	{
		Text text = new GameObject(term).AddComponent<Text>();
		text.gameObject.AddComponent<Localize>().Term = term;
		return text;
	}

	static void NewWorld()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-localization-tests"));
		Engine.Reset();
		LocalizationManager.CurrentLanguage = "English";
	}

	[Fact]
	public void LanguageChosenInOptionsShowsTextsInThatLanguage()
	{
		NewWorld();
		Text back = LocalizedText("Global/BACK");
		Assert.Equal("Back", back.text);
		var button = new GameObject("German").AddComponent<UIBtnMainMenuOptionsSetLanguage>();
		button.language = "German";
		button.txtSelectedLanguage = new GameObject("selected").AddComponent<Text>();
		button.languageDropdown = new GameObject("dropdown").AddComponent<RectTransform>();
		button.raycastBlocker = new GameObject("blocker");

		button.OnPointerDown(new PointerEventData(null) { button = PointerEventData.InputButton.Left });

		Assert.Equal("German", LocalizationManager.CurrentLanguage);
		Assert.Equal("DEUTSCH", button.txtSelectedLanguage.text);
		Assert.Equal("Zurück", back.text);
		Assert.Equal("Hub", LocalizationManager.GetTranslation("Buildings/HUBTITLE"));
		Assert.Null(LocalizationManager.GetTranslation("Buildings/NOSUCHTERM"));
		Engine.Reset();
		Assert.Equal("German", LocalizationManager.CurrentLanguage);
	}

	[Fact]
	public void HoldingF8ShowsEnglishUntilReleased()
	{
		NewWorld();
		LocalizationManager.CurrentLanguage = "French";
		LocalizationManager.CurrentLanguage = "Klingon";
		Text apply = LocalizedText("Global/APPLY");
		Assert.Equal("Appliquer", apply.text);
		Assert.NotNull(LanguageSwitcher.Instance);

		Input.SimulateKeyDown(KeyCode.F8);
		Engine.Frame();
		Assert.Equal("Apply", apply.text);
		Engine.Frame();
		Assert.Equal("French", LocalizationManager.CurrentLanguage);
		Assert.Equal("Appliquer", apply.text);
	}
}
