// Stand-in for PoolManager (Path-o-logical Games): SpawnPool and PrefabPool.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames {
    /// <summary>
    /// One prefab's instances in a pool: the ones out (spawned) and the ones kept for reuse.
    /// </summary>
    public class PrefabPool {
        public Transform prefab;
        public int preloadAmount = 1;

        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();
        internal int made;

        public PrefabPool(Transform prefab) {
            this.prefab = prefab;
        }

        public string prefabName {
            get { return prefab == null ? null : prefab.name; }
        }
    }

    /// <summary>
    /// A pool of reusable instances, registered in PoolManager.Pools under its GameObject's name.
    /// Instances live under the pool's GameObject; the trailing float of some Spawn overloads is a
    /// lifetime in scaled seconds.
    /// </summary>
    public sealed class SpawnPool : MonoBehaviour {
        public string poolName = "";

        private readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();
        // Spawned instance -> spawn number; a delayed despawn only applies to the spawn it was asked for.
        private readonly Dictionary<Transform, int> spawnIds = new Dictionary<Transform, int>(ReferenceEqualityComparer.Instance);
        private readonly List<DespawnTimer> timers = new List<DespawnTimer>();
        private int spawnCounter;

        private class DespawnTimer {
            public Transform instance;
            public int spawnId;
            public float left;
        }

        void Awake() {
            if (string.IsNullOrEmpty(poolName))
                poolName = gameObject.name.Replace("(Clone)", "");
            PoolManager.Pools.Add(this);
        }

        void OnDestroy() {
            PoolManager.Pools.Remove(this);
        }

        void Update() {
            if (timers.Count == 0)
                return;
            float dt = Time.deltaTime;
            foreach (DespawnTimer timer in timers.ToArray()) {
                timer.left -= dt;
                if (timer.left > 0.00001f)
                    continue;
                timers.Remove(timer);
                int id;
                if (timer.instance != null && spawnIds.TryGetValue(timer.instance, out id) && id == timer.spawnId)
                    Despawn(timer.instance);
            }
        }

        public PrefabPool CreatePrefabPool(PrefabPool prefabPool) {
            if (prefabPool == null || prefabPool.prefab == null) {
                Debug.LogError("SpawnPool " + poolName + ": CreatePrefabPool without a prefab");
                return null;
            }
            PrefabPool existing;
            if (prefabPools.TryGetValue(prefabPool.prefabName, out existing)) {
                Debug.LogWarning("SpawnPool " + poolName + ": prefab '" + prefabPool.prefabName + "' is already pooled");
                return existing;
            }
            prefabPools[prefabPool.prefabName] = prefabPool;
            for (int i = 0; i < prefabPool.preloadAmount; i++)
                prefabPool.despawned.Add(NewInstance(prefabPool));
            return prefabPool;
        }

        public Transform Spawn(string prefabName) {
            PrefabPool pool = FindPrefabPool(prefabName);
            if (pool == null)
                return null;
            return SpawnFrom(pool, pool.prefab.position, pool.prefab.rotation);
        }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot) {
            PrefabPool pool = FindPrefabPool(prefabName);
            if (pool == null)
                return null;
            return SpawnFrom(pool, pos, rot);
        }

        public Transform Spawn(string prefabName, float despawnTime) {
            Transform inst = Spawn(prefabName);
            if (inst != null)
                Despawn(inst, despawnTime);
            return inst;
        }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, float despawnTime) {
            Transform inst = Spawn(prefabName, pos, rot);
            if (inst != null)
                Despawn(inst, despawnTime);
            return inst;
        }

        public void Despawn(Transform instance) {
            PrefabPool pool = OwnerOf(instance);
            if (pool == null) {
                Debug.LogWarning("SpawnPool " + poolName + ": Despawn of an object it did not spawn (" + (instance == null ? "null" : instance.name) + ")");
                return;
            }
            spawnIds.Remove(instance);
            pool.spawned.Remove(instance);
            pool.despawned.Add(instance);
            // Unlike PoolManager, which sends an OnDespawned message before putting an instance
            // away, this stub only deactivates it and puts it back under the pool.
            instance.gameObject.SetActive(false);
            if (instance.parent != transform)
                instance.parent = transform;
        }

        /// <summary>Despawns after that many scaled seconds, unless it was despawned meanwhile.</summary>
        public void Despawn(Transform instance, float seconds) {
            int id;
            if (instance == null || !spawnIds.TryGetValue(instance, out id)) {
                Debug.LogWarning("SpawnPool " + poolName + ": delayed Despawn of an object it did not spawn");
                return;
            }
            DespawnTimer timer = new DespawnTimer();
            timer.instance = instance;
            timer.spawnId = id;
            timer.left = seconds;
            timers.Add(timer);
        }

        public bool IsSpawned(Transform instance) {
            return instance != null && spawnIds.ContainsKey(instance);
        }

        private Transform SpawnFrom(PrefabPool pool, Vector3 pos, Quaternion rot) {
            Transform inst = null;
            while (pool.despawned.Count > 0 && inst == null) {
                inst = pool.despawned[0];
                pool.despawned.RemoveAt(0);
            }
            if (inst == null)
                inst = NewInstance(pool);
            pool.spawned.RemoveAll(t => t == null);
            pool.spawned.Add(inst);
            spawnIds[inst] = ++spawnCounter;
            inst.position = pos;
            inst.rotation = rot;
            // Unlike PoolManager, which sends an OnSpawned message to a spawned instance, this
            // stub only reactivates it, so components that reset themselves in OnSpawned keep
            // their old state from the last use.
            inst.gameObject.SetActive(true);
            return inst;
        }

        // Instantiated (its Awake/OnEnable run), put under the pool and deactivated until spawned.
        private Transform NewInstance(PrefabPool pool) {
            GameObject go = (GameObject)Object.Instantiate(pool.prefab.gameObject);
            pool.made++;
            go.name = pool.prefabName + pool.made.ToString("000");
            go.transform.parent = transform;
            go.SetActive(false);
            return go.transform;
        }

        private PrefabPool FindPrefabPool(string prefabName) {
            PrefabPool pool;
            if (prefabName != null && prefabPools.TryGetValue(prefabName, out pool))
                return pool;
            GameObject prefab = prefabName == null ? null : Resources.Load<GameObject>("Pool/" + prefabName);
            if (prefab == null) {
                Debug.LogError("SpawnPool " + poolName + ": no prefab named '" + prefabName + "' (none registered, no Resources/Pool/" + prefabName + ")");
                return null;
            }
            pool = new PrefabPool(prefab.transform);
            pool.preloadAmount = 0;
            prefabPools[prefabName] = pool;
            return pool;
        }

        private PrefabPool OwnerOf(Transform instance) {
            if (instance == null || !spawnIds.ContainsKey(instance))
                return null;
            foreach (PrefabPool pool in prefabPools.Values)
                if (pool.spawned.Contains(instance))
                    return pool;
            return null;
        }
    }
}
