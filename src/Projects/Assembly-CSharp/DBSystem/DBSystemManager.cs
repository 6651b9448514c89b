/*
 * Awake makes one manager survive scene loads. It attaches one component per database type and
 * loads the file databases of the chosen folder. Other code then reads and writes values through
 * string names: the database's class name, a root key and a child key. Per-instance data is cloned
 * into the temp database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// Every database of the game, looked up by name. The file databases load from StreamingAssets/Main/data/<data folder>/<name>.json;
// the data folders are the difficulties and loadedDataFolder is the one chosen. A value, root or database that is not there reads as 0 / null.
public class DBSystemManager : MonoBehaviour
{
	private static DBSystemManager instance;
	/// <summary>
	/// dbSystems follows this order, and each type gets exactly one component.
	/// </summary>
	private static readonly Type[] systemTypes = { typeof(DBGlobal), typeof(DBDefence), typeof(DBUnits), typeof(DBTechAvailability), typeof(DBPerks),
		typeof(DBPerksNEW), typeof(DBStatistics), typeof(DBCampaign), typeof(DBAchievements), typeof(DBBuildingsTemp), typeof(DBGameObjects) };

	public List<DBSystem> dbSystems = new List<DBSystem>();
	public List<string> dataFolders = new List<string>();
	public int loadedDataFolder;
	public string loadedDataFolderID = string.Empty;

	/// <summary>
	/// Creating a manager here runs its Awake at once, so the returned instance has its databases
	/// loaded.
	/// </summary>
	public static DBSystemManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<DBSystemManager>();
				if (instance == null)
				{
					instance = new GameObject("DBSystemManager").AddComponent<DBSystemManager>();
				}
			}
			return instance;
		}
	}

	private static string MainPath
	{
		get { return Path.Combine(Application.streamingAssetsPath, "Main", "data"); }
	}

	private void Awake()
	{
		// A second manager, e.g. from reloading a scene, removes itself and the first one stays.
		if (instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(this.gameObject);
		this.dbSystems = new List<DBSystem>();
		foreach (Type _type in systemTypes)
		{
			// A component already on the object is reused, so databases filled in the inspector,
			// such as prefabs and thumbnails, keep their contents.
			Component _system = this.GetComponent(_type);
			if (_system == null) _system = this.gameObject.AddComponent(_type);
			this.dbSystems.Add((DBSystem)_system);
		}
		// Ordinal order makes indexes independent of culture: folders B, a, C sort as B, C, a.
		this.dataFolders = Directory.GetDirectories(MainPath).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToList();
		this.SetAndLoadAllMainPaths(this.loadedDataFolder);
	}

	public void SetAndLoadAllMainPaths(int _index)
	{
		this.loadedDataFolder = _index;
		this.loadedDataFolderID = this.dataFolders[_index];
		foreach (DBSystem _system in this.dbSystems)
		{
			// Every database is repointed, including temp and game-object ones, though only file
			// databases are read.
			_system.path = Path.Combine(MainPath, this.loadedDataFolderID, _system.dataSystemName + ".json");
		}
		this.LoadAllDBSystems();
	}

	public void LoadAllDBSystems()
	{
		foreach (DBSystem _system in this.dbSystems)
		{
			// Temp and game-object databases have no file, so reloading leaves their contents
			// alone.
			if (!_system.tempDatabase && !_system.gameObjectDatabase) _system.LoadData();
		}
	}

	private DBSystem GetSystem(string _system)
	{
		// Returns the first database whose class name matches, or null.
		return this.dbSystems.Find(s => s.dataSystemName == _system);
	}

	private DBData.DBValues ReturnValues(string _system, string _root)
	{
		DBSystem _db = this.GetSystem(_system);
		DBData.DBValues _values = null;
		if (_db != null) _db.db.data.TryGetValue(_root, out _values);
		return _values;
	}

	public float ReturnFloatValue(string _system, string _root, string _key)
	{
		DBData.DBValues _values = this.ReturnValues(_system, _root);
		float _value = 0f;
		// TryGetValue leaves 0 when the key is missing.
		if (_values != null) _values.dataValues.TryGetValue(_key, out _value);
		return _value;
	}

	public void SetFloatValue(string _system, string _root, string _key, float _value)
	{
		DBSystem _db = this.GetSystem(_system);
		if (_db == null) return;
		// TryAdd keeps an existing root, so only the one key changes; a missing database is
		// ignored.
		_db.AddNewRoot(_root);
		_db.db.data[_root].dataValues[_key] = _value;
	}

	// the instance gets its own copy of the data of _dataID, so that its changes stay its own
	public void RegisterToTempSystem(string _system, string _tempSystem, string _dataID, string _instanceID, GameObject _gameObject)
	{
		DBData.DBValues _values = this.ReturnValues(_system, _dataID);
		// The dictionary copy keeps the instance's changes off the source row, while prefab and
		// texture references stay shared. A missing source gives an empty row.
		_values = _values != null ? _values.Clone() : new DBData.DBValues();
		_values.cloneID = _dataID;
		_values.dataGameObject = _gameObject;
		// A second registration with the same instance id replaces the first.
		this.GetSystem(_tempSystem).db.data[_instanceID] = _values;
	}

	public void RemoveFromDBSystem(string _system, string _root, bool _warnIfMissing = true)
	{
		if (!this.GetSystem(_system).db.data.Remove(_root) && _warnIfMissing)
		{
			Debug.LogWarning(_system + " holds no " + _root);
		}
	}

	public Dictionary<string, DBData.DBValues> ReturnRootDictionaryFromDB(string _system)
	{
		return this.GetSystem(_system).db.data;
	}

	// all root keys, ordered by the value of _sortKey unless it is empty
	public List<string> ReturnDBKeys(string _system, string _sortKey)
	{
		IEnumerable<string> _keys = this.GetSystem(_system).db.data.Keys;
		// Roots lacking _sortKey read as 0 and sort with zeros. Example: values 3, 1 and missing
		// order as missing, 1, 3.
		if (_sortKey != string.Empty) _keys = _keys.OrderBy(k => this.ReturnFloatValue(_system, k, _sortKey));
		return _keys.ToList();
	}

	public GameObject ReturnGameObjectFromPool(string _system, string _root)
	{
		DBData.DBValues _values = this.ReturnValues(_system, _root);
		return _values != null ? _values.dataGameObject : null;
	}

	public GameObject ReturnDamagedGameObjectFromPool(string _system, string _root)
	{
		DBData.DBValues _values = this.ReturnValues(_system, _root);
		return _values != null ? _values.dataDamagedGameObject : null;
	}

	public Texture2D ReturnTexture2DFromPool(string _system, string _root)
	{
		DBData.DBValues _values = this.ReturnValues(_system, _root);
		return _values != null ? _values.dataTexture : null;
	}

	public Texture2D ReturnDataTexture2D(string _system, string _root)
	{
		return this.ReturnTexture2DFromPool(_system, _root);
	}

	// <folder>/Images/<root>.png becomes the texture of that root
	public void LoadTexturesToDB(string _system, string _folder)
	{
		foreach (KeyValuePair<string, DBData.DBValues> _root in this.GetSystem(_system).db.data)
		{
			string _file = Path.Combine(_folder, "Images", _root.Key + ".png");
			if (!File.Exists(_file)) continue;
			// The 2×2 size is a placeholder; LoadImage resizes the texture to the PNG.
			Texture2D _texture = new Texture2D(2, 2);
			_texture.LoadImage(File.ReadAllBytes(_file));
			_root.Value.dataTexture = _texture;
		}
	}

	public bool isDefence(string _id)
	{
		// Defences are recognised by a root key in DBDefence; the checks below only look for a
		// case-sensitive substring in the id.
		return this.GetSystem(nameof(DBDefence)).db.data.ContainsKey(_id);
	}

	public bool isExtractor(string _id)
	{
		return _id.Contains("EXTRACTOR");
	}

	public bool isTechcenter(string _id)
	{
		return _id.Contains("TECHCENTER");
	}

	public bool isArmory(string _id)
	{
		return _id.Contains("ARMORY");
	}

	public bool isUplink(string _id)
	{
		return _id.Contains("UPLINK");
	}
}
