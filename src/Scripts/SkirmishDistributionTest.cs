/*
 * Builds a randomized enemy spawn plan when the on-screen Test button is pressed, running as a
 * coroutine that yields frames inside its loops. Generate turns each configured type into a stock
 * of weight copies costing health points each and deals them one at a time across spawners, whose
 * budgets grow with spawner index. It then cuts each spawner's list into random-size groups,
 * reverses them, and compresses them into entries with counts. Last, it assigns delays and chains
 * groups across spawners so each waits on the one before, leaving the plan in finalSpawners.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SkirmishDistributionTest : MonoBehaviour
{
    /// <summary>
    /// One entry used at every stage. As input, health is the point cost of one copy and weight is
    /// how many copies exist. In the stock, count is copies left; in the final plan, count is how
    /// many spawn from this entry. index is the position in the configured list and is what
    /// compression compares.
    /// </summary>
    [System.Serializable]
    public class Enemies
    {
        public string ID;
        public int index;
        public int health;
        public int weight;
        public int count;
        public int delay;

        public Enemies(string _id, int _index, int _health, int _weight, int _count)
        {
            ID = _id;
            index = _index;
            health = _health;
            weight = _weight;
            count = _count;
        }
    }

    /// <summary>
    /// Generate divides by the sum 1+2+...+spawnerCount, so this must be at least 1; with 0 that
    /// divisor is 0 and the integer division throws.
    /// </summary>
    public int spawnerCount;
    public int maxEnemyCount;

    public bool generateOutbreak;

    /// <summary>
    /// Entries with weight of zero or less get no stock but still add health times weight to the
    /// point total.
    /// </summary>
    public List<Enemies> enemies = new List<Enemies>();

    /// <summary>
    /// Rebuilt each run; its counts fall as copies are dealt, and dealing stops when all reach
    /// zero.
    /// </summary>
    public List<Enemies> possibleEnemies = new List<Enemies>();

    public List<AnimationCurve> pointSpawnerDistributionCurves = new List<AnimationCurve>();

    [System.Serializable]
    public class SpawnerWave
    {
        public int id;
        public int spawnerPoints;
        public List<Enemies> enemies = new List<Enemies>();

        public SpawnerWave(int _id)
        {
            id = _id;
            enemies = new List<Enemies>();
        }

        public SpawnerWave()
        {

        }
    }

    public List<SpawnerWave> spawners = new List<SpawnerWave>();

    [System.Serializable]
    public class FinalSpawners
    {
        public List<SpawnerWave> groups = new List<SpawnerWave>();

        public FinalSpawners()
        {
            groups = new List<SpawnerWave>();
        }
    }

    public List<FinalSpawners> finalSpawners = new List<FinalSpawners>();

    private void OnGUI()
    {
        if (GUILayout.Button("Test"))
        {
            StartCoroutine(Generate());
        }
    }

    IEnumerator Generate()
    {
        float _totalEnemyPoints = 0;

        possibleEnemies = new List<Enemies>();
        spawners = new List<SpawnerWave>();

        // The point total is the sum of health times weight, and each dealt copy subtracts its
        // health from it.
        for (int i = 0; i < enemies.Count; i++)
        {
            int _count = enemies[i].weight;
            int _health = enemies[i].health;
            int _total = _health * _count;

            if (_count > 0)
            {
                possibleEnemies.Add(new Enemies(enemies[i].ID, i, enemies[i].health, enemies[i].weight, _count));
            }

            _totalEnemyPoints += _total;
            Debug.Log($"enemy count: {_count} weight: {enemies[i].weight}");
        }
        Debug.Log($"{_totalEnemyPoints} {_totalEnemyPoints / spawnerCount}");

        // Records the first spawner that found nothing affordable; when the rotation returns to it
        // and still nothing fits, leftover stock is pushed into it.
        int _lastSpawnerIndex = -1;
        

        for (int i = 0; i < spawnerCount; i++)
        {
            spawners.Add(new SpawnerWave());
        }

        int _countStep = 0;
        int _countSample = 0;
        // _countStep is the triangular number of spawnerCount, e.g. 4 spawners give 10 shares.
        for (int i = spawnerCount; i > 0; i--)
        {
            _countStep += i;
        }
        _countSample = (int)_totalEnemyPoints / _countStep;

        // Dealing starts at the last spawner and walks down, wrapping after index 0, one copy per
        // visit.
        int _spawnerIndex = spawnerCount - 1;

        while (_totalEnemyPoints > 0)
        {
            // Each visit recomputes a share from the points still left, and spawner k may spend
            // k+1 shares. With 1000 points and 4 spawners a share is 100, so spawner 3 gets 400
            // and spawner 0 gets 100. Budgets shrink as points run out.
            _countSample = (int)_totalEnemyPoints / _countStep;
            int _spawnerPoints = _countSample * (_spawnerIndex + 1);
            Debug.Log($"spawn index: {_spawnerIndex}spawner points: {_spawnerPoints}  total points: {_totalEnemyPoints}");
            // These are copies, so stock changes must go back to possibleEnemies by ID.
            List<Enemies> _enemies = GetPossibleEnemies(_spawnerPoints);

            if (_enemies.Count > 0)
            {
                int _maxEnemyCount = 0;
                int _point = 0;
                int _selectedIndex = -1;

                //get max enemy count
                for (int i = 0; i < _enemies.Count; i++)
                {
                    // Summing health makes costlier types more likely to be picked.
                    _maxEnemyCount += _enemies[i].health;
                }

                // The int upper bound is exclusive, so _point is 0 to sum-1. The walk subtracts
                // each health and takes the first candidate whose health is at least what remains.
                // With healths 10 and 30, _point 25 skips the first, leaving 15, and picks the
                // second.
                _point = Random.Range(0, _maxEnemyCount);

                for (int i = 0; i < _enemies.Count; i++)
                {
                    if (_selectedIndex == -1)
                    {
                        if (_point <= _enemies[i].health)
                        {
                            _selectedIndex = i;
                        }

                        _point -= _enemies[i].health;
                    }
                }

                if (_selectedIndex > -1)
                {
                    var _enemy = _enemies[_selectedIndex];
                    // Each dealt copy is a new entry with count 1; compression later merges them.
                    spawners[_spawnerIndex].enemies.Add(new Enemies(_enemy.ID,_enemy.index, _enemy.health, _enemy.weight, 1));
                    _totalEnemyPoints -= _enemies[_selectedIndex].health;
                    for (int i = 0; i < possibleEnemies.Count; i++)
                    {
                        if (_enemy.ID == possibleEnemies[i].ID)
                        {
                            possibleEnemies[i].count--;
                        }
                    }
                }
            }
            else
            {
                // Nothing affordable. At the remembered spawner, stock is moved in directly, each
                // moved copy costing its health in points. Otherwise the first spawner to reach
                // this case becomes the remembered one.
                if (_lastSpawnerIndex == _spawnerIndex)
                {
                    for (int i = 0; i < possibleEnemies.Count; i++)
                    {
                        for (int j = 0; j < possibleEnemies[i].count; j++)
                        {
                            var enemy = possibleEnemies[i];
                            spawners[_spawnerIndex].enemies.Add(new Enemies(enemy.ID, enemy.index,enemy.health, enemy.weight, 1));
                            _totalEnemyPoints -= enemy.health;
                            possibleEnemies[i].count--;
                        }
                    }
                }
                else
                {
                    if (_lastSpawnerIndex == -1)
                    {
                        _lastSpawnerIndex = _spawnerIndex;
                    }
                }
            }

            // Once every stock count is zero, zeroing the total ends dealing even if points
            // remain.
            bool _endLoop = true;
            for (int i = 0; i < possibleEnemies.Count; i++)
            {
                if (possibleEnemies[i].count > 0)
                {
                    _endLoop = false;
                }
            }

            if (_endLoop)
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


            yield return null;
        }

        // Groups are cut from each spawner's dealt list in order; the first size is 20 to 49.
        int _minGroupSize = 20;
        int _maxGroupSize = 50;
        int _lastIndex = -1;
        int _size = 0;
        int _groupSize = Random.Range(_minGroupSize, _maxGroupSize);

        finalSpawners = new List<FinalSpawners>();
        for (int i = 0; i < spawners.Count; i++)
        {
            finalSpawners.Add(new FinalSpawners());

            int _groupCount = -1;
            _groupSize = Random.Range(_minGroupSize, _maxGroupSize);

            int _totalIndex = 0;
            while (_totalIndex < spawners[i].enemies.Count)
            {
                finalSpawners[i].groups.Add(new SpawnerWave());
                Debug.Log("add group");

                _groupCount++;
                _lastIndex = -1;

                if (_groupSize > spawners[i].enemies.Count - _totalIndex)
                {
                    Debug.Log($"group size greater: {spawners[i].enemies.Count - _totalIndex}");
                    _groupSize = spawners[i].enemies.Count - _totalIndex;
                }

                _size = -1;
                for (int j = 0; j < _groupSize; j++)
                {
                    if (_totalIndex > spawners[i].enemies.Count - 1)
                    {
                        break;
                    }

                    finalSpawners[i].groups[_groupCount].enemies.Add(spawners[i].enemies[_totalIndex]);

                    _totalIndex++;
                }

                // The next size is at least 1 and runs from half of this one to under three times
                // it, so after 30 it is 15 to 89, clamped again if it overruns.
                int _lastGroupSize = _groupSize;
                int _min = Mathf.Max(1, (int)(_lastGroupSize * 0.5f));
                int _max = _lastGroupSize * 3;
                _groupSize = Random.Range(_min, _max);

                yield return null;
            }
        }

        int _tmpTotalCount = 0;
        for (int i = 0; i < finalSpawners.Count; i++)
        {
            for (int j = 0; j < finalSpawners[i].groups.Count; j++)
            {
                _tmpTotalCount += finalSpawners[i].groups[j].enemies.Count;
            }
        }

        Debug.Log($"total count: {_tmpTotalCount}");

        // Reversing each group and then the group order puts the copies dealt last, at the
        // smallest budgets, first in each spawner.
        for (int i = 0; i < finalSpawners.Count; i++)
        {
            for (int j = 0; j < finalSpawners[i].groups.Count; j++)
            {
                finalSpawners[i].groups[j].enemies.Reverse();
            }
        }

        for (int i = 0; i < finalSpawners.Count; i++)
        {
            finalSpawners[i].groups.Reverse();
        }

        // Consecutive copies of one index stack onto the last entry, up to a cap of 3 in the first
        // group and tripled for each later group (9, 27, ...).
        List<FinalSpawners> _cleanUpSpawners = new List<FinalSpawners>();

        for (int i = 0; i < finalSpawners.Count; i++)
        {
            _cleanUpSpawners.Add(new FinalSpawners());

            int _maxEnemyCount = 3;
            for (int j = 0; j < finalSpawners[i].groups.Count; j++)
            {
                _cleanUpSpawners[i].groups.Add(new SpawnerWave());

                int _lastEnemyIndex = 0;
                for (int k = 0; k < finalSpawners[i].groups[j].enemies.Count; k++)
                {
                    if (k == 0)
                    {
                        _lastEnemyIndex = finalSpawners[i].groups[j].enemies[k].index;
                        _cleanUpSpawners[i].groups[j].enemies.Add(new Enemies(finalSpawners[i].groups[j].enemies[k].ID, finalSpawners[i].groups[j].enemies[k].index, finalSpawners[i].groups[j].enemies[k].health, finalSpawners[i].groups[j].enemies[k].weight, 1));
                    }
                    else
                    {
                        // On a type change, the copy joins the earliest entry of that index with
                        // count under 20, or else opens a new entry. The last entry always has
                        // index _lastEnemyIndex, since that value changes only on append. With cap
                        // 3, A A A A B gives A×3, A×1, B×1; a further A then makes the first entry
                        // A×4.
                        if (finalSpawners[i].groups[j].enemies[k].index != _lastEnemyIndex)
                        {
                            bool _combined = false;
                            for (int l = 0; l < _cleanUpSpawners[i].groups[j].enemies.Count; l++)
                            {
                                if (!_combined && _cleanUpSpawners[i].groups[j].enemies[l].index == finalSpawners[i].groups[j].enemies[k].index && _cleanUpSpawners[i].groups[j].enemies[l].count < 20)
                                {
                                    Debug.Log("yess combined");
                                    _cleanUpSpawners[i].groups[j].enemies[l].count++;
                                    _combined = true;
                                }
                                Debug.Log("check");

                                // Each comparison here costs a frame.
                                yield return null;
                            }

                            if (!_combined)
                            {
                                _lastEnemyIndex = finalSpawners[i].groups[j].enemies[k].index;
                                _cleanUpSpawners[i].groups[j].enemies.Add(new Enemies(finalSpawners[i].groups[j].enemies[k].ID, finalSpawners[i].groups[j].enemies[k].index, finalSpawners[i].groups[j].enemies[k].health, finalSpawners[i].groups[j].enemies[k].weight, 1));
                            }


                            
                        }
                        else
                        {
                            if (k > 0)
                            {
                                if (_cleanUpSpawners[i].groups[j].enemies[_cleanUpSpawners[i].groups[j].enemies.Count - 1].count < _maxEnemyCount)
                                {
                                    _cleanUpSpawners[i].groups[j].enemies[_cleanUpSpawners[i].groups[j].enemies.Count - 1].count++;
                                }
                                else
                                {
                                    _lastEnemyIndex = finalSpawners[i].groups[j].enemies[k].index;
                                    _cleanUpSpawners[i].groups[j].enemies.Add(new Enemies(finalSpawners[i].groups[j].enemies[k].ID, finalSpawners[i].groups[j].enemies[k].index, finalSpawners[i].groups[j].enemies[k].health, finalSpawners[i].groups[j].enemies[k].weight, 1));
                                }
                            }
                        }

                    }
                }
                _maxEnemyCount *= 3;
            }
        }



        finalSpawners = new List<FinalSpawners>();

        for (int i = 0; i < _cleanUpSpawners.Count; i++)
        {
            finalSpawners.Add(new FinalSpawners());
            for (int j = 0; j < _cleanUpSpawners[i].groups.Count; j++)
            {
                finalSpawners[i].groups.Add(new SpawnerWave());
                for (int k = 0; k < _cleanUpSpawners[i].groups[j].enemies.Count; k++)
                {
                    finalSpawners[i].groups[j].enemies.Add(new Enemies(_cleanUpSpawners[i].groups[j].enemies[k].ID, _cleanUpSpawners[i].groups[j].enemies[k].index, _cleanUpSpawners[i].groups[j].enemies[k].health, _cleanUpSpawners[i].groups[j].enemies[k].weight, _cleanUpSpawners[i].groups[j].enemies[k].count));
                }
            }
        }

        for (int i = 0; i < finalSpawners.Count; i++)
        {
            // A lone entry in a spawner's first group moves to the front of the second group, and
            // the first group is removed.
            if (finalSpawners[i].groups.Count > 1 && finalSpawners[i].groups[0].enemies.Count == 1)
            {
                Enemies _enemies = finalSpawners[i].groups[0].enemies[0];
                finalSpawners[i].groups[1].enemies.Insert(0, _enemies);
                finalSpawners[i].groups.RemoveAt(0);
            }
        }

        int _totalCount = 0;
        for (int i = 0; i < finalSpawners.Count; i++)
        {
            for (int j = 0; j < finalSpawners[i].groups.Count; j++)
            {
                for (int k = 0; k < finalSpawners[i].groups[j].enemies.Count; k++)
                {
                    _totalCount += finalSpawners[i].groups[j].enemies[k].count;
                }
            }
        }
        Debug.Log($"total count: {_totalCount}");
        // Group j draws from the first 7 - j table values: group 0 gets 0 to 30, group 5 gets 0 or
        // 5, group 6 gets 0. From group 7 on the limit becomes 2, giving 0 or 5.
        int[] _inBetweenEnemyDelay = { 0, 5, 10, 15, 20, 25, 30 };
        int _minFirstSpawnerStart = 10;
        int _maxFirstSpawnerStart = 100;

        for (int i = 0; i < finalSpawners.Count; i++)
        {
            for (int j = 0; j < finalSpawners[i].groups.Count; j++)
            {
                for (int k = 0; k < finalSpawners[i].groups[j].enemies.Count; k++)
                {
                    int _max = _inBetweenEnemyDelay.Length - j;

                    if (_max <= 0)
                    {
                        _max = 2;
                    }

                    int _delay = _inBetweenEnemyDelay[Random.Range(0, _max)];

                    Debug.Log($"MAX RND: {_max}");

                    finalSpawners[i].groups[j].enemies[k].delay = _delay;

                    // The last spawner's first entry gets a start delay of 10 to 99 instead;
                    // scheduling starts with this group, so it is not overwritten there.
                    if ( i == finalSpawners.Count - 1 && j == 0 && k == 0)
                    {
                        finalSpawners[i].groups[j].enemies[k].delay = Random.Range(_minFirstSpawnerStart, _maxFirstSpawnerStart);
                    }
                }
                
            }
        }

        // Each spawner keeps a cursor to its next unvisited group, and the walk visits groups
        // until every one is counted.
        List<int> _spawnerGroupIndex = new List<int>();
        int _totalGroupCount = 0;
        for (int i = 0; i < finalSpawners.Count; i++)
        {
            for (int j = 0; j < finalSpawners[i].groups.Count; j++)
            {
                _totalGroupCount++;
            }
            _spawnerGroupIndex.Add(0);
        }

        int _currentSpawnerIndex = finalSpawners.Count - 1;
        while(_totalGroupCount > 0)
        {
            int _groupTotalTime = 0;
            Debug.Log($"{_currentSpawnerIndex} group index: {_spawnerGroupIndex[_currentSpawnerIndex]}");

            if (_spawnerGroupIndex[_currentSpawnerIndex] < finalSpawners[_currentSpawnerIndex].groups.Count)
            {//Get group Spawn delay

                for (int j = 0; j < finalSpawners[_currentSpawnerIndex].groups[_spawnerGroupIndex[_currentSpawnerIndex]].enemies.Count; j++)
                {
                    _groupTotalTime += finalSpawners[_currentSpawnerIndex].groups[_spawnerGroupIndex[_currentSpawnerIndex]].enemies[j].delay;
                }

                _spawnerGroupIndex[_currentSpawnerIndex]++;
                _totalGroupCount--;

                // The next visited group waits 75 percent of this group's summed delays; delays
                // 10, 20 and 30 give 45, written to that group's first entry.
                float _delay = _groupTotalTime * 0.75f;

                //Select spawner index
                float _randomPercent = Random.Range(0f, finalSpawners.Count);
                // About 75 percent of the time the walk steps to the previous spawner, wrapping;
                // otherwise it jumps to a random other spawner, and with one spawner it stays put.
                if (_randomPercent < finalSpawners.Count * 0.75f)
                {
                    if (_currentSpawnerIndex - 1 >= 0)
                    {
                        _currentSpawnerIndex--;
                    }
                    else
                    {
                        _currentSpawnerIndex = finalSpawners.Count - 1;
                    }
                }
                else
                {
                    List<int> _indexes = new List<int>();
                    for (int i = 0; i < finalSpawners.Count; i++)
                    {
                        if (i != _currentSpawnerIndex)
                        {
                            _indexes.Add(i);
                        }
                    }

                    int _index = _indexes.Count > 0 ? _indexes[Random.Range(0, _indexes.Count)] : _currentSpawnerIndex;
                    _currentSpawnerIndex = _index;
                    Debug.Log(_index);
                }
                Debug.Log($"next spawner {_currentSpawnerIndex} delay: {_delay} group index: {_spawnerGroupIndex[_currentSpawnerIndex]}");

                // If the chosen spawner has no groups left, the computed delay is dropped.
                if (_spawnerGroupIndex[_currentSpawnerIndex] < finalSpawners[_currentSpawnerIndex].groups.Count)
                {//Set spawner delay
                    finalSpawners[_currentSpawnerIndex].groups[_spawnerGroupIndex[_currentSpawnerIndex]].enemies[0].delay = (int)_delay;
                }
            }
            else
            {
                // An exhausted spawner only passes the walk on by the same rule, without lowering
                // the remaining count.
                Debug.Log($"{_currentSpawnerIndex} {_spawnerGroupIndex[_currentSpawnerIndex]} {finalSpawners[_currentSpawnerIndex].groups.Count}");
                float _randomPercent = Random.Range(0f, finalSpawners.Count);
                if (_randomPercent < finalSpawners.Count * 0.75f)
                {
                    if (_currentSpawnerIndex - 1 >= 0)
                    {
                        _currentSpawnerIndex--;
                    }
                    else
                    {
                        _currentSpawnerIndex = finalSpawners.Count - 1;
                    }
                }
                else
                {
                    List<int> _indexes = new List<int>();
                    for (int i = 0; i < finalSpawners.Count; i++)
                    {
                        if (i != _currentSpawnerIndex)
                        {
                            _indexes.Add(i);
                        }
                    }

                    int _index = _indexes.Count > 0 ? _indexes[Random.Range(0, _indexes.Count)] : _currentSpawnerIndex;
                    _currentSpawnerIndex = _index;
                    Debug.Log(_index);
                }
            }

            yield return null;
        }


       

        // Every delay becomes 1 to 5, and each spawner's first entry waits the sum of all previous
        // delays, so all spawners start together after one long pause.
        if (generateOutbreak)
        {
            int _totalDelay = 0;
            for (int i = 0; i < finalSpawners.Count; i++)
            {
                for (int j = 0; j < finalSpawners[i].groups.Count; j++)
                {
                    for (int k = 0; k < finalSpawners[i].groups[j].enemies.Count; k++)
                    {
                        _totalDelay += finalSpawners[i].groups[j].enemies[k].delay;

                        finalSpawners[i].groups[j].enemies[k].delay = Random.Range(1, 6);
                    }
                }
            }

            for (int i = 0; i < finalSpawners.Count; i++)
            {
                Debug.Log(i);
                if (finalSpawners[i].groups.Count > 0) finalSpawners[i].groups[0].enemies[0].delay = _totalDelay;
            }
        }
        
    }

    /// <summary>
    /// Copies stock entries with copies left and health within _points, scanning from the end so
    /// the result is in reverse order. An empty result sends Generate to its leftover branch.
    /// </summary>
    List<Enemies> GetPossibleEnemies(int _points)
    {
        List<Enemies> _tmpEnemies = new List<Enemies>();

        for (int i = possibleEnemies.Count - 1; i >= 0; i--)
        {
            if (_points >= possibleEnemies[i].health && possibleEnemies[i].count > 0)
            {
                _tmpEnemies.Add(new Enemies(possibleEnemies[i].ID, possibleEnemies[i].index, possibleEnemies[i].health, possibleEnemies[i].weight, possibleEnemies[i].count));
            }
        }

        return _tmpEnemies;
    }
}
