// Twitch mode in the scene table: the options screen's Twitch panel (channel and OAuth token typed into UISetTwitchOptions) and,
// in the mission, the TwitchManager with its side bar (TwitchUI: wave poll options, help button, help poll options) and chat client.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The options screen's Twitch panel: the channel and the OAuth token are set as they are typed, the token page opens from its button.</summary>
	static void TwitchOptions(Builder s, Component node)
	{
		const string T = "Canvas/OptionsScreen/TwitchOption/";
		var set = (UISetTwitchOptions)UI(s, T.TrimEnd('/'), "UISetTwitchOptions");
		s.Set(node, "twitchOption", set.gameObject);
		foreach (var f in new (string, UnityEngine.Events.UnityAction<string>)[] { ("twitchChannel", set.SetTwitchChannel), ("twitchOAuth", set.SetTwitchOAuth) })
		{
			var field = (InputField)UI(s, T + f.Item1, "InputField");
			field.onEndEdit.AddListener(f.Item2);
			s.Set(node, f.Item1, field);
		}
		((Button)UI(s, T + "BtnToken", "Button")).onClick.AddListener(set.OpenTwitchTokenGenerator);
	}

	/// <summary>The mission's Twitch manager: the chat client, the side bar on the canvas with three wave poll options, the help
	/// button (starts the help poll) and the four help poll options, whose commands are those TwitchManager carries out.</summary>
	static void Twitch(Builder s, string path, Transform canvas)
	{
		var twitch = (TwitchManager)s.Add(path, "TwitchManager");
		var ui = (TwitchUI)Wire(s, path, "TwitchUI");
		(twitch.twitchUI, ui.twitchManager, twitch.terrainLayer) = (ui, twitch, 1 << LayerMask.NameToLayer("Terrain"));
		s.Add(path, "TwitchChatClient");
		ui.sideBar.name = "TwitchSideBar";
		ui.sideBar.AddComponent<RectTransform>();
		ui.sideBar.transform.SetParent(canvas, false);
		ui.sideBar.SetActive(false);
		foreach (GameObject part in new[] { ui.btnHelp.gameObject, ui.helpPoll, ui.waveTimeProgress, ui.tagInfo }) part.transform.SetParent(ui.sideBar.transform, false);
		for (int i = 0; i < 3; i++) ui.waveOptions.Add(TwitchOption(s, path + "/WaveOption" + i, ui.sideBar.transform));
		for (int i = 0; i < 4; i++) ui.helpOptions.Add(TwitchOption(s, path + "/HelpOption" + i, ui.helpPoll.transform));
		ui.btnHelp.onClick.AddListener(ui.HelpButton);
		foreach (var (command, tag) in new[] { ("1000MATERIAL", "#a"), ("3EXTRACREW", "#b"), ("FREENUKE", "#c"), ("NOTHING", "#d") })
			twitch.helpPollOptions.Add(new TwitchManager.Options(command, tag, 0));
	}

	static TwitchOption TwitchOption(Builder s, string path, Transform parent)
	{
		var option = (TwitchOption)Wire(s, path, "TwitchOption");
		option.gameObject.AddComponent<RectTransform>();
		option.transform.SetParent(parent, false);
		return option;
	}
}
