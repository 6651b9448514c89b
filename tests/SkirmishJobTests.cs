// Job 24: the skirmish setup of the main menu (maps, seed, enemy mix, presets), its start and the level's procedural waves.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SkirmishJobTests : IDisposable
{
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-skirmish-tests-" + Environment.ProcessId);
	const string K = "Canvas/SkirmishScreen/";

	public SkirmishJobTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		SingletonRegister.singletons.Clear(); // the game's register of kept scene roots outlives a reset
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Scenes.Register();
	}

	public void Dispose() { Engine.Reset(); if (Directory.Exists(persistent)) Directory.Delete(persistent, true); }

	static void Click(string path, float seconds = 0.5f)
	{
		PointerInput.Click(GameObject.Find(path));
		Engine.RunSeconds(seconds);
	}

	// The main menu's skirmish screen, set up.
	static SkirmishUI Setup()
	{
		SteamManager.Instance.gameIsValid = true;
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Click("Canvas/MainScreen/BtnSKIRMISH", 1f);
		return UnityEngine.Object.FindObjectOfType<SkirmishUI>();
	}

	[Fact]
	public void ASkirmishStartsOnTheChosenMapWithWavesOfItsEnemyMix()
	{
		SkirmishUI ui = Setup();
		Transform maps = GameObject.Find(K + "mapListContent").transform;
		Assert.Equal(3, maps.childCount);
		Assert.Equal("DUST AT TWIN CRATERS", maps.GetChild(1).GetComponentInChildren<Text>().text);
		ui.SetSeed("1234"); // typed into the seed field
		Click(K + "BtnGenerate");
		Assert.True(ui.tmpWeights.Sum(w => w.weight) > 0);
		PointerInput.Click(maps.GetChild(1).gameObject);
		Assert.Equal("02", LevelName.Instance.level);
		Click(K + "BtnPlay", 8f);
		Assert.Equal("Init", SceneManager.GetActiveScene().name);
		Assert.True(LevelName.Instance.skirmishMode);
		var saved = JsonConvert.DeserializeObject<SkirmishSettings>(File.ReadAllText(Path.Combine(persistent, "Skirmish", "Last Game.json")));
		Assert.Equal(1234, saved.seed);
		Wave waves = WaveManager.Instance.waves;
		Assert.Equal(2, waves.spawners.Count);
		var mixed = saved.weights.Where(w => w.weight > 0).Select(w => w.id).ToList();
		var spawned = waves.spawners.SelectMany(sp => sp.groups).SelectMany(g => g.enemySlots).Select(e => WaveManager.Instance.enemyPoolData.enemies[e.selectedEnemy].ID).ToList();
		Assert.NotEmpty(spawned);
		Assert.All(spawned, id => Assert.Contains(id, mixed));

		Input.SimulateKeyDown(KeyCode.Space); // the briefing's "continue"
		Engine.RunSeconds(2f);
		EventManager.instance.Raise(new GameOverEvent(true)); // the lander falls
		Engine.RunSeconds(3f);
		Click("EndCanvas/EndScreen/btnContinue", 6f);
		Assert.Equal("01_main", SceneManager.GetActiveScene().name);
		Assert.Equal(1f, GameObject.Find(K.TrimEnd('/')).GetComponent<CanvasGroup>().alpha);
	}

	[Fact]
	public void ANamedPresetIsSavedWithTheGameAndLoadsBackItsSetup()
	{
		SkirmishUI ui = Setup();
		ui.txtPresetName.text = "HARD";
		ui.SetSeed("777");
		Click(K + "BtnGenerate");
		string mix = JsonConvert.SerializeObject(ui.tmpWeights);
		ui.txtMass.text = "5000";
		Click(K + "BtnPlay", 1f);
		Assert.True(File.Exists(Path.Combine(persistent, "Skirmish", "HARD.json")));

		Engine.Reset(); // the game started again
		ui = Setup();
		Assert.Contains("HARD", ui.availablePresets);
		ui.SetSeed("1");
		Click(K + "BtnGenerate");
		Click(K + "BtnPresets");
		Click(K + "BtnLoadPreset");
		Assert.Equal("777", ui.txtSeed.text);
		Assert.Equal("HARD", ui.txtSelectedPreset.text);
		Assert.Equal(mix, JsonConvert.SerializeObject(ui.tmpWeights));
	}
}
