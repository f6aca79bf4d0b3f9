/*
 * Local splat offsets that Player scales, rotates and places on the killer.
 */
using UnityEngine;

public class PredefinedSplat : MonoBehaviour
{
    public Vector3[] splatPosns;
}
