// Stand-in for Dark Tonic's DarkTonic.MasterAudio.SoundGroupVariation, PlaySoundResult and SoundGroupAttribute: one voice of a sound group; it plays its AudioSource's clip (none while art is blank, so it ends on the next frame) and raises SoundFinished when it ends or is stopped.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class SoundGroupVariation : MonoBehaviour
	{
		public delegate void SoundFinishedEventHandler();
		public event SoundFinishedEventHandler SoundFinished;

		internal string groupName;
		internal Transform source;
		Transform follow;
		bool playing;
		int startFrame;
		float fadeEnd = -1f;

		public AudioSource VarAudio { get; private set; }
		public bool IsPlaying { get { return this.playing; } }

		void Awake() { this.VarAudio = this.gameObject.AddComponent<AudioSource>(); }

		internal void Play(float volume, Transform source, Vector3 position, bool follow)
		{
			this.SoundFinished = null;
			this.source = source;
			this.follow = follow ? source : null;
			this.transform.position = position;
			this.fadeEnd = -1f;
			this.VarAudio.volume = volume;
			this.VarAudio.Play();
			this.playing = true;
			this.startFrame = Time.frameCount;
		}

		void Update()
		{
			if (!this.playing) return;
			if (this.follow != null) this.transform.position = this.follow.position;
			if (this.fadeEnd >= 0f && Time.time >= this.fadeEnd || Time.frameCount > this.startFrame && !this.VarAudio.isPlaying) this.Stop();
		}

		public void Stop(bool stopEndDetection = false, bool skipLinked = false)
		{
			if (!this.playing) return;
			this.playing = false;
			this.VarAudio.Stop();
			SoundFinishedEventHandler finished = this.SoundFinished;
			this.SoundFinished = null;
			if (finished != null) finished();
		}

		public void FadeOutNow(float fadeTime)
		{
			if (this.playing) this.fadeEnd = Time.time + fadeTime;
		}
	}

	public class PlaySoundResult
	{
		public bool SoundPlayed;
		public SoundGroupVariation ActingVariation;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SoundGroupAttribute : PropertyAttribute { }
}
