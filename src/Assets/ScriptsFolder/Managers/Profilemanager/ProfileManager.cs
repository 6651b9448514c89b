/*
 * Keeps player save profiles as indented JSON files, one profile per numbered subfolder under a
 * profiles root. Awake picks that root, creates it if missing and counts its subfolders.
 * CreateNewProfile builds fresh data from campaign and achievement keys and writes it to the first
 * free numbered folder. The load methods read a file chosen from GetAllProfiles, which lists
 * profiles newest first, and then ProfileCompatibilityCheck reshapes the data to the current
 * difficulty folders and achievements. Gameplay methods change usrProfile.data and call
 * SaveCurrentProfile, which writes back into loadedProfileDirectory. usrProfile is never assigned
 * here, so it must be set before any of these methods run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using DarkTonic.MasterAudio;

public class ProfileManager : MonoBehaviour
{
    /// <summary>
    /// Static flag shared by every instance. Saves set it, and WriteProfile's finally block clears
    /// it. While it is true, SaveCurrentProfile returns without writing and OnApplicationQuit
    /// postpones quitting.
    /// </summary>
    public static bool isSaving;
    public List<ProfileInformation> profileInformations = new List<ProfileInformation>();
    public static ProfileManager instance;
    /// <summary>
    /// Stays empty until Awake fills it, so profile methods called before Awake would build paths
    /// relative to an empty root.
    /// </summary>
    public string profilePath = string.Empty;
    /// <summary>
    /// Used both to filter files in GetAllProfiles and as the suffix when saving, so the two must
    /// match.
    /// </summary>
    public string profileExtension = ".mrp";
    /// <summary>
    /// Compared with the first two characters of a difficulty id during migration; old
    /// single-difficulty progress is copied into the difficulty whose id starts with this value.
    /// </summary>
    public string defaultDifficultyLevel = "03";
    public Profile usrProfile;
    /// <summary>
    /// Set to false while a load is running and to true once the file has been read.
    /// </summary>
    public bool loadingComplete;
    /// <summary>
    /// Number of subfolders found in Awake. It is the starting number for the free-folder search in
    /// SaveNewProfile and is not updated after a new folder is made.
    /// </summary>
    public int profilesCount;
    /// <summary>
    /// Numeric folder name of the active profile. For example, 2 makes SaveCurrentProfile write to
    /// profilePath/2/&lt;name&gt;.mrp.
    /// </summary>
    public int loadedProfileDirectory;
    /// <summary>
    /// Only read in press builds: while it is false, a new profile is created with every level's
    /// three flags set to true.
    /// </summary>
    public bool pressProfileExists;
    /// <summary>
    /// Summary row built by GetAllProfiles. Note that directory holds the full path of the profile
    /// file, not its folder.
    /// </summary>
    public class ProfileInformation
    {
        public string name;
        public System.DateTime date;
        /// <summary>
        /// Folder number parsed from the folder name, or 0 when the name is not numeric.
        /// </summary>
        public int loadedProfileDirectory;
        public string directory;
        public string lastLevelName;
        /// <summary>
        /// One-based position of the last level in the unbroken run of unlocked levels.
        /// </summary>
        public int lastLevelIndex;
        public ProfileInformation(string _name, string _directory, System.DateTime _date, int _loadedDirectory, string _lastLevelName, int _lastLevelIndex)
        {
            this.name = _name;
            this.directory = _directory;
            this.date = _date;
            this.loadedProfileDirectory = _loadedDirectory;
            lastLevelName = _lastLevelName;
            lastLevelIndex = _lastLevelIndex;
        }
    }
    /// <summary>
    /// Lazily resolves the singleton: first the cached field, then any ProfileManager in the scene,
    /// and only if neither exists a new GameObject with the component added.
    /// </summary>
    public static ProfileManager Instance
    {
        get
        {
            // Try to find the instance in the scene
            if (instance == null)
            {
                ProfileManager obj = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
                instance = obj;
                if (instance == null) // if there is no instance, we create one
                {
                    GameObject newGo = new GameObject("_Profilemanager");
                    instance = newGo.AddComponent<ProfileManager>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// If a write is still running, the quit is cancelled and a coroutine re-issues it once the
    /// save flag clears, so the file is not cut off mid-write.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (isSaving)
        {
            StartCoroutine(DelayedQuit());
            Application.CancelQuit();
        }
    }

    /// <summary>
    /// Yields one frame at a time until isSaving is false, then quits.
    /// </summary>
    IEnumerator DelayedQuit()
    {
        while (isSaving)
        {
            yield return null;
        }
        Application.Quit();
    }

    /// <summary>
    /// Subscribes the duplicate check to the init event. EventManager.instance must already exist
    /// when this component is enabled.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddListener<OnGameInitSetupReady>(CheckForDuplicate);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(CheckForDuplicate);
    }

    public void Awake()
    {
        // Runs the duplicate check straight away in Awake as well as later on the init event.
        CheckForDuplicate(new OnGameInitSetupReady());

        if(!DebugManager.Instance.useStreamingFolderForSave)
        {
            // For example, this gives <persistentDataPath>/Save/Profiles; the debug flag switches
            // the root to StreamingAssets/Profiles.
            profilePath = Path.Combine(Path.Combine(Application.persistentDataPath, "Save"), "Profiles");
        }
        else
        {
            profilePath = Path.Combine(Application.streamingAssetsPath, "Profiles");
        }
        if (!Directory.Exists(profilePath))
        {
            Directory.CreateDirectory(profilePath);
        }
        // Counts every subfolder, including empty ones that GetAllProfiles would later delete.
        string[] directories = Directory.GetDirectories(profilePath);
        profilesCount = directories.Length;
    }

    /// <summary>
    /// Looks up an object named "_ProfileManager" and destroys it only when its instance ID is
    /// greater than this object's. If the object found is this one, the IDs are equal and nothing
    /// is removed.
    /// </summary>
    void CheckForDuplicate(OnGameInitSetupReady _event)
    {
        GameObject _profileManager = GameObject.Find("_ProfileManager");
        if (_profileManager != null && _profileManager.gameObject.GetInstanceID() > gameObject.GetInstanceID())
        {
            DestroyImmediate(_profileManager.gameObject);
        }
    }

    public Profile.Data GetCurrentProfile()
    {
        // Dereferences usrProfile, so it fails if no profile object has been assigned.
        return usrProfile.data;
    }

    /// <summary>
    /// Linear search by level ID; returns null when no entry matches.
    /// </summary>
    public Profile.Levels GetLevelInformation(string _id)
    {
        for(int j=0;j< usrProfile.data.levelProgress.Count;j++)
        {
            if(_id == usrProfile.data.levelProgress[j].ID)
            {
                return usrProfile.data.levelProgress[j];
            }
        }
        return null;
    }

    public void CreateNewProfile(string _profileName)
    {
        // Only the empty string gets the default name; a null name is kept as it is.
        if(_profileName == string.Empty)
        {
            _profileName = "1 BORDERZONE";
        }
        Debug.Log("start creating profile");

        Profile.Global globalData = new Profile.Global(_profileName, System.DateTime.Now);

        // The order of these keys sets the unlock chain, because SetLevelUnlock unlocks the entry
        // that follows in this list.
        List<string> levelKeys = DBSystemManager.Instance.ReturnDBKeys("DBCampaign", "_Level");
        List<Profile.Levels> levelsPr = new List<Profile.Levels>();
        Profile.Statistics stats = new Profile.Statistics();
        List<Profile.Statistics.LevelStatistics> levelStats = new List<Profile.Statistics.LevelStatistics>();
        // In normal builds only the first level starts unlocked. In press builds the same rule
        // applies once pressProfileExists is true; before that, every level gets all three flags
        // set to true.
        for (int i=0;i< levelKeys.Count;i++)
        {
            if (!DebugManager.Instance.pressVersion)
            {
                if (i == 0)
                {
                    levelsPr.Add(new Profile.Levels(levelKeys[i], true, false, false));
                }
                else
                {
                    levelsPr.Add(new Profile.Levels(levelKeys[i], false, false, false));
                }
            }
            else
            {
                if(pressProfileExists == false)
                {
                    levelsPr.Add(new Profile.Levels(levelKeys[i], true, true, true));
                }
                else
                {
                    if (i == 0)
                    {
                        levelsPr.Add(new Profile.Levels(levelKeys[i], true, false, false));
                    }
                    else
                    {
                        levelsPr.Add(new Profile.Levels(levelKeys[i], false, false, false));
                    }
                }
            }
            // One statistics entry per level key, so statistics line up with levelProgress by
            // index.
            levelStats.Add(new Profile.Statistics.LevelStatistics(levelKeys[i]));
        }
        stats = new Profile.Statistics(levelStats);
        List<Profile.Perks> perkPr = new List<Profile.Perks>();
        for (int i=0; i< levelKeys.Count;i++)
        {
            // Each level gets three empty perk slots. The perk methods below read and write only
            // slot 0.
            List<string> placeholderPerkIDs = new List<string>() { string.Empty, string.Empty, string.Empty};
            perkPr.Add(new Profile.Perks(levelKeys[i], placeholderPerkIDs));
        }
        List<Profile.AchievementProfile> achievementProfiles = new List<Profile.AchievementProfile>();
        List<string> achievementKeys = DBSystemManager.Instance.ReturnDBKeys("DBAchievements", string.Empty);
        for (int i = 0; i < achievementKeys.Count; i++)
        {
            // Every achievement known to the database starts in the locked list with both counters
            // at zero.
            achievementProfiles.Add(new Profile.AchievementProfile(achievementKeys[i], 0, 0));
        }

        // Replaces the whole data object. Any previously loaded profile stays on disk, and saving
        // goes to a new folder.
        usrProfile.data = new Profile.Data(globalData, levelsPr, perkPr, achievementProfiles, stats);

        // SaveNewProfile does not check isSaving, so a new profile is always written even if
        // another save is flagged as running.
        SaveNewProfile();
    }

    /// <summary>
    /// Records the results of the level just played on the entry matching _id, unlocks the next
    /// entry in list order and saves. If no entry matches, nothing changes but the profile is still
    /// saved.
    /// </summary>
    public void SetLevelUnlock(string _id)
    {
        for (int j=0;j< usrProfile.data.levelProgress.Count;j++)
        {
            if(_id == usrProfile.data.levelProgress[j].ID)
            {
                // monolithOK only ever changes from false to true; a later run without the
                // monolith does not clear it.
                if (!usrProfile.data.levelProgress[j].monolithOK)
                {
                    usrProfile.data.levelProgress[j].monolithOK = LevelManager.Instance.monolithOK;
                }


                // Falls back to index 0 when the current difficulty ID is not in the list, so
                // results are then recorded on the first difficulty.
                int diffID = 0;
                for(int h=0;h< usrProfile.data.levelProgress[j].difficulties.Count;h++)
                {
                    if(usrProfile.data.levelProgress[j].difficulties[h].id == LevelName.Instance.levelDifficultyID)
                    {
                        diffID = h;
                        break;
                    }
                }
                usrProfile.data.levelProgress[j].difficulties[diffID].unlocked = true;
                // For example, finishing index 2 of 5 levels unlocks index 3; finishing the last
                // level unlocks nothing more.
                if (j + 1 < usrProfile.data.levelProgress.Count)
                {
                    usrProfile.data.levelProgress[j + 1].unlocked = true;
                }

                // Health is overwritten on every finish, even when it is lower, but landerOK stays
                // true once health has reached minLanderHealth.
                usrProfile.data.levelProgress[j].difficulties[diffID].landerHealth = LevelManager.Instance.landerHealth;
                if (!usrProfile.data.levelProgress[j].difficulties[diffID].landerOK)
                {
                    if(LevelManager.Instance.landerHealth>= LevelManager.Instance.levelProperties.minLanderHealth)
                    {
                        usrProfile.data.levelProgress[j].difficulties[diffID].landerOK = true;
                    }
                }
                if (!usrProfile.data.levelProgress[j].difficulties[diffID].crewOK)
                {
                    usrProfile.data.levelProgress[j].difficulties[diffID].crewOK = LevelManager.Instance.crewOK;
                }
                if (!usrProfile.data.levelProgress[j].difficulties[diffID].buildingsOK)
                {
                    usrProfile.data.levelProgress[j].difficulties[diffID].buildingsOK = LevelManager.Instance.buildingsOK;
                }
                // perkOK is set once a single difficulty has all three flags. newPerkAvailable is
                // raised only on that change, not on later finishes.
                if(!usrProfile.data.levelProgress[j].perkOK)
                {
                    if (usrProfile.data.levelProgress[j].difficulties[diffID].landerOK && usrProfile.data.levelProgress[j].difficulties[diffID].crewOK && usrProfile.data.levelProgress[j].difficulties[diffID].buildingsOK)
                    {
                        usrProfile.data.levelProgress[j].perkOK = true;
                        LevelName.Instance.newPerkAvailable = true;
                    }
                }

                // Reported before firstTime is cleared, so only the first finish on each
                // difficulty sets playedForFirstTime.
                if(usrProfile.data.levelProgress[j].difficulties[diffID].firstTime)
                {
                    LevelName.Instance.playedForFirstTime = true;
                }
                usrProfile.data.levelProgress[j].difficulties[diffID].firstTime = false;
            }
        }

        SaveCurrentProfile();
    }

    /// <summary>
    /// Writes slot 0 of the perk entry for the current level. With no matching entry nothing
    /// changes, but the profile is still saved.
    /// </summary>
    public void SetPerkIDToCurrentLevelID(string _perkId)
    {
        for(int j=0;j< usrProfile.data.selectedPerks.Count;j++)
        {
            if(LevelName.Instance.levelID == usrProfile.data.selectedPerks[j].levelID)
            {
                usrProfile.data.selectedPerks[j].perkID[0] = _perkId;
            }
        }
        SaveCurrentProfile();
    }

    /// <summary>
    /// Returns slot 0 for the level, or an empty string when the level has no perk entry.
    /// </summary>
    public string GetSelectedPerkFromLevelID(string _levelID)
    {
        for(int j=0;j< usrProfile.data.selectedPerks.Count; j++)
        {
            if(usrProfile.data.selectedPerks[j].levelID == _levelID)
            {
                return usrProfile.data.selectedPerks[j].perkID[0];
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// _profileIndex indexes the newest-first list from GetAllProfiles, so 0 is the most recently
    /// written profile; an index outside the list throws. In skirmish mode it returns without
    /// loading and leaves loadingComplete unchanged.
    /// </summary>
    public void LoadProfile(int _profileIndex, bool _setNewest)
    {
        if(LevelName.Instance.skirmishMode)
        {
            return;
        }

        loadingComplete = false;
        List<ProfileInformation> profileInfo = GetAllProfiles();
        string dir = profileInfo[_profileIndex].directory;
        // directory holds the file path, so it is opened directly.
        using (StreamReader reader = new StreamReader(dir))
        {
            string json = reader.ReadToEnd();
            reader.Close();
            usrProfile.data = JsonConvert.DeserializeObject<Profile.Data>(json);
            loadedProfileDirectory = profileInfo[_profileIndex].loadedProfileDirectory;
        }

        // Migration runs before the optional save. Saving updates the date and the file's write
        // time, which moves this profile to index 0 the next time profiles are listed.
        ProfileCompatibilityCheck();

        if(_setNewest)
        {
            SaveCurrentProfile();
        }

        loadingComplete = true;
    }

    /// <summary>
    /// Always loads index 0, so it throws when no profile exists. It has no skirmish check of its
    /// own, and loadingComplete turns true here before the compatibility pass and save run.
    /// </summary>
    public void LoadProfileByNewest()
    {
        loadingComplete = false;
        List<ProfileInformation> profileInfo = GetAllProfiles();
        string dir = profileInfo[0].directory;
        using (StreamReader reader = new StreamReader(dir))
        {
            string json = reader.ReadToEnd();
            reader.Close();
            usrProfile.data = JsonConvert.DeserializeObject<Profile.Data>(json);
            loadedProfileDirectory = profileInfo[0].loadedProfileDirectory;
        }
        loadingComplete = true;

        ProfileCompatibilityCheck();

        SaveCurrentProfile();
    }

    /// <summary>
    /// Brings loaded data in line with the current database in four passes: migrate old
    /// single-difficulty data, add missing difficulty folders, drop unknown ones, then rebuild
    /// perkOK and add missing achievements.
    /// </summary>
    void ProfileCompatibilityCheck()
    {
        // Old-format data is detected only from the id of the first difficulty on the first level.
        if (usrProfile.data.levelProgress[0].difficulties[0].id == string.Empty || usrProfile.data.levelProgress[0].difficulties[0].id == null)
        {
            for (int j = 0; j < usrProfile.data.levelProgress.Count; j++)
            {
                // The old first entry is kept, then the list is rebuilt with one entry per data
                // folder, and the old values are copied only into the default difficulty.
                Profile.DifficultyProgress tempDiscon = usrProfile.data.levelProgress[j].difficulties[0];
                usrProfile.data.levelProgress[j].difficulties = new List<Profile.DifficultyProgress>();
                for (int h = 0; h < DBSystemManager.Instance.dataFolders.Count; h++)
                {
                    usrProfile.data.levelProgress[j].difficulties.Add(new Profile.DifficultyProgress(DBSystemManager.Instance.dataFolders[h], false, false, false, false, true));
                }

                for (int h = 0; h < usrProfile.data.levelProgress[j].difficulties.Count; h++)
                {
                    if (usrProfile.data.levelProgress[j].difficulties[h].id.Substring(0,2) == defaultDifficultyLevel)
                    {
                        // The old combined flag feeds crewOK, and buildingsOK becomes true only
                        // when both the old combined flag and landerOK were true.
                        usrProfile.data.levelProgress[j].difficulties[h].crewOK = tempDiscon.buildingsAndCrewOK;
                        usrProfile.data.levelProgress[j].difficulties[h].landerOK = tempDiscon.landerOK;
                        usrProfile.data.levelProgress[j].difficulties[h].landerHealth = tempDiscon.landerHealth;
                        usrProfile.data.levelProgress[j].difficulties[h].buildingsAndCrewOK = tempDiscon.buildingsAndCrewOK;
                        if (tempDiscon.buildingsAndCrewOK && tempDiscon.landerOK)
                        {
                            usrProfile.data.levelProgress[j].difficulties[h].buildingsOK = true;
                        }
                        else
                        {
                            usrProfile.data.levelProgress[j].difficulties[h].buildingsOK = false;
                        }
                        usrProfile.data.levelProgress[j].difficulties[h].unlocked = tempDiscon.unlocked;
                        usrProfile.data.levelProgress[j].difficulties[h].firstTime = tempDiscon.firstTime;
                    }
                }
            }
        }

        // Only level 0's count is compared. When there are more folders than entries, every level
        // gets each folder it lacks, and the list is sorted by id.
        if(DBSystemManager.Instance.dataFolders.Count > usrProfile.data.levelProgress[0].difficulties.Count)
        {
            for (int j = 0; j < usrProfile.data.levelProgress.Count; j++)
            {
                for (int h = 0; h < DBSystemManager.Instance.dataFolders.Count; h++)
                {
                    bool alreadyExists = false;
                    for (int k = 0; k < usrProfile.data.levelProgress[j].difficulties.Count;k++)
                    {
                        if (usrProfile.data.levelProgress[j].difficulties[k].id == DBSystemManager.Instance.dataFolders[h])
                        {
                            alreadyExists = true;
                        }
                    }
                    if(!alreadyExists)
                    {
                        usrProfile.data.levelProgress[j].difficulties.Add(new Profile.DifficultyProgress(DBSystemManager.Instance.dataFolders[h], false, false, false, false, true));
                    }
                }
                usrProfile.data.levelProgress[j].difficulties = usrProfile.data.levelProgress[j].difficulties.OrderBy(x => x.id).ToList();
            }
        }

        // Removes difficulties whose id is no longer a data folder. h-- keeps the loop on the
        // element that shifts down; with ids A,X,B and X unknown, X is removed at h=1 and B is
        // checked next at h=1.
        for (int j = 0; j < usrProfile.data.levelProgress.Count; j++)
        {
            for (int h = 0; h < usrProfile.data.levelProgress[j].difficulties.Count; h++)
            {
                bool alreadyExists = false;
                for (int k = 0; k < DBSystemManager.Instance.dataFolders.Count; k++)
                {
                    if (usrProfile.data.levelProgress[j].difficulties[h].id == DBSystemManager.Instance.dataFolders[k])
                    {
                        alreadyExists = true;
                    }
                }
                if (!alreadyExists)
                {
                    usrProfile.data.levelProgress[j].difficulties.RemoveAt(h);
                    h--;
                }
            }

            // Sorting by id keeps list position consistent with difficulty id after any additions
            // or removals.
            usrProfile.data.levelProgress[j].difficulties = usrProfile.data.levelProgress[j].difficulties.OrderBy(x => x.id).ToList();
        }

        // perkOK becomes true if any difficulty has all three flags; this pass never sets it back
        // to false.
        for (int j = 0; j < usrProfile.data.levelProgress.Count; j++)
        {
            for (int h = 0; h < usrProfile.data.levelProgress[j].difficulties.Count; h++)
            {
                if (usrProfile.data.levelProgress[j].difficulties[h].landerOK && usrProfile.data.levelProgress[j].difficulties[h].crewOK && usrProfile.data.levelProgress[j].difficulties[h].buildingsOK)
                {
                    usrProfile.data.levelProgress[j].perkOK = true;
                }
            }
        }

        // Any achievement key found in neither the locked nor the unlocked list is added as locked
        // with zero counters.
        List<string> achievementKeys = DBSystemManager.Instance.ReturnDBKeys("DBAchievements", string.Empty);
        for (int i = 0; i < achievementKeys.Count; i++)
        {
            bool alreadyExists = false;
            bool alreadyUnlocked = false;
            for (int j = 0; j < usrProfile.data.achievementsLocked.Count; j++)
            {
                if (usrProfile.data.achievementsLocked[j].ID == achievementKeys[i])
                {
                    alreadyExists = true;
                }
            }
            for (int j = 0; j < usrProfile.data.achievementsUnlocked.Count; j++)
            {
                if (usrProfile.data.achievementsUnlocked[j].ID == achievementKeys[i])
                {
                    alreadyExists = true;
                }
            }
            if (!alreadyExists)
            {
                if (!alreadyUnlocked)
                {
                    usrProfile.data.achievementsLocked.Add(new Profile.AchievementProfile(achievementKeys[i], 0, 0));
                }
            }
        }
        
    }

    /// <summary>
    /// Overwrites the active profile file. The call is dropped, not queued, in skirmish mode or
    /// while another save is running.
    /// </summary>
    public void SaveCurrentProfile()
    {
        if (LevelName.Instance.skirmishMode)
        {
            return;
        }
        if (isSaving)
        {
            return;
        }
        isSaving = true;

        usrProfile.data.global.date = System.DateTime.Now;
        // Ignoring reference loops skips self-references instead of letting serialization throw.
        string usrProfileJSON = JsonConvert.SerializeObject(usrProfile.data, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        char[] invalidFileChars = System.IO.Path.GetInvalidFileNameChars();
        char[] invalidPathChars = System.IO.Path.GetInvalidPathChars();
        // Every invalid file or path character in the profile name becomes an underscore, so "A/B"
        // is saved as "A_B".
        var invalidChars = new string(invalidFileChars) + new string(invalidPathChars);
        string fileName = usrProfile.data.global.name;
        foreach (char c in invalidChars)
        {
            fileName = fileName.Replace(c.ToString(), "_");
        }


        // The numbered folder is not created here, so it must already exist from SaveNewProfile or
        // from an earlier listing.
        string profilePathComb = Path.Combine(Path.Combine(profilePath, loadedProfileDirectory.ToString()), fileName + profileExtension);
        WriteProfile(profilePathComb, usrProfileJSON);
    }

    void SaveNewProfile()
    {
        isSaving = true;
        usrProfile.data.global.date = System.DateTime.Now;
        string usrProfileJSON = JsonConvert.SerializeObject(usrProfile.data, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });

        // Counts up from profilesCount to the first unused number. For example, with folders 0, 1
        // and 3, profilesCount is 3, 3 is taken, so folder 4 is created.
        int temporaryCount = profilesCount;
        while (Directory.Exists(Path.Combine(profilePath, temporaryCount.ToString())))
        {
            temporaryCount++;
        }

        DirectoryInfo directory = Directory.CreateDirectory(Path.Combine(profilePath, temporaryCount.ToString()));

        char[] invalidFileChars = System.IO.Path.GetInvalidFileNameChars();
        char[] invalidPathChars = System.IO.Path.GetInvalidPathChars();
        var invalidChars = new string(invalidFileChars) + new string(invalidPathChars);
        string fileName = usrProfile.data.global.name;
        foreach (char c in invalidChars)
        {
            fileName = fileName.Replace(c.ToString(), "_");
        }

        string profilePathComb = Path.Combine(directory.FullName, fileName + profileExtension);
        // Remembers the new folder so later SaveCurrentProfile calls overwrite this same file.
        loadedProfileDirectory = temporaryCount;
        WriteProfile(profilePathComb, usrProfileJSON);
    }

    /// <summary>
    /// File.CreateText replaces any existing file. The finally block clears isSaving even when the
    /// write throws, and the exception still reaches the caller.
    /// </summary>
    void WriteProfile(string _path, string _json)
    {
        try
        {
            using (var sr = File.CreateText(_path))
            {
                sr.WriteLine(_json);
            }
        }
        finally
        {
            isSaving = false;
        }
    }

    /// <summary>
    /// Lists profiles newest first and also tidies the folder: it deletes files whose name is only
    /// the extension and recursively deletes folders that hold no profile file.
    /// </summary>
    public List<ProfileInformation> GetAllProfiles()
    {
        List<ProfileInformation> outputProfile = new List<ProfileInformation>();

        string[] profileDirectories = Directory.GetDirectories(profilePath);
        List<FileInfo> files = new List<FileInfo>();

        for (int i = 0; i < profileDirectories.Length; i++)
        {
            DirectoryInfo directory = new DirectoryInfo(profileDirectories[i]);
            FileInfo[] _files = directory.GetFiles("*" + profileExtension);
            for (int j = 0; j < _files.Length; j++)
            {
                if (Path.GetFileNameWithoutExtension(_files[j].FullName) == string.Empty)
                {
                    Debug.LogWarning("file name has no name " + _files[j].Name);
                    File.Delete(_files[j].FullName);
                    _files = directory.GetFiles("*" + profileExtension);
                }
            }
            if (_files.Length > 0)
            {
                // Only the first matching file in each folder is treated as that folder's profile.
                files.Add(_files[0]);
            }
            else
            {
                directory.Delete(true);
                Debug.Log("no profile file found " + profileDirectories[i] + " removing directory");
            }
        }
        FileInfo[] sorted = files.ToArray();
        if (sorted.Length > 0)
        {
            // Newest first by last write time; this order is what the indexes passed to
            // LoadProfile refer to.
            sorted = sorted.OrderByDescending(f => f.LastWriteTime).ToArray();

            for (int j = 0; j < sorted.Length; j++)
            {
                string lastDir = new DirectoryInfo(sorted[j].DirectoryName).Name;
                int lastDirInt = 0;
                // A folder name that is not a number leaves lastDirInt at 0.
                int.TryParse(lastDir, out lastDirInt);

                using (StreamReader reader = new StreamReader(sorted[j].FullName))
                {
                    string json = reader.ReadToEnd();
                    reader.Close();
                    Profile.Data values = JsonConvert.DeserializeObject<Profile.Data>(json);
                    string lastLevelName = string.Empty;
                    int lastLevelIndex = 0;
                    // A null deserialization result is logged and the profile is left out of the
                    // list.
                    if (values != null)
                    {
                        // Scans from the start and stops at the first locked level. With unlocked
                        // flags T,T,F,T, lastLevelIndex ends at 1 and is reported as 2.
                        for (int k = 0; k < values.levelProgress.Count; k++)
                        {
                            if (values.levelProgress[k].unlocked)
                            {
                                lastLevelIndex = k;
                                lastLevelName = values.levelProgress[k].ID;
                            }
                            else
                            {
                                break;
                            }
                        }
                        // The +1 makes the index one-based, so a profile whose first level is
                        // locked also reports 1 with an empty level name.
                        outputProfile.Add(new ProfileInformation(values.global.name, sorted[j].FullName, sorted[j].LastWriteTime, lastDirInt, lastLevelName, lastLevelIndex + 1));
                    }
                    else
                    {
                        Debug.Log("file corrupted " + sorted[j].FullName);
                    }
                }
            }
        }
        return outputProfile;
    }

    /// <summary>
    /// Counts the levels whose monolith has been collected in the loaded profile.
    /// </summary>
    public int GetCollectedMonoliths()
    {
        int num = 0;
        for(int j=0;j<usrProfile.data.levelProgress.Count;j++)
        {
            if(usrProfile.data.levelProgress[j].monolithOK)
            {
                num++;
            }
        }

        return num;
    }
}
