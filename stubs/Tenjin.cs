// Stand-in for the Tenjin attribution SDK (no service here): records the events it is sent.
using System.Collections.Generic;

public static class Tenjin
{
    public static BaseTenjin getInstance(string apiKey) => BaseTenjin.Instance;
}

public class BaseTenjin
{
    internal static readonly BaseTenjin Instance = new BaseTenjin();

    // The names of the events sent.
    public static readonly List<string> Sent = new List<string>();

    public void SendEvent(string eventName) => Sent.Add(eventName);
}
