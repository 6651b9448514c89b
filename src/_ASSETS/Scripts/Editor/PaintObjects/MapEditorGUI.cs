/*
 * Draws an immediate-mode editor GUI. A row of tab buttons, each shown only when its show* flag is
 * set, picks the single window that OnGUI draws each frame. The windows act directly on the
 * terrain editor: resizing and recentering the terrain, resetting it, restoring heights from
 * undoStack, and swapping material presets. terraformActive is set true only while the Terraform
 * tab (index 1) is drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using Marsform;

public class MapEditorGUI : MonoBehaviour {

	//UI
	public MarsformTerrainEditor te;
	public MarsformSpawnerEditor se;

	/// <summary>
	/// Tab index: 0 project, 1 terraform, 2 light and material, 3 spawners, 4 settings.
	/// </summary>
	int selectedWindows;

	public bool showProject;
	public bool showTerraform;
	public bool showLightAndMaterial;
	public bool showSpawnerSettings;
	public bool showLevelSettings;

	/// <summary>
	/// Centered using the screen width at the moment the component is created.
	/// </summary>
	Rect projectWindow = new Rect(Screen.width/2 - 100, 100, 200, 300);
	Rect terraformWindow = new Rect(0, 100, 160, 400);
	Rect lightAndMaterialWindow = new Rect(0, 100, 200, 300);
	Rect spawnerWindow = new Rect(0, 100, 300, 400);
	Rect levelWindow = new Rect(0, 100, 250, 400);

	public bool terraformActive;

	//TERRAFORM
	string[] brushModes = {"add", "subtract", "grounding", "flatten", "terrace", "smooth"};

	/// <summary>
	/// Indexes brushModes in the same order as the switch in ShowSelectedBrushModes.
	/// </summary>
	int selectedBrushMode;

	//COLOR PICKER
	imColorPicker.IMColorPicker colorPicker;

	//BRUSH SETTINGS
	float radius = 50;

	float weight = 2.5f;

	//PROJECT SETTINGS
	string[] worldSizes = { "large", "medium", "small" };

	/// <summary>
	/// Defaults to "small", which the switch maps to 256.
	/// </summary>
	int selectedWorldSize = 2;

	public void OnGUI()
    {

		GUILayout.BeginHorizontal();
		if (showProject)
		{
			if (GUILayout.Button("Project"))
			{
				selectedWindows = 0;
			}
		}

		if (showTerraform)
		{
			if (GUILayout.Button("Terraform"))
			{
				selectedWindows = 1;
			}
		}
		if (showLightAndMaterial)
		{
			if (GUILayout.Button("Light & Material"))
			{
				selectedWindows = 2;
			}
		}
		if (showSpawnerSettings)
		{
			if (GUILayout.Button("Spawners"))
			{
				selectedWindows = 3;
			}
		}
		if (showLevelSettings)
		{
			if (GUILayout.Button("Settings"))
			{
				selectedWindows = 4;
			}
		}
		GUILayout.EndHorizontal();

		switch(selectedWindows)
		{
			case 0:
			// GUI.Window returns the rect after any drag, and storing it back keeps the window's
			// position from frame to frame.
			projectWindow = GUI.Window(0, projectWindow, ProjectWindow, "Project");
			terraformActive = false;
			break;
			case 1:
			terraformWindow = GUI.Window(1, terraformWindow, TerraformWindow, "Terraform");
			terraformActive = true;
			break;
			case 2:
			lightAndMaterialWindow = GUI.Window(2, lightAndMaterialWindow, LightAndMaterialWindow, "Light&Material Settings");
			terraformActive = false;
			break;
			case 3:
			spawnerWindow = GUI.Window(3, spawnerWindow, SpawnerWindow, "Spawner Settings");
			terraformActive = false;
			break;
		}

    }

	void ProjectWindow(int id)
	{
			//World size
			selectedWorldSize = GUILayout.SelectionGrid(selectedWorldSize, worldSizes, 3, GUI.skin.GetStyle("toggle"));

			if (GUILayout.Button("Set new size"))
			{
				switch(selectedWorldSize)
				{
					// Index 0 is 512 wide, 1 is 384, 2 is 256; the height stays 100.
					case 0: te.terrain.terrainData.size = new Vector3(512, 100, 512);
					break;
					case 1: te.terrain.terrainData.size = new Vector3(384, 100, 384);
					break;
					case 2: te.terrain.terrainData.size = new Vector3(256, 100, 256);
					break;
				}
				
				// Moves the terrain so its center sits at the world origin and its height range
				// spans -50..50. Example: 384 wide gives a position of (-192, -50, -192).
				// GetTerrainData then refreshes the editor's cached data.
				te.terrain.transform.position = new Vector3(-te.terrain.terrainData.size.x/2, -50, -te.terrain.terrainData.size.z/2);
				te.GetTerrainData();
			}

			//project info
			GUILayout.Label("Project name:");
	}

	void TerraformWindow(int id)
	{
		if (GUILayout.Button("Reset"))
		{
			te.ResetTerrain();
		}

		if (GUILayout.Button("Erode"))
		{
			
		}

		GUILayout.BeginHorizontal();
		//undo redo
		if (GUILayout.Button("<"))
		{
			// Replaces heightmapData with the array popped off undoStack and pushes it to the
			// terrain in one SetHeights call.
			float[,] d = te.undoStack.Pop();

			te.heightmapData = d;
			te.terrainData.SetHeights(0, 0, te.heightmapData);
		}

		if (GUILayout.Button(">"))
		{
		}

		GUILayout.EndHorizontal();
	}

	void ShowSelectedBrushModes()
	{
		// One column of toggles; each index maps to the BrushMode value of the same name.
		selectedBrushMode = GUILayout.SelectionGrid(selectedBrushMode, brushModes, 1, GUI.skin.GetStyle("toggle"));

		switch(selectedBrushMode)
		{
			case 0:
				te.brushPaint.brushMode = BrushPaint.BrushMode.add;
			break;
			case 1:
				te.brushPaint.brushMode = BrushPaint.BrushMode.subtract;
			break;
			case 2:
				te.brushPaint.brushMode = BrushPaint.BrushMode.grounding;
			break;
			case 3:
				te.brushPaint.brushMode = BrushPaint.BrushMode.flatten;
			break;
			case 4:
				te.brushPaint.brushMode = BrushPaint.BrushMode.terrace;
			break;
			case 5:
				te.brushPaint.brushMode = BrushPaint.BrushMode.smooth;
			break;
		}
	}

	void ShowBrushProfiles()
	{
		List<string> curveNames = new List<string>();

		for (int i = 0; i < te.brushPaint.profileCurves.Count; i++)
		{
			// Names are collected in list order, so the grid index is also the index into
			// profileCurves.
			curveNames.Add(te.brushPaint.profileCurves[i].curveName);
		}

		te.brushPaint.selectedProfileCurve = GUILayout.SelectionGrid(te.brushPaint.selectedProfileCurve, curveNames.ToArray(), 2);

		// GUI.changed is true after any control changed this frame; the projector then shows the
		// selected curve's brush texture.
		if (GUI.changed)
		{
			te.brushProjector.material.SetTexture("_ShadowTex", te.brushPaint.profileCurves[te.brushPaint.selectedProfileCurve].brushTexture);
		}
	}

	void ShowBrushRadius()
	{
		GUILayout.Label("Radius: " + radius.ToString());
		radius = GUILayout.HorizontalSlider(radius, 1, 100);
		// The slider runs from 1 to 100, and the cast truncates, so 42.7 gives a radius of 42.
		te.radius = (int)radius;
	}

	void ShowBrushWeight()
	{
	}

	void ShowFogWeight()
	{
	}

	void ShowFogColor()
	{
	}

	void LightAndMaterialWindow(int id)
	{
		for (int i = 0; i < te.terrainMaterialPresets.Count; i++)
		{
			if (GUILayout.Button(te.terrainMaterialPresets[i].name))
			{
				// Makes the chosen preset the terrain's material.
				te.terrain.materialTemplate = te.terrainMaterialPresets[i];
			}
		}
	}

	void SpawnerWindow(int id)
	{

	}
}
