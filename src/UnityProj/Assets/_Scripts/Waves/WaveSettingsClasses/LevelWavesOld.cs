/*
 * Serializable ScriptableObject holding a list of waves, where each wave has an integer start
 * delay, an editor visibility flag and spawner settings. Unlike LevelWaves, spawners reference
 * GameObject and Transform prefabs directly and carry float delays plus random position ranges per
 * axis.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelWavesOld : ScriptableObject
{
    [Serializable]
    public class Wave
    {
        [Serializable]
        public class SpawnersSettings
        {
            public GameObject spawnObjects;
            public int spawnCount;
            public List<Transform> prefabToSpawn = new List<Transform>();
            public List<float> prefabSpawnDelay = new List<float>();
            public float randomPosX;
            public float randomPosY;
            public float randomPosZ;
            public bool showSpawner;
            public bool showPrefabToSpawn;
        }

        public int timeDelay;
        public bool showWave;

        public List<SpawnersSettings> spawners = new List<SpawnersSettings>();    
        
        public Wave()
        {
            
        }
        /// <summary>
        /// The spawner list is copied into a new List, so adding or removing entries on either list
        /// leaves the other unchanged, though both still share the same SpawnersSettings objects.
        /// </summary>
        public Wave(int _timeDelay, bool _showWave, List<SpawnersSettings> _spawners)
        {
            timeDelay = _timeDelay;
            showWave = _showWave;
            spawners = new List<SpawnersSettings>(_spawners);
        }

    }

    public List<Wave> waves = new List<Wave>();
}
