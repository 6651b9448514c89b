// Stand-in for Unity's UnityEngine.Video.VideoPlayer, VideoClip and the old MovieTexture (engine not rebuilt): they hold their clip and play state; nothing is decoded, a prepared player's texture is a blank render texture.
namespace UnityEngine.Video
{
	public sealed class VideoClip : Object { }

	public sealed class VideoPlayer : Behaviour
	{
		public bool playOnAwake = true;
		public VideoClip clip;
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public Texture texture { get; private set; }

		// A player with a clip gets ready at once; with none it has nothing to prepare.
		public void Prepare()
		{
			if (this.clip == null) return;
			this.isPrepared = true;
			this.texture ??= new RenderTexture(Screen.width, Screen.height, 0);
		}
		public void Play() { this.Prepare(); this.isPlaying = this.isPrepared; }
	}
}

namespace UnityEngine
{
	public sealed class MovieTexture : Texture
	{
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() { this.isPlaying = true; }
	}
}
