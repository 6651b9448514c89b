// Stand-in for Dark Tonic's Master Audio (DarkTonic.MasterAudio.MasterAudio, sound device not rebuilt): sound groups play through variations on a persistent object; playlists, buses and group volumes keep what is set.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		static MasterAudio instance;
		static readonly Dictionary<string, List<SoundGroupVariation>> groups = new Dictionary<string, List<SoundGroupVariation>>();
		static readonly Dictionary<string, float> groupVolumes = new Dictionary<string, float>();
		static readonly HashSet<string> pausedBuses = new HashSet<string>();
		static readonly Dictionary<string, AudioMixerGroup> busMixerGroups = new Dictionary<string, AudioMixerGroup>();

		public static string PlaylistName { get; private set; }
		public static string PlaylistClip { get; private set; }
		public static bool PlaylistPlaying { get; private set; }
		public static float PlaylistVolume { get; private set; } = 1f;
		// Stand-in extra: the silent placeholder length (seconds) of a group's clip, as the start program gives it; a group without one ends on the next frame.
		public static readonly Dictionary<string, float> ClipLengths = new Dictionary<string, float>();

		static MasterAudio()
		{
			Engine.OnReset += () =>
			{
				groups.Clear(); groupVolumes.Clear(); pausedBuses.Clear(); busMixerGroups.Clear(); ClipLengths.Clear();
				PlaylistName = PlaylistClip = null; PlaylistPlaying = false; PlaylistVolume = 1f;
			};
		}

		static MasterAudio Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("MasterAudio");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MasterAudio>();
					groups.Clear();
				}
				return instance;
			}
		}

		public static float GetGroupVolume(string sType) { float v; return groupVolumes.TryGetValue(sType, out v) ? v : 1f; }

		// Plays the group on an idle variation (a new one when all are busy); no group name plays nothing.
		static PlaySoundResult Play(string sType, float volume, Transform source, Vector3? position, bool follow)
		{
			if (string.IsNullOrEmpty(sType)) return null;
			Transform root = Instance.transform;
			List<SoundGroupVariation> vars;
			// A group name not seen before is made on first play in this stub, while Master Audio
			// plays nothing for a group that the scene does not hold.
			if (!groups.TryGetValue(sType, out vars)) groups[sType] = vars = new List<SoundGroupVariation>();
			SoundGroupVariation v = vars.Find(x => x != null && !x.IsPlaying);
			if (v == null)
			{
				var go = new GameObject(sType);
				go.transform.SetParent(root, false);
				v = go.AddComponent<SoundGroupVariation>();
				v.groupName = sType;
				if (ClipLengths.TryGetValue(sType, out float length)) v.VarAudio.clip = new AudioClip { name = sType, length = length };
				vars.Add(v);
			}
			v.Play(volume * GetGroupVolume(sType), source, position ?? (source != null ? source.position : root.position), follow);
			return new PlaySoundResult { SoundPlayed = true, ActingVariation = v };
		}

		static IEnumerable<SoundGroupVariation> Playing(string sType, Transform source)
		{
			foreach (KeyValuePair<string, List<SoundGroupVariation>> g in groups)
				if (sType == null || g.Key == sType)
					foreach (SoundGroupVariation v in g.Value.ToArray())
						if (v != null && v.IsPlaying && (source == null || v.source == source)) yield return v;
		}

		/// <summary>
		/// Pitch, delay and variation name are ignored here and in the other play methods, while
		/// Master Audio applies the pitch, waits out the delay and picks the named variation.
		/// </summary>
		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) { return Play(sType, volumePercentage, null, null, false); }
		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) { return Play(sType, volumePercentage, null, null, false) != null; }
		public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) { return Play(sType, volumePercentage, sourceTrans, null, false); }
		public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) { return Play(sType, volumePercentage, sourceTrans, null, false) != null; }
		public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) { return Play(sType, volumePercentage, sourceTrans, null, true); }
		public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) { return Play(sType, volumePercentage, sourceTrans, null, true) != null; }
		public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) { return Play(sType, volumePercentage, null, sourcePosition, false) != null; }

		public static void StopSoundGroupOfTransform(Transform sourceTrans, string sType) { foreach (SoundGroupVariation v in Playing(sType, sourceTrans)) v.Stop(); }
		public static void FadeOutSoundGroupOfTransform(Transform sourceTrans, string sType, float fadeTime) { foreach (SoundGroupVariation v in Playing(sType, sourceTrans)) v.FadeOutNow(fadeTime); }
		public static void StopAllSoundsOfTransform(Transform sourceTrans) { foreach (SoundGroupVariation v in Playing(null, sourceTrans)) v.Stop(); }

		/// <summary>
		/// The fadeTime is ignored and the volume changes at once, while Master Audio fades it over
		/// that time.
		/// </summary>
		public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime)
		{
			groupVolumes[sType] = newVolume;
			foreach (SoundGroupVariation v in Playing(sType, null)) v.VarAudio.volume = newVolume;
		}

		// Buses: the groups' routing to buses is set in the editor and not held here, so no playing sound is known to be on a bus.
		public static void PauseBus(string busName) { pausedBuses.Add(busName); }
		public static void UnpauseBus(string busName) { pausedBuses.Remove(busName); }
		/// <summary>
		/// This body is empty in this stub, while Master Audio stops the sounds playing on the bus.
		/// </summary>
		public static void StopBus(string busName) { }
		public static void RouteBusToUnityMixerGroup(string busName, AudioMixerGroup mixerGroup) { busMixerGroups[busName] = mixerGroup; }

		public static void StartPlaylist(string playlistName)
		{
			PlaylistName = playlistName;
			PlaylistClip = null;
			PlaylistPlaying = true;
		}
		public static void StopPlaylist() { PlaylistPlaying = false; }
		public static void TriggerPlaylistClip(string clipName)
		{
			PlaylistClip = clipName;
			PlaylistPlaying = true;
		}
		/// <summary>
		/// Both playlist fades set the volume at once and ignore fadeTime.
		/// </summary>
		public static void FadePlaylistToVolume(float targetVolume, float fadeTime) { PlaylistVolume = targetVolume; }
		public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) { PlaylistVolume = targetVolume; }
	}
}
