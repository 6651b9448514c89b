// Stand-in for Unity's UnityEngine.Audio.AudioMixer and AudioMixerGroup (engine not rebuilt): a mixer keeps its exposed parameters by name; with no mixer asset, every group path asked for is answered by one group of that name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}

	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

		public bool SetFloat(string name, float value) { this.values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return this.values.TryGetValue(name, out value); }
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			if (!this.groups.TryGetValue(subPath, out AudioMixerGroup g)) this.groups[subPath] = g = new AudioMixerGroup { name = subPath, audioMixer = this };
			return new[] { g };
		}
	}
}
