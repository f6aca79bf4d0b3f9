using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads the localisation table, Resources/Localisation.csv: line n holds the texts of the LocIDs
/// of value n, one column a language in LocLanguages order, English first; line 1 names the
/// languages. Created on first use.
/// </summary>
public class LocManager
{
    private static LocManager inst;
    public static LocManager instance => inst ??= new LocManager();

    private readonly LocLanguages language = LocLanguages.English;
    private readonly List<string[]> lines = new List<string[]>();

    private LocManager()
    {
        foreach (string line in Resources.Load<TextAsset>("Localisation").text.Split('\n'))
            lines.Add(SplitCsvLine(line.TrimEnd('\r')));
    }

    /// <summary>
    /// Falls back to English where the language has no text, and to the id's name where neither
    /// has.
    /// </summary>
    public string Get(LocIDs id)
    {
        int lineIndex = (int)id - 1;
        if (lineIndex < 1 || lineIndex >= lines.Count)
            return id.ToString();
        string[] texts = lines[lineIndex];
        if ((int)language < texts.Length && texts[(int)language] != "")
            return texts[(int)language];
        return texts[0] != "" ? texts[0] : id.ToString();
    }

    /// <summary>
    /// Marks a text that is still to be localised; it passes through unchanged.
    /// </summary>
    public string GetLater(string text)
    {
        return text;
    }

    /// <summary>
    /// Commas separate the columns; a quoted column may hold commas, and "" in it is a quote.
    /// </summary>
    private static string[] SplitCsvLine(string line)
    {
        var columns = new List<string>();
        var column = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                column.Append(line[++i]);
            else if (line[i] == '"')
                quoted = !quoted;
            else if (line[i] == ',' && !quoted)
            {
                columns.Add(column.ToString());
                column.Clear();
            }
            else
                column.Append(line[i]);
        }
        columns.Add(column.ToString());
        return columns.ToArray();
    }
}
