using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

// Animations of the mission loading screen: the waveform bars that move while the mission's intro briefing plays, and the
// ambient music brought back when the player continues.
public class LoadingUIAnimationEvents : MonoBehaviour
{
	public AudioSource audioSource;
	public List<RectTransform> waveformBars = new List<RectTransform>();
	public float maxBarHeight = 40f;
	public float ambientFadeTime = 3f;

	public IEnumerator GenerateWaveform()
	{
		while (audioSource != null && audioSource.isPlaying)
		{
			for (int i = 0; i < waveformBars.Count; i++)
			{
				waveformBars[i].sizeDelta = new Vector2(waveformBars[i].sizeDelta.x, Random.Range(0.1f, 1f) * maxBarHeight);
			}
			yield return null;
		}
		for (int i = 0; i < waveformBars.Count; i++)
		{
			waveformBars[i].sizeDelta = new Vector2(waveformBars[i].sizeDelta.x, 0);
		}
	}

	public void FadeAmbientSound()
	{
		MasterAudio.FadePlaylistToVolume(1, ambientFadeTime);
	}
}
