// Job 26: Twitch mode - chat votes reach TwitchManager through the chat client stand-in; the wave poll spawns the voted enemies via WaveManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AgentBehaviour;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class TwitchTests
{
	TwitchManager twitch;
	TwitchChatClient chat;
	GameObject walker;

	public TwitchTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-tests"));
		Engine.Reset();
		Engine.RegisterScene(90, "twitch-test", () =>
		{
			var ui = new GameObject("UIManager").AddComponent<UIManager>();
			ui.unitHealthbarGroup = new GameObject("unitHealthbars");
			var bar = new GameObject("unitHealthbar");
			bar.AddComponent<UIAgentHealthbar>();
			bar.SetActive(false);
			PoolManager.Pools["UI"].CreatePrefabPool(new PrefabPool(bar.transform));
			this.walker = new GameObject("WALKER");
			foreach (Type t in new[] { typeof(Agent), typeof(AgentPath), typeof(AgentCrowd), typeof(AgentHit), typeof(AgentFSM), typeof(AgentGravity), typeof(AgentTargetSearch), typeof(AgentAnimations), typeof(CapsuleCollider) })
				this.walker.AddComponent(t);
			Agent agent = this.walker.GetComponent<Agent>();
			agent.dbSystemID = "DBUnits";
			agent.dbTempSystemID = "DBBuildingsTemp";
			agent.dataID = "WALKER";
			this.walker.SetActive(false);
			var go = new GameObject("TwitchManager");
			this.twitch = go.AddComponent<TwitchManager>();
			this.twitch.twitchUI = go.AddComponent<TwitchUI>();
			for (int i = 0; i < 3; i++) this.twitch.twitchUI.waveOptions.Add(new GameObject("WaveOption" + i).AddComponent<TwitchOption>());
			this.chat = go.AddComponent<TwitchChatClient>();
			var waves = new GameObject("_WaveManager").AddComponent<WaveManager>();
			waves.enemyPoolData = ScriptableObject.CreateInstance<WaveEnemyPool>();
			waves.enemyPoolData.enemies.Add(new WaveEnemyPool.Enemy { ID = "WALKER", go = this.walker });
			waves.enemyPool = PoolManager.Pools["Enemies"];
			waves.waves = new Wave();
			waves.spawnerPool = waves.gameObject.AddComponent<SpawnerPool>();
			var spawner = new SpawnerPool.Pool(new GameObject("Spawner"), 2f, new GameObject("Indicator").AddComponent<UISpawnIndicator>());
			var wp = new GameObject("Waypoint").AddComponent<WaypointComponent>();
			wp.transform.position = new Vector3(30, 0, 0);
			spawner.paths.Add(new SpawnerPool.Pool.WaypointPath("path", new List<WaypointComponent> { wp }, null));
			waves.spawnerPool.spawners.Add(spawner);
		});
		OptionsManager.Options o = OptionsManager.Instance.options;
		o.twitchModeActive = true;
		o.twitchChannelName = "marsbase";
		o.twitchAllowMultipleVotes = true;
		o.twitchWavePollWaitCountdown = 2;
		o.twitchWavePollCountdown = 3;
		o.twitchHelpButtonCountdown = 600;
		Engine.LoadScene(90);
	}

	// starts Twitch mode as the lander's landing does, lets the wait run out, feeds the chat lines during the poll, lets the poll end
	List<Agent> Poll(params string[] lines)
	{
		this.twitch.wavePollOptions.Add(new TwitchManager.Options("WALKER", false, false));
		Engine.RunFrames(1);
		this.twitch.StartTwitchMode(new LanderLandedEvent());
		Engine.RunSeconds(2.5f);
		Assert.True(TwitchManager.twitchWavePollActive);
		foreach (string line in lines) this.chat.Receive(line.Split(':')[0], line.Split(':')[1]);
		Engine.RunSeconds(3.5f);
		Assert.False(TwitchManager.twitchWavePollActive);
		return UnityEngine.Object.FindObjectsOfType<Agent>().Where(a => a.gameObject != this.walker).ToList();
	}

	[Fact]
	public void ChatVotesSpawnTheVotedEnemies()
	{
		List<Agent> spawned = this.Poll("alice:#1", "bob:#1", "carol:#7");
		Assert.Contains("marsbase", this.chat.joinedChannels);
		Assert.Contains(this.chat.sentMessages, m => m.Key == "marsbase" && m.Value.StartsWith("vote for next wave: #1"));
		Assert.Equal(new[] { "alice", "bob" }, spawned.Select(a => a.twitchTag).OrderBy(n => n));
	}

	[Fact]
	public void WithoutMultipleVotesAViewerCountsOnce()
	{
		OptionsManager.Instance.options.twitchAllowMultipleVotes = false;
		List<Agent> spawned = this.Poll("alice:#1", "alice:#1", "bob:#1");
		Assert.Equal(new[] { "alice", "bob" }, spawned.Select(a => a.twitchTag).OrderBy(n => n));
	}
}
