/*
 * A flatter wave model than Wave: each spawner holds groups, and each group directly carries a
 * single enemy entry (count, delay, path, enemy) plus save-point and disabled flags instead of a
 * list of enemy slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WaveOld
{
    [Serializable]
    public class Spawner
    {
        public int currentGroup = 0;
        public float countdown;
        public List<Group> groups = new List<Group>();
    }

    [Serializable]
    public class Group
    {
        public Group()
        {

        }

        public Group(bool _isSavepoint)
        {
            isSavepoint = _isSavepoint;
        }

        /// <summary>
        /// Fills the enemy fields only; isSavepoint and disabled stay false.
        /// </summary>
        public Group(int _spawnCount, int _timeDelay, bool _usePath, int _selectedPath, int _selectedEnemy)
        {
            spawnCount = _spawnCount;
            timeDelay = _timeDelay;
            usePath = _usePath;
            selectedPath = _selectedPath;
            selectedEnemy = _selectedEnemy;
        }

        public bool isSavepoint;
        public bool disabled;
        public int spawnCount;
        public int timeDelay;
        public int selectedPath;
        public int selectedEnemy;
        /// <summary>
        /// Defaults to true, so groups made by the other constructors use a path.
        /// </summary>
        public bool usePath = true;
    }

    public List<Spawner> spawners = new List<Spawner>();
}
