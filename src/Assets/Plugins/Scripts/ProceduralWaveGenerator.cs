/*
 * Generates skirmish enemy waves from three inputs: the enemy pool, the per-enemy weights and
 * economy values in skirmishSettings, and tuning values read through DBSystemManager. GenerateV2
 * and GenerateTest spend a total health budget one enemy at a time across spawnersTMP. They then
 * cut each spawner's flat list into groups, merge and re-split same-ID entries, and assign spawn
 * delays. Generate is a separate points-based path that fills Group.enemies instead. Convert
 * shuffles the spawners and copies enemiesNEW into the Wave result, so a generator must run before
 * Convert, which is the order both ReturnProceduralWaves methods follow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.IO;

/// <summary>
/// Unity component. Awake replaces skirmishSettings with the last saved skirmish file when that
/// file exists, so inspector settings only take effect without it.
/// </summary>
public class ProceduralWaveGenerator : MonoBehaviour
{
    public WaveManager waveManager;
    /// <summary>
    /// Number of spawners to build. Both ReturnProceduralWaves methods overwrite it before
    /// generating. Generate, GenerateV2 and GenerateTest divide by it or by values derived from it,
    /// so it must be at least 1.
    /// </summary>
    public int spawnerCount;
    /// <summary>
    /// Source of enemy IDs and types. Its list positions are the indices stored in
    /// EnemiesNEW.index, and skirmishSettings.weights is read with the same positions, so the two
    /// lists must line up one-to-one.
    /// </summary>
    public WaveEnemyPool enemyPool;
    /// <summary>
    /// Supplies the seed, per-enemy weights, game mode, group-count bounds, maximum time between
    /// waves and the mass, crew and hubCount values that Generate turns into point budgets.
    /// </summary>
    public SkirmishSettings skirmishSettings;
    public List<AnimationCurve> pointSpawnerDistributionCurves = new List<AnimationCurve>();
    /// <summary>
    /// Generate overwrites startPoints, pointsMultiplication and pointsSteps with 8, 1 and 2 at the
    /// start of every run, so inspector values for these three never reach its budget calculation.
    /// </summary>
    public int startPoints = 5; // starting multiplier range for number of enemies
    public int pointsMultiplication = 1; // new multiplier range after being erased
    public int pointsSteps = 3; // number of waves before being erased (determines number of waves)
    /// <summary>
    /// Generator-side spawner: an ordered list of groups that Convert later turns into a
    /// Wave.Spawner.
    /// </summary>
    [System.Serializable]
    public class Spawner
    {
        /// <summary>
        /// Groups run in list order. GenerateV2 and GenerateTest reverse this list after slicing,
        /// so group 0 there is the last slice cut from spawnersTMP.
        /// </summary>
        public List<Group> groups = new List<Group>();
        /// <summary>
        /// Holds two representations of the same idea: enemies is filled only by Generate,
        /// enemiesNEW by GenerateV2 and GenerateTest. Convert reads only enemiesNEW, so groups
        /// built by Generate come out of Convert with no slots.
        /// </summary>
        [System.Serializable]
        public class Group
        {
            public List<Enemy> enemies = new List<Enemy>(); // enemies in the current group
            public List<EnemiesNEW> enemiesNEW = new List<EnemiesNEW>(); // enemies in the current group
            /// <summary>
            /// One compressed entry of Generate: a pool index, how many to spawn and the pause
            /// before it.
            /// </summary>
            [System.Serializable]
            public class Enemy
            {
                public int enemyIndex; // index of the enemy inside the enemy pool
                public int delay; // delay between the last enemies and this enemy spawn
                public int spawnCount; // number of these enemies from the current group
                /// <summary>
                /// Argument order is index, count, delay, which differs from the field declaration
                /// order; callers in Generate pass them in this order.
                /// </summary>
                public Enemy(int _enemyIndex, int _spawnCount, int _delay)
                {
                    enemyIndex = _enemyIndex;
                    spawnCount = _spawnCount;
                    delay = _delay;
                }
                public Enemy() { }
            }
        }
    }
    /// <summary>
    /// Tally type used by Generate. Each single pick is stored with only its index, then picks are
    /// compressed into one entry per pool index with spawnCount holding how many were picked.
    /// </summary>
    public class Enemies
    {
        public int enemyIndex;
        public int spawnCount;

        public Enemies(int _enemyIndex)
        {
            enemyIndex = _enemyIndex;
        }
        public Enemies(int _enemyIndex, int _spawnCount)
        {
            enemyIndex = _enemyIndex;
            spawnCount = _spawnCount;
        }
    }
    /// <summary>
    /// One enemy type with a count, used in two roles: as remaining stock in possibleEnemies and as
    /// a spawn entry inside a group. ID keys the group-size dictionaries, index is the enemyPool
    /// position and delay is filled by the timing passes.
    /// </summary>
    [System.Serializable]
    public class EnemiesNEW
    {
        public string ID;
        public int index;
        public int health;
        public int weight;
        public int totalCount;
        public int count;
        public int delay;
        public WaveEnemyPool.enemyType type;

        /// <summary>
        /// Sets both totalCount and count to _count. In possibleEnemies, count is decremented as
        /// enemies are placed, while totalCount keeps the starting amount. delay is left at 0 until
        /// a timing pass writes it.
        /// </summary>
        public EnemiesNEW(string _id, int _index, int _health, int _weight, int _count, WaveEnemyPool.enemyType _type)
        {
            ID = _id;
            index = _index;
            health = _health;
            weight = _weight;
            totalCount = _count;
            count = _count;
            type = _type;
        }
        public EnemiesNEW() { }
    }
    /// <summary>
    /// Flat, ungrouped list of single enemies (count 1 each) given to one spawner while the budget
    /// is spent. The generators later slice this list into groups.
    /// </summary>
    [System.Serializable]
    public class SpawnerTMP
    {
        public int id;
        public int spawnerPoints;
        public List<EnemiesNEW> enemies = new List<EnemiesNEW>();
        public SpawnerTMP(int _id)
        {
            id = _id;
            enemies = new List<EnemiesNEW>();
        }
        public SpawnerTMP() { }
    }
    /// <summary>
    /// Wave-count bounds for Generate. Both are replaced from skirmishSettings.minGroupCount and
    /// maxGroupCount for every spawner before use.
    /// </summary>
    private int groupCountMin = 2;
    private int groupCountMax = 10;
    /// <summary>
    /// While true, GetPossibleEnemies offers only one of the first two pool entries. It switches on
    /// at random for budgets of 11 to 29 and switches off when a budget of 30 or more is requested.
    /// </summary>
    private bool spawnMasses = false;
    /// <summary>
    /// Set when a spawner in Generate finishes while mass mode is still on. Once set,
    /// GetPossibleEnemies never starts mass mode again, and no method in this class clears it.
    /// </summary>
    private bool spawnMassesLocked = false;
    /// <summary>
    /// Working result of the generators. Convert shuffles this list in place before copying it, so
    /// spawner order changes after conversion.
    /// </summary>
    public List<Spawner> spawners = new List<Spawner>();
    /// <summary>
    /// Output of Convert, handed back by ReturnProceduralWaves or given to WaveManager by
    /// ReturnProceduralWavesIE.
    /// </summary>
    public Wave waves;
    /// <summary>
    /// Resource field positions collected by Generate. A null fields list is handled separately
    /// from an empty or single-field list when budgets are scaled.
    /// </summary>
    private ResourcesManager.ResourceFields resourceFields = null;
    private int maxEnemyCount;
    /// <summary>
    /// Rebuilt at the start of GenerateV2 and GenerateTest with one entry per pool slot, including
    /// slots whose weight is 0.
    /// </summary>
    public List<EnemiesNEW> enemiesNEW = new List<EnemiesNEW>();
    /// <summary>
    /// Remaining stock while the budget is spent: one entry per enemy with weight above 0, whose
    /// count starts at the weight and drops per placed enemy. GetPossibleEnemiesNEW reads it, and
    /// the spending loop ends once every count is 0.
    /// </summary>
    public List<EnemiesNEW> possibleEnemies = new List<EnemiesNEW>();
    /// <summary>
    /// One SpawnerTMP per spawner, indexed in the same order as the spawners list built from it.
    /// </summary>
    public List<SpawnerTMP> spawnersTMP = new List<SpawnerTMP>();

    /// <summary>
    /// Opening delay of the very first entry on the last spawner in GenerateV2. Special and boss
    /// types add 90 and 120 to it.
    /// </summary>
    private int startSpawnerDelay = 30;
    /// <summary>
    /// In GenerateV2 this is written onto the last group of the spawner with the longest timeline.
    /// Convert also uses it as the indicator lead time in defense mode.
    /// </summary>
    private int minStartOtherSpawnerDelay = 50;

    /// <summary>
    /// Candidate pauses between groups. Every waveInbetweenTimingWeights and
    /// waveStartTimingWeightSp array is a weight table over these ten positions, so all of them
    /// must keep this length.
    /// </summary>
    public int[] waveInbetweenTimings = new int[] { 50, 100, 150, 200, 250, 300, 350, 400, 450, 500 };
    /// <summary>
    /// GenerateV2 picks one table by spawner count: 1, 2, 3, 4, or 5 and more. With one spawner,
    /// the pause is 50 in three cases of four and 100 otherwise.
    /// </summary>
    public int[] waveInbetweenTimingWeights1 = new int[] { 75, 25, 0, 0, 0, 0, 0, 0, 0, 0 };
    public int[] waveInbetweenTimingWeights2 = new int[] { 30, 50, 15, 5, 0, 0, 0, 0, 0, 0 };
    public int[] waveInbetweenTimingWeights3 = new int[] { 5, 20, 35, 30, 5, 5, 0, 0, 0, 0 };
    public int[] waveInbetweenTimingWeights4 = new int[] { 5, 10, 25, 30, 20, 5, 5, 0, 0, 0 };
    public int[] waveInbetweenTimingWeights5 = new int[] { 0, 5, 15, 25, 20, 15, 10, 5, 5, 0 };

    /// <summary>
    /// Weights for the first group of every spawner except the last in GenerateV2, chosen by list
    /// position. The first spawner uses Sp2, the second Sp3, the third Sp4 and any later ones Sp5,
    /// so later spawners tend to open later.
    /// </summary>
    public int[] waveStartTimingWeightSp2 = new int[] { 25, 50, 20, 5, 0, 0, 0, 0, 0, 0 };
    public int[] waveStartTimingWeightSp3 = new int[] { 0, 5, 10, 30, 25, 20, 10, 0, 0, 0 };
    public int[] waveStartTimingWeightSp4 = new int[] { 0, 0, 5, 10, 20, 30, 15, 10, 5, 5 };
    public int[] waveStartTimingWeightSp5 = new int[] { 0, 0, 0, 0, 0, 10, 15, 20, 25, 30 };

    /// <summary>
    /// Pauses between entries inside a group in GenerateV2. The three weight tables are parallel to
    /// this array, and each group uses only a prefix of 3 to 6 positions.
    /// </summary>
    private int[] inBetweenTimings = new int[] { 0, 5, 10, 15, 20, 25 };
    private int[] inBetweenWeightsStandard = new int[] { 15, 35, 25, 15, 5, 5 };
    private int[] inBetweenWeightsSpecial = new int[] { 0, 5, 10, 20, 30, 35 };
    /// <summary>
    /// With the shortest 3-position prefix, the boss table {0,0,5} always selects index 2, a pause
    /// of 10.
    /// </summary>
    private int[] inBetweenWeightsBoss = new int[] { 0, 0, 5, 10, 35, 50 };

    /// <summary>
    /// Starting per-entry size cap by enemy ID in GenerateV2. GenerateV2 indexes all four
    /// dictionaries by ID, so every ID that can be spawned must be a key in each, or a
    /// KeyNotFoundException is thrown.
    /// </summary>
    private Dictionary<string, int> minEnemyGroupCount = new Dictionary<string, int>()
    {
        {"CRIPPLE", 8 }, {"CRAWLER", 3 }, {"WALKER", 4 }, {"FATWALKER", 5 }, {"CRYOWALKER", 2 },
        {"RUNNER", 3 }, {"PARASITE", 3 }, {"BOMBER", 3 }, {"CRYOFATWALKER", 3 }, {"ELECTRO", 3 },
        {"FIRE", 3 }, {"MUTATED", 1 }, {"CRASHER", 1 }, {"SHOCKER", 1 }
    };
    /// <summary>
    /// Ceiling for the growing cap in GenerateV2; a raised cap is clamped to this value.
    /// </summary>
    private Dictionary<string, int> maxEnemyGroupCount = new Dictionary<string, int>()
    {
        {"CRIPPLE", 20 }, {"CRAWLER", 20 }, {"WALKER", 20 }, {"FATWALKER", 20 }, {"CRYOWALKER", 15 },
        {"RUNNER", 15 }, {"PARASITE", 15 }, {"BOMBER", 15 }, {"CRYOFATWALKER", 15 }, {"ELECTRO", 15 },
        {"FIRE", 15 }, {"MUTATED", 3 }, {"CRASHER", 3 }, {"SHOCKER", 3 }
    };
    /// <summary>
    /// Amount a type's cap grows each time its countdown reaches zero in GenerateV2.
    /// </summary>
    private Dictionary<string, int> enemyStepCount = new Dictionary<string, int>()
    {
        {"CRIPPLE", 8 }, {"CRAWLER", 3 }, {"WALKER", 3 }, {"FATWALKER", 3 }, {"CRYOWALKER", 4 },
        {"RUNNER", 2 }, {"PARASITE", 2 }, {"BOMBER", 4 }, {"CRYOFATWALKER", 5 }, {"ELECTRO", 4},
        {"FIRE", 4 }, {"MUTATED", 1 }, {"CRASHER", 1 }, {"SHOCKER", 1 }
    };
    /// <summary>
    /// Number of entries of a type processed before its cap grows. The value 100 keeps MUTATED,
    /// CRASHER and SHOCKER at their start cap unless one spawner processes 100 entries of that
    /// type.
    /// </summary>
    private Dictionary<string, int> enemyGroupStep = new Dictionary<string, int>()
    {
        {"CRIPPLE", 1 }, {"CRAWLER", 1 }, {"WALKER", 2 }, {"FATWALKER", 2 }, {"CRYOWALKER", 2 },
        {"RUNNER", 1 }, {"PARASITE", 1 }, {"BOMBER", 2 }, {"CRYOFATWALKER", 3 }, {"ELECTRO", 2 },
        {"FIRE", 2 }, {"MUTATED", 100 }, {"CRASHER", 100 }, {"SHOCKER", 100 },
    };

    private void Awake()
    {
        LoadSettings();
    }

    /// <summary>
    /// Coroutine that builds spawners with enemiesNEW groups. It yields only once, at the very end,
    /// so all the work happens in the first step. The stages run in a fixed order: spending,
    /// slicing, reversing, merging, splitting against growing caps, entry delays, group and spawner
    /// delays, then outbreak folding. Each stage reads the layout the previous one left, so
    /// reordering stages changes the result.
    /// </summary>
    public IEnumerator GenerateV2()
    {
        // Accumulates health times weight over all pool entries, i.e. the total health of every
        // enemy to be placed. Example: weights 10 and 2 with health 50 and 400 give 500 + 800 =
        // 1300.
        float _totalEnemyPoints = 0;
        possibleEnemies = new List<EnemiesNEW>();
        enemiesNEW = new List<EnemiesNEW>();
        spawnersTMP = new List<SpawnerTMP>();
        // Reseeding makes the whole run repeat exactly for the same seed, pool and DB values.
        Random.seed = skirmishSettings.seed;
        // skirmishSettings.weights must have at least as many entries as the pool, since both
        // lists are read with the same index.
        for (int i = 0; i < enemyPool.enemies.Count; i++)
        {
            enemiesNEW.Add(new EnemiesNEW(enemyPool.enemies[i].ID, i,
                (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", enemyPool.enemies[i].ID, "_Health"),
                skirmishSettings.weights[i].weight, 0, enemyPool.enemies[i].type));
        }
        for (int i = 0; i < enemiesNEW.Count; i++)
        {
            int _weight = enemiesNEW[i].weight;
            int _health = enemiesNEW[i].health;
            int _totalEnemyHealth = _health * _weight;
            // Only weighted types become stock, and the weight is used as the number of that enemy
            // to place.
            if (_weight > 0)
            {
                possibleEnemies.Add(new EnemiesNEW(enemiesNEW[i].ID,
                    enemiesNEW[i].index, 
                    enemiesNEW[i].health, 
                    enemiesNEW[i].weight, 
                    _weight, 
                    enemiesNEW[i].type));
            }
            _totalEnemyPoints += _totalEnemyHealth;
        }
        // Records the spawner where a pick first failed. When the round-robin returns to that
        // spawner and still nothing fits, the leftover stock is forced onto it.
        int _lastSpawnerIndex = -1;
        for (int i = 0; i < spawnerCount; i++)
        {
            // These are built with the parameterless constructor, so their id stays 0; position in
            // spawnersTMP is what ties each to a spawner.
            spawnersTMP.Add(new SpawnerTMP());
        }
        int _countStep = 0;
        int _countSample = 0;
        // _countStep becomes the triangular number 1+2+...+spawnerCount, for example 6 for three
        // spawners.
        for (int i = spawnerCount; i > 0; i--)
        {
            _countStep += i;
        }
        _countSample = (int)_totalEnemyPoints / _countStep;
        int _spawnerIndex = spawnerCount - 1;
        // Round-robin from the last spawner down to 0, then wrapping back, placing at most one
        // enemy per pass.
        while (_totalEnemyPoints > 0)
        {
            _countSample = (int)_totalEnemyPoints / _countStep;
            //what enemies can be spawned with the available points
            int _maxPoints = ((int)_totalEnemyPoints) / spawnerCount;
            // The health cap is an even share of the remaining points: 1300 points over 2 spawners
            // allow enemies up to 650 health. As points shrink, the tougher types stop fitting.
            List<EnemiesNEW> _possibleEnemies = GetPossibleEnemiesNEW(_maxPoints);
            if (_possibleEnemies.Count > 0)
            {
                int _totalWeight = 0;
                int _randomSelector = 0;
                int _selectedWeight = -1;
                // Weighted pick by health, so tougher enemies are likelier. With healths 50 and
                // 400 the selector runs 0..449: values 0 to 50 (51 of them) pick the first because
                // the test is <=, and 51 to 449 pick the second.
                for (int i = 0; i < _possibleEnemies.Count; i++)
                {
                    _totalWeight += _possibleEnemies[i].health;
                }
                _randomSelector = Random.Range(0, _totalWeight);
                for (int i = 0; i < _possibleEnemies.Count; i++)
                {
                    if (_selectedWeight == -1)
                    {
                        if (_randomSelector <= _possibleEnemies[i].health)
                        {
                            _selectedWeight = i;
                        }
                        _randomSelector -= _possibleEnemies[i].health;
                    }
                }
                // Places one count-1 copy on the current spawner, charges its health against the
                // budget and lowers the matching stock by ID.
                if (_selectedWeight > -1)
                {
                    EnemiesNEW pEnemy = _possibleEnemies[_selectedWeight];
                    spawnersTMP[_spawnerIndex].enemies.Add(new EnemiesNEW(
                        pEnemy.ID,
                        pEnemy.index,
                        pEnemy.health,
                        pEnemy.weight,
                        1,
                        pEnemy.type));
                    _totalEnemyPoints -= _possibleEnemies[_selectedWeight].health;
                    for (int i = 0; i < possibleEnemies.Count; i++)
                    {
                        if (pEnemy.ID == possibleEnemies[i].ID)
                        {
                            possibleEnemies[i].count--;
                        }
                    }
                }
            }
            //also add less points than possible if there are no more possible enemies to spawn but enemies have to be spawned (residuum enemies left)
            else if (_lastSpawnerIndex == _spawnerIndex)
            {
                // Moves residual stock onto this spawner as count-1 entries, charging health and
                // lowering that type's count for each entry added.
                for (int i = 0; i < possibleEnemies.Count; i++)
                {
                    for (int j = 0; j < possibleEnemies[i].count; j++)
                    {
                        EnemiesNEW pEnemy = possibleEnemies[i];
                        spawnersTMP[_spawnerIndex].enemies.Add(new EnemiesNEW(
                            pEnemy.ID, 
                            pEnemy.index, 
                            pEnemy.health, 
                            pEnemy.weight, 
                            1, 
                            pEnemy.type));
                        _totalEnemyPoints -= pEnemy.health;
                        possibleEnemies[i].count--;
                    }
                }
            }
            else if (_lastSpawnerIndex == -1)
            {
                // A first failure only records the spawner. The same spawner must fail again a
                // full round later before leftovers are forced onto it.
                _lastSpawnerIndex = _spawnerIndex;
            }
            // The loop also ends as soon as every stock count is 0, whatever points remain.
            bool _areAllZero = true;
            for (int i = 0; i < possibleEnemies.Count; i++)
            {
                if (possibleEnemies[i].count > 0)
                {
                    _areAllZero = false;
                }
            }
            if (_areAllZero)
            {
                _totalEnemyPoints = 0;
            }
            // Steps to the next lower spawner, wrapping from 0 back to the last one.
            if (_spawnerIndex - 1 >= 0)
            {
                _spawnerIndex--;
            }
            else
            {
                _spawnerIndex = spawnerCount - 1;
            }
        }
        // Group size bounds come from the DB. Each spawner's first group size is a random float in
        // this range.
        float _minGroupSize = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MinGroupSize");
        float _maxGroupSize = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MaxGroupSize");

        int _lastIndex = -1;
        int _size = 0;
        float _groupSize = Random.Range(_minGroupSize, _maxGroupSize);
        //creating the spawner and group distributions
        spawners = new List<Spawner>();
        // Cuts each spawner's flat list into consecutive groups. A float size takes ceil(size)
        // entries: 3.4 takes 4, because j runs 0 to 3.
        for (int i = 0; i < spawnersTMP.Count; i++)
        {
            spawners.Add(new Spawner());
            int _groupCount = -1;
            int _currentCount_tmp = 0;
            // Each spawner draws its own first group size.
            _groupSize = Random.Range(_minGroupSize, _maxGroupSize);
            while (_currentCount_tmp < spawnersTMP[i].enemies.Count)
            {
                spawners[i].groups.Add(new Spawner.Group());
                _groupCount++;
                _lastIndex = -1;
                // Clamps the size to what is left, so the final group takes the remainder.
                if (_groupSize > spawnersTMP[i].enemies.Count - _currentCount_tmp)
                {
                    _groupSize = spawnersTMP[i].enemies.Count - _currentCount_tmp;
                }
                for (int j = 0; j < _groupSize; j++)
                {
                    if (_currentCount_tmp > spawnersTMP[i].enemies.Count - 1)
                    {
                        break;
                    }
                    spawners[i].groups[_groupCount].enemiesNEW.Add(spawnersTMP[i].enemies[_currentCount_tmp]);
                    _currentCount_tmp++;
                }
                // The next size is an integer drawn from [max(1, size/2), 3*size). After a group
                // of 4 the next holds 2 to 11 entries, so groups tend to grow along the list.
                float _groupSizeF = ((float)_groupSize);
                int _groupSizeMin = Mathf.Max(1, (int)(_groupSizeF * 0.5f));
                int _groupSizeMax = (int)(_groupSizeF * 3);
                _groupSize = Random.Range(_groupSizeMin, _groupSizeMax);
            }
        }
        // Reverses entry order inside every group and then the order of groups, so each spawner's
        // last-placed enemies, including any forced leftovers, come first.
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                spawners[i].groups[j].enemiesNEW.Reverse();
            }
        }
        for (int i = 0; i < spawners.Count; i++)
        {
            spawners[i].groups.Reverse();
        }
        // Rebuilds each group with same-ID entries merged. A run of equal IDs adds into the list's
        // last entry. A new ID is added into earlier entries with that ID whose sum stays under
        // the type cap, or else starts a new entry. Example: IDs A, A, B, A with count 1 each give
        // A:3 and B:1.
        for (int i = 0; i < spawners.Count; i++)
        {
            string _tmpSavedID = string.Empty;
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                List<EnemiesNEW> _tempEnemies = new List<EnemiesNEW>();
                _tmpSavedID = string.Empty;
                for (int l = 0; l < spawners[i].groups[j].enemiesNEW.Count; l++)
                {
                    if (spawners[i].groups[j].enemiesNEW[l].ID != _tmpSavedID)
                    {
                        bool _hasCombined = false;
                        for (int k = 0; k < _tempEnemies.Count; k++)
                        {
                            if (_tempEnemies[k].ID == spawners[i].groups[j].enemiesNEW[l].ID)
                            {
                                int _maxCount = 0;
                                // Types other than these four leave the cap at 0, so such entries
                                // are never merged into an earlier one.
                                if (spawners[i].groups[j].enemiesNEW[l].type == WaveEnemyPool.enemyType.normal || spawners[i].groups[j].enemiesNEW[l].type == WaveEnemyPool.enemyType.weak)
                                    _maxCount = 20;
                                else if (spawners[i].groups[j].enemiesNEW[l].type == WaveEnemyPool.enemyType.special)
                                    _maxCount = 10;
                                else if (spawners[i].groups[j].enemiesNEW[l].type == WaveEnemyPool.enemyType.boss)
                                    _maxCount = 5;
                                // A merge through this search is refused once the sum would reach
                                // the cap, so adding 1 to a normal entry of 19 starts a new entry.
                                if (_tempEnemies[k].count + spawners[i].groups[j].enemiesNEW[l].count < _maxCount)
                                {
                                    _tmpSavedID = _tempEnemies[k].ID;
                                    _tempEnemies[k].count += spawners[i].groups[j].enemiesNEW[l].count;
                                    _hasCombined = true;
                                }
                            }
                        }
                        if (!_hasCombined)
                        {
                            _tmpSavedID = spawners[i].groups[j].enemiesNEW[l].ID;
                            EnemiesNEW _tempEnemy = new EnemiesNEW(spawners[i].groups[j].enemiesNEW[l].ID, spawners[i].groups[j].enemiesNEW[l].index, spawners[i].groups[j].enemiesNEW[l].health, spawners[i].groups[j].enemiesNEW[l].weight, spawners[i].groups[j].enemiesNEW[l].count, spawners[i].groups[j].enemiesNEW[l].type);
                            _tempEnemies.Add(_tempEnemy);
                        }
                    }
                    else
                    {
                        // Consecutive repeats of the saved ID go into the list's last entry with
                        // no cap check.
                        _tempEnemies[_tempEnemies.Count - 1].count += spawners[i].groups[j].enemiesNEW[l].count;
                    }
                }
                // The group's list is replaced by the merged one, and the original count-1 entries
                // are dropped.
                spawners[i].groups[j].enemiesNEW = new List<EnemiesNEW>();
                spawners[i].groups[j].enemiesNEW = _tempEnemies;
            }
        }
        int _totalEnemiesCount = 0;
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                for (int k = 0; k < spawners[i].groups[j].enemiesNEW.Count; k++)
                {
                    _totalEnemiesCount += spawners[i].groups[j].enemiesNEW[k].count;
                }
            }
        }
        Dictionary<string, int> _currentMinEnemyCount = new Dictionary<string, int>(minEnemyGroupCount);
        Dictionary<string, int> _enemyGroupNextStep = new Dictionary<string, int>(enemyGroupStep);
        for (int i = 0; i < spawners.Count; i++)
        {
            // Caps and countdowns are copied from the dictionaries and reset for each spawner, so
            // growth on one spawner does not carry over to the next.
            _currentMinEnemyCount = new Dictionary<string, int>(minEnemyGroupCount);
            _enemyGroupNextStep = new Dictionary<string, int>(enemyGroupStep);
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                //chop the current group into multiple if above max enemies
                for (int k = 0; k < spawners[i].groups[j].enemiesNEW.Count; k++)
                {
                    List<EnemiesNEW> _tempEnemies = new List<EnemiesNEW>();
                    int _maxCount_Normal = 0;
                    _maxCount_Normal = _currentMinEnemyCount[spawners[i].groups[j].enemiesNEW[k].ID];

                    // Splits the entry into ceil(count/cap) pieces. The new pieces get
                    // floor(count/pieces) each and are inserted before the original, which keeps
                    // the remainder. Example: count 23 with cap 8 gives three pieces, two new ones
                    // of 7 and the original left with 9. As the loop passes the inserted pieces it
                    // reaches the original again and checks it against the cap current at that
                    // point.
                    if (spawners[i].groups[j].enemiesNEW[k].count > _maxCount_Normal)
                    {
                        int _originalCount = spawners[i].groups[j].enemiesNEW[k].count;
                        int _groupCount = (int)Mathf.Ceil((float)_originalCount / (float)_maxCount_Normal);
                        int _countPerGroup_Flo = (int)Mathf.Floor((float)_originalCount / (float)_groupCount);
                        int _remainingCount = _originalCount;
                        for (int l = 0; l < _groupCount - 1; l++)
                        {
                            EnemiesNEW _newEnemy = new EnemiesNEW(
                                spawners[i].groups[j].enemiesNEW[k].ID,
                                spawners[i].groups[j].enemiesNEW[k].index,
                                spawners[i].groups[j].enemiesNEW[k].health,
                                spawners[i].groups[j].enemiesNEW[k].weight,
                                _countPerGroup_Flo,
                                spawners[i].groups[j].enemiesNEW[k].type);
                            _tempEnemies.Add(_newEnemy);
                        }
                        spawners[i].groups[j].enemiesNEW[k].count = _remainingCount - _countPerGroup_Flo * (_groupCount - 1);
                        for (int l = 0; l < _tempEnemies.Count; l++)
                        {
                            // Each insert at k pushes earlier inserts to the right; the pieces are
                            // identical, so their order among themselves does not matter.
                            spawners[i].groups[j].enemiesNEW.Insert(k, _tempEnemies[l]);
                        }
                    }
                    // The entry at k here may be a freshly inserted piece, so every piece counts
                    // as one entry toward its type's cap growth.
                    _enemyGroupNextStep[spawners[i].groups[j].enemiesNEW[k].ID] = _enemyGroupNextStep[spawners[i].groups[j].enemiesNEW[k].ID] - 1;
                    // When the countdown hits 0, the cap grows by enemyStepCount and is clamped to
                    // maxEnemyGroupCount. Example WALKER: cap 4, and every second WALKER entry
                    // adds 3, giving 4, 7, 10 and so on up to 20.
                    if (_enemyGroupNextStep[spawners[i].groups[j].enemiesNEW[k].ID] == 0)
                    {
                        _currentMinEnemyCount[spawners[i].groups[j].enemiesNEW[k].ID] =
                           _currentMinEnemyCount[spawners[i].groups[j].enemiesNEW[k].ID]
                           + enemyStepCount[spawners[i].groups[j].enemiesNEW[k].ID];
                        _enemyGroupNextStep[spawners[i].groups[j].enemiesNEW[k].ID] = enemyGroupStep[spawners[i].groups[j].enemiesNEW[k].ID];
                        if (_currentMinEnemyCount[spawners[i].groups[j].enemiesNEW[k].ID] > maxEnemyGroupCount[spawners[i].groups[j].enemiesNEW[k].ID])
                        {
                            _currentMinEnemyCount[spawners[i].groups[j].enemiesNEW[k].ID] = maxEnemyGroupCount[spawners[i].groups[j].enemiesNEW[k].ID];
                        }
                    }
                }
            }
        }
        int _totalWaveCount = 0;
        int _currentGroupCount = 0;
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                _totalWaveCount++;
            }
        }
        _currentGroupCount = 0;
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                for (int k = 0; k < spawners[i].groups[j].enemiesNEW.Count; k++)
                {
                    int _lengthToUse = 0;
                    // Shrinks the usable prefix of inBetweenTimings as j grows. The division is
                    // integer, so Mathf.Ceil sees a whole number. With 10 groups: j=0 gives 6, j=4
                    // gives 6-2=4, and j=8 gives 2, which is raised to 3.
                    int _multiply = inBetweenTimings.Length - (int)Mathf.Ceil(j * (inBetweenTimings.Length - 1) / spawners[i].groups.Count);
                    if (_multiply <= 2)
                    {
                        _multiply = 3;
                    }
                    _lengthToUse = _multiply;

                    // Types outside these four keep an all-zero table; ReturnIndexByWeight then
                    // returns 0, giving a pause of 0.
                    int[] _selectedWeights = new int[6];
                    WaveEnemyPool.enemyType _type = spawners[i].groups[j].enemiesNEW[k].type;
                    switch (_type)
                    {
                        case WaveEnemyPool.enemyType.weak:
                        case WaveEnemyPool.enemyType.normal:
                            _selectedWeights = inBetweenWeightsStandard;
                            break;
                        case WaveEnemyPool.enemyType.special:
                            _selectedWeights = inBetweenWeightsSpecial;
                            break;
                        case WaveEnemyPool.enemyType.boss:
                            _selectedWeights = inBetweenWeightsBoss;
                            break;
                    }
                    int[] _rangedWeights = new int[_lengthToUse];
                    for (int l = 0; l < _lengthToUse; l++)
                    {
                        _rangedWeights[l] = _selectedWeights[l];
                    }
                    // Draws this entry's pause from the prefix. A normal entry with a prefix of 3
                    // uses weights 15, 35 and 25 for pauses of 0, 5 and 10.
                    int _selectedWeight = ReturnIndexByWeight(_rangedWeights);
                    int _selectedDelay = inBetweenTimings[_selectedWeight];
                    spawners[i].groups[j].enemiesNEW[k].delay = _selectedDelay;
                    // The first entry of the first group on the last spawner opens the whole wave:
                    // its delay is fixed at 30, at 120 for special or at 150 for boss.
                    if (i == spawners.Count - 1 && j == 0 && k == 0)
                    {
                        int _startDelay = startSpawnerDelay;
                        if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.normal || spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.weak)
                        {
                            spawners[i].groups[j].enemiesNEW[k].delay = _startDelay;
                        }
                        else if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.special)
                        {
                            spawners[i].groups[j].enemiesNEW[k].delay = _startDelay + 90;
                        }
                        else if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.boss)
                        {
                            spawners[i].groups[j].enemiesNEW[k].delay = _startDelay + 120;
                        }
                    }
                }
                _currentGroupCount++;
            }
        }
        // Chooses the between-group pause table by spawner count. With zero spawners it stays a
        // one-element array that the loop below never reads.
        int[] _selectedWaveTimingDist = new int[1];
        if (spawners.Count == 1)
        {
            _selectedWaveTimingDist = waveInbetweenTimingWeights1;
        }
        else if (spawners.Count == 2)
        {
            _selectedWaveTimingDist = waveInbetweenTimingWeights2;
        }
        else if (spawners.Count == 3)
        {
            _selectedWaveTimingDist = waveInbetweenTimingWeights3;
        }
        else if (spawners.Count == 4)
        {
            _selectedWaveTimingDist = waveInbetweenTimingWeights4;
        }
        else if (spawners.Count >= 5)
        {
            _selectedWaveTimingDist = waveInbetweenTimingWeights5;
        }

        // _sCount is the 1-based position of the spawner in the list. Only entry 0 of each group
        // is changed here, replacing the pause drawn above with a group-level pause.
        int _sCount = 0;
        for (int i = 0; i < spawners.Count; i++)
        {
            _sCount++;
            for (int k = 0; k < spawners[i].groups.Count; k++)
            {
                if (i == spawners.Count - 1) //only do this on the default spawner (last)
                {
                    if (k > 0) //don't do this for the first (bigger pause time)
                    {
                        // Group 0 of the last spawner is skipped, so it keeps the opening delay
                        // set earlier.
                        int _selectedWaveTimingDistIndex = ReturnIndexByWeight(_selectedWaveTimingDist);
                        spawners[i].groups[k].enemiesNEW[0].delay = waveInbetweenTimings[_selectedWaveTimingDistIndex];
                    }
                }
                else
                {
                    if (k == 0)
                    {
                        // Spawners before the last open later the further down the list they are:
                        // the first draws from Sp2, mostly 50 to 150, and the fourth and later
                        // from Sp5, always 300 to 500.
                        if (_sCount == 1)
                        {
                            int _selectedWaveTimingDistIndex = ReturnIndexByWeight(waveStartTimingWeightSp2);
                            spawners[i].groups[k].enemiesNEW[0].delay = waveInbetweenTimings[_selectedWaveTimingDistIndex];
                        }
                        else if (_sCount == 2)
                        {
                            int _selectedWaveTimingDistIndex = ReturnIndexByWeight(waveStartTimingWeightSp3);
                            spawners[i].groups[k].enemiesNEW[0].delay = waveInbetweenTimings[_selectedWaveTimingDistIndex];
                        }
                        else if (_sCount == 3)
                        {
                            int _selectedWaveTimingDistIndex = ReturnIndexByWeight(waveStartTimingWeightSp4);
                            spawners[i].groups[k].enemiesNEW[0].delay = waveInbetweenTimings[_selectedWaveTimingDistIndex];
                        }
                        else if (_sCount >= 4)
                        {
                            int _selectedWaveTimingDistIndex = ReturnIndexByWeight(waveStartTimingWeightSp5);
                            spawners[i].groups[k].enemiesNEW[0].delay = waveInbetweenTimings[_selectedWaveTimingDistIndex];
                        }
                    }
                    else
                    {
                        int _selectedWaveTimingDistIndex = ReturnIndexByWeight(_selectedWaveTimingDist);
                        spawners[i].groups[k].enemiesNEW[0].delay = waveInbetweenTimings[_selectedWaveTimingDistIndex];
                    }
                }
            }
        }

        //timing spawner delays so that the spawning indicator spawman moves into position without collision with enemies
        List<int> lastWaveDelays = new List<int>();
        for (int i = 0; i < spawners.Count; i++) //time spawner delays so that spawman walks in without interfering with enemies
        {
            // Timeline length per spawner: every entry delay of all groups except the last, plus
            // only the first delay of the last group.
            int _totalTime = 0;
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                if (j == spawners[i].groups.Count - 1)
                {
                    _totalTime += spawners[i].groups[j].enemiesNEW[0].delay;
                }
                else
                {
                    for (int k = 0; k < spawners[i].groups[j].enemiesNEW.Count; k++)
                    {
                        _totalTime += spawners[i].groups[j].enemiesNEW[k].delay;
                    }
                }
            }
            lastWaveDelays.Add(_totalTime);
        }
        // Finds the longest timeline; ties keep the lower index, and if every timeline is 0,
        // spawner 0 is chosen.
        int _highestDelay = 0;
        int _highestDelayIndex = 0;
        for (int i = 0; i < lastWaveDelays.Count; i++)
        {
            if (lastWaveDelays[i] > _highestDelay)
            {
                _highestDelay = lastWaveDelays[i];
                _highestDelayIndex = i;
            }
        }
        // That spawner's last group then waits only minStartOtherSpawnerDelay (50) before
        // starting.
        spawners[_highestDelayIndex].groups[spawners[_highestDelayIndex].groups.Count - 1].enemiesNEW[0].delay = minStartOtherSpawnerDelay;

        // Outbreak mode folds every spawner's groups into its group 0 and retimes them.
        if (skirmishSettings.gameMode == SkirmishSettings.GameMode.outbreak)
        {
            // These arrays serve both as weights and as delay values: index i is drawn with weight
            // w[i], and the delay is w[i] itself. For {5,5,5,10,10} (total 35) that gives 5 with
            // chance 15/35 and 10 with 20/35. The boss table {5,5,10,15,20} gives 20 with chance
            // 20/55.
            int[] weightsPrimaryOutbreakSpawner = new int[]{
                5, 5, 5, 10, 10
            };
            int[] weightsSecondarySpawners = new int[]{
                5, 5, 5, 10, 10
            };
            int[] weightsSecondarySpawners_TIIIIIME = new int[]{
                5, 5, 10, 15, 20
            };
            for (int i = 0; i < spawners.Count; i++)
            {
                // The insert position is fixed from group 0's size before any move, so moved
                // entries land before group 0's original last entry.
                int _lastIndexDefaultSpawner = spawners[i].groups[0].enemiesNEW.Count - 1;
                //all the groups except the first go from last to 1
                for (int j = spawners[i].groups.Count - 1; j >= 1; j--)
                {
                    Spawner.Group _group = spawners[i].groups[j];
                    int[] selectedWeights = new int[5];
                    // The table depends on the type of the group's first entry, and that entry's
                    // delay becomes the short gap before the moved block.
                    WaveEnemyPool.enemyType _type = spawners[i].groups[j].enemiesNEW[0].type;
                    switch (_type)
                    {
                        case WaveEnemyPool.enemyType.weak:
                        case WaveEnemyPool.enemyType.normal:
                            selectedWeights = weightsPrimaryOutbreakSpawner;
                            break;
                        case WaveEnemyPool.enemyType.special:
                            selectedWeights = weightsSecondarySpawners;
                            break;
                        case WaveEnemyPool.enemyType.boss:
                            selectedWeights = weightsSecondarySpawners_TIIIIIME;
                            break;
                    }
                    int _selectedWeightIndex = ReturnIndexByWeight(selectedWeights);
                    spawners[i].groups[j].enemiesNEW[0].delay = selectedWeights[_selectedWeightIndex];
                    // Inserting a group's entries from last to first at one index keeps their
                    // order, and folding groups from last to first puts the groups in ascending
                    // order. Example: group 0 [a,b,c], group 1 [p,q] and group 2 [x,y] become
                    // [a,b,p,q,x,y,c].
                    for (int k = _group.enemiesNEW.Count - 1; k >= 0; k--)
                    {
                        EnemiesNEW _enemyToMove = _group.enemiesNEW[k];
                        spawners[i].groups[0].enemiesNEW.Insert(_lastIndexDefaultSpawner, _enemyToMove);
                    }
                    // Removing from the end backwards keeps the indices of groups 1 to j-1 valid
                    // for the remaining passes.
                    spawners[i].groups.RemoveAt(j);
                }
            }
            //set the spawner groups to go off sometime after eachother
            int _outbreakSpawnerDelay = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_OutbreakSpawnerDelay");
            // After folding, each spawner has one group. Its first delay is the DB outbreak delay,
            // and every later entry gets a short gap from the table picked by the first entry's
            // type, overwriting the gaps set above.
            for (int i = 0; i < spawners.Count; i++)
            {
                spawners[i].groups[0].enemiesNEW[0].delay = _outbreakSpawnerDelay;
                for (int j = 0; j < spawners[i].groups.Count; j++)
                {
                    for (int m = 1; m < spawners[i].groups[j].enemiesNEW.Count; m++)
                    {
                        int[] selectedWeights = new int[5];
                        WaveEnemyPool.enemyType _type = spawners[i].groups[j].enemiesNEW[0].type;
                        switch (_type)
                        {
                            case WaveEnemyPool.enemyType.weak:
                            case WaveEnemyPool.enemyType.normal:
                                selectedWeights = weightsPrimaryOutbreakSpawner;
                                break;
                            case WaveEnemyPool.enemyType.special:
                                selectedWeights = weightsSecondarySpawners;
                                break;
                            case WaveEnemyPool.enemyType.boss:
                                selectedWeights = weightsSecondarySpawners_TIIIIIME;
                                break;
                        }
                        int _selectedWeightIndex = ReturnIndexByWeight(selectedWeights);
                        spawners[i].groups[j].enemiesNEW[m].delay = selectedWeights[_selectedWeightIndex];
                    }
                }
            }
        }
        // Single yield at the end: all generation happens in the first step, and the coroutine
        // finishes on the following frame.
        yield return null;
    }

    /// <summary>
    /// Returns an index with probability proportional to its weight. It draws 0 to total-1 and
    /// walks the array, subtracting weights until the draw falls below one. For {75,25,0,...},
    /// draws 0 to 74 give 0 and 75 to 99 give 1, and zero weights are never picked while the total
    /// is positive. With a total of 0, Random.Range(0,0) yields 0, nothing matches, and index 0 is
    /// returned.
    /// </summary>
    private int ReturnIndexByWeight(int[] _weights)
    {
        int _listToReturn = 0;
        int _totalWeight = 0;
        for (int i = 0; i < _weights.Length; i++)
        {
            _totalWeight += _weights[i];
        }
        int _selectedWeight = Random.Range(0, _totalWeight);
        for (int i = 0; i < _weights.Length; i++)
        {
            if (_selectedWeight < _weights[i])
            {
                _listToReturn = i;
                break;
            }
            _selectedWeight -= _weights[i];
        }
        return _listToReturn;
    }

    /// <summary>
    /// Variant of GenerateV2 that ReturnProceduralWaves runs. It shares the spending, slicing and
    /// merging stages but gives later spawners larger health caps, uses category caps from the DB,
    /// picks in-group pauses uniformly and chains group openings across spawners. It yields once
    /// per scheduling pass and once at the end.
    /// </summary>
    public IEnumerator GenerateTest()
    {
        float _totalEnemyPoints = 0;
        possibleEnemies = new List<EnemiesNEW>();
        enemiesNEW = new List<EnemiesNEW>();
        spawnersTMP = new List<SpawnerTMP>();
        Random.seed = skirmishSettings.seed;
        for (int i = 0; i < enemyPool.enemies.Count; i++)
        {
            enemiesNEW.Add(new EnemiesNEW(enemyPool.enemies[i].ID, i,
                (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", enemyPool.enemies[i].ID, "_Health"),
                skirmishSettings.weights[i].weight, 0, enemyPool.enemies[i].type));
        }
        // Same stock building as GenerateV2: stock count equals weight, and the budget is total
        // health times weight.
        for (int i = 0; i < enemiesNEW.Count; i++)
        {
            int _weight = enemiesNEW[i].weight;
            int _health = enemiesNEW[i].health;
            int _totalEnemyHealth = _health * _weight;
            if (_weight > 0)
            {
                possibleEnemies.Add(new EnemiesNEW(enemiesNEW[i].ID,
                    enemiesNEW[i].index,
                    enemiesNEW[i].health,
                    enemiesNEW[i].weight,
                    _weight,
                    enemiesNEW[i].type));
            }
            _totalEnemyPoints += _totalEnemyHealth;
        }
        int _lastSpawnerIndex = -1;
        for (int i = 0; i < spawnerCount; i++)
        {
            spawnersTMP.Add(new SpawnerTMP());
        }
        int _countStep = 0;
        int _countSample = 0;
        for (int i = spawnerCount; i > 0; i--)
        {
            _countStep += i;
        }
        _countSample = (int)_totalEnemyPoints / _countStep;
        int _spawnerIndex = spawnerCount - 1;
        while (_totalEnemyPoints > 0)
        {
            _countSample = (int)_totalEnemyPoints / _countStep;
            // The cap grows with spawner index: _countSample is the points divided by the
            // triangular number, times index+1. Three spawners and 600 points give caps of 300,
            // 200 and 100 for spawners 2, 1 and 0, so the last spawner can take the toughest
            // enemies.
            int _maxPoints = _countSample * (_spawnerIndex + 1);
            List<EnemiesNEW> _possibleEnemies = GetPossibleEnemiesNEW(_maxPoints);
            if (_possibleEnemies.Count > 0)
            {
                int _totalWeight = 0;
                int _randomSelector = 0;

                int _selectedWeight = -1;
                for (int i = 0; i < _possibleEnemies.Count; i++)
                {
                    _totalWeight += _possibleEnemies[i].health;
                }
                _randomSelector = Random.Range(0, _totalWeight);
                // Same inclusive health pick as GenerateV2. Because _possibleEnemies is built from
                // the end of possibleEnemies, the last stock types occupy the low end of the
                // selector range.
                for (int i = 0; i < _possibleEnemies.Count; i++)
                {
                    if (_selectedWeight == -1)
                    {
                        if (_randomSelector <= _possibleEnemies[i].health)
                        {
                            _selectedWeight = i;
                        }
                        _randomSelector -= _possibleEnemies[i].health;
                    }
                }
                if (_selectedWeight > -1)
                {
                    EnemiesNEW pEnemy = _possibleEnemies[_selectedWeight];
                    spawnersTMP[_spawnerIndex].enemies.Add(new EnemiesNEW(
                        pEnemy.ID, pEnemy.index, pEnemy.health, pEnemy.weight, 1, pEnemy.type));
                    _totalEnemyPoints -= _possibleEnemies[_selectedWeight].health;
                    for (int i = 0; i < possibleEnemies.Count; i++)
                    {
                        if (pEnemy.ID == possibleEnemies[i].ID)
                        {
                            possibleEnemies[i].count--;
                        }
                    }
                }
            }
            else if (_lastSpawnerIndex == _spawnerIndex)
            {
                // Forced placement of leftovers, reached only when the recorded spawner fails a
                // second time.
                for (int i = 0; i < possibleEnemies.Count; i++)
                {
                    for (int j = 0; j < possibleEnemies[i].count; j++)
                    {
                        EnemiesNEW pEnemy = possibleEnemies[i];
                        spawnersTMP[_spawnerIndex].enemies.Add(new EnemiesNEW(
                            pEnemy.ID, pEnemy.index, pEnemy.health, pEnemy.weight, 1, pEnemy.type));
                        _totalEnemyPoints -= pEnemy.health;
                        possibleEnemies[i].count--;
                    }
                }
            }
            else if (_lastSpawnerIndex == -1)
            {
                _lastSpawnerIndex = _spawnerIndex;
            }
            bool _areAllZero = true;
            for (int i = 0; i < possibleEnemies.Count; i++)
            {
                if (possibleEnemies[i].count > 0)
                {
                    _areAllZero = false;
                }
            }
            if (_areAllZero)
            {
                _totalEnemyPoints = 0;
            }
            if (_spawnerIndex - 1 >= 0)
            {
                _spawnerIndex--;
            }
            else
            {
                _spawnerIndex = spawnerCount - 1;
            }
        }
        float _minGroupSize = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MinGroupSize");
        float _maxGroupSize = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MaxGroupSize");

        int _lastIndex = -1;
        int _size = 0;
        float _groupSize = Random.Range(_minGroupSize, _maxGroupSize);
        spawners = new List<Spawner>();
        // Same slicing into growing groups as GenerateV2, followed by the same reversal and merge.
        for (int i = 0; i < spawnersTMP.Count; i++)
        {
            spawners.Add(new Spawner());
            int _groupCount = -1;
            int _currentCount_tmp = 0;
            _groupSize = Random.Range(_minGroupSize, _maxGroupSize);
            while (_currentCount_tmp < spawnersTMP[i].enemies.Count)
            {
                spawners[i].groups.Add(new Spawner.Group());
                _groupCount++;
                _lastIndex = -1;
                if (_groupSize > spawnersTMP[i].enemies.Count - _currentCount_tmp)
                {
                    _groupSize = spawnersTMP[i].enemies.Count - _currentCount_tmp;
                }
                for (int j = 0; j < _groupSize; j++)
                {
                    if (_currentCount_tmp > spawnersTMP[i].enemies.Count - 1)
                    {
                        break;
                    }
                    spawners[i].groups[_groupCount].enemiesNEW.Add(spawnersTMP[i].enemies[_currentCount_tmp]);
                    _currentCount_tmp++;
                }
                float _groupSizeF = ((float)_groupSize);
                int _groupSizeMin = Mathf.Max(1, (int)(_groupSizeF * 0.5f));
                int _groupSizeMax = (int)(_groupSizeF * 3);
                _groupSize = Random.Range(_groupSizeMin, _groupSizeMax);
            }
        }
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                spawners[i].groups[j].enemiesNEW.Reverse();
            }
        }
        for (int i = 0; i < spawners.Count; i++)
        {
            spawners[i].groups.Reverse();
        }
        for (int i = 0; i < spawners.Count; i++)
        {
            string _tmpSavedID = string.Empty;
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                List<EnemiesNEW> _tempEnemies = new List<EnemiesNEW>();
                _tmpSavedID = string.Empty;
                for (int l = 0; l < spawners[i].groups[j].enemiesNEW.Count; l++)
                {
                    if (spawners[i].groups[j].enemiesNEW[l].ID != _tmpSavedID)
                    {
                        bool _hasCombined = false;
                        for (int k = 0; k < _tempEnemies.Count; k++)
                        {
                            if (_tempEnemies[k].ID == spawners[i].groups[j].enemiesNEW[l].ID)
                            {
                                int _maxCount = 0;
                                if (spawners[i].groups[j].enemiesNEW[l].type == WaveEnemyPool.enemyType.normal || spawners[i].groups[j].enemiesNEW[l].type == WaveEnemyPool.enemyType.weak)
                                    _maxCount = 20;
                                else if (spawners[i].groups[j].enemiesNEW[l].type == WaveEnemyPool.enemyType.special)
                                    _maxCount = 10;
                                else if (spawners[i].groups[j].enemiesNEW[l].type == WaveEnemyPool.enemyType.boss)
                                    _maxCount = 5;
                                if (_tempEnemies[k].count + spawners[i].groups[j].enemiesNEW[l].count < _maxCount)
                                {
                                    _tmpSavedID = _tempEnemies[k].ID;
                                    _tempEnemies[k].count += spawners[i].groups[j].enemiesNEW[l].count;
                                    _hasCombined = true;
                                }
                            }
                        }
                        if (!_hasCombined)
                        {
                            _tmpSavedID = spawners[i].groups[j].enemiesNEW[l].ID;
                            EnemiesNEW _tempEnemy = new EnemiesNEW(
                                spawners[i].groups[j].enemiesNEW[l].ID,
                                spawners[i].groups[j].enemiesNEW[l].index,
                                spawners[i].groups[j].enemiesNEW[l].health,
                                spawners[i].groups[j].enemiesNEW[l].weight,
                                spawners[i].groups[j].enemiesNEW[l].count,
                                spawners[i].groups[j].enemiesNEW[l].type);
                            _tempEnemies.Add(_tempEnemy);
                        }
                    }
                    else
                    {
                        _tempEnemies[_tempEnemies.Count - 1].count += spawners[i].groups[j].enemiesNEW[l].count;
                    }
                }
                spawners[i].groups[j].enemiesNEW = new List<EnemiesNEW>();
                spawners[i].groups[j].enemiesNEW = _tempEnemies;
            }
        }
        int _totalEnemiesCount = 0;
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                for (int k = 0; k < spawners[i].groups[j].enemiesNEW.Count; k++)
                {
                    _totalEnemiesCount += spawners[i].groups[j].enemiesNEW[k].count;
                }
            }
        }
        // Category caps from the DB replace the per-ID dictionaries here: normal and weak share
        // one cap, and special and boss each have their own.
        int _maxGroupCountNormal = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MaxGroupCountNormal");
        int _maxGroupCountSpecial = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MaxGroupCountSpecial");
        int _maxGroupCountBoss = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MaxGroupCountBoss");
        int _minGroupCountNormal = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MinGroupCountNormal");
        int _minGroupCountSpecial = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MinGroupCountSpecial");
        int _minGroupCountBoss = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_MinGroupCountBoss");
        int _normalCountSteps = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_NormalCountStep");
        int _specialCountSteps = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_SpecialCountStep");
        int _bossCountSteps = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_BossCountStep");

        int _currentNormalGroupCount = _minGroupCountNormal;
        int _currentSpecialGoupCount = _minGroupCountSpecial;
        int _currentBossGroupCount = _minGroupCountBoss;
        bool _addNormalCount = false;
        bool _addSpecialCount = false;
        bool _addBossCount = false;
        // Small waves (under 300 enemies) start normal caps at 2 and grow them by 2.
        if (_totalEnemiesCount < 300)
        {
            _normalCountSteps = 2;
            _minGroupCountNormal = 2;
        }
        for (int i = 0; i < spawners.Count; i++)
        {
            // Caps restart at their minimums on each spawner.
            _currentNormalGroupCount = _minGroupCountNormal;
            _currentSpecialGoupCount = _minGroupCountSpecial;
            _currentBossGroupCount = _minGroupCountBoss;
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                //chop the current group into multiple if above max enemies
                for (int k = 0; k < spawners[i].groups[j].enemiesNEW.Count; k++)
                {
                    List<EnemiesNEW> _tempEnemies = new List<EnemiesNEW>();
                    int _maxCount_Normal = 0;
                    // Chooses the cap by category and flags that category as present in the
                    // current group.
                    if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.normal ||
                        spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.weak)
                    {
                        _maxCount_Normal = _currentNormalGroupCount;
                        _addNormalCount = true;
                    }
                    else if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.special)
                    {
                        _maxCount_Normal = _currentSpecialGoupCount;
                        _addSpecialCount = true;
                    }
                    else if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.boss)
                    {
                        _maxCount_Normal = _currentBossGroupCount;
                        _addBossCount = true;
                    }
                    // Same split as GenerateV2. Example: count 20 with cap 6 gives ceil(3.33) = 4
                    // pieces, three new ones of floor(20/4) = 5, and the original keeps 5.
                    if (spawners[i].groups[j].enemiesNEW[k].count > _maxCount_Normal)
                    {
                        int _originalCount = spawners[i].groups[j].enemiesNEW[k].count;
                        int _groupCount = (int)Mathf.Ceil((float)_originalCount / (float)_maxCount_Normal);
                        int _countPerGroup_Flo = (int)Mathf.Floor((float)_originalCount / (float)_groupCount);
                        int _remainingCount = _originalCount;
                        for (int l = 0; l < _groupCount - 1; l++)
                        {
                            EnemiesNEW _newEnemy = new EnemiesNEW(
                                spawners[i].groups[j].enemiesNEW[k].ID,
                                spawners[i].groups[j].enemiesNEW[k].index,
                                spawners[i].groups[j].enemiesNEW[k].health,
                                spawners[i].groups[j].enemiesNEW[k].weight,
                                _countPerGroup_Flo,
                                spawners[i].groups[j].enemiesNEW[k].type);
                            _tempEnemies.Add(_newEnemy);
                        }
                        spawners[i].groups[j].enemiesNEW[k].count = _remainingCount - _countPerGroup_Flo * (_groupCount - 1);
                        for (int l = 0; l < _tempEnemies.Count; l++)
                        {
                            spawners[i].groups[j].enemiesNEW.Insert(k, _tempEnemies[l]);
                        }
                    }
                }
                // Caps grow once per group for each category that appeared in it, not per entry,
                // and are then clamped to the DB minimum and maximum. With min 4, step 3 and max
                // 12, successive groups containing normals get caps 4, 7, 10, 12, 12.
                if (_addNormalCount)
                {
                    _currentNormalGroupCount += _normalCountSteps;
                    _addNormalCount = false;
                }
                if (_addSpecialCount)
                {
                    _currentSpecialGoupCount += _specialCountSteps;
                    _addSpecialCount = false;
                }
                if (_addBossCount)
                {
                    _currentBossGroupCount += _bossCountSteps;
                    _addBossCount = false;
                }
                _currentNormalGroupCount = Mathf.Clamp(_currentNormalGroupCount, _minGroupCountNormal, _maxGroupCountNormal);
                _currentSpecialGoupCount = Mathf.Clamp(_currentSpecialGoupCount, _minGroupCountSpecial, _maxGroupCountSpecial);
                _currentBossGroupCount = Mathf.Clamp(_currentBossGroupCount, _minGroupCountBoss, _maxGroupCountBoss);
            }
        }
        //inbetween timings of each spawner group selected randomly (between specified ranges)
        int[] _inBetweenEnemyDelay = new int[1];
        Debug.Log(_totalEnemiesCount);
        // Pause table for entries inside a group, shorter with one or two spawners. Repeated
        // values are drawn more often because the pick below is uniform.
        if (spawners.Count <= 2)
        {
            _inBetweenEnemyDelay = new int[]{
                0, 5, 5, 10, 10
            };
        }
        else
        {
            _inBetweenEnemyDelay = new int[]{
                0, 0, 5, 5, 10, 10, 15, 20
            };
        }
        // DB opening delay; it is also the floor for every group's first delay after scheduling.
        int _firstSpawnerStart = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_FirstSpawnerDelay");
        int _totalWaveCount = 0;
        int _currentGroupCount = 0;
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                _totalWaveCount++;
            }
        }
        _currentGroupCount = 0;
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                for (int k = 0; k < spawners[i].groups[j].enemiesNEW.Count; k++)
                {
                    int _lengthToUse = 0;
                    // Same shrinking prefix as GenerateV2, but divided by groups+2. With the
                    // 8-value table and 5 groups: j=0 uses 8 values, j=3 uses 8-3=5, j=4 uses 4,
                    // and it never drops below 3.
                    int _multiply = _inBetweenEnemyDelay.Length - (int)Mathf.Ceil(j * (_inBetweenEnemyDelay.Length - 1) / (spawners[i].groups.Count + 2));
                    if (_multiply <= 2)
                    {
                        _multiply = 3;
                    }
                    _lengthToUse = _multiply;
                    // Uniform pick within the prefix.
                    int _selectedDelay = _inBetweenEnemyDelay[Random.Range(0, _lengthToUse)];
                    if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.normal || spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.weak)
                    {
                        // A full 20-count normal or weak entry in group 0 or 1 that is not its
                        // group's first entry skips the first two values, so it never gets the
                        // shortest pauses.
                        if (spawners[i].groups[j].enemiesNEW[k].count == 20
                            && j <= 1 && k > 0) //lower wave inbetween delay if large squad of normal enemies at end of wave
                        {
                            _selectedDelay = _inBetweenEnemyDelay[Random.Range(2, _lengthToUse)];
                        }
                    }
                    spawners[i].groups[j].enemiesNEW[k].delay = _selectedDelay;
                    // Same opening rule as GenerateV2, with the DB opening delay plus 90 for
                    // special or 120 for boss.
                    if (i == spawners.Count - 1 && j == 0 && k == 0)
                    {
                        int _startDelay = _firstSpawnerStart;
                        if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.normal || spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.weak)
                        {
                            spawners[i].groups[j].enemiesNEW[k].delay = _startDelay;
                        }
                        else if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.special)
                        {
                            spawners[i].groups[j].enemiesNEW[k].delay = _startDelay + 90;
                        }
                        else if (spawners[i].groups[j].enemiesNEW[k].type == WaveEnemyPool.enemyType.boss)
                        {
                            spawners[i].groups[j].enemiesNEW[k].delay = _startDelay + 120;
                        }
                    }
                }
                _currentGroupCount++;
            }
        }
        // Scheduling pass: it visits groups across spawners in an interleaved order and sets the
        // next group's first delay from the previous group's duration. _spawnerGroupIndex holds
        // the next unvisited group of each spawner.
        List<int> _spawnerGroupIndex = new List<int>();
        int _totalGroupCount = 0;
        int _totalGroupCountFix = 0;
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                _totalGroupCount++;
            }
            _spawnerGroupIndex.Add(0);
        }
        // Starts on the last spawner, whose group 0 already carries the opening delay.
        int _currentSpawnerIndex = spawners.Count - 1;
        int _currentGroupCount2 = 0;
        // _totalGroupCountFix keeps the starting total as a denominator while _totalGroupCount
        // counts down.
        _totalGroupCountFix = _totalGroupCount;
        float _delayPercentageMaxOriginal = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_DelayPercentageMax");
        float _delayPercentageMinOriginal = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_DelayPercentageMin");
        float _delayPercentageMin = _delayPercentageMinOriginal;
        float _delayPercentageMax = _delayPercentageMaxOriginal;
        // For waves under 300 enemies both percentages are raised by 0.2; the multi-spawner branch
        // below resets them to the DB values before using them.
        if (_totalEnemiesCount < 300)
        {
            _delayPercentageMax += 0.2f;
            _delayPercentageMin += 0.2f;
        }
        while (_totalGroupCount > 0)
        {
            int _groupTotalTime = 0;
            // For a spawner with groups left, sums the delays of its next group. In group 0 every
            // entry counts; in later groups the first entry is skipped, because that delay is the
            // gap this pass assigns.
            if (_spawnerGroupIndex[_currentSpawnerIndex] < spawners[_currentSpawnerIndex].groups.Count)
            {
                for (int i = 0; i < spawners[_currentSpawnerIndex].groups[_spawnerGroupIndex[_currentSpawnerIndex]].enemiesNEW.Count; i++)
                {
                    if (_spawnerGroupIndex[_currentSpawnerIndex] == 0)
                    {
                        _groupTotalTime += spawners[_currentSpawnerIndex].groups[_spawnerGroupIndex[_currentSpawnerIndex]].enemiesNEW[i].delay;
                    }
                    else if (i > 0)
                    {
                        _groupTotalTime += spawners[_currentSpawnerIndex].groups[_spawnerGroupIndex[_currentSpawnerIndex]].enemiesNEW[i].delay;
                    }
                }
                // Marks the group visited; the loop ends when every group has been visited once.
                _spawnerGroupIndex[_currentSpawnerIndex]++;
                _totalGroupCount--;

                float _tempDelay = 0;
                if (spawnerCount > 1)
                {
                    int _totalGroups_Temp = spawners[_currentSpawnerIndex].groups.Count;
                    int _currentGroups_Temp = _totalGroups_Temp - _spawnerGroupIndex[_currentSpawnerIndex];

                    Debug.Log("spawner: " + _currentSpawnerIndex);
                    Debug.Log("B");
                    _delayPercentageMin = _delayPercentageMinOriginal;
                    _delayPercentageMax = _delayPercentageMaxOriginal;

                    float _delayDif = _delayPercentageMax - _delayPercentageMin;
                    // The gap fraction falls linearly from max toward min as passes proceed. With
                    // max 0.8, min 0.4, 10 groups and pass 5, the fraction is 0.8 - 5*0.4/10 =
                    // 0.6, so a group lasting 200 leads to a gap of 120.
                    float _currentDelayPercentage = _delayPercentageMax - (_currentGroupCount2) * (_delayDif) / _totalGroupCountFix;
                    Debug.Log("delay percentage " + _currentDelayPercentage + " total group count: " + _totalGroupCountFix
                        + " current group: " + _currentGroupCount2);
                    _tempDelay = _groupTotalTime * (_currentDelayPercentage);
                }
                else
                {
                    // With one spawner, the next group waits a fifth of the previous group's
                    // duration.
                    _tempDelay = _groupTotalTime * 0.2f;
                }
                // A gap is never shorter than the opening delay.
                if (_tempDelay < _firstSpawnerStart)
                {
                    _tempDelay = _firstSpawnerStart;
                }

                // Picks the next spawner: with 75% chance it steps to the next lower index,
                // wrapping; otherwise it picks a different spawner uniformly.
                if (spawners.Count > 1)
                {
                    float _selectionRandom = Random.Range(0f, ((float)spawners.Count));
                    if (_selectionRandom < spawners.Count * 0.75f)
                    {
                        if (_currentSpawnerIndex - 1 >= 0)
                        {
                            _currentSpawnerIndex--;
                        }
                        else
                        {
                            _currentSpawnerIndex = spawners.Count - 1;
                        }
                    }
                    else
                    {
                        List<int> _selectableSpawnerIndexes = new List<int>();
                        for (int i = 0; i < spawners.Count; i++)
                        {
                            if (i != _currentSpawnerIndex)
                            {
                                _selectableSpawnerIndexes.Add(i);
                            }
                        }
                        int _selectedSpawnerIndex = _selectableSpawnerIndexes[Random.Range(0, _selectableSpawnerIndexes.Count)];
                        _currentSpawnerIndex = _selectedSpawnerIndex;
                    }
                }
                else
                {
                    _currentSpawnerIndex = 0;
                }
                // The gap is written only if the chosen spawner still has a group left; otherwise
                // it is dropped and a later pass simply picks again. (int) truncates the fraction.
                if (_spawnerGroupIndex[_currentSpawnerIndex] < spawners[_currentSpawnerIndex].groups.Count)
                {
                    spawners[_currentSpawnerIndex].groups[_spawnerGroupIndex[_currentSpawnerIndex]].enemiesNEW[0].delay = (int)_tempDelay;
                }
            }
            else
            {
                // The current spawner is exhausted: only a new spawner is picked and no group is
                // consumed.
                if (spawners.Count > 1)
                {
                    float _selectionRandom = Random.Range(0f, ((float)spawners.Count));
                    if (_selectionRandom < spawners.Count * 0.75f)
                    {
                        if (_currentSpawnerIndex - 1 >= 0)
                        {
                            _currentSpawnerIndex--;
                        }
                        else
                        {
                            _currentSpawnerIndex = spawners.Count - 1;
                        }
                    }
                    else
                    {
                        List<int> _selectableSpawnerIndexes = new List<int>();
                        for (int i = 0; i < spawners.Count; i++)
                        {
                            if (i != _currentSpawnerIndex)
                            {
                                _selectableSpawnerIndexes.Add(i);
                            }
                        }
                        int _selectedSpawnerIndex = _selectableSpawnerIndexes[Random.Range(0, _selectableSpawnerIndexes.Count)];
                        _currentSpawnerIndex = _selectedSpawnerIndex;
                    }
                }
                else
                {
                    _currentSpawnerIndex = 0;
                }
            }
            // Counts every pass, including passes on exhausted spawners, so the fraction keeps
            // falling on those passes too.
            _currentGroupCount2++;
            // One yield per pass: run as a coroutine, scheduling spreads over frames, while
            // ReturnProceduralWaves pumps it all within one call.
            yield return null;

        }
        // Floors every group's first delay at the opening delay, including groups that scheduling
        // never reached.
        for (int i = 0; i < spawners.Count; i++)
        {
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                if (spawners[i].groups[j].enemiesNEW[0].delay < _firstSpawnerStart)
                {
                    spawners[i].groups[j].enemiesNEW[0].delay = _firstSpawnerStart;
                }
            }
        }
        // Same folding as GenerateV2, but gaps are picked uniformly from the array values: 5 is
        // twice as likely as 0, 2 or 3, and a 0 means no gap.
        if (skirmishSettings.gameMode == SkirmishSettings.GameMode.outbreak)
        {
            int[] weightsPrimaryOutbreakSpawner = new int[]{
            0, 2, 3, 5, 5
        };
            for (int i = 0; i < spawners.Count; i++)
            {
                int _lastIndexDefaultSpawner = spawners[i].groups[0].enemiesNEW.Count - 1;
                //all the groups except the first go from last to 1
                for (int j = spawners[i].groups.Count - 1; j >= 1; j--)
                {
                    Spawner.Group _group = spawners[i].groups[j];
                    spawners[i].groups[j].enemiesNEW[0].delay =
                        weightsPrimaryOutbreakSpawner[Random.Range(0, weightsPrimaryOutbreakSpawner.Length)];
                    for (int k = _group.enemiesNEW.Count - 1; k >= 0; k--)
                    {
                        EnemiesNEW _enemyToMove = _group.enemiesNEW[k];
                        spawners[i].groups[0].enemiesNEW.Insert(_lastIndexDefaultSpawner, _enemyToMove);
                    }
                    spawners[i].groups.RemoveAt(j);
                }
            }
            //set the spawner groups to go off sometime after eachother
            int _outbreakSpawnerDelay = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_OutbreakSpawnerDelay");
            // Each spawner opens after the DB outbreak delay, and every later entry gets a short
            // gap from the same table.
            for (int i = 0; i < spawners.Count; i++)
            {
                spawners[i].groups[0].enemiesNEW[0].delay = _outbreakSpawnerDelay;
                for (int j = 0; j < spawners[i].groups.Count; j++)
                {
                    for (int m = 1; m < spawners[i].groups[j].enemiesNEW.Count; m++)
                    {
                        spawners[i].groups[j].enemiesNEW[m].delay = weightsPrimaryOutbreakSpawner[Random.Range(0, weightsPrimaryOutbreakSpawner.Length)];
                    }
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Separate generator. For each spawner it builds a random number of groups from a growing
    /// point budget scaled by resources, mass and crew, and stores the picks in Group.enemies with
    /// delays. It then optionally staggers the spawners and applies outbreak timing. It runs
    /// synchronously and writes the spawners list directly.
    /// </summary>
    public void Generate()
    {
        int _totalPoints = 0;
        int _timesToSpawn = 0;
        // Summed delays of the previous spawner, used to push back the next spawner's first group.
        int _LastTotalTime = 0;
        // Campaign levels read resource positions from a JSON map at
        // StreamingAssets/DLC/<dlcName>/Levels/<level>/settings/resfieldmap.map. Other levels take
        // crystal positions from a UGCManager, add them to ResourcesManager as well, and then
        // build resources.
        if(LevelName.Instance.dlcName == "Campaign")
        {
            resourceFields = new ResourcesManager.ResourceFields();
            string jsonFileName = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), "resfieldmap.map");
            if (File.Exists(jsonFileName))
            {
                StreamReader reader = new StreamReader(jsonFileName);
                string contents = reader.ReadToEnd();
                reader.Close();
                resourceFields = JsonConvert.DeserializeObject<ResourcesManager.ResourceFields>(contents);
            }
        }
        else
        {
            // FindObjectOfType returns null when no UGCManager exists; then no fields are added,
            // and resources are still built.
            UGCManager _tmp = FindObjectOfType<UGCManager>();
            if(_tmp != null)
            {
                Debug.Log(_tmp.data.crystalData.crystals.Count);
            }
            else
            {
                Debug.Log("no ugc");
            }
            resourceFields = new ResourcesManager.ResourceFields();
            resourceFields.fields = new List<Vector3>();
            if (_tmp != null)
            {
                for (int i = 0; i < _tmp.data.crystalData.crystals.Count; i++)
                {
                    resourceFields.fields.Add(_tmp.data.crystalData.crystals[i]);
                    ResourcesManager.Instance.resourceFields.fields.Add(_tmp.data.crystalData.crystals[i]);
                }
            }
            ResourcesManager.Instance.BuildResources();
        }
        startPoints = 8;
        pointsMultiplication = 1;
        pointsSteps = 2;
        Random.seed = skirmishSettings.seed;
        // Splits the base budget with integer division before rounding: 8 / 3 is 2, and nine or
        // more spawners give 0, which is raised to 1.
        startPoints = Mathf.RoundToInt(startPoints / spawnerCount);
        if (startPoints < 1)
            startPoints = 1;
        // Spawners are added one at a time, so spawners[spawners.Count - 1] below is spawner i,
        // the one being built.
        spawners = new List<Spawner>();
        for (int i = 0; i < spawnerCount; i++)
        {
            spawners.Add(new Spawner());
            _totalPoints = 0;
            pointsMultiplication = 1; // points increas for the spawned enemies in this spawner
            groupCountMin = skirmishSettings.minGroupCount; // lower limit for spawning vevry wave
            groupCountMax = skirmishSettings.maxGroupCount; // higher limit for spawning vevry wave
            int _tmpPointsCount = 0; // each time to spawn the eneimes, control the enemiy grows in this wave.
            int _totalWaves = Random.Range(groupCountMin, groupCountMax); // this spawner will spawn _totalWaves of times, which is random from the min and max group, it would exlude the last one
            int _lastTotalTime = 0; // control the time of last wave duration
            for (int j = 0; j < _totalWaves; j++)
            {
                _tmpPointsCount++;
                // From the third wave on, every third wave raises the multiplier and startPoints
                // by one. startPoints is not reset between spawners, so later spawners start with
                // larger budgets.
                if (_tmpPointsCount > pointsSteps)
                {
                    pointsMultiplication++;
                    startPoints++;  // each time this spawer generate enemies, it will increases this
                    _tmpPointsCount = 0;
                }
                // _totalPoints carries whatever the previous wave's drain left, which is 0 unless
                // a mass pick overshot. Example with two spawners: startPoints 4 gives 4 for the
                // first two waves and 5*2 = 10 on the third.
                _totalPoints += startPoints * pointsMultiplication;

                int _pointsInterim1 = _totalPoints;

                int _pointsDistributionC = 0;

                //spawner should send a certain number of timies based on the number of resource fields
                if (resourceFields.fields != null)
                {
                    if (resourceFields.fields.Count > 1)
                    {
                        _pointsDistributionC = (_totalPoints * resourceFields.fields.Count) / 4;
                    }
                    else
                    {
                        _pointsDistributionC = 0;
                    }
                }
                else
                {
                    _pointsDistributionC = _totalPoints / 4;
                }
                // Mass and crew terms; the three terms are averaged and capped at 120% of the wave
                // budget. Example: budget 10, 4 fields, mass 3000 and crew 4 give C=10, M=10 and
                // P=4, an average of 8, which is under the cap of 12.
                int _pointsDistributionM = (skirmishSettings.mass * _totalPoints) / 3000;
                int _pointsDistributionP = (skirmishSettings.crew * _totalPoints) / 10;
                int _pointsCombDistribution = (_pointsDistributionC + _pointsDistributionM + _pointsDistributionP) / 3;
                if (_pointsCombDistribution > _totalPoints + (_totalPoints * 0.2f))
                {
                    _pointsCombDistribution = _totalPoints + (int)(_totalPoints * 0.2f);
                }
                _totalPoints = _pointsCombDistribution;
                // An empty group is added first and removed again if no enemy is picked.
                spawners[spawners.Count - 1].groups.Add(new Spawner.Group());
                List<Enemies> _tempEnemies = new List<Enemies>();
                // Drains the budget one enemy at a time, choosing by pool weight among the enemies
                // offered for the current budget.
                while (_totalPoints > 0)
                {
                    List<WaveEnemyPool.Enemy> possibleEnemies = GetPossibleEnemies(_totalPoints);

                    
                    if (possibleEnemies.Count > 0)
                    {
                        int _totalWeight = 0;
                        int _randomSelector = 0;

                        int _selectedWeightEnemyIndex = -1;
                        for (int k = 0; k < possibleEnemies.Count; k++)
                        {
                            _totalWeight += possibleEnemies[k].weight;
                        }
                        // Weighted pick with strict <, so zero-weight enemies are never chosen. If
                        // every weight is 0 nothing is chosen, and the wave stops.
                        _randomSelector = Random.Range(0, _totalWeight);
                        for (int k = 0; k < possibleEnemies.Count; k++)
                        {
                            if (_selectedWeightEnemyIndex == -1)
                            {
                                if (_randomSelector < possibleEnemies[k].weight)
                                {
                                    _selectedWeightEnemyIndex = k;
                                }
                                _randomSelector -= possibleEnemies[k].weight;
                            }
                        }
                        
                        if (_selectedWeightEnemyIndex > -1)
                        {
                            WaveEnemyPool.Enemy _enemySelected = possibleEnemies[_selectedWeightEnemyIndex];
                            _tempEnemies.Add(new Enemies(_enemySelected.index));
                            // Charges the DB points. A mass-mode pick may cost more than is left
                            // and drive the budget negative, which also ends the loop.
                            _totalPoints -= possibleEnemies[_selectedWeightEnemyIndex].points;
                        }
                        else
                        {
                            // With no chosen enemy, the spawner's running time gains 20 and the
                            // wave ends.
                            _lastTotalTime += 20;
                            _totalPoints = 0;
                        }
                    }
                    else
                    {
                        _totalPoints = 0;
                    }
                }
                if (_tempEnemies.Count > 0)
                {
                    int _lastTotalTimeCopy = 0;
                    // Previous group's first delay, later used as the upper bound of a random
                    // extra pause.
                    if (spawners[i].groups.Count > 1)
                    {
                        _lastTotalTimeCopy += spawners[i].groups[spawners[i].groups.Count - 2].enemies[0].delay;
                    }
                    
                    // Compresses single picks into one entry per pool position, in pool order; a
                    // pick counts toward position l when its stored index equals l.
                    List<Enemies> _tempEnemiesCompressed = new List<Enemies>();
                    for (int l = 0; l < enemyPool.enemies.Count; l++)
                    {
                        int _tempCount = 0;
                        int _originalIndex = l;
                        for (int k = 0; k < _tempEnemies.Count; k++)
                        {
                            if (_tempEnemies[k].enemyIndex == l)
                            {
                                _tempCount++;
                            }
                        }
                        if (_tempCount > 0)
                        {
                            _tempEnemiesCompressed.Add(new Enemies(_originalIndex, _tempCount));
                        }
                    }
                    for (int k = 0; k < _tempEnemiesCompressed.Count; k++)
                    {
                        int _delay = 0;
                        // Integer two-thirds of the wave count: 10 waves give 3*2 = 6. That wave's
                        // first entry gets an extra pause of 10*m to 20*m-1, where m =
                        // min(spawnerCount, 3).
                        int _halfWaveCount = _totalWaves / 3 * 2;
                        int _extraDelay = 0;
                        // Only a group's first entry gets a group-level delay; later entries draw
                        // from the shrinking window below.
                        if (k == 0 && spawners[spawners.Count - 1].groups.Count > 1)
                        {
                            if (j == _halfWaveCount)
                            {
                                int _spDelayMult = spawnerCount;
                                if(spawnerCount > 3)
                                {
                                    _spDelayMult = 3;
                                }
                                _extraDelay = Random.Range(_spDelayMult * 10, _spDelayMult * 20);
                            }
                            _delay = Random.Range(0, 30) + Random.Range(0, _lastTotalTimeCopy) + _extraDelay;
                        }
                        else if (k == 0 && spawners[spawners.Count - 1].groups.Count == 1)
                        {
                            // The first group of a spawner waits 30 to 59 times (i+1), plus
                            // earlier time. Spawners 0 and 1 add their own running time, and later
                            // spawners add 30% of the previous spawner's summed delays.
                            if(i > 1)
                            {
                                _delay = Random.Range(30, 60) * (i + 1) + (int)(_LastTotalTime * 0.3f);
                            }
                            else
                            {
                                _delay = Random.Range(30, 60) * (i + 1) + (_lastTotalTimeCopy + _lastTotalTime);
                            }
                            Debug.Log("very first spawner group spawn delay: " + _delay + " time of last group: " + _lastTotalTimeCopy + " spawn delay: " + _lastTotalTime);
                        }
                        else
                        {
                            // The window for later entries shrinks linearly, in integer
                            // arithmetic, from about maxTimeBetweenWaves at wave 1 to 1 at the
                            // last wave. Example: max 31 with 11 waves gives 31 at wave 1, 16 at
                            // wave 6 and 4 at wave 10, and the delay is 0 up to one below that.
                            int _maxDelay = skirmishSettings.maxTimeBetweenWaves;
                            int _tempTime = ((j - 1) * (1 - _maxDelay) / Mathf.Max(1, _totalWaves - 1)) + _maxDelay;
                            _delay = Random.Range(0, _tempTime);
                        }
                        // Appends to the newest group of the spawner being built.
                        spawners[spawners.Count - 1].groups[spawners[spawners.Count - 1].groups.Count - 1].enemies.Add(
                            new Spawner.Group.Enemy(
                                _tempEnemiesCompressed[k].enemyIndex,
                                _tempEnemiesCompressed[k].spawnCount,
                                _delay));
                    }
                }
                else
                {
                    // Drops the empty group added for this wave.
                    spawners[spawners.Count - 1].groups.RemoveAt(spawners[spawners.Count - 1].groups.Count - 1);
                }
            }

            // Staggering runs only after the last spawner is built, with a 50% chance, when there
            // are 3 or 4 spawners, or more than 4 with at least as many hubs.
            if ((spawners.Count > 2 && spawners.Count <= 4) ||
                (spawners.Count > 4 && (skirmishSettings.hubCount) >= spawners.Count))
            {
                float _staggering = Random.Range(0f, 1f);
                if (spawnerCount > 2 && i == spawnerCount - 1 && _staggering < 0.5f)
                {
                    // Finds the spawner with the largest sum of delays over all its groups except
                    // the last. Every other spawner's last-group first delay becomes the gap to
                    // that maximum minus its current value. Example: max 300, own 200 and current
                    // delay 40 give 100 - 40 = 60.
                    int _maxTotalTime = 0;
                    int _maxTotalTimeIndex = 0;
                    for (int j = 0; j < spawners.Count; j++)
                    {
                        int _tmpTotalTime = 0;
                        for (int k = 0; k < spawners[j].groups.Count - 1; k++)
                        {
                            for (int l = 0; l < spawners[j].groups[k].enemies.Count; l++)
                            {
                                _tmpTotalTime += spawners[j].groups[k].enemies[l].delay;
                            }
                        }
                        if (_tmpTotalTime > _maxTotalTime)
                        {
                            _maxTotalTime = _tmpTotalTime;
                            _maxTotalTimeIndex = j;
                        }
                    }
                    for (int j = 0; j < spawners.Count; j++)
                    {
                        if (j != _maxTotalTimeIndex)
                        {
                            int _tmpTotalTime = 0;
                            for (int k = 0; k < spawners[j].groups.Count - 1; k++)
                            {
                                for (int l = 0; l < spawners[j].groups[k].enemies.Count; l++)
                                {
                                    _tmpTotalTime += spawners[j].groups[k].enemies[l].delay;
                                }
                            }
                            if (spawners[j].groups.Count > 0)
                            {
                                int _diff = _maxTotalTime - _tmpTotalTime;
                                int _delay = spawners[j].groups[spawners[j].groups.Count - 1].enemies[0].delay;
                                spawners[j].groups[spawners[j].groups.Count - 1].enemies[0].delay = _diff - _delay;
                            }
                        }
                    }
                }
            }

            // Outbreak collapses this spawner's pauses into one long opening: all delays are
            // summed, each is replaced with 1 to 5, and the first group's first delay becomes the
            // sum plus a resource bonus.
            if (skirmishSettings.gameMode == SkirmishSettings.GameMode.outbreak)
            {
                int _amountResources = resourceFields.fields != null ? resourceFields.fields.Count / 3 : 0;
                int _amountMass = skirmishSettings.mass / 2500;
                int _amountCrew = skirmishSettings.crew / 5;
                int _amountHubs = skirmishSettings.hubCount / 3;
                // More than 4 resource units shorten the opening by 10 per unit, and 4 or fewer
                // lengthen it by 10 per unit; the change is limited to half the summed time.
                // Example: 6 units with a sum of 100 give -60, limited to -50, so the opening is
                // 50.
                int _totalResources = _amountResources + _amountMass + _amountCrew + _amountHubs;

                float _bMtimeBonus = 0;

                if (_totalResources > 4)
                {
                    _bMtimeBonus = -(_totalResources * 10);
                }
                else
                {
                    _bMtimeBonus = (_totalResources * 10);
                }

                int _defaultTotalTime = 0;
                for (int j = 0; j < spawners[spawners.Count - 1].groups.Count; j++)
                {
                    for (int k = 0; k < spawners[spawners.Count - 1].groups[j].enemies.Count; k++)
                    {
                        _defaultTotalTime += spawners[spawners.Count - 1].groups[j].enemies[k].delay;
                        spawners[spawners.Count - 1].groups[j].enemies[k].delay = Random.Range(1, 6);
                    }
                }
                if (_bMtimeBonus > 0)
                {
                    if (_bMtimeBonus > (_defaultTotalTime * 0.5f))
                    {
                        _bMtimeBonus = (_defaultTotalTime * 0.5f);
                    }
                }
                else
                {
                    if ((-_bMtimeBonus) > (_defaultTotalTime * 0.5f))
                    {
                        _bMtimeBonus = -(_defaultTotalTime * 0.5f);
                    }
                }
                Debug.Log("outbreak total time: " + _defaultTotalTime + " bonus/malus time: " + _bMtimeBonus);
                if (spawners[spawners.Count - 1].groups.Count > 0)
                {
                    // Skipped when the spawner has no groups.
                    spawners[spawners.Count - 1].groups[0].enemies[0].delay = _defaultTotalTime + ((int)_bMtimeBonus);
                }
            }

            // The lock depends only on the state at the end of each spawner; mass mode that
            // already ended within the same spawner does not lock.
            if (spawnMasses)
            {
                spawnMassesLocked = true;
                spawnMasses = false;
            }
            //wave time for last spawner
            int _waveTotalTimeIndex = 0;
            // This spawner's summed delays feed the next spawner's opening delay.
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                for (int k = 0; k < spawners[i].groups[j].enemies.Count; k++)
                {
                    _waveTotalTimeIndex += spawners[i].groups[j].enemies[k].delay;
                }
            }
            _LastTotalTime = _waveTotalTimeIndex;
            Debug.Log("SPAWNER: " + i + " TOTAL TIME: " + _waveTotalTimeIndex);
        }
    }
    /// <summary>
    /// Returns the enemies Generate may pick for a budget and manages mass mode. A budget of 30 or
    /// more ends mass mode. When mass mode is off, a 50% roll with a budget of 11 to 29, more than
    /// one spawner and no lock turns it on. Otherwise every pool enemy whose DB procedural points
    /// fit the budget is offered with its settings weight. While mass mode is on, only one random
    /// entry of the first two pool slots is offered, whatever it costs.
    /// </summary>
    private List<WaveEnemyPool.Enemy> GetPossibleEnemies(int points)
    {
        List<WaveEnemyPool.Enemy> _enemies = new List<WaveEnemyPool.Enemy>();
        if (points >= 30)
        {
            spawnMasses = false;
        }
        if (spawnMasses == false)
        {
            float _spawnMassesConChance = Random.Range(0f, 1f);
            if (_spawnMassesConChance < 0.5f && points > 10 && points < 30 && spawnerCount > 1 && !spawnMassesLocked)
            {
                spawnMasses = true;
            }
            else
            {
                for (int i = 0; i < enemyPool.enemies.Count; i++)
                {
                    // Cost is read from the DB on every call, not from the pool.
                    int _tmpPoints = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", enemyPool.enemies[i].ID, "_ProceduralPoints");
                    if (_tmpPoints <= points)
                    {
                        WaveEnemyPool.Enemy _enemy = new WaveEnemyPool.Enemy();
                        _enemy.go = enemyPool.enemies[i].go;
                        _enemy.image = enemyPool.enemies[i].image;
                        _enemy.index = enemyPool.enemies[i].index;
                        _enemy.name = enemyPool.enemies[i].name;
                        _enemy.points = _tmpPoints;
                        _enemy.type = enemyPool.enemies[i].type;
                        _enemy.weight = skirmishSettings.weights[i].weight;
                        _enemies.Add(_enemy);
                    }
                }
            }
        }
        if (spawnMasses)
        {
            // Random.Range(0, 2) gives 0 or 1, so the pool must hold at least two entries.
            int _selectedEnemy = Random.Range(0, 2);
            int _tmpPoints = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", enemyPool.enemies[_selectedEnemy].ID, "_ProceduralPoints");
            WaveEnemyPool.Enemy _enemy = new WaveEnemyPool.Enemy();
            _enemy.go = enemyPool.enemies[_selectedEnemy].go;
            _enemy.image = enemyPool.enemies[_selectedEnemy].image;
            _enemy.index = enemyPool.enemies[_selectedEnemy].index;
            _enemy.name = enemyPool.enemies[_selectedEnemy].name;
            _enemy.points = _tmpPoints;
            _enemy.type = enemyPool.enemies[_selectedEnemy].type;
            _enemy.weight = skirmishSettings.weights[_selectedEnemy].weight;
            _enemies.Add(_enemy);
        }
        return _enemies;
    }
    /// <summary>
    /// Copies the stock entries that fit the health cap and still have count left, scanning from
    /// the end, so the result is in reverse stock order. Because these are copies, the caller must
    /// update possibleEnemies itself, which it does by ID.
    /// </summary>
    private List<EnemiesNEW> GetPossibleEnemiesNEW(int _points)
    {
        List<EnemiesNEW> _enemies = new List<EnemiesNEW>();
        for (int i = possibleEnemies.Count - 1; i >= 0; i--)
        {
            if (_points >= possibleEnemies[i].health && possibleEnemies[i].count > 0)
            {
                _enemies.Add(new EnemiesNEW(
                        possibleEnemies[i].ID,
                        possibleEnemies[i].index,
                        possibleEnemies[i].health,
                        possibleEnemies[i].weight,
                        possibleEnemies[i].count,
                        possibleEnemies[i].type));
            }
        }
        return _enemies;
    }
    /// <summary>
    /// Reseeds and shuffles the spawners in place, then copies every enemiesNEW entry into Wave
    /// slots with count, delay, pool index and usePath set. Defense mode sets the indicator lead to
    /// 50, and outbreak uses the largest first delay of any spawner's group 0; other modes leave
    /// the value as the new Wave holds it.
    /// </summary>
    public void Convert()
    {
        // start to convert spawner to wave spawner
        waves = new Wave();
        Random.seed = skirmishSettings.seed;
        for (int i = 0; i < spawners.Count; i++)
        {
            Spawner _tmpSpawner = spawners[i];
            // Integer Random.Range excludes the upper bound, so j covers i to Count-1: a
            // Fisher–Yates shuffle.
            int j = Random.Range(i, spawners.Count);
            spawners[i] = spawners[j];
            spawners[j] = _tmpSpawner;
        }
        for (int i = 0; i < spawners.Count; i++)
        {
            waves.spawners.Add(new Wave.Spawner());
            for (int j = 0; j < spawners[i].groups.Count; j++)
            {
                waves.spawners[waves.spawners.Count - 1].groups.Add(new Wave.Group());
                for (int l = 0; l < spawners[i].groups[j].enemiesNEW.Count; l++)
                {
                    // waves.spawners[i] is the entry just added, because exactly one Wave spawner
                    // is added per outer pass.
                    waves.spawners[i].groups[j].enemySlots.Add(new Wave.EnemySlot());
                    waves.spawners[i].groups[j].enemySlots[l].spawnCount = spawners[i].groups[j].enemiesNEW[l].count;
                    waves.spawners[i].groups[j].enemySlots[l].timeDelay = spawners[i].groups[j].enemiesNEW[l].delay;
                    waves.spawners[i].groups[j].enemySlots[l].usePath = true;
                    waves.spawners[i].groups[j].enemySlots[l].selectedEnemy = spawners[i].groups[j].enemiesNEW[l].index;
                }
            }
        }

        if (skirmishSettings.gameMode == SkirmishSettings.GameMode.defense)
        {
            waves.timeBeforeRealSpawnShowIndicator = minStartOtherSpawnerDelay;
        }
        else if (skirmishSettings.gameMode == SkirmishSettings.GameMode.outbreak)
        {
            // Largest opening delay among spawners whose group 0 has an entry, or 0 when none
            // does.
            int _tempTimeOutbreak = 0;
            for (int i = 0; i < spawners.Count; i++)
            {
                if (spawners[i].groups.Count > 0 &&
                    spawners[i].groups[0].enemiesNEW.Count > 0 &&
                    spawners[i].groups[0].enemiesNEW[0].delay > _tempTimeOutbreak)
                {
                    _tempTimeOutbreak = spawners[i].groups[0].enemiesNEW[0].delay;
                }
            }
            waves.timeBeforeRealSpawnShowIndicator = _tempTimeOutbreak;
        }
    }
    /// <summary>
    /// Synchronous entry point: it runs GenerateTest to completion by pumping MoveNext, including
    /// its per-pass yields, within one call, and then converts.
    /// </summary>
    public Wave ReturnProceduralWaves(int _spawnerCount)
    {
        spawnerCount = _spawnerCount;
        IEnumerator _generation = GenerateTest();
        while (_generation.MoveNext()) { }
        Convert();
        return waves;
    }
    /// <summary>
    /// Coroutine entry point: it waits for GenerateV2 to finish, converts, then hands the waves to
    /// WaveManager's singleton and starts its setup.
    /// </summary>
    public IEnumerator ReturnProceduralWavesIE(int _spawnerCount)
    {
        spawnerCount = _spawnerCount;
        yield return StartCoroutine(GenerateV2());
        Convert();
        WaveManager.Instance.waves = waves;
        WaveManager.Instance.SetupWave();
    }

    /// <summary>
    /// Reads Skirmish/Last Game.json under persistentDataPath. Without that file, skirmishSettings
    /// keeps its current value; a read or parse error is not caught here and propagates to Awake.
    /// </summary>
    private void LoadSettings()
    {
        string jsonSettingFile = Path.Combine(Path.Combine(Application.persistentDataPath, "Skirmish"), "Last Game.json");
        if (File.Exists(jsonSettingFile))
        {
            StreamReader reader = new StreamReader(jsonSettingFile);
            string contents = reader.ReadToEnd();
            reader.Close();
            skirmishSettings = JsonConvert.DeserializeObject<SkirmishSettings>(contents);
            Debug.Log("loading skirmish settings");
        }
    }
}
