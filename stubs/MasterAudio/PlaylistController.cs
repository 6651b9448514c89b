// Stand-in for Dark Tonic's DarkTonic.MasterAudio.PlaylistController: a scene's playlist player; it starts the playlist named in its inspector when its scene starts.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaylistController : MonoBehaviour
	{
		public string startPlaylistName;

		void Start()
		{
			if (!string.IsNullOrEmpty(this.startPlaylistName)) MasterAudio.StartPlaylist(this.startPlaylistName);
		}
	}
}
