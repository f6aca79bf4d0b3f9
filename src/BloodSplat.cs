using DWTD4.Extensions;
using UnityEngine;

/// <summary>
/// A blood decal. It sticks to the object it landed on, moving with it.
/// </summary>
public class BloodSplat : PooledObject
{
    /// <summary>
    /// Parents the decal to _target where it lies, and cancels the target's scale so the decal
    /// keeps its own size.
    /// </summary>
    public void Init(Transform _target)
    {
        Vector3 position = transform.position;
        if (transform.parent != _target)
        {
            transform.SetParent(_target);
        }
        transform.localScale = transform.localScale.InverseScale(_target.lossyScale);
        transform.position = position;
    }
}
