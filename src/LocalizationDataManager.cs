/*
 * Declares thirteen languages, English at 0 through Arabic at 12, and a serializable struct
 * holding one int index.
 */
using System;
using UnityEngine;

public enum LocLanguages
{
    English,
    French,
    Italian,
    German,
    Spanish,
    Chinese_Simplified,
    Chinese_Traditional,
    Japanese,
    Korean,
    Brazilian_Portuguese,
    Russian,
    Thai,
    Arabic
}

[Serializable]
public struct LocalisedIndex
{
    public int index;
}
