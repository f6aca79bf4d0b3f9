using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pools, one per prefab. Spawn hands out a recycled instance of the prefab when one is free
/// and instantiates one otherwise; Recycle puts an instance back. Free instances wait, inactive,
/// under one inactive "Pool" object, so they survive the destruction of whatever they were
/// spawned under.
/// </summary>
public static class Pooling
{
    /// <summary>
    /// What Spawn does when every instance of a pool with a set size (AddPool) is in use.
    /// Pools that were never given a size just grow.
    /// </summary>
    public enum OverflowAction
    {
        RecycleOldest,
        GrowPool
    }

    internal class Pool
    {
        public GameObject prefab;
        /// <summary>
        /// 0 until AddPool sets it: no limit.
        /// </summary>
        public int size;
        public List<PooledObject> free = new List<PooledObject>();
        /// <summary>
        /// Oldest spawn first.
        /// </summary>
        public List<PooledObject> inUse = new List<PooledObject>();
    }

    private static Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();
    private static Transform root;

    /// <summary>
    /// Inactive, so instances parked here sleep; made again if the scene was torn down, which
    /// also took every pooled instance with it.
    /// </summary>
    private static Transform Root
    {
        get
        {
            if (!root)
            {
                pools.Clear();
                GameObject rootObject = new GameObject("Pool");
                rootObject.SetActive(false);
                root = rootObject.transform;
            }
            return root;
        }
    }

    /// <summary>
    /// Gives the prefab's pool the size _size, creating instances until it holds that many. Spawn
    /// grows it past that only with OverflowAction.GrowPool.
    /// </summary>
    public static void AddPool(GameObject _prefab, int _size)
    {
        Pool pool = GetPool(_prefab);
        pool.size = Mathf.Max(pool.size, _size);
        while (pool.free.Count + pool.inUse.Count < pool.size)
        {
            pool.free.Add(CreateInstance(pool));
        }
    }

    /// <summary>
    /// Takes a free instance of _prefab (or makes one), parents it to _parent and places it, then
    /// activates it. _position and _rotation are in world space and _scale is the local scale;
    /// any left out is taken from the prefab's own local transform.
    /// </summary>
    public static PooledObject Spawn(this GameObject _prefab, Transform _parent = null, Vector3? _position = null, Quaternion? _rotation = null, Vector3? _scale = null, OverflowAction overflowAction = OverflowAction.RecycleOldest)
    {
        Pool pool = GetPool(_prefab);
        PooledObject instance = null;
        while (!instance && pool.free.Count > 0)
        {
            instance = pool.free[pool.free.Count - 1];
            pool.free.RemoveAt(pool.free.Count - 1);
        }
        if (!instance)
        {
            if (pool.size > 0 && pool.inUse.Count >= pool.size && overflowAction == OverflowAction.RecycleOldest)
            {
                instance = pool.inUse[0];
                Recycle(instance);
                pool.free.Remove(instance);
            }
            else
            {
                instance = CreateInstance(pool);
                if (pool.size > 0 && pool.inUse.Count >= pool.size)
                {
                    pool.size = pool.inUse.Count + 1;
                }
            }
        }

        // Placed while inactive, so Awake and OnEnable already see the new place.
        instance.gameObject.SetActive(false);
        Transform transform = instance.transform;
        Transform prefabTransform = _prefab.transform;
        transform.SetParent(_parent);
        transform.localPosition = prefabTransform.localPosition;
        transform.localRotation = prefabTransform.localRotation;
        transform.localScale = _scale ?? prefabTransform.localScale;
        if (_rotation.HasValue)
        {
            transform.rotation = _rotation.Value;
        }
        if (_position.HasValue)
        {
            transform.position = _position.Value;
        }

        instance.InUse = true;
        pool.inUse.Add(instance);
        instance.gameObject.SetActive(true);
        return instance;
    }

    /// <summary>
    /// Deactivates the instance, parks it in its pool and calls its OnRecycle. An instance that is
    /// already free is left alone; one that came from no pool is destroyed.
    /// </summary>
    public static void Recycle(PooledObject _instance)
    {
        if (!_instance)
        {
            return;
        }
        Pool pool = _instance.pool;
        if (pool == null)
        {
            Object.Destroy(_instance.gameObject);
            return;
        }
        if (!_instance.InUse)
        {
            return;
        }

        _instance.InUse = false;
        pool.inUse.Remove(_instance);
        _instance.gameObject.SetActive(false);
        _instance.transform.SetParent(Root);
        pool.free.Add(_instance);
        _instance.OnRecycle();
    }

    private static Pool GetPool(GameObject _prefab)
    {
        // Made first, as making it forgets the pools of a torn-down scene.
        Transform poolRoot = Root;
        if (!pools.TryGetValue(_prefab, out Pool pool))
        {
            pool = new Pool { prefab = _prefab };
            pools.Add(_prefab, pool);
        }
        // Instances destroyed with their parents are forgotten.
        pool.free.RemoveAll(instance => !instance);
        pool.inUse.RemoveAll(instance => !instance);
        return pool;
    }

    /// <summary>
    /// Clones the prefab under the inactive root, so the clone stays asleep until spawned. It is
    /// named as the prefab, and a prefab without a PooledObject gets a plain one.
    /// </summary>
    private static PooledObject CreateInstance(Pool _pool)
    {
        GameObject instanceObject = Object.Instantiate(_pool.prefab, Root);
        instanceObject.name = _pool.prefab.name;
        PooledObject instance = instanceObject.GetComponent<PooledObject>();
        if (!instance)
        {
            instance = instanceObject.AddComponent<PooledObject>();
        }
        instance.pool = _pool;
        instance.InUse = false;
        return instance;
    }
}
