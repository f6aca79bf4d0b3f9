// Stand-in for ClockStone's AudioController (audio toolkit; no sound device here): keeps which named sounds play and each category's volume.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AudioCategory
{
    public string Name;
    public float Volume = 1;
    public string[] items = new string[0];
}

// The scene's audio controller object; the static calls act on the active one.
public class AudioController : MonoBehaviour
{
    public static AudioController Instance { get; private set; }

    // Set by the scene: the categories and the sound ids in each.
    public AudioCategory[] AudioCategories = new AudioCategory[0];
    // Sound ids playing now; a sound plays until stopped (no clip ends here).
    public List<string> Playing = new List<string>();

    void Awake() => Instance = this;

    public static void Play(string audioID)
    {
        if (Instance == null || string.IsNullOrEmpty(audioID) || Instance.Playing.Contains(audioID)) return;
        Instance.Playing.Add(audioID);
    }

    public static void Stop(string audioID)
    {
        if (Instance != null) Instance.Playing.Remove(audioID);
    }

    public static bool IsPlaying(string audioID) => Instance != null && Instance.Playing.Contains(audioID);

    public static void StopCategory(string categoryName, float fadeOut = 0)
    {
        AudioCategory category = GetCategory(categoryName);
        if (category != null) Instance.Playing.RemoveAll(id => Array.IndexOf(category.items, id) >= 0);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        AudioCategory category = GetCategory(name);
        if (category != null) category.Volume = volume;
    }

    static AudioCategory GetCategory(string name)
    {
        if (Instance == null) return null;
        AudioCategory category = Array.Find(Instance.AudioCategories, c => c.Name == name);
        if (category == null) Debug.LogWarning("No audio category with name " + name);
        return category;
    }
}
