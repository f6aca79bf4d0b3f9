using System;
using UnityEngine;

/// <summary>
/// An object that Pooling hands out and takes back. Pooling adds a plain one to spawned prefabs
/// that have none.
/// </summary>
public class PooledObject : MonoBehaviour
{
    /// <summary>
    /// True from Spawn until Recycle.
    /// </summary>
    [field: NonSerialized]
    public bool InUse { get; internal set; }

    /// <summary>
    /// The pool it came from; null for an object that was not spawned, which Recycle destroys.
    /// </summary>
    [NonSerialized]
    internal Pooling.Pool pool;

    /// <summary>
    /// Called by Pooling once the object has been deactivated and parked.
    /// </summary>
    public virtual void OnRecycle()
    {
    }

    public void Recycle()
    {
        Pooling.Recycle(this);
    }
}
