// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and AudioListener (engine not rebuilt): a source holds its clip and settings and plays for the clip's length of game time; no sound is made.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length;
		public bool UnloadAudioData() { return true; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip current;
		float startedAt, pausedAt = -1f;
		bool playing;
		public AudioClip clip;
		public float volume = 1f;

		// Plays until Stop, or until the clip's length of game time has passed.
		public bool isPlaying
		{
			get { return this.playing && this.pausedAt < 0f && Time.time - this.startedAt < this.current.length; }
		}
		public void Play()
		{
			if (this.clip == null) return;
			this.current = this.clip; this.startedAt = Time.time; this.pausedAt = -1f; this.playing = true;
		}
		public void Stop() { this.playing = false; this.pausedAt = -1f; }
		public void Pause() { if (this.isPlaying) this.pausedAt = Time.time; }
		public void UnPause() { if (this.pausedAt >= 0f) { this.startedAt += Time.time - this.pausedAt; this.pausedAt = -1f; } }
	}

	public sealed class AudioListener : Behaviour { }
}
