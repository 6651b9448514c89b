// Job 25: the Marsform map editor on the start program's MARSFORM scene: a new map with terrain, spawner, waypoint and
// crystal saved to its .mform file and loaded back; a brush stroke undone.
using System;
using System.IO;
using Marsform;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MarsformTests
{
	readonly string maps;

	public MarsformTests()
	{
		string dir = Path.Combine(Path.GetTempPath(), "mars-tests-marsform");
		Environment.SetEnvironmentVariable("MARS_PERSISTENT", dir);
		maps = Path.Combine(dir, "Marsform", "Maps");
		if (Directory.Exists(maps)) Directory.Delete(maps, true);
		Directory.CreateDirectory(maps);
		Engine.Reset();
		Scenes.Register();
		Engine.LoadScene("MARSFORM");
		Engine.RunFrames(2);
	}

	static Text Label(string text) { Text t = new GameObject(text).AddComponent<Text>(); t.text = text; return t; }

	// A stroke of the raise brush where the mouse points at the terrain (right of the map's centre).
	static void Stroke(MarsformEditorUI ui, MarsformTerrainEditor te)
	{
		te.rayTimeInterval = 0f;
		ui.ShowInspector(2);
		te.radius = 30;
		te.weight = 0.05f;
		Input.SimulateMouse(new Vector3(1300, 540, 0), 0);
		Engine.RunFrames(2);
	}

	[Fact]
	public void ANewMapSavedToMformLoadsBack()
	{
		var ui = Object.FindObjectOfType<MarsformEditorUI>();
		var te = Object.FindObjectOfType<MarsformTerrainEditor>();
		var se = Object.FindObjectOfType<MarsformSpawnerEditor>();
		ui.CreateNewProject(Label("Crater"), Label("two craters"));
		Engine.RunFrames(2);
		Assert.True(File.Exists(Path.Combine(maps, "Crater", "Crater.mform")));
		Assert.True(File.Exists(Path.Combine(maps, "Crater", "preview.png")));

		Stroke(ui, te);
		float[,] painted = te.terrainData.GetHeights(0, 0, 257, 257);
		GameObject spawnerUI = se.AddSpawner(new Vector3(-100, 0, 80), 6);
		se.AddWaypoint(spawnerUI, new Vector3(-40, 0, 30), 3);
		se.AddCrystalUI();
		ui.SaveProject();
		Engine.RunFrames(2);

		ui.LoadProject(Path.Combine(maps, "Crater"));
		Engine.RunFrames(3);
		Assert.Equal(painted, te.terrainData.GetHeights(0, 0, 257, 257));
		Assert.Single(se.spawners);
		Assert.Equal(new Vector3(-100, 0, 80), se.spawners[0].go.transform.position);
		Assert.Equal(6f, se.spawners[0].radius);
		Assert.Equal(new Vector3(-40, 0, 30), se.spawners[0].waypoints[0].go.transform.position);
		Assert.Equal(3f, se.spawners[0].waypoints[0].radius);
		Assert.Single(se.crystals);
		Assert.False(ui.progressWindow.activeSelf);
	}

	[Fact]
	public void UndoRestoresTheHeightsBeforeTheStroke()
	{
		var ui = Object.FindObjectOfType<MarsformEditorUI>();
		var te = Object.FindObjectOfType<MarsformTerrainEditor>();
		ui.CreateNewProject(Label("Ridge"), Label(""));
		Engine.RunFrames(2);
		float[,] before = te.terrainData.GetHeights(0, 0, 257, 257);
		Stroke(ui, te);
		Assert.NotEqual(before, te.terrainData.GetHeights(0, 0, 257, 257));

		var gui = ui.gameObject.AddComponent<MapEditorGUI>();
		gui.te = te;
		gui.showTerraform = true;
		GUI.PressButton("Terraform");
		GUI.PressButton("<");
		Engine.RunFrames(1);
		Assert.Equal(before, te.terrainData.GetHeights(0, 0, 257, 257));
	}
}
