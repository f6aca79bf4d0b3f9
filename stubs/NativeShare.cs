// Stand-in for the NativeShare plugin (no share sheet here): records what it is asked to share.
using System.Collections.Generic;

public static class NativeShare
{
    // Each share as its text and the file shared.
    public static readonly List<(string text, string filePath)> Shared = new List<(string text, string filePath)>();

    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText) =>
        Shared.Add((body, filePath));
}
