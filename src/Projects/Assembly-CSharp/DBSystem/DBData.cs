using System;
using System.Collections.Generic;
using UnityEngine;

// The content of one database: root keys (a building level, a unit, a perk...) each holding named float values.
[Serializable]
public class DBData
{
	public Dictionary<string, DBValues> data = new Dictionary<string, DBValues>();

	[Serializable]
	public class DBValues
	{
		public Dictionary<string, float> dataValues = new Dictionary<string, float>();
		public GameObject dataGameObject;
		public GameObject dataDamagedGameObject;
		public Texture2D dataTexture;
		public string cloneID = string.Empty;

		public DBValues Clone()
		{
			DBValues _values = (DBValues)this.MemberwiseClone();
			_values.dataValues = new Dictionary<string, float>(this.dataValues);
			return _values;
		}
	}
}
