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
	/// <summary>
	/// A temp folder per test process for the game's persistent files; the constructor and Dispose
	/// delete it, so each test starts with no saved presets and no "Last Game.json".
	/// </summary>
	static readonly string persistent = Path.Combine(Path.GetTempPath(), "mars-skirmish-tests-" + Environment.ProcessId);
	/// <summary>
	/// Prefix of every skirmish screen path; with its trailing slash trimmed it names the screen
	/// object itself, whose alpha the end checks read.
	/// </summary>
	const string K = "Canvas/SkirmishScreen/";

	public SkirmishJobTests()
	{
		// Points the game's persistent files at the temp folder, where the tests read the files
		// under "Skirmish" back.
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", persistent);
		Engine.Reset();
		// Without this, the ownership notice of SteamTests would cover the menu and swallow the
		// clicks these tests make.
		SteamManager.Instance.gameIsValid = true;
		SingletonRegister.singletons.Clear(); // the game's register of kept scene roots outlives a reset
		// Removes files left by a run that did not reach Dispose.
		if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
		Scenes.Register();
	}

	/// <summary>
	/// xUnit calls this after each test, so the next test's engine and folder start empty.
	/// </summary>
	public void Dispose() { Engine.Reset(); if (Directory.Exists(persistent)) Directory.Delete(persistent, true); }

	/// <summary>
	/// Runs engine time after the click so the screen's transitions finish before the test reads
	/// the UI.
	/// </summary>
	static void Click(string path, float seconds = 0.5f)
	{
		PointerInput.Click(GameObject.Find(path));
		Engine.RunSeconds(seconds);
	}

	// The main menu's skirmish screen, set up.
	static SkirmishUI Setup()
	{
		// Set again because a test can reset the engine before calling Setup, and the menu scene
		// must load as owned.
		SteamManager.Instance.gameIsValid = true;
		// Scene index 1 is the main menu.
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Click("Canvas/MainScreen/BtnSKIRMISH", 1f);
		return UnityEngine.Object.FindObjectOfType<SkirmishUI>();
	}

	static T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

	[Fact]
	public void ASkirmishStartsOnTheChosenMapWithWavesOfItsTypedSeedAndEnemyMix()
	{
		SkirmishUI ui = Setup();
		Transform maps = GameObject.Find(K + "mapListContent").transform;
		Assert.Equal(19, maps.Cast<Transform>().Count(m => m.gameObject.activeSelf)); // the campaign's maps but the final mission's
		// The second map entry; clicking it later sets the level to "02".
		Assert.Equal("DUST AT TWIN CRATERS", maps.GetChild(1).GetComponentInChildren<Text>().text);
		Assert.Equal(new[] { "Campaign", "Marsform" }, Find<Dropdown>(K + "DLC").options.Select(o => o.text));
		// This choice shows up in the loaded data folder ID checked after Play.
		Find<Dropdown>(K + "Difficulty").Enter("Challenging");
		Click(K + "UseSpecial");
		Click(K + "UseBoss");
		Find<InputField>(K + "txtSeed").Enter("12"); // a seed whose group sizes once fell to zero, so the wave generator never ended
		// Rebuilds the enemy mix from the typed seed.
		Click(K + "BtnGenerate");
		// Set after generating, so the saved weight of 40 shows that a manual edit survives into
		// the saved game.
		ui.contentStandard.GetComponentsInChildren<Slider>().First(x => x.name == "WALKER").Enter("40");
		PointerInput.Click(maps.GetChild(1).gameObject);
		Assert.Equal("02", LevelName.Instance.level);
		// Eight seconds lets the level scene finish loading.
		Click(K + "BtnPlay", 8f);
		Assert.Equal("Init", SceneManager.GetActiveScene().name);
		Assert.True(LevelName.Instance.skirmishMode);
		Assert.Equal("03_Challenging", DBSystemManager.Instance.loadedDataFolderID);
		// Play writes the settings it started with to "Skirmish/Last Game.json" in the persistent
		// folder.
		var saved = JsonConvert.DeserializeObject<SkirmishSettings>(File.ReadAllText(Path.Combine(persistent, "Skirmish", "Last Game.json")));
		Assert.Equal(12, saved.seed);
		Assert.Equal(40, saved.weights.Single(w => w.id == "WALKER").weight);
		Wave waves = WaveManager.Instance.waves;
		Assert.Equal(2, waves.spawners.Count);
		// The mix is every enemy ID with a weight above zero.
		var mixed = saved.weights.Where(w => w.weight > 0).Select(w => w.id).ToList();
		var pool = WaveManager.Instance.enemyPoolData.enemies;
		// Each mixed enemy must be of the pool's weak or normal type.
		Assert.All(mixed, id => Assert.Contains(pool.Single(e => e.ID == id).type, new[] { WaveEnemyPool.enemyType.weak, WaveEnemyPool.enemyType.normal }));
		// An enemy slot's selectedEnemy indexes the enemy pool, so each slot maps to a pool
		// entry's ID.
		var spawned = waves.spawners.SelectMany(sp => sp.groups).SelectMany(g => g.enemySlots).Select(e => pool[e.selectedEnemy].ID).ToList();
		Assert.NotEmpty(spawned);
		// So the generated waves use only the enemies of the chosen mix.
		Assert.All(spawned, id => Assert.Contains(id, mixed));

		Input.SimulateKeyDown(KeyCode.Space); // the briefing's "continue"
		Engine.RunSeconds(2f);
		EventManager.instance.Raise(new GameOverEvent(true)); // the lander falls
		Engine.RunSeconds(3f);
		// The end screen's continue goes back to the main menu scene.
		Click("EndCanvas/EndScreen/btnContinue", 6f);
		Assert.Equal("01_main", SceneManager.GetActiveScene().name);
		// Alpha 1 means the menu reopened on the skirmish screen, not on the main screen.
		Assert.Equal(1f, GameObject.Find(K.TrimEnd('/')).GetComponent<CanvasGroup>().alpha);
	}

	[Fact]
	public void ANamedPresetIsSavedWithTheGameLoadsBackItsSetupAndIsDeleted()
	{
		SkirmishUI ui = Setup();
		Find<InputField>(K + "txtPresetName").Enter("HARD");
		Find<InputField>(K + "txtSeed").Enter("777");
		Click(K + "BtnGenerate");
		string mix = JsonConvert.SerializeObject(ui.tmpWeights);
		Find<Dropdown>(K + "GameMode").Enter("Outbreak");
		Find<InputField>(K + "txtMass").Enter("4200");
		Find<InputField>(K + "txtHubs").Enter("5");
		Click(K + "BtnPlay", 1f);
		string file = Path.Combine(persistent, "Skirmish", "HARD.json");
		Assert.True(File.Exists(file));

		Engine.Reset(); // the game started again
		SteamManager.Instance.gameIsValid = true;
		ui = Setup();
		Assert.Contains("HARD", ui.availablePresets);
		Find<InputField>(K + "txtSeed").Enter("1");
		Click(K + "BtnGenerate");
		Click(K + "BtnPresets");
		Click(K + "BtnLoadPreset");
		Assert.Equal("777", ui.txtSeed.text);
		Assert.Equal("HARD", ui.txtSelectedPreset.text);
		Assert.Equal(mix, JsonConvert.SerializeObject(ui.tmpWeights));
		Assert.Equal(1, ui.gameModeDropdown.value);
		Assert.Equal(("4200", "5"), (ui.txtMass.text, ui.txtHubs.text));

		Click(K + "BtnPresets");
		Transform entry = ui.presetListContent.Cast<Transform>().Single(e => e.gameObject.activeSelf && e.GetComponentInChildren<Text>().text == "HARD");
		PointerInput.Click(entry.Find("Delete").gameObject);
		Engine.RunSeconds(0.5f);
		Assert.Equal("HARD", ui.txtDeletePreset.text);
		Click(K + "DeletePreset/BtnYes");
		Assert.False(File.Exists(file));
		Assert.DoesNotContain("HARD", ui.availablePresets);
	}

	// Escape's options window, "mission map" from a running skirmish: back to the skirmish screen, as the end screen does.
	[Fact]
	public void LeavingARunningSkirmishFromTheOptionsWindowReturnsToTheSkirmishScreen()
	{
		Setup();
		PointerInput.Click(GameObject.Find(K + "mapListContent").transform.GetChild(1).gameObject);
		Click(K + "BtnPlay", 8f);
		Input.SimulateKeyDown(KeyCode.Space); // the briefing's "continue"
		Assert.True(CombatJobTests.Until<LanderLandedEvent>(30f));
		Input.SimulateKeyDown(KeyCode.Escape);
		Engine.RunSeconds(0.5f);
		Click("Canvas/OptionsWindow/BtnMissionMap", 6f);
		Assert.Equal("01_main", SceneManager.GetActiveScene().name);
		Assert.Equal(1f, GameObject.Find(K.TrimEnd('/')).GetComponent<CanvasGroup>().alpha);
	}
}
