using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

// One database, named by its class: file databases are read from and saved to <path> (<name>.json in the chosen data folder),
// the temp database holds per-instance copies, the game-object database holds prefabs and thumbnails set up with the scene.
public abstract class DBSystem : MonoBehaviour
{
	public DBData db = new DBData();
	public string path = string.Empty;

	public string dataSystemName { get { return this.GetType().Name; } }
	public virtual bool tempDatabase { get { return false; } }
	public virtual bool gameObjectDatabase { get { return false; } }

	public void AddNewRoot(string _root)
	{
		this.db.data.TryAdd(_root, new DBData.DBValues());
	}

	public void AddNewChild(string _root, string _child)
	{
		this.db.data[_root].dataValues.TryAdd(_child, 0f);
	}

	public void RemoveRoot(string _root)
	{
		this.db.data.Remove(_root);
	}

	public void RemoveChild(string _root, string _child)
	{
		this.db.data[_root].dataValues.Remove(_child);
	}

	public void DuplicateRoot(string _root, string _newRoot)
	{
		this.db.data[_newRoot] = this.db.data[_root].Clone();
	}

	// a root already held keeps its prefab and texture
	public void LoadData()
	{
		var _roots = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, float>>>(File.ReadAllText(this.path));
		Dictionary<string, DBData.DBValues> _old = this.db.data;
		this.db.data = new Dictionary<string, DBData.DBValues>();
		foreach (var _root in _roots)
		{
			DBData.DBValues _values;
			if (!_old.TryGetValue(_root.Key, out _values)) _values = new DBData.DBValues();
			_values.dataValues = _root.Value;
			this.db.data.Add(_root.Key, _values);
		}
	}

	// one root per line
	public void SaveData()
	{
		File.WriteAllText(this.path, "{\n" + string.Join(",\n", this.db.data.Select(r => JsonConvert.SerializeObject(r.Key) + ": " + JsonConvert.SerializeObject(r.Value.dataValues))) + "\n}\n");
	}
}
