using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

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
        // The switches start from the saved purchases, as on a first start, not from the last scene's
        // values (the game keeps them in statics, and EnableSwitch inits them only once a process).
        EnableSwitch.Init();
        return commands;
    }

    public static T Find<T>(string name) where T : Component => Commands.Find(name).GetComponent<T>();

    /// <summary>Runs the lines in order; a line may hold several commands, ';' between.</summary>
    public static Commands Run(Commands c, params string[] lines)
    {
        foreach (string line in lines)
            foreach (string command in (line ?? "").Split(';')) c.Run(command.Trim());
        return c;
    }

    /// <summary>As commands: main menu to the sketchbooks; on to the first book's level list; on into its first level (ToLevel(0)).</summary>
    public const string Menu = "tap BtnTapToPlay;wait 1", Levels = Menu + ";tap SketchbookButton;wait 1", Level1 = Levels + ";tap LevelButton;wait 2";

    /// <summary>A line drawn low across the level: 2.7 of level 1's 9 ink.</summary>
    public const string Line = "draw -3,-1.5 -1,-1.2 1,-1.2 2.5,-1.5";

    public static Commands ToLevels(Action saved = null) => Run(Start(saved), Levels);

    /// <summary>Plays level <paramref name="index"/> (0-based) of the first book, paging 6 a page, through the fade.</summary>
    public static Commands ToLevel(int index, Action saved = null)
    {
        var c = ToLevels(saved);
        for (int page = 0; page < index / 6; page++) c.Run("tap BtnPageUp");
        return Run(c, $"tap LevelButton#{index % 6}", "wait 2");
    }

    public static string Text(string name) => Find<Text>(name).text;

    /// <summary>The active objects of that name (clones without " (Clone)").</summary>
    public static GameObject[] Live(string name) => GameObject.all
        .Where(g => g && g.activeInHierarchy && g.name.Replace(" (Clone)", "") == name).ToArray();

    /// <summary>The numbers on the level buttons shown.</summary>
    public static string[] Numbers() => GameObject.all.Where(g => g && g.activeInHierarchy && g.name == "Number")
        .Select(g => g.GetComponent<Text>().text).ToArray();

    public static float Volume(string category) => AudioController.Instance.AudioCategories.First(a => a.Name == category).Volume;
}
