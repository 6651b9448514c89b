using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

// Subtitles of the intro and outro videos: StartCutscene shows the lines of the chosen cutscene at their times (seconds
// from the start) in the current language; Stop ends them.
public class CutsceneLocalisation : MonoBehaviour
{
	public enum CutsceneType
	{
		Intro,
		OUTRO
	}

	[System.Serializable]
	public class Line
	{
		public float time;
		public string term;
	}

	public CutsceneType type;
	public Text subtitle;
	public List<Line> introLines = new List<Line>();
	public List<Line> outroLines = new List<Line>();

	public void StartCutscene()
	{
		Stop();
		StartCoroutine(PlayLines(type == CutsceneType.Intro ? introLines : outroLines));
	}

	public void Stop()
	{
		StopAllCoroutines();
		subtitle.text = string.Empty;
	}

	IEnumerator PlayLines(List<Line> _lines)
	{
		float start = Time.unscaledTime;
		for (int i = 0; i < _lines.Count; i++)
		{
			while (Time.unscaledTime - start < _lines[i].time)
			{
				yield return null;
			}
			subtitle.text = LocalizationManager.GetTranslation(_lines[i].term);
		}
	}
}
