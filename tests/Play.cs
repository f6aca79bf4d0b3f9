using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds the example's scene afresh for a test, as the start does, over PlayerPrefs of its own,
/// and keeps the errors and exceptions the game logs.
/// </summary>
public static class Play
{
    public static readonly List<string> Errors = new List<string>();

    static Play()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(message);
        };
    }

    /// <summary>A new scene; <paramref name="saved"/> sets the PlayerPrefs the game starts from.</summary>
    public static Commands Start(Action saved = null)
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        saved?.Invoke();
        Errors.Clear();
        var commands = new Commands();
        commands.Start();
        return commands;
    }

    public static T Find<T>(string name) where T : Component => Commands.Find(name).GetComponent<T>();
}
