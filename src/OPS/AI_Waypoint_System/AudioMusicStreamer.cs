/*
 * Plays soundtrack clips loaded by name from Resources. Music starts on the game-start event and
 * fades out on game over. A working list of tracks is emptied one entry per play and refilled from
 * the inspector list when empty. LateUpdate moves to the next track when the current clip has
 * stopped and streaming is enabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AudioMusicStreamer : MonoBehaviour
{
	public AudioSource musicSource;
	public bool randomTrack;
	public List<MusicTracks> musicTracks = new List<MusicTracks>();
	public int currentTrack = -1;
	/// <summary>
	/// Track names picked by GetIndex, the current one and the one before it.
	/// </summary>
	private string lastFileName = string.Empty, currentFileName = string.Empty;

	/// <summary>
	/// Working queue: each entry is removed once played, so a track plays once per pass through the
	/// list.
	/// </summary>
	private List<MusicTracks> tempTracks = new List<MusicTracks>();

	/// <summary>
	/// Gates the auto-advance in Check; it is false while paused or fading, so a silent source does
	/// not start the next track.
	/// </summary>
	private bool isEnabled = false;

	void OnEnable()
	{
		EventManager.instance.AddListener<OnStartGameEvent>(StartStream);
		EventManager.instance.AddListener<GameOverEvent>(StopStream);
	}

	void OnDisable()
	{
        EventManager.instance.RemoveListener<OnStartGameEvent>(StartStream);
        EventManager.instance.RemoveListener<GameOverEvent>(StopStream);
    }

	public void StartStream(OnStartGameEvent _event)
	{
		musicSource.volume = 1;
		StreamMusic2(GetIndex());
	}

	public void StopStream(GameOverEvent _event)
	{
        isEnabled = false;
        // Waits 3 s, then fades volume to 0 over 1 s and stops the source; isEnabled is cleared
        // first so Check does not restart the music during the fade.
        musicSource.DOFade(0, 1).OnComplete(() => { musicSource.Stop(); }).SetDelay(3);
	}
	public void FadeOut()
	{
		isEnabled = false;
		musicSource.DOFade(0, 1).OnComplete(() => { musicSource.Stop(); });
	}
	public void PlayStream()
	{
		musicSource.volume = 1;
		StreamMusic2(GetIndex());
	}

	public void PauseStream()
	{
		isEnabled = false;
		musicSource.Pause();
	}

	public void UnpauseStream()
	{
		isEnabled = true;
		musicSource.UnPause();
	}

	private void BuildTrackList()
	{
		for(int i = 0; i < musicTracks.Count; i++)
		{
			tempTracks.Add(new MusicTracks(musicTracks[i].track, musicTracks[i].type));
		}
	}

	private void StreamMusic2(int _index)
	{
		// The path plus the track name must match a clip under a Resources folder; _index comes
		// from GetIndex, which has already unloaded the previous clip.
		AudioClip _clip = (AudioClip)Resources.Load("Audio/Music/Soundtrack/" + tempTracks[_index].track);

		musicSource.clip = _clip;
		musicSource.Play();

		// Removing the played entry shortens the list, so the next sequential pick counts from the
		// shortened list.
		tempTracks.RemoveAt(_index);
		isEnabled = true;
	}

	void Start()
	{
		BuildTrackList();
	}

	void LateUpdate()
	{
		Check();

		// The Period key skips straight to the next track.
		if (Input.GetKeyUp(KeyCode.Period))
		{
			StreamMusic2(GetIndex());
		}
	}

	private void Check()
	{
		if (isEnabled && musicSource != null && musicSource.clip != null && !musicSource.isPlaying)
		{
            int index = GetIndex();
            StreamMusic2(index);
		}
	}

	public int GetIndex()
	{
		int _i = -1;
		lastFileName = currentFileName;

		
			// Clears the source's clip before unloading it to free the old clip's memory ahead of
			// the next load.
			if (musicSource.clip != null)
			{
				AudioClip _clip = musicSource.clip;
                    
                    musicSource.clip = null;
				_clip.UnloadAudioData();
				Resources.UnloadAsset(_clip);
			}
		

		// When the queue is used up, it is refilled with the inspector entries themselves rather
		// than copies.
		if (tempTracks.Count == 0 || tempTracks == null)
		{
			tempTracks = new List<MusicTracks>();

			// Re-copy the original back in when run out of tracks.
			for (int i = 0; i < musicTracks.Count; i++)
			{
				tempTracks.Add(musicTracks[i]);
			}
		}

		if (randomTrack)
		{
			_i = Random.Range(0, tempTracks.Count);

			currentTrack = _i;
		}
		else
		{
			// Sequential example: with A,B,C and currentTrack -1, the pick is 0 (A), leaving B,C;
			// the next pick is 1 (C), leaving B; 2 is out of range, so it wraps to 0 (B).
			if (currentTrack + 1 >= tempTracks.Count)
			{
				currentTrack = 0;
			}
			else
			{
				currentTrack++;
			}
			_i = currentTrack;
		}

		currentFileName = tempTracks[_i].track;
		return _i;
	}

	[System.Serializable]
	public class MusicTracks
	{
		public string track;
		public MusicType type;

		public MusicTracks(string _track, MusicType _type)
		{
			track = _track;
			type = _type;
		}
	}

	public enum MusicType
	{
		normal,
		intense
	}
}
