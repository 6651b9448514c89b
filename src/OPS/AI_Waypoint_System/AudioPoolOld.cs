/*
 * A ScriptableObject asset holding a serializable list of named audio clips, each with its own
 * volume that starts at 1.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioPoolOld : ScriptableObject
{
	public List<Audio> audioLibrary = new List<Audio>();
	
	[System.Serializable]
	public class Audio
	{
		public string name;
		public AudioClip clip;
		public float volume = 1;
	}
}
