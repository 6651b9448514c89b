/*
 * Serializable perk data: a list of entries, each holding an ID, active and unlocked flags, an
 * unlock level ID and a list of named float values.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Perks
{
	[System.Serializable]
	public class PerksLibrary
	{
		public string ID = string.Empty;
		public bool active;
		public bool unlocked;
		public List<Floatlist> floats = new List<Floatlist>();

		public string unlockLevelID = string.Empty;

		public PerksLibrary()
		{
		}

		public PerksLibrary(PerksLibrary _perk)
		{
			this.ID = _perk.ID;
			// The copy shares the floats list with the source, so changing a value through either
			// one shows in both.
			this.floats = _perk.floats;
			this.active = _perk.active;
			this.unlocked = _perk.unlocked;
			this.unlockLevelID = _perk.unlockLevelID;
		}
	}

	[System.Serializable]
	public class Floatlist
	{
		public string name = string.Empty;
		public float value;
	}

	public List<PerksLibrary> lib = new List<PerksLibrary>();
}
