using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

// this is an array indexing structure so it can survive domain reload/recompile
[System.Serializable]
public class AudioController_CurrentInspectorSelection
{
    public int currentCategoryIndex;
    public int currentItemIndex;
    public int currentSubitemIndex;
    public int currentPlaylistEntryIndex;
    public int currentPlaylistIndex;
}

/// <summary>
/// Resizing always allocates a new array and copies every element, so each call costs O(n). The
/// caller's variable is passed by ref so it receives the new array.
/// </summary>
public static class ArrayHelper
{
    // adds an element to the list and returns a reference to it IN CASE YOU NEED THE REFERENCE FOR SETUP. BEWARE THAT THE REFERENCE WILL BE OBSOLETE IF ANOTHER ITEM GETS ADDED!
    public static T AddArrayElement<T>(ref T[] array) where T : new()
    {
        return AddArrayElement<T>(ref array, new T());
    }

    public static T AddArrayElement<T>(ref T[] array, T elToAdd)
    {
        // A null array becomes a one-element array holding the new element.
        if (array == null) { 
            array = new T[1];
            array[0] = elToAdd;
            return elToAdd;
        }

        // For example, length 3 becomes 4: the old items are copied to slots 0..2 and the new one
        // goes in slot 3.
        T[] newArray = new T[array.Length + 1];
        array.CopyTo(newArray, 0);
        newArray[array.Length] = elToAdd;

        array = newArray;	//change the reference to our renewed and beautiful list
        return elToAdd;
    }

    public static void DeleteArrayElement<T>(ref T[] array, int index)
    {
        // An out-of-range index only logs a warning and leaves the array unchanged.
        if (index >= array.Length || index < 0)
        {
            Debug.LogWarning("invalid index in DeleteArrayElement: " + index);
            return;
        }
        // For example, deleting index 1 from [a,b,c] gives [a,c].
        T[] newArray = new T[array.Length - 1];
        int i = 0;
        // first one
        for (; i < index; i++)
            newArray[i] = array[i];
        // second one
        for (i = index + 1; i < array.Length; i++)
            newArray[i - 1] = array[i];
        array = newArray;
    }
}
