/*
 * An internal contract exposing one read-only flag, isSingletonObject, to its implementers.
 */
using UnityEngine;
                
namespace ClockStone
{
    internal interface ISingletonMonoBehaviour
    {
        bool isSingletonObject { get; }
    }
}
