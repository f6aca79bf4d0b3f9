// The typed commands of the start, one a line; tests drive the game through the same commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Commands
{
    public const string Help = @"commands, one a line (# starts a comment):
  tap NAME                     press the button NAME (runs its onClick)
  call NAME METHOD [ARGS...]   call a public method of a component of NAME (an animation event, say)
  draw X,Y X,Y ...             press at the first world point, drag through the rest, release
  contact A B enter|exit [VX VY [IMPULSE]]   report a physics contact between two objects
  key KEYCODE                  press a key for one frame (Escape, ...)
  wait SECONDS                 run the player loop
  screen                       print the active screens, the open popup and what they show
  quit                         quit the game (saves PlayerPrefs)
NAME is an object's name or the end of its path (Parent/Child); active objects come first.";

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// Builds the scene and runs the first frame, as Unity does when the game starts; the app then
    /// has focus (OnApplicationFocus(true), as Unity sends at startup).
    /// </summary>
    public void Start()
    {
        Scene.Build();
        Host.Step();
        Host.SetFocus(true);
    }

    public string Run(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return null;
        switch (w[0])
        {
            case "tap":
                var button = Find(w[1]).GetComponent<Button>();
                if (!button || !button.isActiveAndEnabled) throw new ArgumentException($"{w[1]} is no button on the screen");
                button.onClick.Invoke();
                Host.Step();
                return null;
            case "call":
                Call(Find(w[1]), w[2], w.Skip(3).ToArray());
                Host.Step();
                return null;
            case "draw":
                Draw(w.Skip(1).Select(p => p.Split(',')).Select(p => new Vector2(F(p[0]), F(p[1]))).ToArray());
                return null;
            case "contact":
                Physics2D.ReportContact(Find(w[1]).GetComponent<Collider2D>(), Find(w[2]).GetComponent<Collider2D>(), w[3] == "enter",
                    w.Length > 5 ? new Vector2(F(w[4]), F(w[5])) : Vector2.zero, w.Length > 6 ? F(w[6]) : 0);
                Host.Step();
                return null;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                Host.Step();
                Host.Step();
                return null;
            case "wait":
                Host.Run(F(w[1]));
                return null;
            case "screen":
                return Screen();
            case "quit":
                Application.Quit();
                return null;
            default:
                return Help;
        }
    }

    static float F(string s) => float.Parse(s, Inv);

    static string Path(Transform t) => t.parent ? Path(t.parent) + "/" + t.name : t.name;

    /// <summary>
    /// The object of that name (a clone's name without " (Clone)") or path end, active ones first;
    /// NAME#N is the Nth (from 0) of the objects of that name, in the order they were made.
    /// </summary>
    public static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#'), index = hash > 0 ? int.Parse(name.Substring(hash + 1)) : 0;
        if (hash > 0) name = name.Substring(0, hash);
        var found = GameObject.all.Where(g => g && (g.name.Replace(" (Clone)", "") == name || Path(g.transform).EndsWith("/" + name)))
            .OrderBy(g => g.activeInHierarchy ? 0 : 1).Skip(index).FirstOrDefault();
        if (!found) throw new ArgumentException($"no object {name}");
        return found;
    }

    static void Call(GameObject target, string method, string[] args)
    {
        foreach (var component in target.GetComponents<MonoBehaviour>())
        {
            var m = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= args.Length
                    && x.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
            if (m == null) continue;
            var ps = m.GetParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (i >= args.Length) values[i] = ps[i].DefaultValue;
                else if (ps[i].ParameterType.IsEnum) values[i] = Enum.Parse(ps[i].ParameterType, args[i]);
                else values[i] = Convert.ChangeType(args[i], ps[i].ParameterType, Inv);
            }
            m.Invoke(component, values);
            return;
        }
        throw new ArgumentException($"{target.name} has no public method {method}");
    }

    static Vector3 ToScreen(Vector2 world) => Camera.main.WorldToScreenPoint(new Vector3(world.x, world.y, 0));

    /// <summary>Presses at the first point, moves through the others a small step a frame, releases.</summary>
    static void Draw(Vector2[] points)
    {
        Input.SetMouse(ToScreen(points[0]), true);
        Host.Step();
        for (int i = 1; i < points.Length; i++)
        {
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(points[i - 1], points[i]) / 0.1f));
            for (int s = 1; s <= steps; s++)
            {
                Input.SetMouse(ToScreen(Vector2.Lerp(points[i - 1], points[i], (float)s / steps)), true);
                Host.Step();
            }
        }
        Input.SetMouse(ToScreen(points[points.Length - 1]), false);
        Host.Step();
    }

    /// <summary>The active screens, the open popup, every visible text, slider and button, and App's overlay.</summary>
    public static string Screen()
    {
        var live = GameObject.all.Where(g => g && g.activeInHierarchy).ToList();
        var sb = new StringBuilder();
        var panels = PanelManager.Instance.panels;
        sb.AppendLine("screens: " + string.Join(", ", Enumerable.Range(0, panels.Length)
            .Where(i => panels[i].gameObject.activeInHierarchy && i != (int)PanelID.Popups).Select(i => ((PanelID)i).ToString())));
        var windows = PanelManager.Instance.popupController.transform;
        sb.AppendLine("popup: " + string.Join(", ", Enumerable.Range(0, windows.childCount).Select(i => windows.GetChild(i).gameObject)
            .Where(c => c.activeInHierarchy).Select(c => c.name)));
        foreach (var g in live)
        {
            foreach (var text in g.GetComponents<Text>())
                if (text.enabled && !string.IsNullOrEmpty(text.text)) sb.AppendLine($"  {Path(g.transform)}: {text.text}");
            foreach (var slider in g.GetComponents<Slider>())
                sb.AppendLine($"  {Path(g.transform)} = {slider.value.ToString("0.##", Inv)}");
            if (g.GetComponent<Button>()) sb.AppendLine($"  [{g.name}]");
        }
        foreach (var label in GUILayout.Drawn)
            sb.AppendLine("  overlay: " + label.text.Replace("\n", " | "));
        return sb.ToString().TrimEnd();
    }
}
