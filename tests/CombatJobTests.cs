// Jobs 14-17, 19 and 21 in the mission scene: waves, enemies, defence, building damage, superweapons, monoliths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AgentBehaviour;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CombatJobTests
{
	readonly List<string> errors = new List<string>();

	// The mission scene of campaign level 01, the game set up as the loading scene leaves it (OnGameInitSetupReady raised).
	public CombatJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", Path.Combine(Path.GetTempPath(), "mars-combat-tests"));
		Engine.Reset();
		Scenes.Register();
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) this.errors.Add(text + "\n" + stack); };
		var level = new GameObject("LevelName").AddComponent<LevelName>();
		UnityEngine.Object.DontDestroyOnLoad(level.gameObject);
		level.dlcName = "Campaign";
		bool ready = false;
		EventManager.EventDelegate<OnGameInitSetupReady> onReady = e => ready = true;
		EventManager.instance.AddListener(onReady);
		Engine.LoadScene("Init");
		for (int i = 0; i < 600 && !ready; i++) Engine.Frame();
		EventManager.instance.RemoveListener(onReady);
		System.Console.WriteLine("DBG ready " + ready + " " + Time.time + "\n" + string.Join("\n---\n", this.errors));
	}

	static List<Agent> Enemies() { return UnityEngine.Object.FindObjectsOfType<Agent>().Where(a => a.gameObject.activeInHierarchy).ToList(); }

	[Fact]
	public void LevelWavesSpawnAlongTheirPathsAndAGroupCanBeCalledEarly()
	{
		WaveManager waves = WaveManager.Instance;
		Assert.Equal(2, waves.waves.spawners.Count);
		Assert.Equal(25, waves.maxEnemies);
		EventManager.instance.Raise(new LanderLandedEvent());
		Engine.RunSeconds(8f);
		Assert.Empty(Enemies());
		int credits = ResourcesManager.Instance.prop.credits;
		GameObject call = waves.spawnerPool.spawners[0].spawnIndicator.uiIndicator.spawnButton;
		Assert.True(call.activeInHierarchy);
		PointerInput.Click(call);
		Engine.RunFrames(5);
		List<Agent> spawned = Enemies();
		Assert.Equal(3, spawned.Count);
		Assert.All(spawned, a => Assert.Equal("CRIPPLE", a.dataID));
		Assert.True(ResourcesManager.Instance.prop.credits > credits);
		Vector3 start = spawned[0].transform.position;
		Assert.True((start - new Vector3(0, 1, 70)).magnitude < 4f);
		Assert.Equal(3, spawned[0].agentPath.waypoints.Count);
		Engine.RunSeconds(5f);
		Assert.True(spawned[0].transform.position.z < start.z - 5f);
		Assert.True(this.errors.Count == 0, string.Join("\n---\n", this.errors));
	}
}
