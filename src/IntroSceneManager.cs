/*
 * Plays the localized intro video while the mission scene loads in the background with activation
 * held back, then shows a skip button once loading is ready. The scene switches only when
 * MissionScene is called. The P key toggles pause.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;

public class IntroSceneManager : MonoBehaviour
{
	private IEnumerator Start()
	{
		string _p = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Application.streamingAssetsPath, "Video"), "Intro"), "intro_" + LocalizationManager.CurrentLanguage + ".mp4");
		// The check uses the full streaming-assets path, but the player receives a file URL built
		// from the language name; a missing language falls back to English.
		if (System.IO.File.Exists(_p))
		{
			_p = "file:///Video/Intro/intro_" + LocalizationManager.CurrentLanguage + ".mp4";
		}
		else
		{
			Debug.Log("intro does not exist in " + LocalizationManager.CurrentLanguage + " fallback to english");
			_p = "file:///Video/Intro/intro_English.mp4";
		}

		this.ump.Path = _p;
		this.ump.Play();
		MasterAudio.StopPlaylist();
		this.aop = Application.LoadLevelAsync("02_missionScene");
		this.aop.allowSceneActivation = false;
		// While activation is held back, Unity stops progress at 0.9, so this loop waits for a
		// fully loaded scene that is not yet active.
		while (this.aop.progress < 0.9f)
		{
			yield return null;
		}
		this.btnSkip.gameObject.SetActive(true);
		yield break;
	}

	public void MissionScene()
	{
		this.aop.allowSceneActivation = true;
	}

	private void LateUpdate()
	{
		if (Input.GetKeyUp(KeyCode.P))
		{
			if (this.ump.IsPlaying)
			{
				this.ump.Pause();
			}
			else
			{
				this.ump.Play();
			}
		}
	}

	public UniversalMediaPlayer ump;

	public GameObject btnSkip;

	private AsyncOperation aop;
}
