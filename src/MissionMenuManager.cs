/*
 * Maps the player's campaign progress onto the mission map. On an UnlockMissionsEvent,
 * UnlockLevels walks the profile's levelProgress and shows or hides each level's button, monolith
 * and difficulty flags. It passes unlocks on to the next level and rebuilds unlockedLevels. It
 * then saves the profile. Start asks the scene's DLCManager to gather all DLCs and load the main
 * one.
 */
using System;
using System.Collections.Generic;
using DarkTonic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class MissionMenuManager : MonoBehaviour
{
	public void OnEnable()
	{
		EventManager.instance.AddListener<UnlockMissionsEvent>(new EventManager.EventDelegate<UnlockMissionsEvent>(this.UnlockLevels));
	}

	public void OnDisable()
	{
		EventManager.instance.RemoveListener<UnlockMissionsEvent>(new EventManager.EventDelegate<UnlockMissionsEvent>(this.UnlockLevels));
	}

	private void Awake()
	{
		this.unlockedLevels = new List<MissionMenuManager.LevelInformations>();
	}

	private void Start()
	{
		DLCManager dlcmanager = UnityEngine.Object.FindObjectOfType<DLCManager>();
		dlcmanager.GetAllDLCs();
		dlcmanager.LoadMainDlc();
	}

	public MissionMenuManager.LevelInformations GetLevelInformation(string _id)
	{
		// If no entry matches, an empty LevelInformations is returned, so its ID and uiButton are
		// null.
		MissionMenuManager.LevelInformations result = new MissionMenuManager.LevelInformations();
		for (int i = 0; i < this.levels.Count; i++)
		{
			if (this.levels[i].ID == _id)
			{
				result = this.levels[i];
				break;
			}
		}
		return result;
	}

	public void UnlockLevels(UnlockMissionsEvent _event)
	{
		Debug.Log("unlock levels");
		// The list is rebuilt on every call. OUTRO and INTRO are entries that carry only an ID.
		this.unlockedLevels = new List<MissionMenuManager.LevelInformations>();
		MissionMenuManager.LevelInformations levelInformations = new MissionMenuManager.LevelInformations();
		MissionMenuManager.LevelInformations levelInformations2 = new MissionMenuManager.LevelInformations();
		bool flag = false;
		levelInformations.ID = "OUTRO";
		levelInformations2.ID = "INTRO";
		Profile.Data data = ProfileManager.Instance.usrProfile.data;
		for (int i = 0; i < data.levelProgress.Count; i++)
		{
			// A level counts only if the profile marks it unlocked and its _Locked value in the
			// DBCampaign table is 0.
			if (data.levelProgress[i].unlocked && DBSystemManager.Instance.ReturnFloatValue("DBCampaign", data.levelProgress[i].ID, "_Locked") == 0f)
			{
				MissionMenuManager.LevelInformations levelInformation = this.GetLevelInformation(data.levelProgress[i].ID);
				bool active = true;
				// In the demo build only three fixed levels keep a visible button, but every
				// unlocked level is still processed.
				if (DebugManager.Instance.demoVersion)
				{
					if (data.levelProgress[i].ID == "BORDERZONE" || data.levelProgress[i].ID == "DUSTATTWINCRATERS" || data.levelProgress[i].ID == "BROKENPLAINS")
					{
						active = true;
					}
					else
					{
						active = false;
					}
				}
				levelInformation.uiButton.SetActive(active);
				// Any unlocked difficulty on THERISING earns the outro button and the OUTRO entry.
				if (data.levelProgress[i].ID == "THERISING")
				{
					for (int j = 0; j < data.levelProgress[i].difficulties.Count; j++)
					{
						if (data.levelProgress[i].difficulties[j].unlocked)
						{
							flag = true;
						}
					}
				}
				// On a first play the map-point effect is moved onto each unlocked button in turn,
				// so it ends on the last one in progress order.
				if (LevelName.Instance.playedForFirstTime)
				{
					this.mappointFX.transform.SetParent(levelInformation.uiButton.transform, false);
					this.mappointFX.gameObject.SetActive(true);
					this.mappointFX.enabled = true;
					MasterAudio.PlaySoundAndForget("buttonError01", 1f, null, 0f, null);
				}
				levelInformation.gfxMonolith.SetActive(data.levelProgress[i].monolithOK);
				// Clearing difficulty 0 unlocks the next entry, and this same loop reaches that
				// entry next, so unlocks cascade: A unlocks B, and B unlocks C if B's difficulty 0
				// is unlocked.
				if (data.levelProgress[i].difficulties[0].unlocked && i + 1 < data.levelProgress.Count)
				{
					data.levelProgress[i + 1].unlocked = true;
				}
				bool flag2 = false;
				int num = 0;
				for (int k = 0; k < levelInformation.uiDifficultyFlags.Count; k++)
				{
					levelInformation.uiDifficultyFlags[k].SetActive(false);
				}
				// num ends as the highest difficulty with crew, lander and buildings all OK. For
				// example, difficulties 0 and 2 OK give num 2, and with only two flags that is
				// clamped to flag 1.
				for (int l = 0; l < data.levelProgress[i].difficulties.Count; l++)
				{
					if (data.levelProgress[i].difficulties[l].crewOK && data.levelProgress[i].difficulties[l].landerOK && data.levelProgress[i].difficulties[l].buildingsOK)
					{
						flag2 = true;
						num = l;
					}
				}
				if (flag2)
				{
					if (num >= levelInformation.uiDifficultyFlags.Count)
					{
						levelInformation.uiDifficultyFlags[levelInformation.uiDifficultyFlags.Count - 1].SetActive(true);
					}
					else
					{
						levelInformation.uiDifficultyFlags[num].SetActive(true);
					}
				}
				else
				{
					for (int m = 0; m < levelInformation.uiDifficultyFlags.Count; m++)
					{
						levelInformation.uiDifficultyFlags[m].SetActive(false);
					}
				}
				// Unless easyModeOnly is set, flags 1 and 2 are overwritten by their own test,
				// which also requires the monolith. This needs at least three difficulties and
				// three flags.
				if (!DebugManager.easyModeOnly)
				{
					if (data.levelProgress[i].difficulties[1].buildingsAndCrewOK && data.levelProgress[i].monolithOK && data.levelProgress[i].difficulties[1].landerOK)
					{
						levelInformation.uiDifficultyFlags[1].SetActive(true);
					}
					else
					{
						levelInformation.uiDifficultyFlags[1].SetActive(false);
					}
					if (data.levelProgress[i].difficulties[2].buildingsAndCrewOK && data.levelProgress[i].monolithOK && data.levelProgress[i].difficulties[2].landerOK)
					{
						levelInformation.uiDifficultyFlags[2].SetActive(true);
					}
					else
					{
						levelInformation.uiDifficultyFlags[2].SetActive(false);
					}
				}
				// The copy shares the source entry's GameObjects and its uiDifficultyFlags list.
				this.unlockedLevels.Add(new MissionMenuManager.LevelInformations(levelInformation));
			}
			else
			{
				// Locked entries hide levels[i] by position, so levels must follow the same order
				// as levelProgress.
				this.levels[i].uiButton.SetActive(false);
			}
		}
		if (flag)
		{
			this.unlockedLevels.Add(levelInformations);
			this.outroButton.SetActive(true);
		}
		else
		{
			this.outroButton.SetActive(false);
		}
		// INTRO is always the last entry in unlockedLevels.
		this.unlockedLevels.Add(levelInformations2);
		ProfileManager.Instance.SaveCurrentProfile();
	}

	public int GetIndexFromID(string _id)
	{
		for (int i = 0; i < this.unlockedLevels.Count; i++)
		{
			if (this.unlockedLevels[i].ID == _id)
			{
				return i;
			}
		}
		// An unknown ID returns 0, the same index as the first unlocked level.
		return 0;
	}

	public UnityEngine.UI.Image mappointFX;

	public GameObject outroButton;

	public List<MissionMenuManager.LevelInformations> levels = new List<MissionMenuManager.LevelInformations>();

	public List<MissionMenuManager.LevelInformations> unlockedLevels = new List<MissionMenuManager.LevelInformations>();

	public Dictionary<string, MissionMenuManager.LevelInformations> levelsDict = new Dictionary<string, MissionMenuManager.LevelInformations>();

	[Serializable]
	public class LevelInformations
	{
		public LevelInformations()
		{
		}

		public LevelInformations(MissionMenuManager.LevelInformations _info)
		{
			this.ID = _info.ID;
			this.mapPosition = _info.mapPosition;
			this.uiButton = _info.uiButton;
			this.uiDifficultyFlags = _info.uiDifficultyFlags;
			this.gfxMonolith = _info.gfxMonolith;
			this.levelScene = _info.levelScene;
			this.thumbnail = _info.thumbnail;
		}

		public string ID;

		public GameObject mapPosition;

		public GameObject uiButton;

		public GameObject gfxMonolith;

		public string levelScene;

		public Texture thumbnail;

		public List<GameObject> uiDifficultyFlags = new List<GameObject>();
	}
}
