// Stand-in for the Unity engine (UnityEngine): Time, Debug, Input, KeyCode, Screen, Application, SystemInfo, PlayerPrefs and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// Game time: a fixed step of 1/30 s per frame (advanced by GameLoop.Step); timeScale scales time and deltaTime.
    public static class Time
    {
        public const float step = 1f / 30f;
        static float s_time, s_realtime;
        static int s_frameCount;
        public static float timeScale = 1f;
        public static float time { get { return s_time; } }
        public static float deltaTime { get { return step * timeScale; } }
        /// <summary>
        /// realtimeSinceStartup grows by the fixed step on each frame, so timeScale does not affect
        /// it; Unity instead reports wall-clock time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_realtime; } }
        public static int frameCount { get { return s_frameCount; } }
        internal static void Advance() { s_time += deltaTime; s_realtime += step; s_frameCount++; }
        internal static void Reset() { s_time = s_realtime = 0f; s_frameCount = 0; timeScale = 1f; }
    }

    /// Log lines go to the standard error stream (the console's standard output is the game screen).
    public static class Debug
    {
        /// Stand-in extra: where log lines go (null: the standard error stream).
        public static TextWriter writer;

        static void Write(string kind, object message)
        {
            TextWriter w = writer ?? Console.Error;
            lock (w) w.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, M = 109, R = 114, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftControl = 306, LeftAlt = 308
    }

    /// Keys pressed with the console's `key NAME...` command are down for one frame and come up the next; there is no mouse or touch.
    public static class Input
    {
        static HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_pending = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        public static Vector3 mousePosition = Vector3.zero;
        public static int touchCount { get { return 0; } }
        public static bool anyKey { get { return s_down.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        /// <summary>
        /// GetKey gives the same result as GetKeyDown here, because a pressed key lasts only one
        /// frame; in Unity GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }

        /// Stand-in extra: presses a key for the next frame.
        internal static void Press(KeyCode key) { s_pending.Add(key); }
        internal static void BeginFrame() { s_up.Clear(); s_up.UnionWith(s_down); s_up.ExceptWith(s_pending); s_down.Clear(); s_down.UnionWith(s_pending); s_pending.Clear(); }
        internal static void Reset() { s_down.Clear(); s_pending.Clear(); s_up.Clear(); }
    }

    public sealed class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 720 by 1280 in this stub; Unity reports the real screen or
        /// window size through read-only properties.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        static string s_persistentDataPath;
        /// Stand-in extra: settable; defaults to env GAME_DATA_PATH or ./userdata.
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    s_persistentDataPath = Path.GetFullPath(string.IsNullOrEmpty(env) ? "userdata" : env);
                }
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value == null ? null : Path.GetFullPath(value); }
        }
        /// <summary>
        /// Fixed at LinuxPlayer in this stub; Unity reports the platform the player actually runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// Stand-in extra: settable; false unless the program is started as in the editor (--editor).
        public static bool isEditor;
        public static void Quit() { GameLoop.quitRequested = true; }
    }

    public static class SystemInfo
    {
        /// Made once and kept in the player preferences.
        public static string deviceUniqueIdentifier
        {
            get
            {
                // The identifier lives in PlayerPrefs, so DeleteAll, or DeleteKey on this key,
                // makes a new one appear on the next read; Unity derives it from the device
                // instead.
                string id = PlayerPrefs.GetString("__deviceUniqueIdentifier", "");
                if (id == "") { id = Guid.NewGuid().ToString("N"); PlayerPrefs.SetString("__deviceUniqueIdentifier", id); }
                return id;
            }
        }
        public static string deviceName { get { return Environment.MachineName; } }
    }

    /// Player preferences, kept in `PlayerPrefs.txt` under Application.persistentDataPath (one `key<TAB>type<TAB>value` a line).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (s_values != null && s_loadedFrom == file) return s_values;
                s_values = new Dictionary<string, object>();
                s_loadedFrom = file;
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3) continue;
                        string key = Unescape(p[0]), v = Unescape(p[2]);
                        if (p[1] == "i") s_values[key] = int.Parse(v);
                        else if (p[1] == "f") s_values[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
                        else s_values[key] = v;
                    }
                return s_values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> p in Values)
            {
                string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
                string v = p.Value is float ? ((float)p.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : p.Value.ToString();
                sb.Append(Escape(p.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Every Set writes the whole file at once, while Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        internal static void Reset() { s_values = null; s_loadedFrom = null; }
    }

    // ---- attributes (no effect here, except RequireComponent: AddComponent adds the required types first) ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
