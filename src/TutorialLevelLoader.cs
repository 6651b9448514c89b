/*
 * Adds a debug button that loads the tutorial. The button writes the tutorial level into
 * LevelName, loads the loading scene and then destroys the mission scene object. The button
 * appears only after a DebugModeEvent enables it, and outside dev mode the component disables
 * itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutorialLevelLoader : MonoBehaviour
{
	private void OnEnable()
	{
		EventManager.instance.AddListener<DebugModeEvent>(new EventManager.EventDelegate<DebugModeEvent>(this.EnableDebugEditor));
	}

	private void OnDisable()
	{
		EventManager.instance.RemoveListener<DebugModeEvent>(new EventManager.EventDelegate<DebugModeEvent>(this.EnableDebugEditor));
	}

	private void EnableDebugEditor(DebugModeEvent _event)
	{
		this.isEditorEnabled = _event.enabled;
	}

	private void Start()
	{
		if (!CommandLineReader.DevMode)
		{
			base.enabled = false;
		}
	}

	private void OnGUI()
	{
		if (!this.isEditorEnabled)
		{
			return;
		}
		if (GUILayout.Button("Load Tutorial", new GUILayoutOption[0]))
		{
			base.StartCoroutine(this.LoadTutorialLevelIE());
		}
	}

	private IEnumerator LoadTutorialLevelIE()
	{
		LevelName.Instance.level = "Tutorial";
		LevelName.Instance.levelID = this.levelID;
		LevelName.Instance.levelDifficultyID = DBSystemManager.Instance.loadedDataFolderID;
		yield return null;
		AsyncOperation _aop = Application.LoadLevelAsync("XX_loadingScene");
		// Activation is allowed from the start, so the loading scene activates as soon as it is
		// ready; the loop only waits for that point before destroying missionScene.
		_aop.allowSceneActivation = true;
		while (_aop.progress < 0.9f)
		{
			yield return null;
		}
		_aop.allowSceneActivation = true;
		UnityEngine.Object.Destroy(this.missionScene);
		yield break;
	}

	public string levelID;

	public GameObject missionScene;

	private bool isEditorEnabled;
}
