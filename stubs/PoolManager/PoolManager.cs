// Stand-in for PoolManager (PathologicalGames): named SpawnPools that reuse despawned instances of each prefab.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();

        internal static void HostReset()
        {
            Pools.Clear();
        }
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public SpawnPool spawnPool;
        internal readonly List<Transform> spawnedList = new List<Transform>();
        internal readonly List<Transform> despawnedList = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        public List<Transform> spawned { get { return new List<Transform>(spawnedList); } }

        public List<Transform> despawned { get { return new List<Transform>(despawnedList); } }

        internal Transform Make()
        {
            Transform inst = Object.Instantiate(prefab.gameObject, spawnPool.transform).transform;
            inst.name = prefab.name + (spawnedList.Count + despawnedList.Count + 1).ToString("000");
            return inst;
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

        void Awake()
        {
            if (poolName == "")
            {
                // Uses the object's whole name, whereas PoolManager's own SpawnPool strips "Pool"
                // from the name when poolName is empty. So an object named EnemiesPool registers
                // as Enemies there but as EnemiesPool here.
                poolName = name;
            }
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            if (PoolManager.Pools.TryGetValue(poolName, out SpawnPool p) && p == this)
            {
                PoolManager.Pools.Remove(poolName);
            }
        }

        public void CreatePrefabPool(PrefabPool pool)
        {
            pool.spawnPool = this;
            prefabPools.Add(pool);
            for (int i = 0; i < pool.preloadAmount; i++)
            {
                Transform inst = pool.Make();
                inst.gameObject.SetActive(false);
                pool.despawnedList.Add(inst);
            }
        }

        public PrefabPool GetPrefabPool(GameObject prefab)
        {
            return prefabPools.Find(p => p.prefab == prefab.transform);
        }

        public Transform Spawn(GameObject prefab)
        {
            return Spawn(prefab.transform, Vector3.zero, Quaternion.identity, transform);
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab.transform, pos, rot, transform);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab, pos, rot, transform);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            PrefabPool pool = GetPrefabPool(prefab.gameObject);
            if (pool == null)
            {
                CreatePrefabPool(pool = new PrefabPool(prefab) { preloadAmount = 0 });
            }
            Transform inst;
            if (pool.despawnedList.Count > 0)
            {
                inst = pool.despawnedList[pool.despawnedList.Count - 1];
                pool.despawnedList.RemoveAt(pool.despawnedList.Count - 1);
            }
            else
            {
                inst = pool.Make();
            }
            inst.SetParent(parent);
            inst.SetPositionAndRotation(pos, rot);
            pool.spawnedList.Add(inst);
            inst.gameObject.SetActive(true);
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public bool IsSpawned(Transform inst)
        {
            return prefabPools.Exists(p => p.spawnedList.Contains(inst));
        }

        public void Despawn(Transform inst)
        {
            PrefabPool pool = prefabPools.Find(p => p.spawnedList.Contains(inst));
            if (pool == null)
            {
                return;
            }
            pool.spawnedList.Remove(inst);
            pool.despawnedList.Add(inst);
            inst.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            inst.gameObject.SetActive(false);
            inst.SetParent(transform);
        }

        public void Despawn(Transform inst, float seconds)
        {
            StartCoroutine(DespawnLater(inst, seconds));
        }

        IEnumerator DespawnLater(Transform inst, float seconds)
        {
            GameObject go = inst.gameObject;
            while (seconds > 0f)
            {
                yield return null;
                seconds -= Time.deltaTime;
                if (!go.activeInHierarchy)
                {
                    yield break;
                }
            }
            Despawn(inst);
        }

        public void DespawnAll()
        {
            for (int i = 0; i < prefabPools.Count; i++)
            {
                foreach (Transform inst in prefabPools[i].spawned)
                {
                    Despawn(inst);
                }
            }
        }
    }
}
