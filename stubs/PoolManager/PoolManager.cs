// Stand-in for PoolManager (Path-o-logical Games): PoolManager.Pools, the dictionary of spawn pools by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames {
    public static class PoolManager {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>
    /// Spawn pools by name. A pool registers itself in Awake and leaves in OnDestroy; destroyed
    /// pools are dropped on lookup as well.
    /// </summary>
    public class SpawnPoolsDict {
        private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool Create(string poolName) {
            GameObject go = new GameObject(poolName);
            SpawnPool pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            Add(pool);
            return pool;
        }

        /// <summary>Removes the pool now and destroys its GameObject (end of frame).</summary>
        public bool Destroy(string poolName) {
            SpawnPool pool;
            if (!TryGetValue(poolName, out pool))
                return false;
            pools.Remove(poolName);
            Object.Destroy(pool.gameObject);
            return true;
        }

        public bool ContainsKey(string poolName) {
            SpawnPool pool;
            return TryGetValue(poolName, out pool);
        }

        public bool TryGetValue(string poolName, out SpawnPool pool) {
            if (poolName != null && pools.TryGetValue(poolName, out pool)) {
                if (pool != null)
                    return true;
                pools.Remove(poolName);
            }
            pool = null;
            return false;
        }

        public SpawnPool this[string key] {
            get {
                SpawnPool pool;
                if (!TryGetValue(key, out pool))
                    throw new KeyNotFoundException("PoolManager: no pool named '" + key + "'");
                return pool;
            }
        }

        internal void Add(SpawnPool pool) {
            SpawnPool old;
            if (pools.TryGetValue(pool.poolName, out old) && old != null && old != pool)
                Debug.LogWarning("PoolManager: pool '" + pool.poolName + "' replaced by a new one");
            pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool) {
            SpawnPool old;
            if (pool.poolName != null && pools.TryGetValue(pool.poolName, out old) && (object)old == pool)
                pools.Remove(pool.poolName);
        }
    }
}
