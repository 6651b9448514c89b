/*
 * Serializable wave data: a Wave holds spawners, each spawner holds groups, and each group holds
 * enemy slots naming an enemy, a path, a count and a delay. Spawners also carry currentGroup and
 * currentSlot index fields and a countdown, which the three-argument constructor seeds. Groups can
 * be marked as save points or event points with an event id and delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Wave
{
    [Serializable]
    public class Spawner
    {
        public Spawner()
        {

        }

        /// <summary>
        /// The group is appended to the list created by the field initializer, so a spawner built
        /// this way starts with exactly one group.
        /// </summary>
        public Spawner(int _currentSlot, float _countdown, Group _group)
        {
            currentSlot = _currentSlot;
            countdown = _countdown;
            groups.Add(_group);
        }

        public bool disabled;
        public int currentGroup = 0;
        public int currentSlot = 0;
        public float countdown;
        public float timeBeforeSpawn;
        public float timeAfterSpawn;
        public List<Group> groups = new List<Group>();
    }

    [Serializable]
    public class Group
    {
        public bool isSavepoint;
        public bool isEventPoint;
        public int eventDelay;
        public bool foldout;
        public int groupTotalTime;

        public Group()
        {

        }

        public Group(bool _savePoint, bool _eventPoint)
        {
            isSavepoint = _savePoint;
            isEventPoint = _eventPoint;
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes to that list show up
        /// in the group.
        /// </summary>
        public Group(bool _isSavepoint, List<EnemySlot> _enemySlots)
        {
            isSavepoint = _isSavepoint;
            enemySlots = _enemySlots;
        }

        public string eventID = string.Empty;
        /// <summary>
        /// New groups are enabled by default, including those from the parameterless constructor.
        /// </summary>
        public bool enabled = true;
        public List<EnemySlot> enemySlots = new List<EnemySlot>();
    }

    [System.Serializable]
    public class EnemySlot
    {
        public EnemySlot()
        {
            
        }

        public EnemySlot(int _spawnCount, int _timeDelay, bool _usePath, int _selectedPath, int _selectedEnemy)
        {
            spawnCount = _spawnCount;
            timeDelay = _timeDelay;
            usePath = _usePath;
            selectedPath = _selectedPath;
            selectedEnemy = _selectedEnemy;
        }

        public int spawnCount;
        public int timeDelay;
        public bool showNewEnemyCard;
        public float enemyCardDelay;
        public int selectedPath;
        public int selectedEnemy;
        /// <summary>
        /// Defaults to true, which the parameterless constructor keeps.
        /// </summary>
        public bool usePath = true;
    }

    /// <summary>
    /// Default of 30 for every new wave unless changed in data.
    /// </summary>
    public int timeBeforeRealSpawnShowIndicator = 30;

    public List<Spawner> spawners = new List<Spawner>();

    public Wave()
    {

    }
}
