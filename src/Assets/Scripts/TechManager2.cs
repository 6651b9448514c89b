/*
 * Holds the tech tree as ordered slots of techs, runs one timed research at a time, and unlocks
 * slots as research completes. Setup marks the level's start tech, and SetUnlocks spreads unlocks
 * to slots next to fully researched ones. Unlock starts UnlockIE, which counts the research time
 * down while the tech centre is staffed and connected. It then records the result, unlocks further
 * slots and raises the completion events. PerkCheck can force the whole tree open and later
 * restore it from a snapshot kept in originalTechslot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

public class TechManager2 : MonoBehaviour
{
	[Serializable]
	public class TechtreeSlot
	{
		[Serializable]
		public class Tech
		{
			public string id;
			public bool isResearched;
			public Tech(string _id, bool _isResearched) {
				id = _id;
				isResearched = _isResearched;
			}
		}

		public bool isUnlocked;
		public System.Collections.Generic.List<Tech> technologies = new System.Collections.Generic.List<Tech>();

		public TechtreeSlot(bool _isUnlocked, string _id, bool _isResearched)
		{
			isUnlocked = _isUnlocked;
			technologies.Add(new Tech(_id,_isResearched));

		}
	}




	public static TechManager2 instance;

	public Building techcenterBuilding;

	public List<TechtreeSlot> techslots = new List<TechtreeSlot>();
	/// <summary>
	/// Snapshot of techslots from before PerkCheck forced the tree open. It is index-aligned with
	/// techslots, so restoring needs the same slot and tech order.
	/// </summary>
	public List<TechtreeSlot> originalTechslot = new List<TechtreeSlot>();

	bool isDeactive;
	Coroutine researchRoutine;

	public string currentResearchID;
	public bool isResearching;
	public float originalResearchTime;
	public float researchTime;
	bool isPaused;
	bool techtreeIsModified;

	string lastResearchID;

	int currentTimePart;
	/// <summary>
	/// No code here reads currentTimePart or timeSplit.
	/// </summary>
	int timeSplit = 3;

	public System.Action checkAchievement;

	/// <summary>
	/// Returns the cached instance, or finds one in the scene, or creates a new "_TechManager"
	/// object as a last resort.
	/// </summary>
	public static TechManager2 Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(TechManager2)) as TechManager2;
				if (instance == null)
				{
					instance = new GameObject("_TechManager").AddComponent<TechManager2>();
				}
			}
			return instance;
		}
	}

	public void OnEnable()
	{
		EventManager.instance.AddListener<OnGameInitSetupReady>(Setup);
		EventManager.instance.AddListener<LanderLandedEvent>(PerkCheckLanderLanded);
		EventManager.instance.AddListener<OnPerkUpdate>(PerkUpdate);
		EventManager.instance.AddListener<SpeedUpResearchEvent>(SpeedUpEvent);
	}

	public void OnDisable()
	{
		EventManager.instance.RemoveListener<OnGameInitSetupReady>(Setup);
		EventManager.instance.RemoveListener<LanderLandedEvent>(PerkCheckLanderLanded);
		EventManager.instance.RemoveListener<OnPerkUpdate>(PerkUpdate);
		EventManager.instance.RemoveListener<SpeedUpResearchEvent>(SpeedUpEvent);
	}

	//-----------------------------------------------------------------Techtree Status

	void PerkUpdate(OnPerkUpdate _event)
	{
		PerkCheck();
	}

	void PerkCheckLanderLanded(LanderLandedEvent _event)
	{
		PerkCheck();
	}

	void PerkCheck()
	{
		// Any value above -1 counts as the UNLOCKED perk being active. Outbreak skirmish games
		// force it on.
		float _value = PerksManager.Instance.GetValue("UNLOCKED", string.Empty);

		if(LevelName.Instance.skirmishMode && LevelName.Instance.skirmishGameMode == SkirmishSettings.GameMode.outbreak)
		{
			_value = 1f;
		}       

		if (_value > -1)
		{
			// The snapshot is taken only on the first activation, so repeated perk updates never
			// overwrite it with already-forced values.
			bool _hasBackup = techtreeIsModified;
			techtreeIsModified = true;
			if (!_hasBackup) originalTechslot = new List<TechtreeSlot>();
			for (int i = 0; i < techslots.Count; i++)
			{
				for (int j = 0; j < techslots[i].technologies.Count; j++)
				{
					if (!_hasBackup && j == 0)
					{
						originalTechslot.Add(new TechtreeSlot(techslots[i].isUnlocked, techslots[i].technologies[j].id, techslots[i].technologies[j].isResearched));
					}
					else if (!_hasBackup)
					{
						originalTechslot[originalTechslot.Count - 1].technologies.Add(new TechtreeSlot.Tech(techslots[i].technologies[j].id, techslots[i].technologies[j].isResearched));
					}
					techslots[i].technologies[j].isResearched = true;
					techslots[i].isUnlocked = true;
				}
			}
			// Every tech listed in the level's override is marked available in the DB while the
			// perk is active.
			for (int i = 0; i < LevelManager.Instance.levelProperties.techtreeOverride.Count; i++)
			{
				DBSystemManager.Instance.SetFloatValue("DBTechAvailability", LevelManager.Instance.levelProperties.techtreeOverride[i].id, "_TechAvailable", 1f);
			}
			

		}
		else
		{
			// Restoring runs only after a forced unlock, and puts back each tech's researched
			// flag, each slot's unlock state and the level's own availability values.
			if (techtreeIsModified)
			{
				for (int i = 0; i < originalTechslot.Count; i++)
				{
					for (int j = 0; j < originalTechslot[i].technologies.Count; j++)
					{
						techslots[i].technologies[j].isResearched = originalTechslot[i].technologies[j].isResearched;
						techslots[i].isUnlocked = originalTechslot[i].isUnlocked;
					}
				}
				for (int i = 0; i < LevelManager.Instance.levelProperties.techtreeOverride.Count; i++)
				{
					float value = 0;
					if (LevelManager.Instance.levelProperties.techtreeOverride[i].isAvailable) value = 1f;
					DBSystemManager.Instance.SetFloatValue("DBTechAvailability", LevelManager.Instance.levelProperties.techtreeOverride[i].id, "_TechAvailable", value);
				}
				techtreeIsModified = false;
			}

		}

	}





	//-----------------------------------------Setup
	void Setup(OnGameInitSetupReady _event)
	{
				
		// Unlocks the slot that holds the level's start tech and marks that tech researched, then
		// lets SetUnlocks open its neighbours.
		bool _set = false;
		for (int i = 0; i < techslots.Count; i++)
		{
			for (int j = 0; j < techslots[i].technologies.Count; j++)
			{
				if (techslots[i].technologies[j].id == LevelManager.Instance.levelProperties.techtreeStartID)
				{
					techslots[i].isUnlocked = true;
					techslots[i].technologies[j].isResearched = true;
					_set = true;
				}
			}
		}

	
		SetUnlocks();
	}


	//--------------------------------------Research


	public void Unlock(string _id, string _dbSystemID)
	{

		// Raises a zero-cost resource event and a start event before the timed research begins.
		EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
		EventManager.instance.Raise(new StartResearchEvent());

		// The handle is kept so AbortResearch can stop this run.
		researchRoutine = StartCoroutine(UnlockIE(_id, _dbSystemID));			
	}

	IEnumerator UnlockIE(string _id, string _dbSystemID)
	{
		float _researchTime = DBSystemManager.Instance.ReturnFloatValue(_dbSystemID, _id, "_ResearchTime");

		float _modifiedResearchTime = _researchTime;

		//1 Hurry Up
		float _hurryup = PerksManager.Instance.GetValue("HURRYUP","_ResearchTime");
		// The perk value is cut to a whole percent first. For example, 25 and 100 s gives 100 -
		// 100*25/100 = 75 s.
		if (_hurryup > -1f)
		{
			_modifiedResearchTime -= _modifiedResearchTime * (int)_hurryup / 100f;
		}

		//2 Ranking

		if (techcenterBuilding.rankingSystem.rankingData[0].currentRank > 0)
		{

			// The rank change is t*(valueMultiplier-0.3) - t, cut to an int and then subtracted.
			// With a multiplier of 1.5 and 100 s, 100*1.2-100 = 20, leaving 80 s.
			_modifiedResearchTime -= ((int)(_modifiedResearchTime * (techcenterBuilding.rankingSystem.valueMultiplier - 0.3f) - _modifiedResearchTime));
		}
			


				originalResearchTime = _modifiedResearchTime;
				researchTime = _modifiedResearchTime;




				isResearching = true;
				currentResearchID = _id;

				UIManager.Instance.SetInfoIcon(techcenterBuilding, UIBuildingInfoIcons.CurrentStatus.research, researchTime);

				// Counts down in frame time. The countdown stops while the tech centre has no hub
				// or no crew, because both are re-checked every frame. On resume the info icon is
				// refreshed once.
				while (researchTime > 0f)
				{
					if (techcenterBuilding.connectedHub == null)
					{
						isDeactive = true;
					}

					if (techcenterBuilding.currentCrewCount == 0)
					{
						isDeactive = true;
					}

					if (!isDeactive)
					{
						researchTime -= Time.deltaTime;

						if (isPaused)
						{
							UIManager.Instance.SetInfoIcon(techcenterBuilding, UIBuildingInfoIcons.CurrentStatus.research, researchTime);
							isPaused = false;

						}

					}
					else
					{
						isPaused = true;
						if (techcenterBuilding.connectedHub != null)
						{
							isDeactive = false;
						}

					}
					yield return null;
				}
				// Once the countdown ends, the tech is recorded, unlocks are recomputed and
				// ResearchFinishEvent is raised, in that order, before the completion window
				// opens.
				UIManager.Instance.SetInfoIcon(techcenterBuilding, UIBuildingInfoIcons.CurrentStatus.none, 0f);

				isResearching = false;
				SetResearch(_id);

				EventManager.instance.Raise(new ResearchFinishEvent(_id));

				checkAchievement += CheckAchievement;
		        UIManager.Instance.ShowResearchCompleteWindow(checkAchievement);

				// The system voice plays only after the completion sound finishes, and only if
				// that sound actually played.
				PlaySoundResult _s = MasterAudio.PlaySound("researchCompleteFX");
				if (_s != null && _s.SoundPlayed)
				{
					_s.ActingVariation.SoundFinished += SFXFinished;
				}

		lastResearchID = _id;
	}

	public void CheckAchievement()
	{
		EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTRESEARCH", false));

		// Only finishing DRONES_1 grants the full-tree achievement, alongside the first-research
		// one.
		if(lastResearchID == "DRONES_1")
		{
			EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTTECHTREECOMPLETE", true));
		}
	}

	void SFXFinished()
	{
		AudioManager.Instance.PlaySystemVoice("researchcomplete");
	}

	/// <summary>
	/// Only techs in unlocked slots can be marked researched.
	/// </summary>
	void SetResearch(string _id)
	{
		for (int i = 0; i < techslots.Count; i++)
		{
			if (techslots[i].isUnlocked)
			{
				for (int j = 0; j < techslots[i].technologies.Count; j++)
				{
					if (techslots[i].technologies[j].id == _id)
					{
						techslots[i].technologies[j].isResearched = true;
					}
				}
			}
		}
		SetUnlocks();
	}

	/// <summary>
	/// When every tech in an unlocked slot is researched, the slots directly before and after it
	/// are unlocked. For example, finishing all of slot 2 opens slots 1 and 3.
	/// </summary>
	public void SetUnlocks()
	{
		bool _unlock = false;
		for (int i = 0; i < techslots.Count; i++)
		{
			//aktuelle slot
			if (techslots[i].isUnlocked)
			{
				for (int j = 0; j < techslots[i].technologies.Count; j++)
				{
					if (techslots[i].technologies[j].isResearched)
					{
						_unlock = true;
					}
					else
					{
						_unlock = false;
						break;
					}
				}
			}

			if (_unlock && i + 1 < techslots.Count)
			{
				techslots[i + 1].isUnlocked = true;
			}

			if (_unlock && i - 1 >= 0)
			{
				techslots[i - 1].isUnlocked = true;
			}

		}
		// A DBGlobal "_TechtreeDirect" value of 1 unlocks every slot, whatever has been
		// researched.
		float _techtreeDirectActive = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "GAME", "_TechtreeDirect");
		if(_techtreeDirectActive == 1)
		{
			for (int i = 0; i < techslots.Count; i++)
			{
			   techslots[i].isUnlocked = true;
			}
		}
	}


	//GET VALUES

	public bool isResearched(string _id)
	{
		bool _value = false;
		for (int i = 0; i < techslots.Count; i++)
		{
			if (techslots[i].isUnlocked)
			{
				for (int j = 0; j < techslots[i].technologies.Count; j++)
				{
					if (techslots[i].technologies[j].id == _id)
					{
						_value = techslots[i].technologies[j].isResearched;
					}
				}
			}
		}
		return _value;
	}

	/// <summary>
	/// Despite the name, this returns true when the id appears in any unlocked slot, whatever its
	/// researched state.
	/// </summary>
	public bool isUnlocked(string _id)
	{
		bool _value = false;
		for (int i = 0; i < techslots.Count; i++)
		{
			if (techslots[i].isUnlocked)
			{
				for (int j = 0; j < techslots[i].technologies.Count; j++)
				{
					if (techslots[i].technologies[j].id == _id)
					{
						_value = true;
					}
				}
			}
		}
		return _value;
	}





	/// <summary>
	/// Clearing isResearching makes SpeedUpEvent ignore later speed-ups.
	/// </summary>
	public void AbortResearch()
	{
		if (researchRoutine != null)
		{
			isResearching = false;
			StopCoroutine(researchRoutine);
		}


	}



	//------------------------------------------------------------- Perks


	public void SpeedUpEvent(SpeedUpResearchEvent _event)
	{
		if (isResearching)
		{
			Debug.Log("SPEED UP RESEARCH");
			researchTime -= _event.speedUpValue;
			UIManager.Instance.SetInfoIcon(techcenterBuilding, UIBuildingInfoIcons.CurrentStatus.research, researchTime);
		}
	}

  

}
