// Stand-in for UnityEngine's Application, RuntimePlatform, PlayerPrefs, Debug, LogType and
// RemoteSettings (Unity is not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback registered;
        public static event LogCallback logMessageReceived;

        public static bool isEditor => false;
        public static bool isPlaying => true;
        // Android, or the RuntimePlatform that UNITY_PLATFORM names (e.g. IPhonePlayer); settable by the host.
        public static RuntimePlatform platform { get; set; } = PlatformFromEnvironment();
        internal static RuntimePlatform PlatformFromEnvironment() =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android;
        public static string identifier { get; set; } = "com.DefaultCompany.DWTD4";
        public static int targetFrameRate { get; set; } = -1;

        // The folder named by UNITY_PERSISTENT_DATA_PATH (or set by the host), else one under the temp dir.
        static string dataPath;
        public static string persistentDataPath
        {
            get
            {
                string path = dataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
            set { dataPath = value; }
        }

        // As a phone closes an app: focus is lost before the PlayerPrefs are saved.
        public static void Quit()
        {
            Host.SetFocus(false);
            PlayerPrefs.Save();
            Host.Quit = true;
        }

        // As Unity's (obsolete) RegisterLogCallback: replaces the previously registered callback.
        public static void RegisterLogCallback(LogCallback handler) { registered = handler; }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            registered?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Console.Out.WriteLine(condition + "\n" + exception.StackTrace);
            Application.Log(condition, exception.StackTrace ?? "", LogType.Exception);
        }
        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // The stack trace handed to the log callbacks is always empty here, while Unity can
            // pass one, depending on the project's stack trace settings for each log type.
            Application.Log(text, "", type);
        }
    }

    // Kept in memory, loaded lazily from playerprefs.txt under persistentDataPath, written on Save
    // and on Application.Quit. One key a line: key<TAB>type (i, f, s)<TAB>value, escaped.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> cache;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (cache != null) return cache;
                cache = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Unescape(parts[0]), value = Unescape(parts[2]);
                        cache[key] = parts[1] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                            : parts[1] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
                    }
                return cache;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { Prefs.Remove(key); }
        public static void DeleteAll() { Prefs.Clear(); }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var pair in Prefs)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(pair.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    // Remote values held in memory; none at start (as when offline). The host sets them.
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out var v) ? Convert.ToSingle(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static bool GetBool(string key, bool defaultValue = false) { return values.TryGetValue(key, out var v) ? Convert.ToBoolean(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : defaultValue; }

        // Host side.
        public static void Set(string key, object value) { values[key] = value; }
        public static void RaiseUpdated() { Updated?.Invoke(); }
        internal static void Clear() { values.Clear(); Updated = null; }
    }
}
