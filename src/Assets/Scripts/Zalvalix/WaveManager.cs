/*
 * Loads the wave plan for the current level and, after the lander lands, spawns pooled enemies at
 * each spawner on a timed schedule. Event listeners set the order: OnGameInitSetupReady runs
 * Setup, which loads JSON (or starts procedural generation in skirmish mode). SetupWave then
 * checks the plan and totals enemy counts and strength. LanderLandedEvent runs StartWave, which
 * builds a per-spawner indicator schedule in spawnGroupTimes and starts StartWaveIE. StartWaveIE
 * runs one spawning coroutine and one indicator-timer coroutine per enabled spawner. Kills lower
 * maxEnemies and maxEnemies2, and when either reaches zero a polling coroutine decides the
 * game-over outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AgentBehaviour;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using MovementEffects;
using PathologicalGames;

public class WaveManager : MonoBehaviour
{
    /// <summary>
    /// When true, SpawnerCoroutine spawns each slot's enemies inline with Unity coroutines; when
    /// false, it hands each slot to EnemySpawnRoutine on the Timing scheduler and does not wait for
    /// it.
    /// </summary>
    public bool SPAWNOLDSYSTEM = false;
    /// <summary>
    /// Backing field for Instance; filled lazily on first access.
    /// </summary>
    private static WaveManager instance;
    public WaveEnemyPool enemyPoolData;
    public bool isEnabled = true;
    /// <summary>
    /// Combined with waveFileName and fileExtension by WaveFunctions.BuildSaveLoadPath in Setup to
    /// form mainPath.
    /// </summary>
    public string levelNumber = string.Empty;
    public string waveFileName = "main";
    public string fileExtension = ".json";
    /// <summary>
    /// Seconds between rechecks in CheckForGameOver and SecondCheckForGameOver, measured with
    /// CoroutineHelper.WaitForActualSeconds.
    /// </summary>
    public float scanInterval = 3f;
    public SpawnerPool spawnerPool;
    public ProceduralWaveGenerator proceduralWaveGenerator;
    /// <summary>
    /// When set, a finished game-over check raises ManualGameOverEvent instead of GameOverEvent.
    /// </summary>
    public bool lockGameOver;
    public SpawnPool enemyPool;
    /// <summary>
    /// Set by SetupWave. It is false when no wave data was loaded or when a regular group of the
    /// first spawner has no enemy slots, and StartWave then never starts StartWaveIE.
    /// </summary>
    private bool fileLoaded = false;
    /// <summary>
    /// Wave plan in the current format; wavesOld holds the older format read by
    /// WaveToWave2Transition.
    /// </summary>
    public Wave waves;
    public WaveOld wavesOld;
    /// <summary>
    /// Prefab instantiated once by StartRadarScan, 100 units above the landing point.
    /// </summary>
    public GameObject radar;
    
    /// <summary>
    /// Cached radar instance; kept across scans so the prefab is only instantiated once.
    /// </summary>
    private GameObject radarObj;
    private Projector radarProjector;
    private Material radarMaterial;
    private Coroutine waveCoroutine;
    private Coroutine checkForGameOver;
    private Coroutine secondCheckForGameOver;
    public int totalActiveEnemies = 0;
    /// <summary>
    /// Enemies still to be killed, including the worms that PARASITE and CRYOFATWALKER units add.
    /// RemoveFromEnemyList decrements it, and reaching zero starts CheckForGameOver.
    /// </summary>
    public int maxEnemies = 0;
    /// <summary>
    /// Second remaining-enemy counter. At setup it counts only the slot spawn counts without worms,
    /// and AddWormToSecondCount raises it as worms appear. Reaching zero starts
    /// SecondCheckForGameOver.
    /// </summary>
    public int maxEnemies2 = 0;
    /// <summary>
    /// Snapshot of maxEnemies taken at the end of SetupWave, raised afterwards by
    /// AddNewEnemyToMaxCount.
    /// </summary>
    public int totalEnemies = 0;
    public int totalKilledEnemies = 0;
    /// <summary>
    /// Sum of unit health times spawn count over every enabled slot of enabled spawners;
    /// GetSpawnDifficulty divides group strength by it.
    /// </summary>
    public float totalStrength = 0;
    /// <summary>
    /// Strength of the strongest single group found by SetupWave.
    /// </summary>
    public float highStrength = 0;
    /// <summary>
    /// Always set to the health of the CRIPPLE unit from the unit database.
    /// </summary>
    public float lowStrength = 0;
    /// <summary>
    /// Number of spawner coroutines that have run through all their groups; compared in
    /// CheckLastWave.
    /// </summary>
    private int spawnerEndCount = 0;
    public string mainPath = string.Empty;
    /// <summary>
    /// Incremented each time an indicator countdown ends; also drives the skirmish multipliers.
    /// </summary>
    public int currentWave = 0;
    /// <summary>
    /// Number of enabled regular groups (not save or event points) across enabled spawners, counted
    /// in StartWaveIE.
    /// </summary>
    public int totalWaves = 0;
    /// <summary>
    /// Reset to 0.5 in Setup and overwritten every eighth wave in skirmish mode by
    /// SpawnIndicatorTimer.
    /// </summary>
    public float skirmishHealthMultiplier = 0;
    public float skirmishShieldMultiplier = 0;
    /// <summary>
    /// Kept so StopWaveSpawner can stop every spawner coroutine; indicatorCoroutines serves the
    /// indicator timers in the same way.
    /// </summary>
    private List<IEnumerator> spawnerCoroutines = new List<IEnumerator>();
    private List<IEnumerator> indicatorCoroutines = new List<IEnumerator>();
    /// <summary>
    /// Event-point timers started by SpawnerCoroutine.
    /// </summary>
    private List<IEnumerator> eventTimerCoroutines = new List<IEnumerator>();
    private List<UISpawnIndicator> indicators = new List<UISpawnIndicator>();
    /// <summary>
    /// MEC coroutine handle killed by StopWaveSpawner.
    /// </summary>
    private CoroutineHandle counterCoroutine;
    private PlaySoundResult enemyEncounterSound;
    /// <summary>
    /// While true, SpawnerCoroutine keeps waiting out the coffee-time perk delay; SpawnEarly clears
    /// it to cut that wait short.
    /// </summary>
    private bool coffeeTimeActive = false;
    /// <summary>
    /// One entry per spawner, appended in waves.spawners order by StartWave, including disabled
    /// spawners, so an entry's index equals the spawner index used by SpawnIndicatorTimer,
    /// SpawnerCoroutine and SpawnEarly. Reset only by StopWaveSpawner.
    /// </summary>
    public List<IndicatorSpawnTime> spawnGroupTimes = new List<IndicatorSpawnTime>();
    
    /// <summary>
    /// Subscribes the setup, start and game-over handlers; OnDisable removes the same four so a
    /// disabled manager receives none of them.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddListener<OnGameInitSetupReady>(Setup);
        EventManager.instance.AddListener<GameOverEvent>(AbortGameOver);
        EventManager.instance.AddListener<LanderLandedEvent>(StartWave);
        EventManager.instance.AddListener<StartGameManuallyEvent>(StartWaveManually);
    }
    
    private void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(Setup);
        EventManager.instance.RemoveListener<GameOverEvent>(AbortGameOver);
        EventManager.instance.RemoveListener<LanderLandedEvent>(StartWave);
        EventManager.instance.RemoveListener<StartGameManuallyEvent>(StartWaveManually);
    }
    
    /// <summary>
    /// Returns the cached manager, falls back to the first WaveManager found in the scene, and
    /// creates a new "_WaveManager" object with this component if there is none.
    /// </summary>
    public static WaveManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof (WaveManager)) as WaveManager;
                if (instance == null)
                    instance = new GameObject("_WaveManager").AddComponent<WaveManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Converts the old JSON format into waves.spawners. Each old group becomes one EnemySlot
    /// carrying its count, delay, path flag, path index and enemy index. All slots of one old
    /// spawner go into a single Wave.Group, and the spawner keeps its old currentGroup and
    /// countdown. waves must already exist because only its spawners list is replaced.
    /// </summary>
    public void WaveToWave2Transition()
    {
        wavesOld = WaveFunctions.LoadJsonOld(mainPath);
        waves.spawners = new List<Wave.Spawner>();
        for (var i = 0; i < wavesOld.spawners.Count; i++)
        {
            List<Wave.EnemySlot> slots = new List<Wave.EnemySlot>();
            for (int q = 0; q < wavesOld.spawners[i].groups.Count; q++)
            {
                var curGroup = wavesOld.spawners[i].groups[q];
                slots.Add(new Wave.EnemySlot(curGroup.spawnCount, curGroup.timeDelay, curGroup.usePath, curGroup.selectedPath, curGroup.selectedEnemy));
            }
            Wave.Group curGroup2 = new Wave.Group(false, slots);
            waves.spawners.Add(new Wave.Spawner(wavesOld.spawners[i].currentGroup, wavesOld.spawners[i].countdown, curGroup2));
        }
    }

    /// <summary>
    /// Resets per-level state when game setup is ready. Campaign levels load the JSON plan from the
    /// built path and validate it at once. Skirmish levels count the SpawnerComponent children of
    /// "_Spawners" and pass that count to the procedural generator coroutine.
    /// </summary>
    public void Setup(OnGameInitSetupReady _event)
    {
        // Cleared first so that, if LoadJson returns nothing, SetupWave reports no wave file
        // instead of reusing an earlier level's plan.
        waves = null;
        levelNumber = LevelName.Instance.level;
        currentWave = 0;
        // Starts at 0.5; SpawnIndicatorTimer later overwrites it with (currentWave / 8) * 0.1,
        // giving 0.1 at wave 8 and 0.2 at wave 16.
        skirmishHealthMultiplier = 0.5f;
        skirmishShieldMultiplier = 0;

        if (!LevelName.Instance.skirmishMode)
        {
            mainPath = WaveFunctions.BuildSaveLoadPath(waveFileName, levelNumber, fileExtension);
            waves = WaveFunctions.LoadJson(mainPath);
            SetupWave();
        }
        else
        {
            Debug.Log("GENERATE SKIRMISH WAVES");
            var go = GameObject.Find("_Spawners");
            var sp = go.GetComponentsInChildren<SpawnerComponent>();
            StartCoroutine(proceduralWaveGenerator.ReturnProceduralWavesIE(sp.Length));
        }
    }
    
    /// <summary>
    /// Checks the loaded plan, rebuilds the Twitch poll options and totals enemy counts and
    /// strength. It raises OnWaveReadyEvent when waves is null or when the plan passes the check.
    /// It returns without raising it when a regular group of the first spawner has no slots.
    /// </summary>
    public void SetupWave()
    {
        if (waves == null)
        {
            Debug.Log("no wave file");
            fileLoaded = false;
        }
        else
        {
            // The TwitchManager is looked up by object name, and its poll option list is rebuilt
            // from scratch on every call.
            TwitchManager twitchManager = GameObject.Find("TwitchManager").GetComponent<TwitchManager>();
            twitchManager.wavePollOptions = new List<TwitchManager.Options>();
            fileLoaded = true;
            if (enemyPool == null)
            {
                enemyPool = PoolManager.Pools["Enemies"];
            }

            // Only the first spawner's groups are checked; save points and event points may
            // legitimately have no slots.
            for (int i = 0; i < waves.spawners[0].groups.Count; i++)
            {
                if (!waves.spawners[0].groups[i].isSavepoint && !waves.spawners[0].groups[i].isEventPoint && waves.spawners[0].groups[i].enemySlots.Count == 0)
                {
                    fileLoaded = false;
                    break;
                }
            }
            if (!fileLoaded)
                return;
            totalStrength = 0;
            // Worm counts are stored as floats in the unit database and truncated to ints here.
            int parasiteWorms = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "PARASITE", "_WormSpawnCount");
            int cryoWorms = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CRYOFATWALKER", "_WormSpawnCount");
            maxEnemies = 0;
            maxEnemies2 = 0;
            totalEnemies = 0;
            totalKilledEnemies = 0;
            float maxHp = 0;
            float minHp = 0;

            // Totals cover only spawners that are not disabled and, through the check inside the
            // slot loop, only enabled groups.
            for (int q = 0; q < waves.spawners.Count; q++)
            {
                if (!waves.spawners[q].disabled)
                {
                    for (int i = 0; i < waves.spawners[q].groups.Count; i++)
                    {
                        float groupStrength = 0;
                        for (int j = 0; j < waves.spawners[q].groups[i].enemySlots.Count; j++)
                        {
                            if(waves.spawners[q].groups[i].enabled)
                            {
                                // Both counters add the slot's spawn count, but only maxEnemies
                                // also adds worms below.
                                maxEnemies += waves.spawners[q].groups[i].enemySlots[j].spawnCount;
                                maxEnemies2 += waves.spawners[q].groups[i].enemySlots[j].spawnCount;
                                float unitHp = DBSystemManager.Instance.ReturnFloatValue("DBUnits", enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].ID, "_Health");
                                totalStrength += unitHp * waves.spawners[q].groups[i].enemySlots[j].spawnCount;
                                groupStrength += unitHp * waves.spawners[q].groups[i].enemySlots[j].spawnCount;

                                // Example: a slot of 3 PARASITE units with _WormSpawnCount 4 adds
                                // 3 here and 12 more to maxEnemies, so 15 in all, while
                                // maxEnemies2 gets only 3.
                                if (enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].ID == "PARASITE")
                                {
                                    maxEnemies += parasiteWorms * waves.spawners[q].groups[i].enemySlots[j].spawnCount;
                                }
                                else if (enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].ID == "CRYOFATWALKER")
                                {
                                    maxEnemies += cryoWorms * waves.spawners[q].groups[i].enemySlots[j].spawnCount;
                                }

                                // Each enemy ID enters the poll list once. Special types are added
                                // with the first flag set, bosses with the second, and all others
                                // with neither.
                                bool alreadyIn = false;
                                for (var k = 0; k < twitchManager.wavePollOptions.Count; k++)
                                {
                                    if (enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].ID == twitchManager.wavePollOptions[k].commandID)
                                    {
                                        alreadyIn = true;
                                    }
                                }
                                if (!alreadyIn)
                                {
                                    if (enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].type ==
                                        WaveEnemyPool.enemyType.special)
                                    {
                                        twitchManager.wavePollOptions.Add(new TwitchManager.Options(
                                            enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].ID, true, false));
                                    }
                                    else if (enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].type ==
                                             WaveEnemyPool.enemyType.boss)
                                    {
                                        twitchManager.wavePollOptions.Add(new TwitchManager.Options(
                                            enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].ID, false, true));
                                    }
                                    else
                                    {
                                        twitchManager.wavePollOptions.Add(new TwitchManager.Options(
                                            enemyPoolData.enemies[waves.spawners[q].groups[i].enemySlots[j].selectedEnemy].ID, false, false));
                                    }
                                }
                            }
                        }
                        // highStrength is only written when a group beats the running maximum,
                        // which starts at zero for this call.
                        if (groupStrength > maxHp)
                        {
                            highStrength = groupStrength;
                            maxHp = groupStrength;
                        }
                        lowStrength = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CRIPPLE", "_Health");
                    }
                }
            }
            // Snapshot of the full kill target including worms.
            totalEnemies = maxEnemies;
        }
        EventManager.instance.Raise(new OnWaveReadyEvent());
    }
    
    /// <summary>
    /// Clears manualStart just long enough for StartWave's guard to pass, then sets it back to
    /// true.
    /// </summary>
    private void StartWaveManually(StartGameManuallyEvent _event)
    {
        LevelManager.Instance.levelProperties.manualStart = false;
        StartWave(new LanderLandedEvent());
        LevelManager.Instance.levelProperties.manualStart = true;
    }
    
    /// <summary>
    /// Does nothing while the level waits for a manual start. Otherwise it builds each spawner's
    /// indicator schedule from the slot delays, reports the kill target, and starts StartWaveIE
    /// when a valid plan is loaded.
    /// </summary>
    private void StartWave(LanderLandedEvent _event)
    {
        if (LevelManager.Instance.levelProperties.manualStart)
            return;
        Debug.Log("START WAVE " + LevelManager.Instance.levelProperties.manualStart);
        // Reset so CheckLastWave counts only spawners that finish in this run.
        spawnerEndCount = 0;
        // The null test sits in the loop condition, so a missing plan builds no schedule but still
        // reaches the kill-count event below.
        for (int q = 0; waves != null && q < waves.spawners.Count; q++)
        {
            bool isFirstValid = true;
            // An entry is added even for disabled spawners to keep spawnGroupTimes aligned with
            // spawner indices.
            spawnGroupTimes.Add(new IndicatorSpawnTime());
            if (!waves.spawners[q].disabled)
            {
                for (int o = 0; o < waves.spawners[q].groups.Count; o++)
                {
                    if (waves.spawners[q].groups[o].enabled)
                    {
                        float indcDelay = 0f;
                        int indCountDown = 0;
                        int tempTotal = 0;
                        // The first regular group's indicator waits its first slot delay minus the
                        // lead time, then counts down the lead time. Example: with a lead of 10
                        // and a first delay of 25, it waits 15 and counts down 10. With a first
                        // delay of 6, it does not wait and counts down 6.
                        if (isFirstValid && !waves.spawners[q].groups[o].isEventPoint && !waves.spawners[q].groups[o].isSavepoint)
                        {
                            //delay
                            tempTotal = waves.spawners[q].groups[o].enemySlots[0].timeDelay;
                            if (tempTotal > waves.timeBeforeRealSpawnShowIndicator)
                            {
                                indcDelay = tempTotal - waves.timeBeforeRealSpawnShowIndicator;
                                indCountDown = waves.timeBeforeRealSpawnShowIndicator;
                            }
                            else
                            {
                                indCountDown = tempTotal;
                            }

                            float curStrength = 0;
                            for (int i = 0; i < waves.spawners[q].groups[o].enemySlots.Count; i++)
                            {
                                string tempID = enemyPoolData.enemies[waves.spawners[q].groups[o].enemySlots[i].selectedEnemy].ID;
                                float unitHp = DBSystemManager.Instance.ReturnFloatValue("DBUnits", tempID, "_Health");
                                curStrength += unitHp * waves.spawners[q].groups[o].enemySlots[i].spawnCount;
                            }

                            spawnGroupTimes[spawnGroupTimes.Count - 1].indicators.Add(new IndicatorTime(indcDelay, indCountDown, curStrength,
                                GetSpawnDifficulty(curStrength)));

                            //countdown
                            tempTotal = 0;
                            for (int i = 0; i < waves.spawners[q].groups[o].enemySlots.Count; i++)
                            {
                                tempTotal += waves.spawners[q].groups[o].enemySlots[i].timeDelay;
                            }
                            waves.spawners[q].groups[o].groupTotalTime = tempTotal;
                            indcDelay = 0;
                            indCountDown = 0;
                            tempTotal = 0;
                            isFirstValid = false;
                        }
                        else if(!waves.spawners[q].groups[o].isEventPoint && !waves.spawners[q].groups[o].isSavepoint)
                        {
                            //delay
                            if (waves.spawners[q].groups[o].enemySlots != null)
                            {
                                for (int i = 0; i < waves.spawners[q].groups[o].enemySlots.Count; i++)
                                {
                                    tempTotal += waves.spawners[q].groups[o].enemySlots[i].timeDelay;
                                }

                                // Stored so groups after this one can include this group's length
                                // in their offset.
                                waves.spawners[q].groups[o].groupTotalTime = tempTotal;

                                indcDelay = waves.spawners[q].groups[o].enemySlots[0].timeDelay;
                            }
                            if (tempTotal > waves.timeBeforeRealSpawnShowIndicator)
                            {
                                indcDelay = tempTotal - waves.timeBeforeRealSpawnShowIndicator;
                                indCountDown = waves.timeBeforeRealSpawnShowIndicator;
                            }
                            else
                            {
                                indCountDown = tempTotal;
                            }
                            // Total length of every earlier group that is not an event or save
                            // point, which is how long SpawnerCoroutine spends before reaching
                            // this group, not counting the coffee-time perk.
                            float fromPreviousGroups = 0;
                            for (int i = o - 1; i >= 0; i--)
                            {
                                if (!waves.spawners[q].groups[i].isEventPoint && !waves.spawners[q].groups[i].isSavepoint)
                                {
                                    fromPreviousGroups += waves.spawners[q].groups[i].groupTotalTime;
                                }
                            }

                            // Both branches give the absolute time at which this indicator should
                            // appear: previous groups' time plus this group's first slot delay
                            // minus the lead time. Example: group 1 has delays 25 and 15 (total
                            // 40), group 2 has a first delay of 20 and the lead is 10, so group 2
                            // spawns at 60 and its indicator appears at 50.
                            if (indcDelay < waves.timeBeforeRealSpawnShowIndicator)
                            {
                                float newDelay = fromPreviousGroups + waves.spawners[q].groups[o].enemySlots[0].timeDelay - waves.timeBeforeRealSpawnShowIndicator;
                                indcDelay = newDelay;
                            }
                            else
                            {
                                indcDelay = fromPreviousGroups + (waves.spawners[q].groups[o].enemySlots[0].timeDelay - waves.timeBeforeRealSpawnShowIndicator);
                            }

                            // Subtracting each earlier indicator's delay and countdown makes the
                            // stored delay relative to the previous indicator's end. In the
                            // example, group 1's indicator uses 15 + 10 = 25, so group 2's
                            // indicator waits 25 after it and counts down to 60.
                            for (int i = spawnGroupTimes[spawnGroupTimes.Count - 1].indicators.Count - 1; i >= 0; i--)
                            {
                                var ind = spawnGroupTimes[spawnGroupTimes.Count - 1].indicators[i];
                                indcDelay -= ind.delay;
                                indcDelay -= ind.countdown;
                            }

                            float curStrength = 0;
                            for (int i = 0; i < waves.spawners[q].groups[o].enemySlots.Count; i++)
                            {
                                string tempID = enemyPoolData.enemies[waves.spawners[q].groups[o].enemySlots[i].selectedEnemy].ID;
                                float unitHp = DBSystemManager.Instance.ReturnFloatValue("DBUnits", tempID, "_Health");
                                curStrength += unitHp * waves.spawners[q].groups[o].enemySlots[i].spawnCount;
                            }
                            
                            spawnGroupTimes[spawnGroupTimes.Count - 1].indicators.Add(new IndicatorTime(indcDelay, indCountDown, curStrength,
                                GetSpawnDifficulty(curStrength)));
                        }
                    }
                }
            }
        }
        // Reports the kill target including worms, before the validity check below.
        EventManager.instance.Raise(new SetKillCountEvent(maxEnemies));
        // No spawning starts without a plan, with a disabled manager and no spawners, or when
        // SetupWave rejected the file.
        if (waves == null || (isEnabled == false && waves.spawners.Count == 0) || !fileLoaded)
            return;
        waveCoroutine = StartCoroutine(StartWaveIE());
    }

    /// <summary>
    /// Plays the radar scan, waits 3 seconds, shows the spawn indicators and paths, then waits 4
    /// more seconds. It then counts the real waves and starts a spawner coroutine and an indicator
    /// timer for each enabled spawner. Both waits use Time.time, so they follow the game's time
    /// scale.
    /// </summary>
    public IEnumerator StartWaveIE()
    {
        if (waves == null)
            waves = new Wave();
        if (waves.spawners.Count > 0)
        {
            StartRadarScan();
            
            float _startTime = Time.time;
            while (Time.time < _startTime + 3f)
            {
                yield return null;
            }

            SetupIndicators();
            SetupPaths();

            _startTime = Time.time;
            while (Time.time < _startTime + 4f)
            {
                yield return null;
            }

            // Fresh lists so StopWaveSpawner only stops the coroutines of this run.
            spawnerCoroutines = new List<IEnumerator>();
            indicatorCoroutines = new List<IEnumerator>();

            totalWaves = 0;
            for (int i = 0; i < waves.spawners.Count; i++)
            {
                if (!waves.spawners[i].disabled)
                {
                    for (int j = 0; j < waves.spawners[i].groups.Count; j++)
                    {
                        if (waves.spawners[i].groups[j].enabled && !waves.spawners[i].groups[j].isSavepoint &&
                            !waves.spawners[i].groups[j].isEventPoint)
                        {
                            totalWaves++;
                        }
                    }
                }
            }

            // Disabled spawners get neither coroutine, although their spawnGroupTimes entry
            // exists.
            for (int i = 0; i < waves.spawners.Count; i++)
            {
                if (!waves.spawners[i].disabled)
                {
                    IEnumerator tempIE = SpawnerCoroutine(i);
                    spawnerCoroutines.Add(tempIE);
                    StartCoroutine(tempIE);
                    
                    IEnumerator tempIE2 = SpawnIndicatorTimer(i);
                    indicatorCoroutines.Add(tempIE2);
                    StartCoroutine(tempIE2);
                }
            }
        }
        yield return null;
    }
    
    /// <summary>
    /// Plays one spawner's indicator schedule in order. For each entry it runs down the stored
    /// delay frame by frame (changing the stored value), then shows the UI timer and counts down
    /// the countdown plus any coffee-time perk delay. When the countdown ends it plays the approach
    /// sound where the mode calls for it, advances currentWave and reports the wave count.
    /// </summary>
    private IEnumerator SpawnIndicatorTimer(int _spawnIndex)
    {
        for (int i = 0; i < spawnGroupTimes[_spawnIndex].indicators.Count; i++)
        {
            // Published so SpawnEarly knows which indicator is active for this spawner.
            spawnGroupTimes[_spawnIndex].currentIndex = i;
            if (spawnGroupTimes[_spawnIndex].indicators.Count == 0)
                continue;
            while (spawnGroupTimes[_spawnIndex].indicators[i].delay > 0)
            {
                spawnGroupTimes[_spawnIndex].indicators[i].delay -= Time.deltaTime;
                yield return null;
            }
            float coffeetime = 0;
            coffeetime = PerksManager.Instance.GetValue("COFFEETIME", "_Delay");
            // A perk value of -1 or lower means no extra time.
            if (!(coffeetime > -1))
            {
                coffeetime = 0;
            }
            // The perk time is added here too because SpawnerCoroutine waits the same perk delay
            // before each regular group, which keeps the countdown in step with the real spawn.
            float totalCountdown = spawnGroupTimes[_spawnIndex].indicators[i].countdown + coffeetime;
            SetIndicatorTimer(_spawnIndex, totalCountdown, spawnGroupTimes[_spawnIndex].indicators[i].groupStrength, spawnGroupTimes[_spawnIndex].indicators[i].spawnDifficulty);

            while (totalCountdown > 0)
            {
                totalCountdown -= Time.deltaTime;
                yield return null;
            }

            // Campaign plays the sound for every group. Skirmish outbreak plays it only for a
            // spawner's first indicator, risk plays it for every indicator, and other modes play
            // none.
            if (!LevelName.Instance.skirmishMode)
            {
                MasterAudio.PlaySoundAndForget("enemyApproaching");
            }
            else
            {
                if (proceduralWaveGenerator.skirmishSettings.gameMode == SkirmishSettings.GameMode.outbreak)
                {
                    if (i == 0)
                        MasterAudio.PlaySoundAndForget("enemyApproaching");
                }
                else if(proceduralWaveGenerator.skirmishSettings.gameMode == SkirmishSettings.GameMode.risk)
                {
                    MasterAudio.PlaySoundAndForget("enemyApproaching");
                }
            }
            currentWave++;
            if (LevelName.Instance.skirmishMode && currentWave > 1)
            {
                // Integer division steps the multipliers every eighth wave: 0.1 at wave 8 and 0.2
                // at wave 16.
                if (currentWave % 8 == 0)
                {
                    skirmishHealthMultiplier = ((currentWave / 8) * 0.1f);
                    skirmishShieldMultiplier = ((currentWave / 8) * 0.1f);
                }
            }
            EventManager.instance.Raise(new SetWaveCountEvent(currentWave, totalWaves));
        }
    }
    
    /// <summary>
    /// Walks one spawner's groups from its saved currentGroup onward. Save points only log. Event
    /// points start an EventTimer in parallel and move on without waiting. Enabled regular groups
    /// wait the perk delay, then for each slot wait its timeDelay and spawn its enemies. After the
    /// last group it marks the spawner finished and calls CheckLastWave.
    /// </summary>
    private IEnumerator SpawnerCoroutine(int _spawner)
    {
        if (waves.spawners[_spawner].groups.Count == 0)
            yield break;
       
        for (int i = waves.spawners[_spawner].currentGroup; i < waves.spawners[_spawner].groups.Count; i++)
        {
            if (waves.spawners[_spawner].groups[i].isSavepoint)
            {
                Debug.Log("DO SAVE");
            }
            else if (waves.spawners[_spawner].groups[i].isEventPoint)
            {
                Debug.Log("START EVENT " + waves.spawners[_spawner].groups[i].eventID);
                IEnumerator tempIE = EventTimer(_spawner, i, waves.spawners[_spawner].groups[i].eventDelay);
                eventTimerCoroutines.Add(tempIE);
                StartCoroutine(tempIE);
            }
            else
            {
                if (waves.spawners[_spawner].groups[i].enabled)
                {
                    float coffeetime = 0;

                    coffeetime = PerksManager.Instance.GetValue("COFFEETIME", "_Delay");
                    // The perk wait also ends as soon as SpawnEarly clears coffeeTimeActive.
                    if (coffeetime > -1)
                    {
                        coffeeTimeActive = true;
                        float _startTime = Time.time;
                        while (Time.time < _startTime + coffeetime && coffeeTimeActive)
                        {
                            yield return null;
                        }
                    }


                    for (int j = 0; j < waves.spawners[_spawner].groups[i].enemySlots.Count; j++)
                    {
                        float _delay = waves.spawners[_spawner].groups[i].enemySlots[j].timeDelay;
                        // Recorded before waiting so SpawnEarly can find the slot being waited on
                        // and its time left.
                        waves.spawners[_spawner].currentSlot = j;
                        waves.spawners[_spawner].currentGroup = i;
                        waves.spawners[_spawner].countdown = _delay;

                        float _startTime = Time.time;
                        
                        // The wait ends when the delay has passed or when SpawnEarly sets
                        // countdown to 0.
                        while (Time.time < _startTime + _delay && waves.spawners[_spawner].countdown > 0)
                        {
                            waves.spawners[_spawner].countdown -= Time.deltaTime;
                            yield return null;
                        }

                        List<GameObject> _grp = new List<GameObject>();
                        int _spawnCount = waves.spawners[_spawner].groups[i].enemySlots[j].spawnCount;
                        Transform _inst = null;

                        // In the new system spawning runs on Timing and this coroutine does not
                        // wait for it, so the next slot's delay starts counting while enemies of
                        // this slot are still appearing one per frame.
                        if (!SPAWNOLDSYSTEM)
                        {
                            Timing.RunCoroutine(EnemySpawnRoutine(_spawner, i, j, _grp, _spawnCount));
                        }
                        else
                        {
                            for(int _x = 0; _x < _spawnCount; _x++)
                            {
                                // Each enemy appears at a random point inside the spawner's
                                // radius, 1 unit above the spawner's height.
                                Vector3 _center = spawnerPool.spawners[_spawner].spawner.transform.position;
                                float _spawnRadius = spawnerPool.spawners[_spawner].spawnRadius;
                                Vector2 _rndXZ = UnityEngine.Random.insideUnitCircle * _spawnRadius;
                                Vector3 _pos = new Vector3(_rndXZ.x, 1f, _rndXZ.y) + _center;
                                _inst = enemyPool.Spawn(enemyPoolData.enemies[waves.spawners[_spawner].groups[i].enemySlots[j].selectedEnemy].go, _pos, Quaternion.identity);
                                _grp.Add(_inst.gameObject);
                                // These database values are read again for every enemy spawned.
                                int parasiteWorms = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "PARASITE", "_WormSpawnCount");
                                int cryoWorms = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CRYOFATWALKER", "_WormSpawnCount");

                                if (enemyPoolData.enemies[waves.spawners[_spawner].groups[i].enemySlots[j].selectedEnemy].ID == "PARASITE")
                                {
                                    spawnerPool.spawners[_spawner].spawnIndicator.enemyCount += parasiteWorms + 1;
                                }
                                else if (enemyPoolData.enemies[waves.spawners[_spawner].groups[i].enemySlots[j].selectedEnemy].ID == "CRYOFATWALKER")
                                {
                                    spawnerPool.spawners[_spawner].spawnIndicator.enemyCount += cryoWorms + 1;
                                }
                                else
                                {
                                    spawnerPool.spawners[_spawner].spawnIndicator.enemyCount++;
                                }
                                yield return null;
                            }
                            // Only the old system records the spawn time.
                            waves.spawners[_spawner].timeAfterSpawn = Time.time;

                            if (waves.spawners[_spawner].groups[i].enemySlots[j].showNewEnemyCard)
                            {
                                // _inst holds the last enemy spawned in this slot, so the
                                // new-enemy card is shown for that one.
                                Agent scriptE = _inst.GetComponent<Agent>();
                                DataSetcardsManager.Instance.ShowNewEnemyCard(scriptE, _inst.gameObject, waves.spawners[_spawner].groups[i].enemySlots[j].enemyCardDelay);
                            }

                            // Path setup uses the spawner centre with its radius as point 0,
                            // followed by the chosen path's waypoints.
                            if (waves.spawners[_spawner].groups[i].enemySlots[j].usePath)
                            {
                                if (spawnerPool.spawners[_spawner].paths.Count > 0)
                                {
                                    List<WaypointTempInfo> _points = new List<WaypointTempInfo>();
                                    _points.Add(new WaypointTempInfo(spawnerPool.spawners[_spawner].spawner.transform.position,
                                        spawnerPool.spawners[_spawner].spawnRadius));

                                    for (int l = 0;
                                        l < spawnerPool.spawners[_spawner]
                                            .paths[waves.spawners[_spawner].groups[i].enemySlots[j].selectedPath].waypoints
                                            .Count;
                                        l++)
                                    {
                                        _points.Add(new WaypointTempInfo(
                                            spawnerPool.spawners[_spawner]
                                                .paths[waves.spawners[_spawner].groups[i].enemySlots[j].selectedPath]
                                                .waypoints[l].transform.position,
                                            spawnerPool.spawners[_spawner]
                                                .paths[waves.spawners[_spawner].groups[i].enemySlots[j].selectedPath]
                                                .waypoints[l].radius));
                                    }

                                    for (int ind = 0; ind < _grp.Count; ind++)
                                    {
                                        List<Vector3> _finalWaypoints = new List<Vector3>();
                                        // Point 0 is replaced by each enemy's own position, so its
                                        // first waypoint is a jittered point around where it
                                        // stands.
                                        _points[0].pos = _grp[ind].transform.position;
                                        AgentPath _agentPath = _grp[ind].GetComponent<AgentPath>();

                                        for (int w = 0; w < _points.Count; w++)
                                        {
                                            float _radius = _points[w].radius;
                                            Vector2 rndXZ = UnityEngine.Random.insideUnitCircle * _radius;
                                            Vector3 _positionWithReRndStart = new Vector3(rndXZ.x, 0, rndXZ.y) +
                                                                              _points[w].pos;
                                            _finalWaypoints.Add(_positionWithReRndStart);
                                        }

                                        _agentPath.waypoints = _finalWaypoints;
                                        Agent _agent = _grp[ind].GetComponent<Agent>();
                                        _agent.spawnerMember = _spawner;
                                        AgentCrowd _agentCrowd = _agent.agentCrowd;

                                        // Each agent starts heading for waypoint 1, the first
                                        // waypoint of the path.
                                        _agentCrowd.targetInfo =
                                            new AgentCrowd.TargetInformation(_finalWaypoints[1]);

                                        _agentPath.currentWaypoint = 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        // Tells the indicator schedule for this spawner that its last group has been reached.
        spawnGroupTimes[_spawner].isLastGroup = true;
        CheckLastWave();
        yield return null;
    }

    /// <summary>
    /// Spawns one enemy per Timing frame for a single slot and adds each to the spawner's indicator
    /// count, counting 1 plus its worms for PARASITE and CRYOFATWALKER. Example: 2 PARASITE units
    /// with 4 worms each add 10. It then shows the new-enemy card for the last enemy and gives each
    /// enemy jittered waypoints along the slot's path.
    /// </summary>
    private IEnumerator<float> EnemySpawnRoutine(int _spawner, int g, int e, List<GameObject> _grp, int _spawnCount)
    {
        Transform _inst = null;
        for (int _x = 0; _x < _spawnCount; _x++)
        {
            Vector3 _center = spawnerPool.spawners[_spawner].spawner.transform.position;
            float _spawnRadius = spawnerPool.spawners[_spawner].spawnRadius;
            Vector2 _rndXZ = UnityEngine.Random.insideUnitCircle * _spawnRadius;
            Vector3 _pos = new Vector3(_rndXZ.x, 1f, _rndXZ.y) + _center;
            _inst = enemyPool.Spawn(enemyPoolData.enemies[waves.spawners[_spawner].groups[g].enemySlots[e].selectedEnemy].go, _pos, Quaternion.identity);
            _grp.Add(_inst.gameObject);
            int parasiteWorms = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "PARASITE", "_WormSpawnCount");
            int cryoWorms = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CRYOFATWALKER", "_WormSpawnCount");

            if (enemyPoolData.enemies[waves.spawners[_spawner].groups[g].enemySlots[e].selectedEnemy].ID == "PARASITE")
            {
                spawnerPool.spawners[_spawner].spawnIndicator.enemyCount += parasiteWorms + 1;
            }
            else if (enemyPoolData.enemies[waves.spawners[_spawner].groups[g].enemySlots[e].selectedEnemy].ID == "CRYOFATWALKER")
            {
                spawnerPool.spawners[_spawner].spawnIndicator.enemyCount += cryoWorms + 1;
            }
            else
            {
                spawnerPool.spawners[_spawner].spawnIndicator.enemyCount++;
            }
            yield return 0f;
        }

        if (waves.spawners[_spawner].groups[g].enemySlots[e].showNewEnemyCard)
        {
            Agent scriptE = _inst.GetComponent<Agent>();
            DataSetcardsManager.Instance.ShowNewEnemyCard(scriptE, _inst.gameObject,
                waves.spawners[_spawner].groups[g].enemySlots[e].enemyCardDelay);
        }

        if (waves.spawners[_spawner].groups[g].enemySlots[e].usePath)
        {
            if (spawnerPool.spawners[_spawner].paths.Count > 0)
            {
                List<WaypointTempInfo> _points = new List<WaypointTempInfo>();
                _points.Add(new WaypointTempInfo(spawnerPool.spawners[_spawner].spawner.transform.position,
                    spawnerPool.spawners[_spawner].spawnRadius));

                for (int l = 0;
                    l < spawnerPool.spawners[_spawner].paths[waves.spawners[_spawner].groups[g].enemySlots[e].selectedPath].waypoints
                        .Count;
                    l++)
                {
                    _points.Add(new WaypointTempInfo(
                        spawnerPool.spawners[_spawner]
                            .paths[waves.spawners[_spawner].groups[g].enemySlots[e].selectedPath]
                            .waypoints[l].transform.position,
                        spawnerPool.spawners[_spawner]
                            .paths[waves.spawners[_spawner].groups[g].enemySlots[e].selectedPath]
                            .waypoints[l].radius));
                }

                for (int ind = 0; ind < _grp.Count; ind++)
                {
                    List<Vector3> _finalWaypoints = new List<Vector3>();
                    _points[0].pos = _grp[ind].transform.position;
                    AgentPath _agentPath = _grp[ind].GetComponent<AgentPath>();

                    for (int w = 0; w < _points.Count; w++)
                    {
                        float _radius = _points[w].radius;
                        Vector2 rndXZ = UnityEngine.Random.insideUnitCircle * _radius;
                        Vector3 _positionWithReRndStart = new Vector3(rndXZ.x, 0, rndXZ.y) +
                                                          _points[w].pos;
                        _finalWaypoints.Add(_positionWithReRndStart);
                    }

                    _agentPath.waypoints = _finalWaypoints;
                    Agent _agent = _grp[ind].GetComponent<Agent>();
                    _agent.spawnerMember = _spawner;
                    AgentCrowd _agentCrowd = _agent.agentCrowd;

                    // When the path has no waypoints, only point 0 exists. In that case the lander
                    // building's position is appended and the agent is aimed at waypoint 0, its
                    // jittered spawn point.
                    if (_finalWaypoints.Count > 1)
                    {
                        _agentCrowd.targetInfo =
                            new AgentCrowd.TargetInformation(_finalWaypoints[1]);

                        _agentPath.currentWaypoint = 1;
                    }
                    else
                    {
                        _finalWaypoints.Add(BuildManager.Instance.landerBuildingInfo.go.transform.position);

                        _agentCrowd.targetInfo =
                            new AgentCrowd.TargetInformation(_finalWaypoints[0]);

                        _agentPath.currentWaypoint = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mutable position and radius pair, so point 0 can be replaced per enemy while the same list
    /// is reused for the whole group.
    /// </summary>
    private class WaypointTempInfo
    {
        public Vector3 pos;
        public float radius;
        
        public WaypointTempInfo(Vector3 _pos, float _radius)
        {
            pos = _pos;
            radius = _radius;
        }
    }

    /// <summary>
    /// Counts a spawner's countdown down each Timing frame and sets it to exactly 0 at the end,
    /// since the last step can overshoot below zero.
    /// </summary>
    private IEnumerator<float> Counter(int _s)
    {
        while (waves.spawners[_s].countdown > 0f)
        {
            waves.spawners[_s].countdown -= Time.deltaTime;
            yield return 0f;
        }
        waves.spawners[_s].countdown = 0f;
    }

    /// <summary>
    /// Waits the event point's delay plus the coffee-time perk, truncated to whole seconds, then
    /// raises OnWaveEventPoint with the group's event ID. Example: a delay of 5 with a perk of 3.7
    /// waits 8 seconds.
    /// </summary>
    private IEnumerator EventTimer(int _spawner, int _group, int _delay)
    {
        float coffeetime = 0;

        coffeetime = PerksManager.Instance.GetValue("COFFEETIME", "_Delay");
        if (coffeetime > -1)
        {
            _delay += (int) coffeetime;
        }
        float _startTime = Time.time;
        while (Time.time < _startTime + _delay)
        {
            yield return null;
        }
        Debug.Log("DO EVENT " + waves.spawners[_spawner].groups[_group].eventID);
        EventManager.instance.Raise(new OnWaveEventPoint(waves.spawners[_spawner].groups[_group].eventID));
    }

    /// <summary>
    /// Shows the radar scan effect at the landing point. It resets the projector's colour and size,
    /// grows the orthographic size from 0 to 70 over 10 seconds, spins the projector twice at 3
    /// seconds per turn, and fades it out over 8 seconds. SetUpdate(false) makes these tweens
    /// follow the game's time scale.
    /// </summary>
    private void StartRadarScan()
    {
        if (radarObj == null)
        {
            radarObj = GameObject.Instantiate(radar, new Vector3(LevelManager.Instance.landingPoint.transform.position.x, LevelManager.Instance.landingPoint.transform.position.y + 100, LevelManager.Instance.landingPoint.transform.position.z), radar.transform.rotation);
        }
        
        radarProjector = radarObj.GetComponent<Projector>();
        radarMaterial = radarProjector.material;
        radarProjector.material.color = new Color(0.627451f, 1, 0.92156863f, 1);
        radarProjector.orthographicSize = 0;

        float _size = 0;
        DOTween.To(() => _size, x => _size = x, 70, 10).OnUpdate(()=>{UpdateSize(_size);}).SetId("TweenRadarProjector").SetUpdate(false);
        
        // Rotation is reset first so the incremental 360-degree spin always starts facing straight
        // down.
        radarObj.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        radarObj.transform.DORotate(new Vector3(90, 360, 0), 3, RotateMode.FastBeyond360).SetLoops(2, LoopType.Incremental).SetEase(Ease.Linear).SetUpdate(false);
        
        radarProjector.material.DOFade(0, 8).SetUpdate(false);
    }

    /// <summary>
    /// Called on every frame of the size tween; if the projector has been destroyed, it kills the
    /// tween by its id instead.
    /// </summary>
    private void UpdateSize(float _size)
    {
        if (radarProjector != null)
            radarProjector.orthographicSize = _size;
        else
            DOTween.Kill("TweenRadarProjector");
    }

    /// <summary>
    /// Spawns the current slot of one spawner now instead of when its timer ends. The time left,
    /// truncated to whole seconds, moves onto the next slot's delay, or the next group's first
    /// slot, so later spawns keep roughly the times shown on the indicators. Example: with 12.6 s
    /// left, the next delay grows by 12. Zeroing countdown ends SpawnerCoroutine's wait, and
    /// clearing coffeeTimeActive ends a pending perk wait.
    /// </summary>
    public void SpawnEarly(int _spawner)
    {
        coffeeTimeActive = false;
        float timeLeft = waves.spawners[_spawner].countdown;
        int currentSlot = waves.spawners[_spawner].currentSlot;
        int currentGroup = waves.spawners[_spawner].currentGroup;
        if (currentSlot + 1 < waves.spawners[_spawner].groups[currentGroup].enemySlots.Count)
        {
            waves.spawners[_spawner].groups[currentGroup].enemySlots[currentSlot + 1].timeDelay += (int)timeLeft;
        }
        else if (currentGroup + 1 < waves.spawners[_spawner].groups.Count && waves.spawners[_spawner].groups[currentGroup + 1].enemySlots != null && waves.spawners[_spawner].groups[currentGroup + 1].enemySlots.Count > 0)
        {
            waves.spawners[_spawner].groups[currentGroup + 1].enemySlots[0].timeDelay += (int)timeLeft;
        }
        waves.spawners[_spawner].countdown = 0;
        // The active indicator's stored countdown is zeroed as well, using the index published by
        // SpawnIndicatorTimer.
        spawnGroupTimes[_spawner].indicators[spawnGroupTimes[_spawner].currentIndex].countdown = 0;
        EventManager.instance.Raise(new AchievementEvent("ACH_EARLYWAVE", false));
    }
    


    /// <summary>
    /// Runs the poll spawn on the Timing scheduler so enemies appear one per frame.
    /// </summary>
    public void SpawnEnemiesManually(TwitchManager.Polls _poll)
    {
        Timing.RunCoroutine(SpawnEnemiesManuallyIE(_poll));
    }

    /// <summary>
    /// Spawns the voted enemies of a Twitch poll at one random spawner. It prefers spawners whose
    /// indicator already shows enemies and falls back to all spawners. Each vote spawns one enemy,
    /// named after the voter when names are present, and adds to both remaining-enemy counters with
    /// worms included. The enemy follows the spawner's first path, or heads for the lander when
    /// there is none.
    /// </summary>
    private IEnumerator<float> SpawnEnemiesManuallyIE(TwitchManager.Polls _poll)
    {
        List<SpawnerPool.Pool> _possibleSpawners = new List<SpawnerPool.Pool>();

        for (int i = 0; i < spawnerPool.spawners.Count; i++)
        {         
            // On the BROKENPLAINS campaign level, the last spawner is never chosen by this filter.
            if (LevelName.Instance.dlcName == "Campaign" && LevelName.Instance.levelID == "BROKENPLAINS" && i == spawnerPool.spawners.Count-1)
                continue;
            if (spawnerPool.spawners[i].spawnIndicator.enemyCount > 0)
            {
                _possibleSpawners.Add(spawnerPool.spawners[i]);
            }
        }

        if (_possibleSpawners.Count == 0)
        {
            _possibleSpawners = new List<SpawnerPool.Pool>(spawnerPool.spawners);
        }

        // One spawner is chosen for the whole poll, not one per option.
        int _rndSpawner = UnityEngine.Random.Range(0, _possibleSpawners.Count);

        for (int i = 0; i < _poll.options.Count; i++)
        {
            // Searches for the enemy whose ID matches the option; if none matches, the index stays
            // 0 and the first pool enemy is used.
            var _enemyIndex = 0;
            for (int j = 0; j < enemyPoolData.enemies.Count; j++)
            {
                if (_poll.options[i].commandID == enemyPoolData.enemies[j].ID)
                {
                    _enemyIndex = j;
                }
            }

            for (int v = 0; v < _poll.options[i].votes; v++)
            {
                Vector3 _spawnCenter = _possibleSpawners[_rndSpawner].spawner.transform.position;
                float _spawnRadius = _possibleSpawners[_rndSpawner].spawnRadius;
                Vector2 _rndXYZ = UnityEngine.Random.insideUnitCircle * _spawnRadius;
                Vector3 _spawnPosition = new Vector3(_rndXYZ.x, 1f, _rndXYZ.y) + _spawnCenter;
                Transform _enemy = enemyPool.Spawn(enemyPoolData.enemies[_enemyIndex].go, _spawnPosition, Quaternion.identity);
                Agent _agentScript = _enemy.GetComponent<Agent>();
                if (_poll.options[i].userNames.Count > 0)
                {
                    _agentScript.SetTwitchTag(_poll.options[i].userNames[v].name, _poll.options[i].userNames[v].nameColor);
                }

                int parasiteWorms = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "PARASITE", "_WormSpawnCount");
                int cryoWorms = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CRYOFATWALKER", "_WormSpawnCount");
                int enemyCount = 1;
                if (enemyPoolData.enemies[_enemyIndex].ID == "PARASITE")
                {
                    _possibleSpawners[_rndSpawner].spawnIndicator.enemyCount += parasiteWorms + 1;
                    enemyCount = parasiteWorms + 1;
                }
                else if (enemyPoolData.enemies[_enemyIndex].ID == "CRYOFATWALKER")
                {
                    _possibleSpawners[_rndSpawner].spawnIndicator.enemyCount += cryoWorms + 1;
                    enemyCount = cryoWorms + 1;
                }
                else
                {
                    _possibleSpawners[_rndSpawner].spawnIndicator.enemyCount++;
                }
                // Unlike SetupWave, both counters get the worms here.
                maxEnemies += enemyCount;
                maxEnemies2 += enemyCount;
                
                List<WaypointTempInfo> _points = new List<WaypointTempInfo>();
                _points.Add(new WaypointTempInfo(_possibleSpawners[_rndSpawner].spawner.transform.position,
                    _possibleSpawners[_rndSpawner].spawnRadius));

                for (int l = 0;
                    _possibleSpawners[_rndSpawner].paths.Count > 0 && l < _possibleSpawners[_rndSpawner].paths[0].waypoints.Count;
                    l++)
                {
                    _points.Add(new WaypointTempInfo(
                        _possibleSpawners[_rndSpawner]
                            .paths[0]
                            .waypoints[l].transform.position,
                        _possibleSpawners[_rndSpawner]
                            .paths[0]
                            .waypoints[l].radius));
                }

                List<Vector3> _finalWaypoints = new List<Vector3>();
                _points[0].pos = _enemy.transform.position;
                AgentPath _agentPath = _enemy.GetComponent<AgentPath>();

                for (int w = 0; w < _points.Count; w++)
                {
                    float _radius = _points[w].radius;
                    Vector2 rndXZ = UnityEngine.Random.insideUnitCircle * _radius;
                    Vector3 _positionWithReRndStart = new Vector3(rndXZ.x, 0, rndXZ.y) +
                                                      _points[w].pos;
                    _finalWaypoints.Add(_positionWithReRndStart);
                }

                _agentPath.waypoints = _finalWaypoints;
                Agent _agent = _enemy.GetComponent<Agent>();
                // The spawner index recorded is the index in the filtered list, not necessarily in
                // spawnerPool.spawners.
                _agent.spawnerMember = _rndSpawner;
                AgentCrowd _agentCrowd = _agent.agentCrowd;
                if (_finalWaypoints.Count > 1)
                {
                    _agentCrowd.targetInfo =
                        new AgentCrowd.TargetInformation(_finalWaypoints[1]);

                    _agentPath.currentWaypoint = 1;
                }
                else
                {
                    _finalWaypoints.Add(BuildManager.Instance.landerBuildingInfo.go.transform.position);

                    _agentCrowd.targetInfo =
                        new AgentCrowd.TargetInformation(_finalWaypoints[0]);

                    _agentPath.currentWaypoint = 0;
                }

                yield return 0f;
            }
        }
        // Updates the kill target once, after all voted enemies are spawned.
        EventManager.instance.Raise(new SetKillCountEvent(maxEnemies));
    }

    /// <summary>
    /// Stops the wave: it stops spawner and indicator coroutines, the UI indicators, the counter
    /// and the main wave coroutine. It then clears the indicator schedule and spawners and zeroes
    /// both remaining-enemy counters.
    /// </summary>
    public void StopWaveSpawner()
    {
        if (spawnerCoroutines.Count > 0)
        {
            for (int i = 0; i < spawnerCoroutines.Count; i++)
            {
                if (spawnerCoroutines[i] != null)
                {
                    StopCoroutine(spawnerCoroutines[i]);
                }
            }
        }

        if (indicatorCoroutines.Count > 0)
        {
            for (int i = 0; i < indicatorCoroutines.Count; i++)
            {
                if (indicatorCoroutines[i] != null)
                {
                    StopCoroutine(indicatorCoroutines[i]);
                }
            }
        }

        for (int i = 0; i < indicators.Count; i++)
        {
            indicators[i].StopIndicator();
        }
        
        Timing.KillCoroutines(counterCoroutine);
        if (waveCoroutine != null)
        {
            StopCoroutine(waveCoroutine);
        }
        spawnGroupTimes = new List<IndicatorSpawnTime>();
        waves.spawners = new List<Wave.Spawner>();
        maxEnemies = 0;
        maxEnemies2 = 0;
        // Handles are cleared so the next kill starts a fresh game-over check.
        checkForGameOver = null;
        secondCheckForGameOver = null;
    }
 
    /// <summary>
    /// Polls in real time while enemies remain, because counters can rise again through manual or
    /// worm spawns. Once maxEnemies stays at zero and the level has no manual game-over, it raises
    /// ManualGameOverEvent when lockGameOver is set. Otherwise it waits one scaled second and
    /// raises GameOverEvent(false).
    /// </summary>
    public IEnumerator CheckForGameOver()
    {
        while (maxEnemies > 0)
        {
            yield return CoroutineHelper.WaitForActualSeconds(scanInterval);
        }
        if (LevelManager.Instance.levelProperties.manualGameOver == false)
        {
            if (lockGameOver)
            {
                Debug.Log("manual game over");
                EventManager.instance.Raise(new ManualGameOverEvent());
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
                Debug.Log("Game Over");
                EventManager.instance.Raise(new GameOverEvent(false));
            }
        }
        yield return null;
    }

    /// <summary>
    /// Same check as CheckForGameOver but on maxEnemies2, without the extra one-second wait.
    /// </summary>
    public IEnumerator SecondCheckForGameOver()
    {
        while (maxEnemies2 > 0)
        {
            yield return CoroutineHelper.WaitForActualSeconds(scanInterval);
        }
        if (LevelManager.Instance.levelProperties.manualGameOver == false)
        {
            if (lockGameOver)
            {
                EventManager.instance.Raise(new ManualGameOverEvent());
            }
            else
            {
                EventManager.instance.Raise(new GameOverEvent(false));
            }
        }
        yield return null;
    }
    
    /// <summary>
    /// Stops whichever of the two game-over checks has a handle.
    /// </summary>
    public void StopCheckForGameOver()
    {
        if(checkForGameOver != null)
            StopCoroutine(checkForGameOver);
        if(secondCheckForGameOver != null)
            StopCoroutine(secondCheckForGameOver);
    }
    
    /// <summary>
    /// Counts finished spawner coroutines and raises TwitchLastWaveEvent when the count equals the
    /// number of entries in waves.spawners.
    /// </summary>
    private void CheckLastWave()
    {
        spawnerEndCount++;
        if (spawnerEndCount == waves.spawners.Count)
        {
            EventManager.instance.Raise(new TwitchLastWaveEvent());
        }
    }

    /// <summary>
    /// Adds an enemy created outside the wave plan to all three totals and reports the new kill
    /// target.
    /// </summary>
    public void AddNewEnemyToMaxCount()
    {
        maxEnemies++;
        maxEnemies2++;
        totalEnemies++;
        EventManager.instance.Raise(new SetKillCountEvent(maxEnemies));
    }
    
    /// <summary>
    /// Only the second counter grows, because SetupWave already included worms in maxEnemies.
    /// </summary>
    public void AddWormToSecondCount()
    {
        maxEnemies2++;
    }

    /// <summary>
    /// Counts a kill and clamps maxEnemies at zero. At zero it starts CheckForGameOver, unless a
    /// Twitch wave poll is active, which may still add enemies. A running check is stopped and
    /// restarted; StopCheckForGameOver also stops the second check, which is not restarted here.
    /// </summary>
    public void RemoveFromEnemyList(GameObject _obj)
    {
        maxEnemies--;
        totalKilledEnemies++;
        if (maxEnemies < 0)
        {
            maxEnemies = 0;
        }

        if (maxEnemies <= 0)
        {
            if(TwitchManager.twitchMode && TwitchManager.twitchWavePollActive)
            {
                return;
            }
            Debug.Log("Game Over");
            if (checkForGameOver == null)
            {
                checkForGameOver = StartCoroutine(CheckForGameOver());
            }
            else
            {
                StopCheckForGameOver();
                checkForGameOver = StartCoroutine(CheckForGameOver());
            }
        }
    }

    /// <summary>
    /// Counts down the second counter, clamped at zero, and at zero starts or restarts
    /// SecondCheckForGameOver; restarting goes through StopCheckForGameOver, which also stops the
    /// first check.
    /// </summary>
    public void RemoveEnemyFromSecondList()
    {
        maxEnemies2--;
        if (maxEnemies2 < 0)
        {
            maxEnemies2 = 0;
        }

        if (maxEnemies2 <= 0)
        {
            if (secondCheckForGameOver == null)
            {
                secondCheckForGameOver = StartCoroutine(SecondCheckForGameOver());
            }
            else
            {
                StopCheckForGameOver();
                secondCheckForGameOver = StartCoroutine(SecondCheckForGameOver());
            }
        }
    }

    /// <summary>
    /// Once the game is over, the pending checks and the main wave coroutine are stopped so a
    /// second game-over event cannot be raised from here.
    /// </summary>
    private void AbortGameOver(GameOverEvent _event)
    {
        if(checkForGameOver != null)
            StopCoroutine(checkForGameOver);
        if(secondCheckForGameOver != null)
            StopCoroutine(secondCheckForGameOver);
        if (waveCoroutine != null)
        {
            StopCoroutine(waveCoroutine);
        }
    }
    
    /// <summary>
    /// Draws every path of every spawner.
    /// </summary>
    public void SetupPaths()
    {
        for (int i = 0; i < spawnerPool.spawners.Count; i++)
        {
            for (int j = 0; j < spawnerPool.spawners[i].paths.Count; j++)
            {
                spawnerPool.spawners[i].paths[j].pathRenderer.RenderPath();
            }
        }
    }

    /// <summary>
    /// Collects the UISpawnIndicator on each spawner object and sets each one up. It hides the
    /// spawner and its indicator when the matching wave spawner has no groups, then plays the
    /// alarm. Spawners are matched to waves.spawners by index.
    /// </summary>
    private void SetupIndicators()
    {
        indicators = new List<UISpawnIndicator>();
        for (int i = 0; i < spawnerPool.spawners.Count; i++)
        {
            UISpawnIndicator ustart = spawnerPool.spawners[i].spawner.GetComponent<UISpawnIndicator>();
            indicators.Add(ustart);
        }

        for (int i = 0; i < indicators.Count; i++)
        {
            indicators[i].SetupIndicator(true);
        }

        for (int q = 0; q < spawnerPool.spawners.Count; q++)
        {
            if (waves.spawners[q].groups.Count == 0)
            {
                spawnerPool.spawners[q].spawnIndicator.uiIndicator.gameObject.SetActive(false);
                spawnerPool.spawners[q].spawner.SetActive(false);
            }
        }
        MasterAudio.PlaySoundAndForget("alarm");
    }

    /// <summary>
    /// Sets up the same indicators without hiding empty spawners or playing the alarm.
    /// </summary>
    public void SetupIndicatorsQuiet()
    {
        indicators = new List<UISpawnIndicator>();
        for (int i = 0; i < spawnerPool.spawners.Count; i++)
        {
            UISpawnIndicator ustart = spawnerPool.spawners[i].spawner.GetComponent<UISpawnIndicator>();
            indicators.Add(ustart);
        }

        for (int i = 0; i < indicators.Count; i++)
        {
            indicators[i].SetupIndicator(false);
        }
    }
    
    /// <summary>
    /// Starts a spawner's UI timer and tells it whether the coffee-time perk is active, based on
    /// the same -1 convention used elsewhere.
    /// </summary>
    private void SetIndicatorTimer(int _spawner, float _delay, float _groupStrength, SpawnDifficulty _spawnDifficulty)
    {
        float coffeetime = 0f;
        bool coffeetimeActive = false;
        coffeetime = PerksManager.Instance.GetValue("COFFEETIME", "_Delay");
        if (coffeetime > -1)
        {
            coffeetimeActive = true;
        }
        spawnerPool.spawners[_spawner].spawner.GetComponent<UISpawnIndicator>().SetTimer(_delay, coffeetimeActive, false, _groupStrength, _spawnDifficulty);
    }
    
    /// <summary>
    /// Calls SetActiveOverwrite(false) only on indicators whose image exists and is currently
    /// active.
    /// </summary>
    public void ShowAllDeactivePaths()
    {
        for (int i = 0; i < spawnerPool.spawners.Count; i++)
        {
            if (spawnerPool.spawners[i].spawnIndicator.indicatorImage != null)
                if (spawnerPool.spawners[i].spawnIndicator.indicatorImage.gameObject.activeSelf)
                    spawnerPool.spawners[i].spawnIndicator.SetActiveOverwrite(false);
        }
    }

    /// <summary>
    /// Calls SetDeactiveOverwrite on every spawner's indicator.
    /// </summary>
    public void HideAllDeactivePaths()
    {
        for (int i = 0; i < spawnerPool.spawners.Count; i++)
        {
            spawnerPool.spawners[i].spawnIndicator.SetDeactiveOverwrite();
        }
    }

    /// <summary>
    /// Ranks a group by its share of totalStrength as a percentage: under 4 is easy, 4 up to 7 is
    /// medium and 7 or more is hard. Example: 300 of 5000 is 6 percent, so medium. A zero total
    /// always gives easy.
    /// </summary>
    private SpawnDifficulty GetSpawnDifficulty(float _groupStrength)
    {
        if (totalStrength > 0)
        {
            float strength = (_groupStrength * 100) / totalStrength;
            if (strength < 4)
            {
                return SpawnDifficulty.easy;
            }
            else if (strength >= 4 && strength < 7)
            {
                return SpawnDifficulty.medium;
            }
            else if(strength >= 7)
            {
                return SpawnDifficulty.hard;
            }
            else
            {
                return SpawnDifficulty.easy;
            }
        }
        return SpawnDifficulty.easy;
    }

    /// <summary>
    /// Converts an angle in degrees to a point on a circle of the given radius around the origin.
    /// Example: 90 degrees with radius 2 gives about (0, 2).
    /// </summary>
    public Vector2 GetPointOnUnitCircle(float _angle, float _radius)
    {
        float x = 0;
        float y = 0;
        float angleRadian = 0;

        angleRadian = _angle * Mathf.PI / 180.0f; //convert degrees to radians
 
        x = _radius * Mathf.Cos(angleRadian);
        y = _radius * Mathf.Sin(angleRadian);

        return new Vector2(x,y);
    }
    
    /// <summary>
    /// Indicator schedule of one spawner; currentIndex is set by SpawnIndicatorTimer and
    /// isLastGroup by SpawnerCoroutine.
    /// </summary>
    [Serializable]
    public class IndicatorSpawnTime
    {
        public int currentIndex;
        public List<IndicatorTime> indicators = new List<IndicatorTime>();
        public bool isLastGroup;
    }

    /// <summary>
    /// One indicator step. delay is the time after the previous indicator ends before this one
    /// appears, and countdown is how long it shows. Both are consumed by SpawnIndicatorTimer or
    /// SpawnEarly.
    /// </summary>
    [Serializable]
    public class IndicatorTime
    {
        public float delay;
        public float countdown;
        public float groupStrength;
        public SpawnDifficulty spawnDifficulty;

        public IndicatorTime(float _delay, float _countdown, float _groupStrength, SpawnDifficulty _spawnDifficulty)
        {
            delay = _delay;
            countdown = _countdown;
            groupStrength = _groupStrength;
            spawnDifficulty = _spawnDifficulty;
        }
    }

    /// <summary>
    /// Returned by GetSpawnDifficulty from a group's percentage of total strength.
    /// </summary>
    public enum SpawnDifficulty
    {
        easy = 0,
        medium = 1,
        hard = 2
    }
}
