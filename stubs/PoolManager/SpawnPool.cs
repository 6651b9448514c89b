// Stand-in for Path-o-logical's PathologicalGames.SpawnPool: spawns prefab instances, reusing despawned ones, and despawns them.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public readonly PrefabsDict prefabs = new PrefabsDict();
		readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

		void Awake()
		{
			if (this.poolName.Length == 0) this.poolName = this.gameObject.name.Replace("Pool", "");
			PoolManager.Pools.Add(this);
		}

		void OnDestroy() { PoolManager.Pools.Remove(this); }

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			this.prefabPools.Add(prefabPool);
			this.prefabs.byName[prefabPool.prefab.name] = prefabPool.prefab;
		}

		public Transform Spawn(Transform prefab) { return this.Spawn(prefab, Vector3.zero, Quaternion.identity, null); }
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) { return this.Spawn(prefab, pos, rot, null); }
		public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) { return this.Spawn(prefab.transform, pos, rot, null); }

		// Takes a despawned instance of the prefab or makes one, places and activates it and sends it OnSpawned(pool).
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool pp = this.prefabPools.Find(p => p.prefab == prefab);
			// A prefab that the pool does not know yet gets a pool of its own here, with no
			// instance limit and no preloading. PoolManager's prefab pools can cap or preload
			// their instances, and this stub does neither.
			if (pp == null) this.CreatePrefabPool(pp = new PrefabPool(prefab));
			Transform inst = null;
			while (inst == null && pp.despawned.Count > 0)
			{
				inst = pp.despawned[pp.despawned.Count - 1];
				pp.despawned.RemoveAt(pp.despawned.Count - 1);
			}
			if (inst == null) inst = Instantiate(prefab, pos, rot);
			inst.SetParent(parent != null ? parent : this.transform, true);
			inst.position = pos;
			inst.rotation = rot;
			pp.spawned.Add(inst);
			inst.gameObject.SetActive(true);
			inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return inst;
		}

		public void Despawn(Transform instance) { this.Despawn(instance, 0f, null); }
		public void Despawn(Transform instance, float seconds) { this.Despawn(instance, seconds, null); }

		// Sends OnDespawned(pool) and deactivates the instance (after the delay if one is given).
		public void Despawn(Transform instance, float seconds, Transform parent)
		{
			PrefabPool pp = this.prefabPools.Find(p => p.spawned.Contains(instance));
			if (pp == null) { Debug.LogError(this.poolName + ": " + (instance == null ? "null" : instance.name) + " is not a spawned instance of this pool."); return; }
			if (seconds > 0f) { this.StartCoroutine(this.DespawnLater(instance, seconds, parent)); return; }
			pp.spawned.Remove(instance);
			pp.despawned.Add(instance);
			instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.gameObject.SetActive(false);
			instance.SetParent(parent != null ? parent : this.transform, true);
		}

		IEnumerator DespawnLater(Transform instance, float seconds, Transform parent)
		{
			yield return new WaitForSeconds(seconds);
			if (instance != null && this.IsSpawned(instance)) this.Despawn(instance, 0f, parent);
		}

		public bool IsSpawned(Transform instance) { return this.prefabPools.Exists(p => p.spawned.Contains(instance)); }
	}
}
