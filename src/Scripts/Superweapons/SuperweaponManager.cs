/*
 * Runs superweapon research as a per-frame queue. Unlock adds or replaces an entry; an
 * EnableBuildingEvent for superweaponBuilding starts ResearchLoop. The loop takes one second off
 * an unfinished entry after each second of game time, as long as the entry's building has a
 * connected hub, the superweapon building has crew and energy is present. A finished entry marks
 * its techtree item researched, shows the ready window, raises UnlockSpecialWeaponsEvent and plays
 * a sound. The isDeactive and isPaused flags are shared by all entries and by EnergyCheck, while
 * isResearched and isUnlocked answer lookups from the techtree list.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SuperweaponManager : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by Instance.
    /// </summary>
    public static SuperweaponManager instance;
    public Building superweaponBuilding;
    /// <summary>
    /// One flag for all queue entries. It is set by EnergyCheck and by the hub and crew checks, and
    /// cleared by EnergyCheck or when a hub is found connected during a paused tick.
    /// </summary>
    private bool isDeactive;
    /// <summary>
    /// Loop condition of ResearchLoop; AbortResearch sets it false, and EnableBuilding sets it true
    /// before starting the loop.
    /// </summary>
    private bool researchLoop = true;
    private IEnumerator researchTimer;
    /// <summary>
    /// Set from the database when ORBITLASER research completes.
    /// </summary>
    public int orbitlaserCount = 0;
    private bool isResearching;
    /// <summary>
    /// Records that ticking stopped, so the info icon is re-sent with the remaining time when
    /// ticking resumes.
    /// </summary>
    private bool isPaused;
    /// <summary>
    /// Handed to the production-ready window as its callback; CheckAchievement is added to it on
    /// each completed research.
    /// </summary>
    public Action checkAchievement;

    public List<TechtreeSuperweapons> techtree = new List<TechtreeSuperweapons>();
    public List<ResearchQueue> researchQueue = new List<ResearchQueue>();

    /// <summary>
    /// Returns the cached instance, else the first SuperweaponManager in the scene, else a new one
    /// on a new GameObject.
    /// </summary>
    public static SuperweaponManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SuperweaponManager)) as SuperweaponManager;
                if (instance == null)
                {
                    instance = new GameObject("_SuperweaponManager").AddComponent<SuperweaponManager>();
                }
            }
            return instance;
        }
    }

    public void OnEnable()
    {
        EventManager.instance.AddListener<OnGameInitSetupReady>(Setup);
        EventManager.instance.AddListener<EnergyCheckEvent>(EnergyCheck);
        EventManager.instance.AddListener<EnableBuildingEvent>(EnableBuilding);
        EventManager.instance.AddListener<SpeedUpSuperweaponProduceEvent>(SpeedUpEvent);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(Setup);
        EventManager.instance.RemoveListener<EnergyCheckEvent>(EnergyCheck);
        EventManager.instance.RemoveListener<EnableBuildingEvent>(EnableBuilding);
        EventManager.instance.RemoveListener<SpeedUpSuperweaponProduceEvent>(SpeedUpEvent);
    }

    /// <summary>
    /// Expects techtree to hold at least two entries.
    /// </summary>
    private void Setup(OnGameInitSetupReady _event)
    {
        // unlock superlaser and wormcannon by default
        techtree[0].isUnlocked = 1;
        techtree[1].isUnlocked = 1;
        SetUnlocks();
    }

    private void EnableBuilding(EnableBuildingEvent _event)
    {
        if (superweaponBuilding == null)
        {
            return;
        }
        // Only an enable event for the current superweapon building starts the research loop.
        if (_event.id == superweaponBuilding.instanceIDINT)
        {
            researchLoop = true;
            StartCoroutine(ResearchLoop());
        }
    }

    /// <summary>
    /// Raises a zero-cost resource subtraction and a produce-start event, then queues the research.
    /// An existing entry with the same ID (the last one if several match) is replaced by a fresh
    /// one, which resets its time and done state; otherwise a new entry is appended.
    /// </summary>
    public void Unlock(string _id, Building _building)
    {
        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
        EventManager.instance.Raise(new StartSuperweaponProduceEvent());
        int _indexFromList = -1;

        for (int i = 0; i < researchQueue.Count; i++)
        {
            if (researchQueue[i].researchID == _id)
            {
                _indexFromList = i;
            }
        }

        if (_indexFromList > -1)
        {
            researchQueue[_indexFromList] = new ResearchQueue(_id, _building);
        }
        else
        {
            researchQueue.Add(new ResearchQueue(_id, _building));
        }
    }

    /// <summary>
    /// Walks the whole queue once per frame until researchLoop is false. The while check only runs
    /// between passes, so an abort takes effect after the current pass.
    /// </summary>
    private IEnumerator ResearchLoop()
    {
        while (researchLoop)
        {
            for (int i = 0; i < researchQueue.Count; i++)
            {
                if (!researchQueue[i].isDone)
                {
                    researchQueue[i].isResearching = true;
                    if (researchQueue[i].firstTime)
                    {
                        // The first pass for an entry reads "_ResearchTime" from "DBDefence" and
                        // starts its one-second clock.
                        float _time = DBSystemManager.Instance.ReturnFloatValue("DBDefence", researchQueue[i].researchID, "_ResearchTime");
                        float _tmpTime = _time;
                        // With a rank above 0, the time drops by (int)(time × (valueMultiplier −
                        // 0.3) − time). Time 100 and multiplier 1.5 give 100 − 20 = 80; multiplier
                        // 1.3 leaves 100; a multiplier below 1.3 makes the time longer.
                        if (superweaponBuilding.rankingSystem.rankingData[0].currentRank > 0) {
                            _tmpTime -= ((int)((_tmpTime * (superweaponBuilding.rankingSystem.valueMultiplier - 0.3f)) - _tmpTime));
                        }
                        researchQueue[i].originalResearchTime = _tmpTime;
                        researchQueue[i].researchTime = _tmpTime;
                        UIManager.Instance.SetInfoIcon(researchQueue[i].building, UIBuildingInfoIcons.CurrentStatus.researchSuperweapon, researchQueue[i].researchTime);
                        researchQueue[i].firstTime = false;

                        researchQueue[i].currentLoopTime = Time.time;
                    }
                    if (researchQueue[i].researchTime > 0)
                    {
                        // Ticks at most once per frame, and only after more than one second of
                        // scaled game time since the last tick.
                        if (Time.time > researchQueue[i].currentLoopTime + 1)
                        {
                            researchQueue[i].currentLoopTime = Time.time;
                            //check special systemhub
                            if (researchQueue[i].building.connectedHub == null)
                            {
                                isDeactive = true;
                            }
                            if (superweaponBuilding.currentCrewCount == 0)
                            {
                                isDeactive = true;
                            }
                            if (!isDeactive)
                            {
                                // One tick removes one second and resumes the DOTween icon tween
                                // whose id joins "infoIcon", the building's instance ID string and
                                // the queue index.
                                researchQueue[i].researchTime--;
                                DG.Tweening.DOTween.Play("infoIcon" + superweaponBuilding.instanceIDSTRING + i);
                                if (isPaused)
                                {
                                    UIManager.Instance.SetInfoIcon(researchQueue[i].building, UIBuildingInfoIcons.CurrentStatus.researchSuperweapon, researchQueue[i].researchTime);
                                    isPaused = false;
                                }
                            }
                            else
                            {
                                // While stopped, the icon tween is paused. The flag is cleared
                                // again once a hub is connected, and the crew check repeats on the
                                // next tick.
                                isPaused = true;
                                DG.Tweening.DOTween.Pause("infoIcon" + superweaponBuilding.instanceIDSTRING + i);
                                if (researchQueue[i].building.connectedHub != null)
                                {
                                    isDeactive = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when researchTime is zero or below, including when SpeedUpEvent
                        // pushed it negative.
                        researchQueue[i].isResearching = false;
                        researchQueue[i].isDone = true;
                        researchQueue[i].firstTime = true;
                        UIManager.Instance.SetInfoIcon(researchQueue[i].building, UIBuildingInfoIcons.CurrentStatus.none, 0);
                        // Waits one frame after clearing the icon before marking the techtree
                        // entry.
                        yield return null;
                        SetResearch(researchQueue[i].researchID);

                        checkAchievement += CheckAchievement;
                        UIManager.Instance.ShowProductionReadyWindow(checkAchievement);

                        EventManager.instance.Raise(new UnlockSpecialWeaponsEvent(researchQueue[i].researchID));
                        DarkTonic.MasterAudio.PlaySoundResult _s = DarkTonic.MasterAudio.MasterAudio.PlaySound("researchCompleteFX");
                        if (_s != null && _s.SoundPlayed)
                        {
                            // When the completion sound actually plays, the system voice follows
                            // once it finishes.
                            _s.ActingVariation.SoundFinished += SFXFinished;
                        }
                        // ORBITLASER also loads its "_OrbitlaserCount" and tells listeners to
                        // update.
                        if (researchQueue[i].researchID == "ORBITLASER")
                        {
                            orbitlaserCount = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ORBITLASER", "_OrbitlaserCount");
                            EventManager.instance.Raise(new UpdateOrbitlaserEvent());
                        }
                    }
                }
                // Entries queued without a building take over the superweapon building and get its
                // icon; this runs for every entry, finished or not.
                if (researchQueue[i].building == null)
                {
                    researchQueue[i].building = superweaponBuilding;
                    UIManager.Instance.SetInfoIcon(researchQueue[i].building, UIBuildingInfoIcons.CurrentStatus.researchSuperweapon, researchQueue[i].researchTime);
                }
            }

            yield return null;
        }
        Debug.Log("end research queue");
    }

    public void CheckAchievement()
    {
        EventManager.instance.Raise(new AchievementEvent("ACH_USEALLSUPERWEAPONS", true));
    }

    private void SFXFinished()
    {
        AudioManager.Instance.PlaySystemVoice("superweaponready");
    }

    private void EnergyCheck(EnergyCheckEvent _event)
    {
        // On energy loss all icons are cleared. On return, each entry's icon is set again with the
        // "_ResearchTime" read from the "DBGlobal" table, not with its remaining time.
        isDeactive = !_event.hasEnergy;

        // no updater only deactivate infoicons
        if (!_event.hasEnergy)
        {
            for (int i = 0; i < researchQueue.Count; i++)
            {
                UIManager.Instance.SetInfoIcon(researchQueue[i].building, UIBuildingInfoIcons.CurrentStatus.none, 0);
            }
        } // updater overpower
        else if (_event.hasEnergy)
        {
            for (int i = 0; i < researchQueue.Count; i++)
            {
                float _time = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", researchQueue[i].researchID, "_ResearchTime");
                UIManager.Instance.SetInfoIcon(researchQueue[i].building, UIBuildingInfoIcons.CurrentStatus.researchSuperweapon, _time);
            }
        }
    }

    /// <summary>
    /// Marks every techtree entry with this ID as researched and clears its firstTime flag.
    /// </summary>
    private void SetResearch(string _id)
    {
        for (int i = 0; i < techtree.Count; i++)
        {
            if (techtree[i].id == _id)
            {
                techtree[i].isResearched = true;
                if (techtree[i].firstTime)
                {
                    techtree[i].firstTime = false;
                }
            }
        }
    }

    public void SetUnlocks()
    {
        for (int i = 0; i < techtree.Count; i++)
        {
            // isUnlocked holds the database's "_TechAvailable" value, read from the table named by
            // each entry's dbSystemID.
            techtree[i].isUnlocked = DBSystemManager.Instance.ReturnFloatValue(techtree[i].dbSystemID, techtree[i].id, "_TechAvailable");
        }
    }

    public void ResetResearchState(string _id)
    {
        for (int i = 0; i < techtree.Count; i++)
        {
            if (_id == techtree[i].id)
            {
                techtree[i].isResearched = false;
            }
        }
    }

    public bool isResearched(string _id)
    {
        for (int i = 0; i < techtree.Count; i++)
        {
            if (techtree[i].id == _id)
            {
                return techtree[i].isResearched;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 0 for an unknown ID.
    /// </summary>
    public float isUnlocked(string _id)
    {
        for (int i = 0; i < techtree.Count; i++)
        {
            if (techtree[i].id == _id)
            {
                return techtree[i].isUnlocked;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the first matching index; an unknown ID also returns 0, the same as the first entry.
    /// </summary>
    public int GetResearchQueueIndex(string _id)
    {
        for (int i = 0; i < researchQueue.Count; i++)
        {
            if (researchQueue[i].researchID == _id)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Matches on the entry building's instance ID and ignores finished entries.
    /// </summary>
    public bool IsResearching(int _buildingID)
    {
        for (int i = 0; i < researchQueue.Count; i++)
        {
            if (researchQueue[i].building.instanceIDINT == _buildingID && !researchQueue[i].isDone)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsResearching(string _id)
    {
        for (int i = 0; i < researchQueue.Count; i++)
        {
            if (researchQueue[i].researchID == _id && !researchQueue[i].isDone)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Queue entries keep their times and flags, so a later EnableBuildingEvent continues from
    /// where they stopped.
    /// </summary>
    public void AbortResearch()
    {
        researchLoop = false;
    }

    /// <summary>
    /// Subtracts the speed-up from each entry currently researching and refreshes its icon.
    /// Example: 10 seconds left and a speed-up of 15 give −5, which the loop treats as finished on
    /// its next pass.
    /// </summary>
    private void SpeedUpEvent(SpeedUpSuperweaponProduceEvent _event)
    {
        for (int i = 0; i < researchQueue.Count; i++)
        {
            if (researchQueue[i].isResearching)
            {
                researchQueue[i].researchTime -= _event.speedUpValue;
                UIManager.Instance.SetInfoIcon(researchQueue[i].building, UIBuildingInfoIcons.CurrentStatus.researchSuperweapon, researchQueue[i].researchTime);
            }
        }
    }

    [Serializable]
    public class TechtreeSuperweapons
    {
        public string id;
        public string dbSystemID;
        public bool isResearched;
        /// <summary>
        /// A float from the database; isUnlocked(id) returns it as is.
        /// </summary>
        public float isUnlocked;
        public bool firstTime = true;
    }

    /// <summary>
    /// One queued research. firstTime true means its research time has not been read yet, and
    /// currentLoopTime is the Time.time of its last tick.
    /// </summary>
    [Serializable]
    public class ResearchQueue
    {
        public float originalResearchTime;
        public float researchTime;
        public string researchID;
        public bool isResearching;
        public bool isDone;
        public Building building;
        public float currentLoopTime;
        public bool firstTime = true;

        public ResearchQueue(string _id, Building _building)
        {
            researchID = _id;
            building = _building;
        }
    }
}
