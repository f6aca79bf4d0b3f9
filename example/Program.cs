// The start: does the Unity host's part. It builds the scene in code (Scene.Build), runs the player
// loop at a fixed step and reads typed commands, one a line, from a file or standard input.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        var commands = new Commands();
        commands.Start();
        string line;
        while (!UnityEngine.Host.Quit && (line = input.ReadLine()) != null)
        {
            try
            {
                string output = commands.Run(line);
                if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
            }
            catch (Exception e)
            {
                Console.WriteLine($"! {line}: {e.Message}");
            }
        }
        if (!UnityEngine.Host.Quit) UnityEngine.Application.Quit();
        return 0;
    }
}
