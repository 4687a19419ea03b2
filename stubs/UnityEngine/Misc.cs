// Stand-in for the Unity engine (UnityEngine): Time, Debug, Input, KeyCode, Screen, Application, SystemInfo, PlayerPrefs and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// Game time: a fixed step of 1/30 s per frame (advanced by GameLoop.Step).
    public static class Time
    {
        public const float step = 1f / 30f;
        internal static float s_time, s_unscaledTime, s_realtime;
        internal static int s_frameCount;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.333f;
        public static float time { get { return s_time; } }
        public static float timeSinceLevelLoad { get { return s_time; } }
        public static float unscaledTime { get { return s_unscaledTime; } }
        public static float deltaTime { get { return step * timeScale; } }
        public static float unscaledDeltaTime { get { return step; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float realtimeSinceStartup { get { return s_realtime; } }
        public static int frameCount { get { return s_frameCount; } }
        internal static void Advance()
        {
            s_time += deltaTime; s_unscaledTime += step; s_realtime += step; s_frameCount++;
        }
        internal static void Reset() { s_time = s_unscaledTime = s_realtime = 0f; s_frameCount = 0; timeScale = 1f; }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// Log lines go to the standard error stream (the console's standard output is the game screen).
    public static class Debug
    {
        public static bool isDebugBuild = true;
        /// Stand-in extra: where log lines go (null: the standard error stream).
        public static TextWriter writer;

        static void Write(string kind, object message)
        {
            TextWriter w = writer ?? Console.Error;
            lock (w) w.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    /// Keys pressed with the console's `key NAME` command are down for one frame; there is no mouse or touch.
    public static class Input
    {
        static HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_pending = new HashSet<KeyCode>();
        public static Vector3 mousePosition = Vector3.zero;
        public static bool multiTouchEnabled = true;
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
        public static bool anyKey { get { return s_down.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }
        public static string inputString { get { return ""; } }

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButton(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButton(string buttonName) { return false; }

        static KeyCode Parse(string name)
        {
            KeyCode k;
            return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
        }

        /// Stand-in extra: presses a key for the next frame.
        internal static void Press(KeyCode key) { s_pending.Add(key); }
        internal static void BeginFrame() { s_down.Clear(); s_down.UnionWith(s_pending); s_pending.Clear(); }
        internal static void Reset() { s_down.Clear(); s_pending.Clear(); }
    }

    public sealed class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
        public static float dpi = 320f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static bool fullScreen;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 30 }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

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
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool runInBackground = true;
        public static int targetFrameRate = 30;
        public static string version = "1.0";
        public static string productName = "Game";
        public static string identifier = "game";
        public static string bundleIdentifier { get { return identifier; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static SystemLanguage systemLanguage = SystemLanguage.ChineseSimplified;
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static void Quit() { GameLoop.quitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = PlayerPrefs.GetString("__deviceUniqueIdentifier", "");
                if (id == "") { id = Guid.NewGuid().ToString("N"); PlayerPrefs.SetString("__deviceUniqueIdentifier", id); }
                return id;
            }
        }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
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

    // ---- attributes (no effect here) ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    [AttributeUsage(AttributeTargets.Field)] public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
