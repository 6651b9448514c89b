// The Marsform editor's screen (scene MARSFORM): the start window, the new-project and save-as windows, the file browser's window,
// the toolbar that opens the inspectors, their controls, the list entries of spawners, waypoints, crystals and noise layers,
// the workshop's publish window and popups. Each control is wired to the editor's method as the scene's inspector holds it.
using System;
using System.IO;
using Marsform;
using TorsaNex.Steam.UI;
using TorsaNex.uMyGUI;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void MarsformEditor(Builder s)
	{
		const string C = "Canvas/";
		GameObject o = s.Object("Marsform");
		MarsformEditorUI ui = o.GetComponent<MarsformEditorUI>();
		MarsformTerrainEditor te = o.GetComponent<MarsformTerrainEditor>();
		MarsformSpawnerEditor se = o.GetComponent<MarsformSpawnerEditor>();
		MarsformFogEditor fe = o.GetComponent<MarsformFogEditor>();
		MarsformTopologyGenerator topology = o.GetComponent<MarsformTopologyGenerator>();
		MarsformNoiseGenerator noise = o.GetComponent<MarsformNoiseGenerator>();
		MarsformSteamWorkshop2 workshop = o.GetComponent<MarsformSteamWorkshop2>();
		MarsformSteamWorkshopUI publish = o.GetComponent<MarsformSteamWorkshopUI>();
		s.Add("Canvas", "Canvas");
		Button Btn(string path, Action click) { var b = (Button)UI(s, path, "Button"); b.onClick.AddListener(() => click()); return b; }
		Text Txt(string path) { return (Text)UI(s, path, "Text"); }
		Slider Sld(string path, float min, float max, float value, Action<float> change)
		{
			var sl = (Slider)UI(s, path, "Slider");
			(sl.minValue, sl.maxValue) = (min, max);
			sl.SetValueWithoutNotify(value);
			sl.onValueChanged.AddListener(v => change(v));
			return sl;
		}
		// an input field shows what is typed in its Text child (Unity's InputField.textComponent)
		InputField Field(string path, out Text shown)
		{
			var f = (InputField)UI(s, path, "InputField");
			Text t = shown = Txt(path + "/Text");
			f.onValueChanged.AddListener(v => t.text = v);
			return f;
		}

		// the start window: new project, load, workshop, leave
		ui.startWindow = s.Object(C + "StartWindow");
		Btn(C + "StartWindow/BtnNew", ui.OpenNewWindow);
		Btn(C + "StartWindow/BtnLoad", () => s.Object(C + "FileBrowser").SetActive(true));
		ui.btnWorkshopStartWindow = Btn(C + "StartWindow/BtnWorkshop", workshop.OpenWorkshop).gameObject;
		Btn(C + "StartWindow/BtnLeave", ui.QuitMarsform);
		// the new project window: name and description typed, create (its click is added by the editor at Start)
		ui.newWindow = s.Inactive(C + "NewWindow");
		ui.newProjectInputField = Field(C + "NewWindow/ProjectName", out ui.txtNewWindowProjectName);
		Field(C + "NewWindow/Description", out ui.txtNewWindowDescription);
		ui.btnNewWindowCreate = (Button)UI(s, C + "NewWindow/BtnCreate", "Button");
		Btn(C + "NewWindow/BtnCancel", ui.CloseNewWindow);
		// save as: the new name typed, save
		ui.saveAsWindow = s.Inactive(C + "SaveAsWindow");
		ui.saveAsTxt = Field(C + "SaveAsWindow/SaveAsName", out _);
		Btn(C + "SaveAsWindow/BtnSave", ui.SaveAsProject);
		Btn(C + "SaveAsWindow/BtnCancel", ui.CloseSaveAs);
		// the file browser's window (the package is not rebuilt): a project of the maps folder is opened by its name
		ui.fileBrowser = (AldaZa.Steamworks.FileBrowser)s.Add(C + "FileBrowser", "FileBrowser");
		InputField file = Field(C + "FileBrowser/FileName", out _);
		file.onEndEdit.AddListener(name =>
		{
			if (string.IsNullOrWhiteSpace(name) || !Directory.Exists(Path.Combine(ui.fileBrowser.rootPath, name))) return;
			s.Object(C + "FileBrowser").SetActive(false);
			ui.mapName = name;
			ui.LoadProject(Path.Combine(ui.fileBrowser.rootPath, name));
		});
		Btn(C + "FileBrowser/BtnCancel", () => s.Object(C + "FileBrowser").SetActive(false));
		s.Inactive(C + "FileBrowser");

		// the top bar: title, new, save, save as, load, publish, leave; shading (shaded/wire) and music
		ui.topbar = (RectTransform)UI(s, C + "Topbar", "RectTransform");
		ui.txtTitle = Txt(C + "Topbar/Title");
		Btn(C + "Topbar/BtnNew", ui.OpenNewWindow);
		Btn(C + "Topbar/BtnSave", ui.SaveProject);
		Btn(C + "Topbar/BtnSaveAs", ui.OpenSaveAs);
		Btn(C + "Topbar/BtnLoad", () => s.Object(C + "FileBrowser").SetActive(true));
		Btn(C + "Topbar/BtnLeave", ui.QuitMarsform);
		ui.shadingBarGroup = (CanvasGroup)UI(s, C + "ShadingBar", "CanvasGroup");
		Btn(C + "ShadingBar/BtnShaded", ui.SetShaded);
		Btn(C + "ShadingBar/BtnWire", ui.SetWire);
		Btn(C + "ShadingBar/BtnMusicPause", ui.PauseMusic);
		Btn(C + "ShadingBar/BtnMusicPlay", ui.PlayMusic);
		Btn(C + "ShadingBar/BtnMusicNext", ui.NextMusic);
		ui.mouseHeadUp = s.Inactive(C + "MouseHeadUp");
		ui.mouseHeadUpTxt = Txt(C + "MouseHeadUp/Text");
		ui.tooltip = (RectTransform)UI(s, C + "Tooltip", "RectTransform");
		ui.txtTooltip = Txt(C + "Tooltip/Text");
		s.Inactive(C + "Tooltip");
		ui.txtProgressStatus = Txt(C + "ProgressWindow/Status");
		s.Inactive(C + "ProgressWindow");

		// the toolbar: a button per inspector (0 project, 1 topology and noise, 2 terraform, 3 material and light, 4 build grid,
		// 5 resource fields, 6 spawners and paths, 7 fog of war, 8 map settings)
		ui.toolbar = (RectTransform)UI(s, C + "Toolbar", "RectTransform");
		ui.inspectorGroup = (CanvasGroup)UI(s, C + "Inspector", "CanvasGroup");
		string[] inspectors = { "Project", "Topology", "Terraform", "MaterialLight", "BuildGrid", "ResourceFields", "Spawners", "Fog", "Settings" };
		for (int i = 0; i < inspectors.Length; i++)
		{
			int index = i;
			Btn(C + "Toolbar/Btn" + inspectors[i], () => ui.ShowInspector(index));
			ui.inspectors.Add(s.Inactive(C + "Inspector/" + inspectors[i]));
		}
		string I = C + "Inspector/";

		// 0 project: save, save as, preview picture, workshop browse and publish, tooltips
		Btn(I + "Project/BtnSave", ui.SaveProject);
		Btn(I + "Project/BtnSaveAs", ui.OpenSaveAs);
		Btn(I + "Project/BtnCamera", ui.ShowCamera);
		ui.btnWorkshop = Btn(I + "Project/BtnWorkshop", workshop.OpenWorkshop).gameObject;
		ui.btnPublish = Btn(I + "Project/BtnPublish", publish.ShowWorkshopPublish).gameObject;
		ui.tooltipToggle = (Toggle)UI(s, I + "Project/Tooltips", "Toggle");
		ui.tooltipToggle.onValueChanged.AddListener(ui.SetTooltipSetting);
		ui.cameraUI = s.Inactive(C + "CameraUI");
		Btn(C + "CameraUI/BtnShoot", ui.CreatePreviewImage);
		Btn(C + "CameraUI/BtnCancel", ui.CancelCamera);
		ui.cameraFlash = (Image)UI(s, C + "CameraUI/Flash", "Image");
		ui.cameraPreviewWindow = s.Inactive(C + "CameraPreview");
		ui.cameraPreviewWindowTexture = (RawImage)UI(s, C + "CameraPreview/Image", "RawImage");
		Btn(C + "CameraPreview/BtnOK", ui.HideCameraPreviewWindow);
		Btn(C + "CameraPreview/BtnAgain", ui.ShowCamera);

		// 1 topology: the generator (preset, octaves, frequency, lacunarity, persistence, range, apply) and the noise stack
		topology.previewImage = (RawImage)UI(s, I + "Topology/Preview", "RawImage");
		string[] presets = { "Ridged", "Perlin", "Billow" };
		for (int i = 0; i < presets.Length; i++) { int p = i; Btn(I + "Topology/Btn" + presets[i], () => topology.Select(p)); }
		topology.octaveCountSlider = Sld(I + "Topology/OctaveCount", 1, 8, 4, topology.SetOctaveCount);
		topology.frequencySlider = Sld(I + "Topology/Frequency", 0.1f, 2, 0.3f, topology.SetFrequency);
		topology.lacunaritySlider = Sld(I + "Topology/Lacunarity", 1, 4, 3, topology.SetLacunarity);
		topology.persistenceSlider = Sld(I + "Topology/Persistence", 0.1f, 4, 4, topology.SetPersistence);
		Sld(I + "Topology/MinRange", 0, 0.5f, 0.5f, topology.SetMinRange);
		Sld(I + "Topology/MaxRange", 0.5f, 1, 1, topology.SetMaxRange);
		foreach (string t in new[] { "txtOctaveCount", "txtFrequency", "txtLacunarity", "txtPersistence", "txtRange" }) s.Set(topology, t, Txt(I + "Topology/" + t));
		Btn(I + "Topology/BtnApply", topology.ApplyHeights);
		noise.nodeContent = (RectTransform)UI(s, I + "Topology/Noise/Content", "RectTransform");
		Btn(I + "Topology/Noise/BtnAddPerlin", noise.AddPerlinNode);
		Btn(I + "Topology/Noise/BtnAddRidged", noise.AddRidgedNode);
		Btn(I + "Topology/Noise/BtnGenerate", noise.Generate);
		Txt("Prefabs/NoiseNode/Text");
		UI(s, "Prefabs/NoiseNode/Select", "Button");
		UI(s, "Prefabs/NoiseNode/Delete", "Button");
		noise.uiNode = s.Object("Prefabs/NoiseNode");

		// 2 terraform: brushes, radius, weight, terraces, erode, reset (with its dialog)
		string[] brushes = { "Raise", "Lower", "Ground", "Flatten", "Terrace", "Smooth" };
		for (int i = 0; i < brushes.Length; i++) { int b = i; Btn(I + "Terraform/Btn" + brushes[i], () => te.SetBrush(b)); }
		(te.radius, te.weight) = (30, 0.002f); // the brush as the editor opens it: 30 m, weight 0.02 on the slider
		ui.radiusSlider = Sld(I + "Terraform/Radius", 1, 100, te.radius, ui.SetRadius);
		ui.weightSlider = Sld(I + "Terraform/Weight", 0, 0.1f, 0.02f, ui.SetWeight);
		ui.terracesSlider = Sld(I + "Terraform/Terraces", 2, 20, te.terraces, ui.SetTerraces);
		ui.terracesTitle = s.Object(I + "Terraform/TerracesTitle");
		(ui.txtRadius, ui.txtWeight, ui.txtTerraces) = (Txt(I + "Terraform/txtRadius"), Txt(I + "Terraform/txtWeight"), Txt(I + "Terraform/txtTerraces"));
		Btn(I + "Terraform/BtnErode", ui.ErodeTerrain);
		Btn(I + "Terraform/BtnReset", ui.ShowResetTerrainDialog);
		ui.resetTerrainDialog = s.Inactive(C + "ResetTerrainDialog");
		Btn(C + "ResetTerrainDialog/BtnYes", () => { te.ResetTerrain(); ui.HideResetTerrainDialog(); });
		Btn(C + "ResetTerrainDialog/BtnNo", ui.HideResetTerrainDialog);

		// 3 material and light presets
		for (int i = 0; i < te.terrainMaterialPresets.Count; i++) { int m = i; Btn(I + "MaterialLight/BtnMaterial" + i, () => ui.SetMaterial(m)); }
		for (int i = 0; i < te.lightPresets.Count; i++) { int l = i; Btn(I + "MaterialLight/BtnLight" + i, () => te.SetLight(l)); }

		// 4 build grid: its size is the handle's radius (x 10 m), shown as a grid or as the mesh
		se.buildGird.radius = 6f; // a 60 m build grid, as the missions have
		se.buildGridMesh.transform.localScale = new Vector3(6f, 1f, 6f);
		(se.gps = s.Object("_BuildGrid").GetComponent<GridProjectionSystem>()).gridLayer = "GridGlobal"; // the grid shown over the terrain
		se.gps.projectionLayer = 1 << LayerMask.NameToLayer("Terrain");
		se.gps.gridMaterialOK = se.gps.gridMaterialNotOK = new Material((Shader)null) { name = "BuildGrid" };
		Btn(I + "BuildGrid/BtnGenerate", se.GenerateGrid);
		Btn(I + "BuildGrid/BtnReset", se.ResetGrid);

		// 5 resource fields and 6 spawners: add; their entries (select, waypoint, delete) go to the lists of the hierarchy panel,
		// which stays open; the handles are dragged over the terrain with the mouse (3 m spheres)
		foreach (string h in new[] { "Spawner", "Waypoint", "Crystal" }) s.Object("Prefabs/" + h).GetComponent<SphereCollider>().radius = 3f;
		Btn(I + "ResourceFields/BtnAdd", se.AddCrystalUI);
		se.hierarchyCrystals = (RectTransform)UI(s, C + "Hierarchy/ResourceFields", "RectTransform");
		Btn(I + "Spawners/BtnAdd", se.AddSpawnerUI);
		se.hierarchySpawners = (RectTransform)UI(s, C + "Hierarchy/Spawners", "RectTransform");
		foreach (string b in new[] { "Button", "AddWaypoint", "DeleteSpawner" }) UI(s, "Prefabs/SpawnerUI/" + b, "Button");
		s.Add("Prefabs/SpawnerUI/Button/Text", "TextMeshProUGUI");
		UI(s, "Prefabs/SpawnerUI/Highlight", "Image");
		UI(s, "Prefabs/WaypointUI/DeleteWaypoint", "Button");
		UI(s, "Prefabs/WaypointUI/Highlight", "Image");
		foreach (string b in new[] { "Button", "DeleteCrystal" }) UI(s, "Prefabs/CrystalUI/" + b, "Button");
		s.Add("Prefabs/CrystalUI/Button/Text", "TextMeshProUGUI");
		UI(s, "Prefabs/CrystalUI/Highlight", "Image");

		// 7 fog of war: colour, radius, weight, visibility, reset (with its dialog)
		fe.colorPicker = (UnityEngine.UI.Extensions.ColorPicker.ColorPickerControl)s.Add(I + "Fog/ColorPicker", "ColorPickerControl");
		fe.colorField = (Image)UI(s, I + "Fog/BtnColor", "Image");
		Btn(I + "Fog/BtnColor", fe.OpenColorPicker);
		fe.radiusSlider = Sld(I + "Fog/Radius", 1, 100, 10, fe.SetRadius);
		fe.weightSlider = Sld(I + "Fog/Weight", 0, 1, 0.5f, fe.SetFogWeight);
		(fe.txtRadius, fe.txtFogWeight) = (Txt(I + "Fog/txtRadius"), Txt(I + "Fog/txtWeight"));
		(fe.mouseHeadUp, fe.mouseHeadUpTxt) = (ui.mouseHeadUp, ui.mouseHeadUpTxt);
		Btn(I + "Fog/BtnVisibility", fe.SetVisibility);
		Btn(I + "Fog/BtnReset", ui.ShowResetFogDialog);
		ui.resetFogDialog = s.Inactive(C + "ResetFogDialog");
		Btn(C + "ResetFogDialog/BtnYes", () => { fe.ResetFog(); ui.HideResetFogDialog(); });
		Btn(C + "ResetFogDialog/BtnNo", ui.HideResetFogDialog);

		// 8 map settings: the map size
		Toggle[] sizes = new Toggle[3];
		for (int i = 0; i < 3; i++)
		{
			int size = i;
			sizes[i] = (Toggle)UI(s, I + "Settings/Size" + "SML"[i], "Toggle");
			sizes[i].onValueChanged.AddListener(on => { if (on) ui.SetTerrainSize(size); });
		}
		(ui.toggleSettingsMapSizeS, ui.toggleSettingsMapSizeM, ui.toggleSettingsMapSizeL) = (sizes[0], sizes[1], sizes[2]);

		// the workshop's publish window: title, description, preview, map check, upload with its progress
		const string W = C + "Publish/";
		publish.workshopPublish = (CanvasGroup)UI(s, C + "Publish", "CanvasGroup");
		ui.publishWindow = s.Object(C + "Publish");
		publish.publishTitle = Field(W + "Title", out _);
		publish.publishDescription = Field(W + "Description", out _);
		publish.publishPreviewImage = (RawImage)UI(s, W + "Preview", "RawImage");
		Btn(W + "BtnEditPreview", publish.EditPreviewImage);
		Btn(W + "BtnReloadPreview", publish.ReloadPreviewImage);
		publish.uploadCheckWindow = s.Object(W + "MapCheck");
		foreach (string c in new[] { "crystalOK", "crystalNotOK", "spawnersOK", "spawnersNotOK", "terrainOK", "terrainNotOK", "mapOK", "mapNotOK" })
			s.Set(publish, c, s.Object(W + "MapCheck/" + c));
		Btn(W + "MapCheck/BtnContinue", publish.MapCheckContinue);
		Btn(W + "BtnUpload", publish.UploadMap);
		Btn(W + "BtnClose", publish.CloseWorkshopPublish);
		publish.uploadWindow = s.Inactive(W + "Upload");
		publish.uploadProgressBar = (RectTransform)UI(s, W + "Upload/Progress", "RectTransform");
		publish.uploadProgressStatusTxt = Txt(W + "Upload/Status");
		s.Inactive(C + "Publish");

		// the workshop kit's popups: a message ("text": Steam's answer) and the browsers of the editor and of the skirmish screen
		var popups = (uMyGUI_PopupManager)s.Add("Popups", "uMyGUI_PopupManager");
		popups.m_popupNames = new[] { "text", "steam_ugc_browse_marz", "steam_ugc_browse_marz_skirmish" };
		var browse = (SteamWorkshopPopupBrowse)s.Add("Prefabs/PopupBrowse", "SteamWorkshopPopupBrowse");
		s.Set(browse, "m_browseUI", s.Add("Prefabs/PopupBrowse/Browser", "SteamWorkshopUIBrowse"));
		var browseSkirmish = (SteamWorkshopPopupBrowse)s.Add("Prefabs/PopupBrowseSkirmish", "SteamWorkshopPopupBrowse");
		s.Set(browseSkirmish, "m_browseUI", s.Add("Prefabs/PopupBrowseSkirmish/Browser", "SteamWorkshopUIBrowse"));
		popups.m_popupPrefabs = new uMyGUI_Popup[] { (uMyGUI_Popup)s.Add("Prefabs/PopupText", "uMyGUI_PopupText"), browse, browseSkirmish };
	}
}
