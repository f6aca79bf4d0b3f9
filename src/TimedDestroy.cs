/*
 * Returns a pooled object to its pool after a delay instead of destroying it.
 */
using ZaldeVo.ExtensionMethods;
using UnityEngine;

public class TimedDestroy : PooledObject
{
    public void Destroy(float _delay)
    {
        StartCoroutine(EdUtils.Delay(_delay, () =>
        {
            Pooling.Recycle(this);
        }));
    }
}
