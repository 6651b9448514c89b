/*
 * Tracks achievement progress for the current profile during a mission and unlocks an achievement
 * once its counter reaches the "_UnlockValue" stored for its ID in the "DBAchievements" database.
 * Setup runs when the game is ready and copies the profile's locked achievements into a dictionary
 * keyed by ID. OnAchievement queues incoming events and starts one tagged coroutine. That
 * coroutine drains the queue, increments counters, moves reached achievements from the locked to
 * the unlocked list, shows a window, saves the profile and reports to Steam. On game over,
 * EndAchievementManager stops the coroutines and writes the dictionary's permanent scores back
 * into the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

#pragma warning disable RCS1135 // Declare enum member with zero value (when enum has FlagsAttribute).

/// <summary>
/// Scene component reached through Instance; most methods rely on usrProfile and
/// profileLockedAchievements having been filled by Setup.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    #region VARIABLES
    /// <summary>
    /// Backing field for Instance; reading it directly can give null, while Instance creates a
    /// manager when none exists.
    /// </summary>
    public static AchievementManager instance;
    /// <summary>
    /// While true, the unlock loop waits one frame at a time before recording an unlock. The loop
    /// clears it itself only on the silent or no-UI branch.
    /// </summary>
    public bool isBusy = false;
    private Profile.Data usrProfile;
    /// <summary>
    /// Serves both as the stack coroutine's loop condition and as the guard that stops
    /// OnAchievement from starting a second copy.
    /// </summary>
    public bool isAchievementRoutineRunning;
    /// <summary>
    /// Only decides whether EndAchievementManager kills the "AchievementCheckRoutine" tag.
    /// </summary>
    private bool isAchievementCheckRoutineRunning;

    /// <summary>
    /// Inspector-editable pair that ReturnAchievementIcon matches by ID.
    /// </summary>
    [Serializable]
    public class AchievementIcon
    {
        public String ID;
        public Texture2D icon;
    }

    public List<AchievementIcon> achievementIcons = new List<AchievementIcon>();

    /// <summary>
    /// Table name for DBSystemManager lookups; ResetAchievements also uses its keys as the full set
    /// of achievement IDs.
    /// </summary>
    private readonly string dbSystemID = "DBAchievements";
    /// <summary>
    /// Pending events; the coroutine walks it from the end and removes each entry once it has been
    /// handled.
    /// </summary>
    public List<AchievementEvent> achievementStack = new List<AchievementEvent>();
    /// <summary>
    /// Working copies of the locked achievements, built in Setup with new AchievementProfile
    /// objects, so increments here reach the profile's locked list only when EndAchievementManager
    /// copies them back.
    /// </summary>
    private Dictionary<string, Profile.AchievementProfile> profileLockedAchievements = new Dictionary<string, Profile.AchievementProfile>();


    #endregion

    #region Getters & Setters

    public bool IsBusy
    {
        get { return isBusy; }
        set { isBusy = value; }
    }

    /// <summary>
    /// Looks for an existing manager in the scene first, and only otherwise creates a
    /// "_AchievementManager" GameObject; either result is cached in instance.
    /// </summary>
    public static AchievementManager Instance  {
        get
        {
           
            if (instance == null)
            {

                instance = FindObjectOfType(typeof(AchievementManager)) as AchievementManager;
                if (instance == null)
                {
                    instance = new GameObject("_AchievementManager").AddComponent<AchievementManager>();

                }
            }

            return instance;
        }
    }
    #endregion

    #region EVENTS

    /// <summary>
    /// Subscriptions are paired with OnDisable, so a disabled manager neither queues events nor
    /// reacts to game-ready or game-over.
    /// </summary>
    public void OnEnable()
    {
        EventManager.instance.AddListener<AchievementEvent>(OnAchievement);
        EventManager.instance.AddListener<OnGameIsReady>(Setup);
        EventManager.instance.AddListener<GameOverEvent>(GameOver);
    }
    public void OnDisable()
    {
        EventManager.instance.RemoveListener<AchievementEvent>(OnAchievement);
        EventManager.instance.RemoveListener<OnGameIsReady>(Setup);
        EventManager.instance.RemoveListener<GameOverEvent>(GameOver);
    }

    void GameOver(GameOverEvent _event)
    {
        EndAchievementManager();
    }

    /// <summary>
    /// Coroutine that copies dictionary entries into the unlocked list with their score set to the
    /// database unlock value. It then saves and yields once. An ID missing from the dictionary
    /// leaves achievement null and throws on the score assignment.
    /// </summary>
    IEnumerator UnlockAll()
    {
        for (int i = 0; i < usrProfile.achievementsLocked.Count-1; i++)
        {
            Profile.AchievementProfile achievement = null;
            profileLockedAchievements.TryGetValue(usrProfile.achievementsLocked[i].ID, out achievement);
            float _unlockScore = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, usrProfile.achievementsLocked[i].ID, "_UnlockValue");
            achievement.score = (int)_unlockScore;
            usrProfile.achievementsUnlocked.Add(achievement);
            profileLockedAchievements.Remove(achievement.ID);
        }
        // Removal by ID happens in a separate pass because the first loop indexes
        // achievementsLocked and must not shrink it while iterating.
        for (int i = 0; i < usrProfile.achievementsUnlocked.Count; i++)
        {
            for (int a = 0; a < usrProfile.achievementsLocked.Count; a++)
            {
                if (usrProfile.achievementsLocked[a].ID == usrProfile.achievementsUnlocked[i].ID)
                {
                    usrProfile.achievementsLocked.RemoveAt(a);

                }
            }
        }

        ProfileManager.Instance.SaveCurrentProfile();
        yield return null;
    }

    /// <summary>
    /// We get a fresh copy of the current profile and start the routine to handle achievements incomming
    /// </summary>
    void Setup(OnGameIsReady _event)
    {
        // In skirmish mode nothing is rebuilt, and OnAchievement ignores events anyway.
        if (LevelName.Instance.skirmishMode) { return; }
        profileLockedAchievements = new Dictionary<string, Profile.AchievementProfile>();
        achievementStack = new List<AchievementEvent>();
        usrProfile = ProfileManager.instance.GetCurrentProfile();
        // Clearing the flag lets the next OnAchievement start a fresh stack coroutine.
        isAchievementRoutineRunning = false;
        isAchievementCheckRoutineRunning = false;

        for (int i = 0; i < usrProfile.achievementsLocked.Count; i++)
        {
            profileLockedAchievements.Add(usrProfile.achievementsLocked[i].ID, new Profile.AchievementProfile(usrProfile.achievementsLocked[i].ID, usrProfile.achievementsLocked[i].score, usrProfile.achievementsLocked[i].tempScore));
        }

    }
    /// <summary>
    /// This is kinda magic...
    /// </summary>
    /// <param name="_event"></param>
    public void OnAchievement(AchievementEvent _event)
    {
        // Events arriving in skirmish or demo mode are dropped, not queued.
        if (LevelName.Instance.skirmishMode) { return; }
        if (DebugManager.Instance.demoVersion) { return; }
        // Guards against the list being null when events arrive before Setup.
        if (achievementStack == null)
        {
            achievementStack = new List<AchievementEvent>();
        }

        achievementStack.Add(_event);

        // When the coroutine is already running, the new event just waits in the list for its next
        // pass. The "AchievementStackRoutine" tag lets EndAchievementManager and OnApplicationQuit
        // kill it by name.
        if (!isAchievementRoutineRunning)
        {
            Timing.RunCoroutine(AchievementStackEvent(_event.silent), Segment.LateUpdate, "AchievementStackRoutine");
        }


    }
    #endregion

    /// <summary>
    /// Currently a pain... handles incomming achievements, checks if they need to be unlocked etc.
    /// </summary>
    IEnumerator<float> AchievementStackEvent(bool _silent)
    {
        // Repeats until something else clears isAchievementRoutineRunning. Each pass handles every
        // queued event and then waits about one second.
        isAchievementRoutineRunning = true;
        while (isAchievementRoutineRunning)
        {
            bool _achievementUnlocked = false;

            // The loop walks backwards so that RemoveAt(i) at the end of each step shifts no
            // unvisited entry. Events queued during a yield land above i and wait for the next
            // pass.
            for (int i = achievementStack.Count - 1; i >= 0; i--)
            {
                float _unlockScore = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, achievementStack[i].ID, "_UnlockValue");
                Profile.AchievementProfile achievement = null;
                // An ID that is already unlocked or unknown finds no entry, so its event is simply
                // removed.
                profileLockedAchievements.TryGetValue(achievementStack[i].ID, out achievement);

                if (achievement != null)
                {
                    int _score = 0;
                    // Permanent and temporary events count separately. For example, with an unlock
                    // value of 5 and a score of 4, one permanent event raises the score to 5 and
                    // unlocks it.
                    if (!achievementStack[i].isTemporary)
                    {
                        achievement.score++;
                        _score = achievement.score;
                    } else
                    {
                        achievement.tempScore++;
                        _score = achievement.tempScore;
                    }

                    if (_score >= _unlockScore)
                    {
                        _achievementUnlocked = true;

                        // Holds the unlock until IsBusy is released, one frame at a time.
                        while (IsBusy)
                        {
                            yield return 0f;
                        }

                        // The dictionary object itself, carrying the incremented score, is what
                        // goes into the unlocked list.
                        usrProfile.achievementsUnlocked.Add(achievement);
                        for (int a = 0; a < usrProfile.achievementsLocked.Count; a++)
                        {
                            if (usrProfile.achievementsLocked[a].ID == achievement.ID)
                            {
                                usrProfile.achievementsLocked.RemoveAt(a);

                                // Yields a frame after each removal from the locked list.
                                yield return 0f;
                            }
                        }

                        profileLockedAchievements.Remove(achievement.ID);

                        Debug.Log("NEW ACHIEVEMENT UNLOCKED " + achievementStack[i].ID);
                        // The window appears only when a UIManager exists, the event is not silent
                        // and the end screen is hidden. If the end screen is visible, neither the
                        // window nor IsBusy changes.
                        if (UIManager.Instance != null && !achievementStack[i].silent)
                        {

                            if (!UIManager.Instance.endScreenVisible)
                            {
                                UIManager.Instance.ShowAchievementWindow(achievementStack[i].ID, ReturnAchievementIcon(achievementStack[i].ID));
                            }
                        }
                        else
                        {
                            IsBusy = false;
                        }

                        // The profile is saved after each unlock, not once per pass.
                        ProfileManager.instance.SaveCurrentProfile();

                        // Steam is updated only when SteamManager reports it is initialized.
                        if (SteamManager.Initialized)
                        {
                            Steamworks.SteamUserStats.SetAchievement(achievementStack[i].ID);
                            Steamworks.SteamUserStats.StoreStats();
                        }
                    }
                }

                achievementStack.RemoveAt(i);
            }
           
            // Any unlock in this pass raises ACH_ALLACHIEVEMENTS, which returns through
            // OnAchievement and adds one to that counter on a later pass.
            if (_achievementUnlocked)
            {
                EventManager.instance.Raise(new AchievementEvent("ACH_ALLACHIEVEMENTS", false));
            }

            // One-second pause based on Time.time that yields every frame.
            float _startTime = Time.time;
            while (Time.time < _startTime + 1f)
            {
                yield return 0f;
            }
        }

        isAchievementRoutineRunning = false;
    }

    /// <summary>
    /// Called when a mission ends; store all received achievement information to the profile
    /// Kill routines and clear achievement ready messages if need be
    /// </summary>
    public void EndAchievementManager()
    {

        // Any exception thrown inside ends the remaining steps without propagating.
        try
        {
            // usrProfile is null when Setup never ran, for example in skirmish mode.
            if (usrProfile == null)
            {
                usrProfile = ProfileManager.Instance.GetCurrentProfile();
            }
            // Temporary counts are cleared on the profile's own entries at the end of each
            // mission.
            for (int i = 0; i < usrProfile.achievementsLocked.Count; i++)
            {
                usrProfile.achievementsLocked[i].tempScore = 0;
            }

            if (isAchievementCheckRoutineRunning)
            {
                isAchievementCheckRoutineRunning = false;
                Timing.KillCoroutines("AchievementCheckRoutine");
            }

            if (isAchievementRoutineRunning)
            {
                isAchievementRoutineRunning = false;
                Timing.KillCoroutines("AchievementStackRoutine");
            }

            // Copies permanent scores back by ID. A locked ID with no dictionary entry throws
            // KeyNotFoundException, which skips the save below.
            for (int i = 0; i < usrProfile.achievementsLocked.Count; i++)
            {
                Profile.AchievementProfile achievement = profileLockedAchievements[usrProfile.achievementsLocked[i].ID];

                usrProfile.achievementsLocked[i].score = achievement.score;
            }

            ProfileManager.instance.SaveCurrentProfile();

        } catch
        {

        }
    }

    /// <summary>
    /// Returns the achievement icon from all located icons
    /// </summary>
    public Texture2D ReturnAchievementIcon(string ID)
    {
        // Linear search that returns the first icon with a matching ID, or null when none matches.
        for (int i = 0; i < achievementIcons.Count; i++)
        {
            if (achievementIcons[i].ID ==  ID)
            {
                return achievementIcons[i].icon;
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces both lists with one zero-score locked entry per database key, then calls Setup so
    /// the dictionary matches before saving.
    /// </summary>
    public void ResetAchievements()
    {
        usrProfile.achievementsLocked = new List<Profile.AchievementProfile>();
        usrProfile.achievementsUnlocked = new List<Profile.AchievementProfile>();

        List<string> _keys = DBSystemManager.Instance.ReturnDBKeys(dbSystemID, string.Empty);

        for (int i = 0; i < _keys.Count; i++)
        {
            usrProfile.achievementsLocked.Add(new Profile.AchievementProfile(_keys[i], 0, 0));
        }

        Setup(new OnGameIsReady());
        ProfileManager.instance.SaveCurrentProfile();
    }

    /// <summary>
    /// Since we were losing our achievements aggregation we had to go ahead with this..
    /// </summary>
    public void CheckForExistingAchievements()
    {

        // Rebuilds the dictionary, then derives counters from levelProgress and raises events so
        // the stack coroutine performs any unlock. Scores are set one below the count because
        // handling the raised event adds one. For example, 3 perks gives a score of 2, and the
        // event brings it to 3.
        Setup(new OnGameIsReady());
        //GET THE SCORES!
        for (int i = 0; i < usrProfile.achievementsLocked.Count; i++)
        {
            // perkCount does not depend on i, so every locked achievement recomputes the same
            // value.
            int perkCount = 0;
            for (int p = 0; p < usrProfile.levelProgress.Count; p++)
            {
                if (usrProfile.levelProgress[p].perkOK)
                {
                    perkCount++;
                }
            }

            if (usrProfile.achievementsLocked[i].ID == "ACH_FIRSTPERK")
            {
                profileLockedAchievements[usrProfile.achievementsLocked[i].ID].score = perkCount - 1;
                EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTPERK", false));
            }

            if (usrProfile.achievementsLocked[i].ID == "ACH_FIVEPERKS")
            {
                profileLockedAchievements[usrProfile.achievementsLocked[i].ID].score = perkCount - 1;
                EventManager.instance.Raise(new AchievementEvent("ACH_FIVEPERKS", false));
            }

            if (usrProfile.achievementsLocked[i].ID == "ACH_ALLPERKS")
            {
                profileLockedAchievements[usrProfile.achievementsLocked[i].ID].score = perkCount - 1;
                EventManager.instance.Raise(new AchievementEvent("ACH_ALLPERKS", false));
            }

            if (usrProfile.achievementsLocked[i].ID == "ACH_ALLMONOLITHS")
            {
                bool _allMonoliths = true;
                int c = 0;
                for (int p = 0; p < usrProfile.levelProgress.Count; p++)
                {
                    if (!usrProfile.levelProgress[p].monolithOK)
                    {
                        _allMonoliths = false;
                    }
                    else
                    {
                        c++;
                    }
                }
                // The monolith counter is updated even when some level lacks monolithOK, but the
                // event is raised only when every level has it.
                profileLockedAchievements[usrProfile.achievementsLocked[i].ID].score = c-1;
                if (_allMonoliths)
                {
                    EventManager.instance.Raise(new AchievementEvent("ACH_ALLMONOLITHS", false));
                }
            }

            // Counts as complete when any difficulty of the level with ID "THERISING" is unlocked.
            // The score is set to 1 and the raised event adds one more.
            if (usrProfile.achievementsLocked[i].ID == "ACH_COMPLETECAMPAIGN")
            {
                bool _campaign = false;
                for (int p = 0; p < usrProfile.levelProgress.Count; p++)
                {
                    if (usrProfile.levelProgress[p].ID == "THERISING")
                    {
                        for (int d = 0; d < usrProfile.levelProgress[p].difficulties.Count; d++)
                        {
                            if (usrProfile.levelProgress[p].difficulties[d].unlocked)
                            {
                                _campaign = true;
                            }
                        }
                    }
                }
                profileLockedAchievements[usrProfile.achievementsLocked[i].ID].score = 1;
                if (_campaign)
                {
                    EventManager.instance.Raise(new AchievementEvent("ACH_COMPLETECAMPAIGN", false));
                }
            }

            // Requires difficulties[1] to be unlocked on every level. c counts the levels that
            // meet it, and the raised event adds one to c.
            if (usrProfile.achievementsLocked[i].ID == "ACH_COMPLETECAMPAIGNCHALLENGE")
            {
                bool _campaign = true;
                int c = 0;
                for (int p = 0; p < usrProfile.levelProgress.Count; p++)
                {
                    if (!usrProfile.levelProgress[p].difficulties[1].unlocked)
                    {
                        _campaign = false;
                    } else
                    {
                        c++;
                    }

                }
                profileLockedAchievements[usrProfile.achievementsLocked[i].ID].score = c;
                if (_campaign)
                {
                    EventManager.instance.Raise(new AchievementEvent("ACH_COMPLETECAMPAIGNCHALLENGE", false));
                }
            }
        }

        // At 34 or more unlocked entries, the meta achievement is unlocked right here instead of
        // through an event. Otherwise, its locked entry's score is set to the unlocked count.
        if (usrProfile.achievementsUnlocked.Count >= 34)
        {
            Profile.AchievementProfile _all = null;
            profileLockedAchievements.TryGetValue("ACH_ALLACHIEVEMENTS", out _all);

            if (_all != null)
            {
                _all.score = 34;
                usrProfile.achievementsUnlocked.Add(_all);
                for (int i = 0; i < usrProfile.achievementsLocked.Count; i++)
                {
                    if (usrProfile.achievementsLocked[i].ID == _all.ID)
                    {
                        usrProfile.achievementsLocked.RemoveAt(i);
                    }
                }
                profileLockedAchievements.Remove(_all.ID);
                ProfileManager.instance.SaveCurrentProfile();

                if (SteamManager.Initialized)
                {
                    Steamworks.SteamUserStats.SetAchievement("ACH_ALLACHIEVEMENTS");
                    Steamworks.SteamUserStats.StoreStats();
                }
            }
        }
        else
        {
            for (int i = 0; i < usrProfile.achievementsLocked.Count; i++)
            {
                if (usrProfile.achievementsLocked[i].ID == "ACH_ALLACHIEVEMENTS")
                {
                    usrProfile.achievementsLocked[i].score = usrProfile.achievementsUnlocked.Count;
                }
            }
        }
        
    }

    /// <summary>
    /// Clears both flags and kills both tags so no achievement coroutine keeps running during
    /// shutdown.
    /// </summary>
    void OnApplicationQuit()
    {
        isAchievementCheckRoutineRunning = false;
        isAchievementRoutineRunning = false;
        Timing.KillCoroutines("AchievementCheckRoutine");
        Timing.KillCoroutines("AchievementStackRoutine");
    }
}

/// <summary>
/// Serializable holder for an ID, an icon and an unlock threshold that stays at -1 until assigned.
/// </summary>
[Serializable]
public class Achievement
{
    public string ID;
    public Texture2D icon;
    public int unlockScore = -1;

    public Achievement() { }
    public Achievement(string _id)
    {
        ID = _id;
    }
}
