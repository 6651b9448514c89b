/*
 * Subscribes to the pause, resume and restart events while enabled and unsubscribes on disable.
 * The three handlers have empty bodies, so these events change no audio.
 */
using UnityEngine;

public class AudioPause : MonoBehaviour
{
	void OnEnable()
	{
        EventManager.instance.AddListener<OnGamePause>(PauseAudio);
        EventManager.instance.AddListener<OnGameResume>(ResumeAudio);
		EventManager.instance.AddListener<OnGameRestartEvent>(PauseAudioRestart);
    }

	void OnDisable()
	{
        EventManager.instance.RemoveListener<OnGamePause>(PauseAudio);
        EventManager.instance.RemoveListener<OnGameResume>(ResumeAudio);
        EventManager.instance.RemoveListener<OnGameRestartEvent>(PauseAudioRestart);
    }

    void PauseAudioRestart(OnGameRestartEvent _event)
    {
    }

	void PauseAudio(OnGamePause _event)
	{
	}

	void ResumeAudio(OnGameResume _event)
	{
	}
}
