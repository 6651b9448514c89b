// Job 25: the Marsform map editor, reached from the main menu: a new map named, shaped with the brush, given a spawner with a
// waypoint and a resource field, saved, loaded back, and played as a skirmish; the noise stack and erosion.
using System;
using System.IO;
using System.Linq;
using Marsform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MarsformTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "mars-tests-marsform"), maps;
	const string C = "Canvas/", I = "Canvas/Inspector/";

	public MarsformTests()
	{
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", dir);
		maps = Path.Combine(dir, "Marsform", "Maps");
		// Deleted first so only this test's map is in the folder; the skirmish list's first entry
		// must be it.
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Engine.Reset();
		SteamManager.Instance.gameIsValid = true;
		// The game's register of kept scene roots outlives a reset.
		SingletonRegister.singletons.Clear();
		Scenes.Register();
	}

	public void Dispose() { Engine.Reset(); }

	static void Click(string path, int frames = 2)
	{
		PointerInput.Click(GameObject.Find(path));
		Engine.RunFrames(frames);
	}

	static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	// The editor opened from the main menu, a new project typed and created.
	static void NewProject(string name)
	{
		Engine.LoadScene(1);
		Engine.RunSeconds(1f);
		Click("Canvas/MainScreen/BtnMARSFORM");
		Engine.RunSeconds(6f); // through the loading screen
		Assert.Equal("MARSFORM", SceneManager.GetActiveScene().name);
		Click(C + "StartWindow/BtnNew");
		GameObject.Find(C + "NewWindow/ProjectName").GetComponent<InputField>().Enter(name);
		Click(C + "NewWindow/BtnCreate", 3);
	}

	// The mouse held on the terrain at a point and released (the brush paints while it is held).
	static void Stroke(Vector3 at)
	{
		// The mouse is placed on the terrain point before the button goes down, so the first held
		// frame already paints there.
		Input.SimulateMouse(Screen(at), -1);
		Input.SimulateMouseHold(0);
		Engine.RunFrames(20);
		Input.SimulateMouseRelease(0);
		Engine.RunFrames(2);
	}

	// A handle dragged with the mouse from one point of the map to another.
	static void Drag(Vector3 from, Vector3 to)
	{
		Input.SimulateMouse(Screen(from), -1);
		Input.SimulateMouseHold(0);
		Engine.RunFrames(2);
		// Thirty steps, one per frame, so the handle follows the mouse to the target.
		for (int i = 1; i <= 30; i++)
		{
			Input.SimulateMouse(Screen(Vector3.Lerp(from, to, i / 30f)), -1);
			Engine.RunFrames(1);
		}
		Input.SimulateMouseRelease(0);
		Engine.RunFrames(2);
	}

	/// <summary>
	/// Reads the whole 257 by 257 height grid from the corner.
	/// </summary>
	static float[,] Heights() { return Object.FindObjectOfType<MarsformTerrainEditor>().terrainData.GetHeights(0, 0, 257, 257); }

	[Fact]
	public void AMapMadeSavedAndLoadedInTheEditorPlaysAsASkirmish()
	{
		NewProject("Crater");
		Assert.True(File.Exists(Path.Combine(maps, "Crater", "Crater.mform")));
		Assert.True(File.Exists(Path.Combine(maps, "Crater", "preview.png")));
		Assert.Equal("MARSFORM Inc. - Crater", GameObject.Find(C + "Topbar/Title").GetComponent<Text>().text);

		float[,] flat = Heights();
		Click(C + "Toolbar/BtnTerraform");
		Stroke(new Vector3(60, 0, 0));
		float[,] painted = Heights();
		Assert.NotEqual(flat, painted);

		Click(C + "Toolbar/BtnFog"); // the fog hidden and shown again keeps its size
		var fog = Object.FindObjectOfType<MarsformFogEditor>().fog;
		Vector3 fogSize = fog.fogOfWarSize;
		Click(I + "Fog/BtnVisibility");
		Click(I + "Fog/BtnVisibility");
		Assert.Equal(fogSize, fog.fogOfWarSize);

		Click(C + "Toolbar/BtnSpawners");
		Click(I + "Spawners/BtnAdd");
		Drag(Vector3.zero, new Vector3(-80, 0, 60));
		Click(C + "Hierarchy/Spawners/0/AddWaypoint");
		Drag(Vector3.zero, new Vector3(-40, 0, 30));
		Click(C + "Toolbar/BtnResourceFields");
		Click(I + "ResourceFields/BtnAdd");
		Click(C + "Topbar/BtnSave", 3);

		// Collected from the load on; loading and using the loaded map must log nothing.
		var errors = CombatJobTests.Errors();
		Click(C + "Topbar/BtnLoad");
		GameObject.Find(C + "FileBrowser/FileName").GetComponent<InputField>().Enter("Crater");
		Engine.RunFrames(3);
		var se = Object.FindObjectOfType<MarsformSpawnerEditor>();
		// Heights come back exactly as painted.
		Assert.Equal(painted, Heights());
		MarsformSpawnerEditor.Spawner spawner = Assert.Single(se.spawners);
		// Placements are checked within 2 units because the drag lands through screen positions.
		Assert.True(Vector3.Distance(new Vector3(-80, 0, 60), spawner.go.transform.position) < 2f);
		Assert.True(Vector3.Distance(new Vector3(-40, 0, 30), Assert.Single(spawner.waypoints).go.transform.position) < 2f);
		Assert.Single(se.crystals);
		Assert.False(Object.FindObjectOfType<MarsformEditorUI>().progressWindow.activeSelf);
		Click(C + "Toolbar/BtnSpawners"); // the loaded map's handles are live: dragged, and the toolbar switches tools
		Drag(spawner.go.transform.position, new Vector3(-60, 0, 40));
		Assert.True(Vector3.Distance(new Vector3(-60, 0, 40), spawner.go.transform.position) < 2f);
		Click(C + "Toolbar/BtnResourceFields");
		Assert.Empty(errors);

		Click(C + "Topbar/BtnLeave");
		Engine.RunSeconds(2f);
		Click("Canvas/MainScreen/BtnSKIRMISH", 60);
		GameObject.Find("Canvas/SkirmishScreen/DLC").GetComponent<Dropdown>().Enter("Marsform");
		Engine.RunFrames(5);
		Transform list = GameObject.Find("Canvas/SkirmishScreen/mapListContent").transform;
		// The folder was emptied in the constructor, so this map is the only entry.
		Assert.Equal("Crater", list.GetChild(0).GetComponentInChildren<Text>().text);
		Click("Canvas/SkirmishScreen/mapListContent/" + list.GetChild(0).name);
		Click("Canvas/SkirmishScreen/BtnPlay");
		Engine.RunSeconds(8f);
		Assert.Equal("Init", SceneManager.GetActiveScene().name);
		// The briefing counts the one resource field placed.
		Assert.Equal("1", GameObject.Find("XX_loadingScreen/Canvas/txtResourceFields").GetComponent<Text>().text); // the briefing
		Assert.True(Vector3.Distance(new Vector3(-80, 0, 60), Assert.Single(WaveManager.Instance.spawnerPool.spawners).spawner.transform.position) < 2f);
		Assert.NotEmpty(WaveManager.Instance.waves.spawners[0].groups);
		Assert.Single(ResourcesManager.Instance.fieldGO);

		Input.SimulateKeyDown(KeyCode.Space); // the briefing's "continue"
		bool Enemies() => Object.FindObjectsOfType<AgentBehaviour.Agent>().Any(a => a.gameObject.activeInHierarchy);
		// Waits up to 40 × 2 s = 80 s for the first wave.
		for (int k = 0; k < 40 && !Enemies(); k++) Engine.RunSeconds(2f); // the first wave comes at its time
		Assert.True(Enemies());
	}

	[Fact]
	public void ANoiseLayerAddedGeneratesTheTerrainAndErosionWearsItDown()
	{
		NewProject("Ridge");
		float[,] flat = Heights();
		Click(C + "Toolbar/BtnTopology");
		Click(I + "Topology/Noise/BtnAddPerlin");
		Click(I + "Topology/Noise/BtnGenerate");
		float[,] noisy = Heights();
		Assert.NotEqual(flat, noisy);
		// Deleting the only layer empties the stack; the heights stay noisy and are the base for
		// erosion.
		Click(I + "Topology/Noise/Content/NoiseNode(Clone)/Delete");
		Assert.Empty(Object.FindObjectOfType<MarsformNoiseGenerator>().stack);

		Click(C + "Toolbar/BtnTerraform");
		Click(I + "Terraform/BtnErode", 30);
		Assert.NotEqual(noisy, Heights());
		Assert.False(Object.FindObjectOfType<MarsformEditorUI>().progressWindow.activeSelf);
	}
}
