/*
 * Generates a random skirmish wave layout and writes it to a JSON file. Generate runs three steps
 * in order. CalculateEnemySpawnerDistribution splits the enemy total parsed from maxEnemyString
 * across spawnerCountString spawners, and fills each Spawner with groups of enemy slots through
 * BuildEnemyGroupsForSpawner. Convert maps those slots into a Wave and picks a pool index for each
 * slot, then Save writes that Wave. Several tuning fields change during generation and are
 * restored at the start of each run from tmp copies taken in Start, so Start has to run before
 * Generate.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class SkirmishWaveGenerator_old : MonoBehaviour
{
    [Header("Special type")]
    public int specialMaxSpawncountPossibility = 20;

    /// <summary>
    /// In the last two groups, slots whose spawnCount is at or below this become boss candidates.
    /// </summary>
    [Header("Boss type")]
    public int bossMaxSpawncountPossibility = 5;
    /// <summary>
    /// Boss budget is counted in enemies, not slots: each boss slot subtracts its spawnCount, so
    /// one slot can drive it below zero. For example, 3 minus a slot of 4 leaves -1.
    /// </summary>
    public int bossGlobalMaxSpawnCount = 3;

    [Header("Spawn settings")]
    public int maxSpawnStartCount = 5;
    /// <summary>
    /// Long pauses left to hand out, shared by all spawners. It is not among the values restored
    /// per run, so pauses spent in one Generate call stay spent in later calls.
    /// </summary>
    public int maxLongPauseCount = 2;
    public int longPauseDelay = 120;
    public int groupMaxCountInterval = 5;
    public int specialMaxCountInterval = 1;
    /// <summary>
    /// Width of each spawner's start-delay window, and the amount that window shifts for each
    /// following spawner.
    /// </summary>
    public int timeSpawnerDelayInterval = 30;
    private int maxDelaySpawner = 30;
    public int maxDelayInbetween = 20;
    /// <summary>
    /// Step by which the in-between delay window narrows on a 30% roll.
    /// </summary>
    public int delayInbetweenNegativeInterval = 1;

    public int minDelayInbetween;

    private int maxEnemy;
    private float spawnerCount;

    public WaveEnemyPool enemyPool;

    private int minDelaySpawner;

    /// <summary>
    /// Inspector values snapshotted in Start and copied back before each distribution, so mutations
    /// from one run do not carry into the next.
    /// </summary>
    private int tmpSpecialMaxSpawncountPossibility;
    private int tmpBossGlobalMaxSpawnCount;
    private int tmpMinDelayInbetween;
    private int tmpMaxDelayInbetween;

    /// <summary>
    /// Marks that the next slot is the first of a spawner, which takes its delay from the spawner
    /// start window. It is cleared on that slot and set again after each spawner.
    /// </summary>
    private bool firstGroup = true;

    /// <summary>
    /// Intermediate result: a target enemy count and groups of slots, where each slot holds a
    /// delay, a spawnCount and a type.
    /// </summary>
    [System.Serializable]
    public class Spawner
    {
        public int maxEnemies;

        [System.Serializable]
        public class Group
        {
            [System.Serializable]
            public class Enemy
            {
                public int delay;
                public int spawnCount;

                public WaveEnemyPool.enemyType type;

                /// <summary>
                /// The type keeps its default here and is set later by the assignment pass in
                /// BuildEnemyGroupsForSpawner.
                /// </summary>
                public Enemy(int _spawnCount, int _delay)
                {
                    spawnCount = _spawnCount;
                    delay = _delay;
                }
            }

            public List<Enemy> enemies = new List<Enemy>();
        }

        public List<Group> groups = new List<Group>();


        public Spawner(int _maxEnemies)
        {
            maxEnemies = _maxEnemies;
        }
    }

    public List<Spawner> spawners = new List<Spawner>();

    /// <summary>
    /// Parsed with TryParse, so text that fails to parse counts as 0. A spawner count of 0 produces
    /// no spawners.
    /// </summary>
    public string maxEnemyString = "0";
    public string spawnerCountString = "0";

    /// <summary>
    /// Captures the tunables before any run mutates them.
    /// </summary>
    private void Start()
    {
        tmpSpecialMaxSpawncountPossibility = specialMaxSpawncountPossibility;
        tmpBossGlobalMaxSpawnCount = bossGlobalMaxSpawnCount;
        tmpMinDelayInbetween = minDelayInbetween;
        tmpMaxDelayInbetween = maxDelayInbetween;
    }

    public void Generate()
    {
        CalculateEnemySpawnerDistribution();
        Convert();
        Save();
    }

    /// <summary>
    /// Gives spawner i a target of 0.75*perSpawner + i*(0.25*perSpawner / floor(count/2)), so
    /// targets rise across spawners. For 100 enemies over 4 spawners: perSpawner 25, step 6.25/2 =
    /// 3.125, minimum 18.75, giving targets 18, 21, 25 and 28.
    /// </summary>
    void CalculateEnemySpawnerDistribution()
    {
        minDelaySpawner = 0;
        maxDelaySpawner = timeSpawnerDelayInterval;

        specialMaxSpawncountPossibility = tmpSpecialMaxSpawncountPossibility;
        bossGlobalMaxSpawnCount = tmpBossGlobalMaxSpawnCount;
        minDelayInbetween = tmpMinDelayInbetween;
        maxDelayInbetween = tmpMaxDelayInbetween;

        // Replaces any earlier result rather than appending to it.
        spawners = new List<Spawner>();
        int.TryParse(maxEnemyString, out maxEnemy);
        float.TryParse(spawnerCountString, out spawnerCount);
        // int divided by float, so the division is fractional.
        float _maxEnemy = maxEnemy / spawnerCount;
        Debug.Log(_maxEnemy);
        float _groupCountHalf = _maxEnemy * 0.25f;
        Debug.Log(_groupCountHalf);

        float _cutoff = Mathf.Floor(spawnerCount / 2);
        Debug.Log(_cutoff);

        // With a single spawner the cutoff is 0, the step stays 0, and that spawner gets 75% of
        // the total.
        float _diff = _cutoff > 0 ? _groupCountHalf / _cutoff : 0f;

        Debug.Log(_diff);

        float _minCount = _maxEnemy - _groupCountHalf;

        Debug.Log(_minCount);

        for (int i = 0; i < spawnerCount; i++)
        {
            // The cast truncates, so 21.875 becomes 21.
            int _max = (int)(_minCount + (i * _diff));

            spawners.Add(new Spawner(_max));
            Debug.Log(_max);

            BuildEnemyGroupsForSpawner(spawners[spawners.Count - 1], _max);

            // Re-arms the start-delay rule for the next spawner.
            firstGroup = true;
        }
    }

    /// <summary>
    /// Adds groups until the drawn spawn counts reach the target, then assigns an enemy type to
    /// every slot by group position. The last group can overshoot, so the total (logged as index)
    /// may exceed the target. Afterwards it shifts the spawner start window so the next spawner
    /// starts later.
    /// </summary>
    void BuildEnemyGroupsForSpawner(Spawner _spawner, int _spawnerMaxEnemyCount)
    {
        int _maxSpawnCount = maxSpawnStartCount;
        int _groupCount = 1;
        int index = 0;

        while (_spawnerMaxEnemyCount > 0)
        {
            // Unity's int Random.Range excludes its upper bound, so each group gets 3 to 5 slots.
            int _groupSize = Random.Range(3, 6);
            int _totalInGroup = 0;
            Debug.Log("GROUP " + _groupCount);
            _spawner.groups.Add(new Spawner.Group());

            for (int i = 0; i < _groupSize; i++)
            {
                int _delay = 0;

                // The first slot of a spawner draws from the current start window. With interval
                // 30, spawner 0 draws 0..29 and spawner 1 draws 30..59.
                if (_spawner.groups.Count == 1 && firstGroup)
                {
                    _delay = Random.Range(minDelaySpawner, maxDelaySpawner);
                    firstGroup = false;
                }
                else
                {
                    // The first slot of each later group waits 10..29, with a 30% chance of a long
                    // pause while the budget lasts.
                    if (i == 0)
                    {
                        float value = Random.Range(0.0f, 1.0f);

                        if (value <= 0.7f)
                        {
                            _delay = Random.Range(10, 30);
                        }
                        else
                        {
                            if (maxLongPauseCount > 0)
                            {
                                _delay = longPauseDelay;
                                maxLongPauseCount--;
                            }
                            else
                            {
                                _delay = Random.Range(10, 30);
                            }
                        }
                    }
                    else
                    {
                        var value = Random.Range(0.0f, 1.0f);

                        // On a 30% roll the in-between window narrows. The max must stay above 3
                        // and the min at 1 or more, so min 5, max 20, step 1 becomes 4 and 19. A
                        // min of 0 never narrows.
                        if (value <= 0.3f)
                        {
                            if (maxDelayInbetween - delayInbetweenNegativeInterval > 3)
                            {
                                maxDelayInbetween -= delayInbetweenNegativeInterval;

                            }

                            if (minDelayInbetween - delayInbetweenNegativeInterval >= 1)
                            {
                                minDelayInbetween -= delayInbetweenNegativeInterval;

                            }
                        }
                        // These narrowed bounds persist across groups and spawners until the next
                        // run restores them.
                        _delay = Random.Range(minDelayInbetween, maxDelayInbetween);
                    }
                }

                int _currentSpawnCount = Random.Range(1, _maxSpawnCount);
                _totalInGroup += _currentSpawnCount;

                Debug.Log(_currentSpawnCount);

                _spawner.groups[_spawner.groups.Count - 1].enemies.Add(new Spawner.Group.Enemy(_currentSpawnCount, _delay));
            }
            // Subtracts the whole group, so the loop ends once the remaining count reaches zero or
            // below.
            _spawnerMaxEnemyCount -= _totalInGroup;

            _maxSpawnCount += groupMaxCountInterval;
            _groupCount++;
            index += _totalInGroup;
        }

        for (int i = 0; i < _spawner.groups.Count; i++)
        {
            float randomPossibility = 0.0f;
            // The first four groups are always weak.
            if (i == 0 || i == 1 || i == 2 || i == 3)
            {
                for (int j = 0; j < _spawner.groups[i].enemies.Count; j++)
                {
                    _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.weak;
                }
            }
            else if (i >= _spawner.groups.Count - 2)
            {
                // Runs for the last two groups only when they come after the first four. Counts
                // between the boss and special bounds are split 50/50 normal or special; larger
                // counts are split 50/50 normal or weak; small counts become boss while budget
                // remains, otherwise special.
                for (int j = 0; j < _spawner.groups[i].enemies.Count; j++)
                {
                    float specialProbability = 0.0f;
                    if (_spawner.groups[i].enemies[j].spawnCount <= specialMaxSpawncountPossibility
                        && _spawner.groups[i].enemies[j].spawnCount > bossMaxSpawncountPossibility)
                    {
                        specialProbability = Random.Range(0.0f, 1.0f);

                        if (specialProbability <= 0.5f)
                        {
                            _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.normal;
                        }
                        else
                        {
                            _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.special;
                            specialMaxSpawncountPossibility += specialMaxCountInterval;
                        }
                    }
                    else if (_spawner.groups[i].enemies[j].spawnCount > bossMaxSpawncountPossibility)
                    {
                        // Reached only when spawnCount is above both bounds.
                        randomPossibility = Random.Range(0.0f, 1.0f);
                        if (randomPossibility <= 0.5f)
                        {
                            _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.normal;
                        }
                        else
                        {
                            _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.weak;
                        }
                    }
                    else
                    {
                        // The budget is checked only for being above zero, not against this slot's
                        // count.
                        if (bossGlobalMaxSpawnCount > 0)
                        {
                            _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.boss;
                            bossGlobalMaxSpawnCount -= _spawner.groups[i].enemies[j].spawnCount;
                        }
                        else
                        {
                            _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.special;
                        }
                    }
                }
            }
            else
            {
                // Middle groups: slots over the special bound skip the roll (forced to 0), so they
                // land in normal 70% or weak 30%. Eligible slots become special half the time.
                for (int j = 0; j < _spawner.groups[i].enemies.Count; j++)
                {
                    float specialProbability = 0.0f;
                    if (_spawner.groups[i].enemies[j].spawnCount <= specialMaxSpawncountPossibility)
                    {
                        specialProbability = Random.Range(0.0f, 1.0f);
                    }
                    else
                    {
                        specialProbability = 0.0f;
                    }

                    if (specialProbability <= 0.5f)
                    {
                        randomPossibility = Random.Range(0.0f, 1.0f);
                        if (randomPossibility <= 0.7f)
                        {
                            _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.normal;
                        }
                        else
                        {
                            _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.weak;
                        }

                    }
                    else
                    {
                        _spawner.groups[i].enemies[j].type = WaveEnemyPool.enemyType.special;
                        specialMaxSpawncountPossibility += specialMaxCountInterval;
                    }
                }
            }
        }

        // Moves the start window by one interval for the next spawner.
        minDelaySpawner += timeSpawnerDelayInterval;
        maxDelaySpawner += timeSpawnerDelayInterval;

        Debug.Log("TOTAL: " + index);
    }

    public class Enemies
    {
        public WaveEnemyPool.enemyType type;
        public List<GameObject> prefab;
    }

    public Wave waves;
    /// <summary>
    /// Mirrors spawners into waves index for index. Each slot's selectedEnemy is a random index
    /// into enemyPool.enemies among entries whose type matches the slot's type.
    /// </summary>
    public void Convert()
    {
        waves = new Wave();

        for (int i = 0; i < spawners.Count; i++)
        {
            waves.spawners.Add(new Wave.Spawner());

            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                waves.spawners[waves.spawners.Count - 1].groups.Add(new Wave.Group());
                for (int k = 0; k < spawners[i].groups[j].enemies.Count; k++)
                {
                    // Groups and slots are appended in order, so index j and k address the entries
                    // just added.
                    waves.spawners[i].groups[j].enemySlots.Add(new Wave.EnemySlot());
                    waves.spawners[i].groups[j].enemySlots[k].spawnCount = spawners[i].groups[j].enemies[k].spawnCount;
                    waves.spawners[i].groups[j].enemySlots[k].timeDelay = spawners[i].groups[j].enemies[k].delay;
                    waves.spawners[i].groups[j].enemySlots[k].usePath = true;

                    List<int> _enemies = new List<int>();

                    for (int l = 0; l < enemyPool.enemies.Count; l++)
                    {
                        if (enemyPool.enemies[l].type == spawners[i].groups[j].enemies[k].type)
                        {
                            _enemies.Add(l);
                        }
                    }

                    int _selected = Random.Range(0, _enemies.Count);
                    waves.spawners[i].groups[j].enemySlots[k].selectedEnemy = _enemies[_selected];
                }
            }
        }
    }

    public void Save()
    {
        // Writes to StreamingAssets/Main/data/levels/skirmish.json, overwriting the previous
        // layout at that path.
        string path = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "Main"), "data"), "levels"), "skirmish.json");
        WaveFunctions.SaveJson(waves, path);
    }
}
