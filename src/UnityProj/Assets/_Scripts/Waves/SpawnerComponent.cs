using UnityEngine;

// Marks a spawner in a level's "_Spawners" group (its PathComponent children hold the waypoints): the radius enemies
// spawn in and whether the player may call its group early.
public class SpawnerComponent : MonoBehaviour
{
	public float spawnRadius = 1f;
	public bool spawnEarlyOK;
}
