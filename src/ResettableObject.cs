/*
 * Base for objects reset through Init with their level segment.
 */
using UnityEngine;

public abstract class ResettableObject : MonoBehaviour
{
    public abstract void Init(LevelSegment _segment);
}
