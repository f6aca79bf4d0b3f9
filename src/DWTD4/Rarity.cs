/*
 * A serializable three-level rarity in namespace DWTD4: Common 0, Rare 1, Epic 2.
 */
using System;

namespace DWTD4
{
    [Serializable]
    public enum Rarity
    {
        Common,
        Rare,
        Epic
    }
}
