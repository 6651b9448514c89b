// Stand-in for Path-o-logical's PoolManager (PathologicalGames): the named spawn pools, the pools' prefabs and their instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	// In Unity the scene holds the pools; a pool looked up that no scene object made is made on first use.
	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool p;
				return this.pools.TryGetValue(poolName, out p) && p != null ? p : this.Create(poolName);
			}
		}

		public SpawnPool Create(string poolName)
		{
			var p = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
			this.pools[poolName] = p;
			return p;
		}

		internal void Add(SpawnPool pool) { this.pools[pool.poolName] = pool; }
		internal void Remove(SpawnPool pool) { SpawnPool p; if (this.pools.TryGetValue(pool.poolName, out p) && p == pool) this.pools.Remove(pool.poolName); }
	}

	// The prefabs of a pool by name.
	public class PrefabsDict
	{
		internal readonly Dictionary<string, Transform> byName = new Dictionary<string, Transform>();

		public Transform this[string prefabName]
		{
			get
			{
				Transform t;
				if (!this.byName.TryGetValue(prefabName, out t)) throw new KeyNotFoundException("A prefab with the name '" + prefabName + "' does not exist in this pool.");
				return t;
			}
		}
	}

	// One prefab of a pool with its spawned and despawned instances.
	public class PrefabPool
	{
		public Transform prefab;
		internal readonly List<Transform> spawned = new List<Transform>();
		internal readonly List<Transform> despawned = new List<Transform>();

		public PrefabPool(Transform prefab) { this.prefab = prefab; }
	}
}
