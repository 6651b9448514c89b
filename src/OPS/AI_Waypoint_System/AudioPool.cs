using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioPool : ScriptableObject
{
	public bool loadFromFolderStreaming = false;
	public bool loadFromFolderResources = false;
	public string folderName = null;

	public PlayType playtype = PlayType.single;
	public bool crossFade;
	public float crossFadeTime;
	public float crossFadeSpeed;

	public List<Audio> audioClips = new List<Audio>();

	[System.Serializable]
	public class Audio
	{
		public string name; //Incase this sound file is named 230465965_explosion_03 instead of explosion_03

		public AudioClip clip; //The sound file
		public float volume; // Adjust the volume
		public float randomPitch; //Adjust the pitch
		/// <summary>
		/// Bounds for the pitch range of this clip.
		/// </summary>
		public float pitchRangeMin;
		public float pitchRangeMax;

		
		public bool loop; //Whether to loop or not
		public int maxDistance;
		public bool foldout;

		/// <summary>
		/// Defaults are full volume, no random pitch and no looping.
		/// </summary>
		public Audio()
		{
			name = string.Empty;
			volume = 1;
			randomPitch = 0;
			loop = false; //For no particular reason
			maxDistance = 60; //60 Meters is considered fairly loud, anything above this, is just BANG!!!
		}

		public Audio(string _name, AudioClip _clip)
		{
			name = _name;
			clip = _clip;
			volume = 1;
			randomPitch = 0;
			loop = false; //For no particular reason
			maxDistance = 60; //60 Meters is considered fairly loud, anything above this, is just BANG!!!
		}
	}

	/// <summary>
	/// Selects how successive calls pick from audioClips.
	/// </summary>
	public enum PlayType
	{
		single,             //1 sound per call
		randomAndLoop, 		//Plays a random sound and loops that one random sound
		continueAndStop, 	//Plays in order from 0-length and then stops
		continueAndLoop,   	//Rolls in order from 0-length and start again from beginning
	}
}
