/*
 * Serializable ScriptableObject type that nests a Wave description: a start delay plus per-spawner
 * settings listing enemy indices, per-prefab delays and a spawn count. Delays and counts are
 * stored as strings, with spawnCount defaulting to "1".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelWaves : ScriptableObject
{
    [Serializable]
    public class Wave
    {
        [Serializable]
        public class SpawnersSettings
        {
            public int selectedSpawner;
            public List<int> enemySpawnIndex = new List<int>();
            public List<string> prefabSpawnDelay = new List<string>();
            public string spawnCount = "1";
        }

        public string timeDelay = "0";

        public List<SpawnersSettings> spawners = new List<SpawnersSettings>();

        public Wave()
        {

        }


    }
}
