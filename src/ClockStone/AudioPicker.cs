/*
 * Declares two enums: whether a sub-item is a clip or an item, and nine pick modes.
 */
using UnityEngine;

namespace ClockStone
{
    public enum AudioSubItemType
    {
        Clip,
        Item,
    }

    /// <summary>
    /// Disabled is 0, so an unset field of this type holds Disabled.
    /// </summary>
    public enum AudioPickSubItemMode
    {
        Disabled,
        Random,
        RandomNotSameTwice,
        Sequence,
        SequenceWithRandomStart,
        AllSimultaneously,
        TwoSimultaneously,
        StartLoopSequenceWithFirst,
        RandomNotSameTwiceOddsEvens,
    }
}
