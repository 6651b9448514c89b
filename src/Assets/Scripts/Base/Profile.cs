/*
 * Defines the serializable player-profile model attached to a MonoBehaviour. Data gathers global
 * info, per-level progress, selected perks, locked and unlocked achievements, and statistics.
 * Every list field has an initializer, so a fresh Data holds empty lists rather than nulls. The
 * Levels constructor reads DBSystemManager.Instance.dataFolders, so those folders must be loaded
 * before any Levels is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Profile : MonoBehaviour
{
	public UnlockTypes unlockType;
	/// <summary>
	/// Initialized inline, so a newly added component already has a complete, empty profile.
	/// </summary>
	public Data data = new Data();
	
	public enum UnlockTypes
	{
		constructionCosts,
		upgradeCosts,
		health,
		researchPrice,
		range,
		fireStrength,
		massProduction,
		energyProduction,
		energyConsumption,
		researchTime,
		reinforcementCountdown,
		reinforcementCosts
	}
	
	[System.Serializable]
	public class Data
	{
		public Global global = new Global();
		public List<Levels> levelProgress = new List<Levels>();
		public List<Perks> selectedPerks = new List<Perks>(); 
		public List<AchievementProfile> achievementsLocked = new List<AchievementProfile>();
		public List<AchievementProfile> achievementsUnlocked = new List<AchievementProfile>();
		public Statistics statistics = new Statistics();
		
		public Data()
		{}
		
		/// <summary>
		/// achievementsUnlocked always starts as a new empty list. The other lists are stored as
		/// the caller's references, so later changes to those lists also show up in the profile.
		/// </summary>
		public Data(Global _global, List<Levels> _levelProgress, List<Perks> _perks, List<AchievementProfile> _achievementsLocked, Statistics _statistics)
		{
			this.global = _global;
			this.levelProgress = _levelProgress;
			this.selectedPerks = _perks;
			this.achievementsLocked = _achievementsLocked;
			achievementsUnlocked = new List<AchievementProfile>();
			this.statistics = _statistics;
		}
	}
	
	[System.Serializable]
	public class Global
	{
		public string name;

		public System.DateTime date;
		public bool report1;
		public bool report2;
		public bool report3;
		public bool report4;
		
		public Global()
		{}
		
		public Global(string _name, System.DateTime _date)
		{
			name = _name;
			date = _date;
		}
	}
	
	[System.Serializable]
	public class DifficultyProgress
	{
		public string id;
		public bool unlocked;
		public bool landerOK;
		public int landerHealth;
		public bool buildingsAndCrewOK;
		public bool crewOK;
		public bool buildingsOK;
		public bool firstTime;
		
		/// <summary>
		/// landerHealth and buildingsAndCrewOK are not assigned here and keep their defaults of 0
		/// and false.
		/// </summary>
		public DifficultyProgress(string _id, bool _unlocked, bool _landerOK, bool _crewOK, bool _buildingsOK, bool _firstTime)
		{
			id = _id;
			unlocked = _unlocked;
			landerOK = _landerOK;
			crewOK = _crewOK;
			buildingsOK = _buildingsOK;
			firstTime = _firstTime;
		}
	}
	
	[System.Serializable]
	public class Levels
	{
		public string ID;
		public bool unlocked;
		public bool monolithOK;
		public bool perkOK;
		public List<DifficultyProgress> difficulties = new List<DifficultyProgress>();
		
		/// <summary>
		/// Adds one DifficultyProgress per data folder, in folder order. Without
		/// _pressVersionUnlock every entry is locked with firstTime true. With it, for three
		/// folders, entry 0 gets unlocked, landerOK, crewOK and buildingsOK true and firstTime
		/// false, while entries 1 and 2 stay locked. perkOK is not set and stays false.
		/// </summary>
		public Levels(string _id, bool _unlocked, bool _monolithOK, bool _pressVersionUnlock)
		{
			ID = _id;
			unlocked = _unlocked;
			monolithOK = _monolithOK;
			
			for(int i = 0; i < DBSystemManager.Instance.dataFolders.Count; i++)
			{
				if(!_pressVersionUnlock)
				{
					difficulties.Add(new DifficultyProgress(DBSystemManager.Instance.dataFolders[i], false, false, false, false, true));
				}
				else
				{
					if(i == 0)
					{
						difficulties.Add(new DifficultyProgress(DBSystemManager.Instance.dataFolders[i], true, true, true, true, false));
					}
					else
					{
						difficulties.Add(new DifficultyProgress(DBSystemManager.Instance.dataFolders[i], false, false, false, false, true));
					}
				}
			}
		}
	}
	
	[System.Serializable]
	public class Statistics
	{
		public List<LevelStatistics> levelStats = new List<LevelStatistics>();
		
		[System.Serializable]
		public class LevelStatistics
		{
			public string levelID;
			public string unlockVictoryPerk;
			public int	crewMaxCount;
			public int	crewDeadCount;
			public int	zombieKillCount;
			public int	playCount;
			public int	winCount;
			public int	looseCount;
			
			public int	machinegunCount;
			public int	rocketCount;
			public int	laserCount;
			public int	teslaCount;
			public int	dronesCount;
			
			public int	repairCount;
			public int	sellCount;
			public int	upgradeCount;
			
			/// <summary>
			/// Every counter starts at 0 and unlockVictoryPerk starts as an empty string rather
			/// than null.
			/// </summary>
			public LevelStatistics(string _levelID)
			{
				this.levelID  = _levelID;
				this.unlockVictoryPerk  = string.Empty;
				this.crewMaxCount  		= 0;
				this.crewDeadCount  	= 0;
				this.zombieKillCount 	= 0;
				this.playCount 			= 0; 
				this.winCount  			= 0; 
				this.looseCount 		= 0;
				
				this.machinegunCount 	= 0;
				this.rocketCount 		= 0;
				this.laserCount 		= 0;
				this.teslaCount 		= 0;
				this.dronesCount 		= 0;
				
				this.repairCount 		= 0;
				this.sellCount 			= 0;
				this.upgradeCount 		= 0;
			}
		}
		
		public Statistics()
		{
			levelStats = new List<LevelStatistics>();
		}
		
		/// <summary>
		/// Keeps the given list by reference; if it is null, levelStats is null.
		/// </summary>
		public Statistics(List<LevelStatistics> _levelStats)
		{
			levelStats = _levelStats;
		}
	}

	[System.Serializable]
	public class Perks
	{
		public string levelID = string.Empty;
		public List<string> perkID = new List<string>();

		/// <summary>
		/// The perk list is stored by reference, replacing the initializer's empty list.
		/// </summary>
		public Perks(string  _levelID, List<string> _perkID)
		{
			levelID = _levelID;
			perkID = _perkID;
		}
	}

	[System.Serializable]
	public class AchievementProfile
	{
		public string ID;
		public int score;
		public int tempScore;
		
		public AchievementProfile(string  _id, int  _score, int  _tempScore)
		{
			ID = _id;
			score = _score;
			tempScore = _tempScore;
		}
	}
}
