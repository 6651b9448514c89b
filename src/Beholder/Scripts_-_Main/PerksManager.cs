/*
 * Keeps at most one perk active, as an _Active flag of exactly 1 among the perk entries of a
 * DBSystemManager table, and reads perk values and unlock flags from that table. When game setup
 * is ready it picks the perk chosen in the profile for the current level, with outbreak skirmish
 * forcing NOWORRIES; ActivatePerkIngame switches perks during play. Both can start supply crates
 * and set the meteorite flag on components of the same GameObject. After each switch,
 * ModifyDataWithPerks undoes the previous perk's changes to DBGlobal and DBDefence, then rewrites
 * their values through DataGlobalBuildings and remembers what it replaced.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PerksManager : MonoBehaviour
{
	/// <summary>
	/// Name of the DBSystemManager table with one entry per perk ID, holding flags such as _Active,
	/// _Unlocked and _LevelUnlock plus the perk's own values.
	/// </summary>
	public string dbSystemID = "DBPerksNEW";
	private static PerksManager instance;

	public string activatedPerk;
	public string lastActivePerk;

	private Rect perksWindow = new Rect(100, 50, Screen.width-200, Screen.height-100);
	public bool showPerkGUI;

	// the values of DBGlobal and DBDefence that the active perk changed, each with the value it replaced
	private List<(Dictionary<string, float> values, string key, float value)> perkChangedValues = new List<(Dictionary<string, float>, string, float)>();

	/// <summary>
	/// Returns the cached manager, else the first one found in the scene, else a new GameObject
	/// named _PerksManager with one added; CheckForDuplicate and Supplycrate look the object up by
	/// that name.
	/// </summary>
	public static PerksManager Instance
	{
		get {
			if(instance == null)
			{
				instance = (PerksManager) FindObjectOfType(typeof(PerksManager));

				if (instance == null)
				{
					instance = new GameObject("_PerksManager").AddComponent<PerksManager>();
				}
			}
			return instance; }
	}
	void OnEnable()
	{
		// Subscribes so the perk is chosen from the profile once game setup is ready.
		EventManager.instance.AddListener<OnGameInitSetupReady> (ActivatePerkFromProfile);
	}
	void OnDisable()
	{
		EventManager.instance.RemoveListener<OnGameInitSetupReady> (ActivatePerkFromProfile);
		// Puts back every value the active perk changed, so the shared tables hold their
		// unmodified numbers after this manager is disabled.
		ModifyDataWithPerks(false);
	}

	public void Awake() 
	{
		CheckForDuplicate();
	}

	/// <summary>
	/// Finds an object named _PerksManager and destroys it immediately when its instance ID is
	/// greater than this object's; when the found object is this one, the IDs are equal and nothing
	/// happens.
	/// </summary>
	private void CheckForDuplicate()
	{

		GameObject duplicateObj = GameObject.Find("_PerksManager");
		if(duplicateObj.gameObject.GetInstanceID() > this.gameObject.GetInstanceID())
		{
			DestroyImmediate(duplicateObj.gameObject);
			return;
		}
	}


	/// <summary>
	/// Returns -1 unless the perk's _Active flag is exactly 1. An empty value ID reads _Active
	/// itself, so an active perk then gives 1. Example: GetValue("NOWORRIES", "_Mass") gives the
	/// stored mass only while NOWORRIES is active, otherwise -1.
	/// </summary>
	public float GetValue(string _perkID, string _valueID)
	{
		float _active= DBSystemManager.Instance.ReturnFloatValue(dbSystemID, _perkID, "_Active");

		if(_active == 1)
		{
			if(_valueID == string.Empty)
				_valueID = "_Active";

			return DBSystemManager.Instance.ReturnFloatValue(dbSystemID, _perkID, _valueID);
		}
		return -1f;
	}

	/// <summary>
	/// Reads the value whatever the _Active flag says; the NOWORRIES set-up and Supplycrate use it
	/// for their timings and mass.
	/// </summary>
	public float GetValueNoRestriction(string _perkID, string _valueID)
	{
		return DBSystemManager.Instance.ReturnFloatValue(dbSystemID, _perkID, _valueID);
	}
	/// <summary>
	/// Returns the first key, in dictionary order, whose _Active is exactly 1; an entry without
	/// _Active reads as 0, and if none is active the result is an empty string.
	/// </summary>
	public string GetActivePerk()
	{
		Dictionary<string, DBData.DBValues> db = DBSystemManager.Instance.ReturnRootDictionaryFromDB(dbSystemID);
		foreach(string _key in db.Keys)
		{
			float _active = 0;
			db[_key].dataValues.TryGetValue("_Active", out _active);

			if(_active == 1f)
			{
				return _key;
			}
		}
		return string.Empty;
	}
	public void ActivatePerkFromProfile(OnGameInitSetupReady _event)
	{
		Profile _usrProfile = ProfileManager.Instance.usrProfile;

		string _perkID = string.Empty;

		// Every selection is checked, so when several match the current level the last one wins,
		// and only the first perk ID of that selection is used.
		for(int i = 0; i < _usrProfile.data.selectedPerks.Count; i++)
		{
			if(_usrProfile.data.selectedPerks[i].levelID == LevelName.Instance.levelID)
				_perkID = _usrProfile.data.selectedPerks[i].perkID[0];

		}

		// Outbreak skirmish overrides whatever the profile chose.
		if(LevelName.Instance.skirmishMode && LevelName.Instance.skirmishGameMode == SkirmishSettings.GameMode.outbreak)
			_perkID = "NOWORRIES";
		


		Dictionary<string, DBData.DBValues> db = DBSystemManager.Instance.ReturnRootDictionaryFromDB(dbSystemID);
		// Clears _Active on every perk and sets it only on the chosen one. An empty or unknown ID
		// leaves no perk active, and then neither supply crates nor the meteorite flag are touched
		// here.
		foreach(string _key in db.Keys)
		{
			DBSystemManager.Instance.SetFloatValue(dbSystemID, _key, "_Active", 0f);

			if(_key == _perkID)
			{
				DBSystemManager.Instance.SetFloatValue(dbSystemID, _key, "_Active", 1f);
				Debug.Log("activated perk: " + _key);

				if(_perkID == "NOWORRIES")
				{
					float _time = 0f;
					float _wait = 0f;
					if(LevelName.Instance.skirmishMode && LevelName.Instance.skirmishGameMode == SkirmishSettings.GameMode.outbreak)
					{
						// The int casts truncate the skirmish values to whole numbers, e.g. 12.7
						// becomes 12.
						_time = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_OutbreakPerkDropCountdown");
						_wait = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_OutbreakPerkWaitTime");
					}
					else
					{
						_time = Instance.GetValueNoRestriction("NOWORRIES", "_DropCountdown");
						_wait = Instance.GetValueNoRestriction("NOWORRIES", "_SupplyWaittime");
					}

					GetComponent<SupplycratesManager> ().EnableSupplycratesPerk (_time, _wait);
				}

				if (_perkID == "DUCKANDCOVER") {
					GetComponent<PerkMeteorite> ().isActive = true;
				} else {
					GetComponent<PerkMeteorite> ().isActive = false;
				}
			}
		}
		// Stored even when no perk matched, so activatedPerk can be empty.
		activatedPerk = _perkID;
		// Undoes the previous perk's changes and applies those of the newly active one.
		ModifyDataWithPerks(true);

	}



	/// <summary>
	/// Switches perks during play: clears _Active everywhere and flags the given ID without looking
	/// it up in the table. Unlike setup, it disables supply crates for any perk other than
	/// NOWORRIES, and it raises OnPerkUpdate afterwards for listeners.
	/// </summary>
	public void ActivatePerkIngame(string _id)
	{
		Dictionary<string, DBData.DBValues> db = DBSystemManager.Instance.ReturnRootDictionaryFromDB(dbSystemID);
		foreach(string _key in db.Keys)
		{
			DBSystemManager.Instance.SetFloatValue(dbSystemID, _key, "_Active", 0f);
		}

		DBSystemManager.Instance.SetFloatValue(dbSystemID, _id, "_Active", 1f);
		activatedPerk = _id;

		Debug.Log("activated perk: " + _id);

		if(activatedPerk == "NOWORRIES")
		{
			float _time = 0f;
			float _wait = 0f;
			if(LevelName.Instance.skirmishMode && LevelName.Instance.skirmishGameMode == SkirmishSettings.GameMode.outbreak)
			{
				_time = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_OutbreakPerkDropCountdown");
				_wait = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_OutbreakPerkWaitTime");
			}
			else
			{
				_time = Instance.GetValueNoRestriction("NOWORRIES", "_DropCountdown");
				_wait = Instance.GetValueNoRestriction("NOWORRIES", "_SupplyWaittime");
			}

			GetComponent<SupplycratesManager>().EnableSupplycratesPerk(_time, _wait);
		}
		else
			GetComponent<SupplycratesManager>().DisableSupplycratesPerk();


		if (activatedPerk == "DUCKANDCOVER") {
			GetComponent<PerkMeteorite> ().isActive = true;
		} else {
			GetComponent<PerkMeteorite> ().isActive = false;
		}

		if(_id == "DISABLEPERK")
			activatedPerk = "DISABLEPERK";

		ModifyDataWithPerks(true);
		EventManager.instance.Raise(new OnPerkUpdate());
	}

	// puts back what the last perk changed, then (_apply) changes the values the game reads by the active perk's rules
	private void ModifyDataWithPerks(bool _apply)
	{
		// Restoring first keeps changes from stacking: a value 100 turned into 120 is recorded as
		// 100, set back to 100 here, and the next pass computes from 100 rather than 120.
		foreach (var _changed in perkChangedValues)
			_changed.values[_changed.key] = _changed.value;
		perkChangedValues.Clear();
		// With _apply false, as from OnDisable, the tables are left at their unmodified values.
		if (!_apply)
			return;

		// Every value under every root of both tables is passed through
		// DataGlobalBuildings.ModifyDataWithPerks with its root key, value key and current number.
		foreach (string _system in new string[] { "DBGlobal", "DBDefence" })
		{
			foreach (KeyValuePair<string, DBData.DBValues> _root in DBSystemManager.Instance.ReturnRootDictionaryFromDB(_system))
			{
				// Iterates over a copy of the entries so the writes below do not alter the
				// collection being enumerated.
				foreach (KeyValuePair<string, float> _value in new List<KeyValuePair<string, float>>(_root.Value.dataValues))
				{
					float _newValue = DataGlobalBuildings.ModifyDataWithPerks(_root.Key, _value.Key, _value.Value);
					// Only changed values are recorded, each with the dictionary it lives in and
					// its previous number, which is all the restore loop needs.
					if (_newValue != _value.Value)
					{
						perkChangedValues.Add((_root.Value.dataValues, _value.Key, _value.Value));
						_root.Value.dataValues[_value.Key] = _newValue;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the first perk whose _LevelUnlock equals the current level index; a perk without
	/// _LevelUnlock reads 0 and so matches level index 0.
	/// </summary>
	public string GetUnlockedPerkIDFromLevelID()
	{
		Dictionary<string, DBData.DBValues> db = DBSystemManager.Instance.ReturnRootDictionaryFromDB(dbSystemID);
		foreach(string _key in db.Keys)
		{
			float _unlock = 0f;
			db[_key].dataValues.TryGetValue("_LevelUnlock", out _unlock);
			if(_unlock == LevelName.Instance.levelIndex)
				return _key;
		}
		return string.Empty;

	}

	/// <summary>
	/// Rebuilds every _Unlocked flag from scratch: all are cleared, then in campaign play a perk is
	/// unlocked when the progress entry at its _LevelUnlock index has perkOK. Example: _LevelUnlock
	/// 3 with levelProgress[3].perkOK true unlocks it. In skirmish every perk is unlocked, but only
	/// if the profile has at least one progress entry.
	/// </summary>
	public void CheckUnlocks()
	{
		Profile _usrProfile = ProfileManager.Instance.usrProfile;

		Dictionary<string, DBData.DBValues> db = DBSystemManager.Instance.ReturnRootDictionaryFromDB(dbSystemID);
		foreach(string _key in db.Keys)
		{
			DBSystemManager.Instance.SetFloatValue(dbSystemID, _key, "_Unlocked", 0f);
		}

		foreach(string _key in db.Keys)
		{
			float _unlockLevel = 0;
			_unlockLevel = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, _key, "_LevelUnlock");

			for(int i = 0; i < _usrProfile.data.levelProgress.Count; i++)
			{
				if(LevelName.Instance.skirmishMode == false)
				{
					if(_usrProfile.data.levelProgress[i].perkOK)
					{
						// The float is truncated to an index; an index past the end of
						// levelProgress never matches.
						if((int)_unlockLevel == i) 				
							DBSystemManager.Instance.SetFloatValue(dbSystemID, _key, "_Unlocked", 1f);
					}
				}
				else
					DBSystemManager.Instance.SetFloatValue(dbSystemID, _key, "_Unlocked", 1f);
			}

		}

	}

	/// <summary>
	/// Any positive _Unlocked counts as unlocked.
	/// </summary>
	public bool IsUnlocked(string _perkID)
	{
		float _u =0;
		_u = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, _perkID, "_Unlocked");

		if(_u > 0)
			return true;

		return false;
	}

	/// <summary>
	/// Recomputes unlocks, counts perks with a positive _Unlocked and returns one less than that
	/// count: four unlocked give 3, none gives -1.
	/// </summary>
	public int ReturnAllUnlockedPerks()
	{
		CheckUnlocks();

		int _value = 0;
		Dictionary<string, DBData.DBValues> db = DBSystemManager.Instance.ReturnRootDictionaryFromDB(dbSystemID);
		foreach(string _key in db.Keys)
		{
			float _u =DBSystemManager.Instance.ReturnFloatValue(dbSystemID, _key, "_Unlocked");

			if(_u > 0)
				_value++;

		}

		_value--;
		return _value;
	}


}
