// Job 26: Twitch mode - the channel typed in the options, a skirmish played with Twitch on: chat votes (through the chat client
// stand-in) choose the enemies the wave poll spawns, and the help button's poll grants its help.
using System;
using System.IO;
using System.Linq;
using AgentBehaviour;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TwitchTests : IDisposable
{
	/// <summary>
	/// The process id keeps the folders of test processes running side by side apart.
	/// </summary>
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-twitch-tests-" + Environment.ProcessId);

	public TwitchTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		SingletonRegister.singletons.Clear();
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Scenes.Register();
	}

	public void Dispose()
	{
		Engine.Reset();
		(TwitchManager.twitchMode, TwitchManager.twitchWavePollActive) = (false, false); // the game's statics outlive a reset: the next test's game starts afresh
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
	}

	static void Click(string path, float seconds = 1f)
	{
		PointerInput.Click(GameObject.Find(path));
		Engine.RunSeconds(seconds);
	}

	[Fact]
	public void ChatVotesSpawnTheVotedEnemiesOncePerViewerAndTheHelpPollGrantsItsBonus()
	{
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Click("Canvas/MainScreen/BtnOPTIONS");
		OptionsManager.Options o = OptionsManager.Instance.options;
		o.twitchModeActive = true; // the options' Twitch toggle
		(o.twitchAllowMultipleVotes, o.twitchWavePollWaitCountdown, o.twitchWavePollCountdown, o.twitchHelpButtonCountdown, o.twitchHelpPollCountdown) = (false, 2, 3, 4, 3);
		GameObject.Find("Canvas/OptionsScreen/TwitchOption/twitchChannel").GetComponent<InputField>().Enter("marsbase");
		Click("Canvas/OptionsScreen/BtnBack");
		Click("Canvas/MainScreen/BtnSKIRMISH");
		Click("Canvas/SkirmishScreen/BtnPlay", 8f);
		Input.SimulateKeyDown(KeyCode.Space); // the briefing's "continue"
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
		var chat = TwitchChatClient.singleton;
		Assert.Contains("marsbase", chat.joinedChannels);

		// 2.5 seconds passes the 2-second wait.
		Engine.RunSeconds(2.5f); // the wait before the wave poll
		Assert.True(TwitchManager.twitchWavePollActive);
		// The second identical vote from one viewer is dropped, so option 1 shows two votes. The
		// vote for 7 goes to an option that is not checked.
		foreach (string line in new[] { "alice:#1", "alice:#1", "bob:#1", "carol:#7" }) chat.Receive(line.Split(':')[0], line.Split(':')[1]);
		TwitchOption first = GameObject.Find("Canvas/TwitchSideBar/WaveOption0").GetComponent<TwitchOption>();
		Assert.Equal("2", first.txtVotes.text);
		// 3.5 seconds passes the 3-second poll.
		Engine.RunSeconds(3.5f);
		var spawned = UnityEngine.Object.FindObjectsOfType<Agent>().Where(a => a.twitchTag != "").ToList();
		// One enemy is spawned per viewer who voted for the winning option, tagged with that
		// viewer's name.
		Assert.Equal(new[] { "alice", "bob" }, spawned.Select(a => a.twitchTag).OrderBy(n => n));
		Assert.Contains(chat.sentMessages, m => m.Key == "marsbase" && m.Value.StartsWith("vote for next wave: #1 for " + I2.Loc.LocalizationManager.GetTranslation("Enemies/" + spawned[0].dataID)));
		Engine.RunSeconds(1.5f); // the next wave poll opens: its options show their votes and bars again
		Assert.True(first.progressObjects.activeInHierarchy);

		int credits = ResourcesManager.Instance.prop.credits;
		Click("Canvas/TwitchSideBar/btnHelp", 0.5f);
		foreach (string line in new[] { "alice:#a", "bob:#a", "carol:#b" }) chat.Receive(line.Split(':')[0], line.Split(':')[1]);
		Engine.RunSeconds(6f); // the poll, then its result shown
		// Option a wins two votes to one and adds 500 credits.
		Assert.Equal(credits + 500, ResourcesManager.Instance.prop.credits);
	}
}
