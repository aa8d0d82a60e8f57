// Stands in for the Unity engine: Debug, Application, PlayerPrefs, Resources, Screen, SystemInfo, attributes, enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class Debug
    {
        internal static int s_errors;
        static string S(object m) { return m == null ? "Null" : m.ToString(); }
        public static void Log(object message) { Console.Out.WriteLine(S(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + S(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { s_errors++; Console.Error.WriteLine("Error: " + S(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { s_errors++; Console.Error.WriteLine("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static partial class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
        public static string dataPath { get { return EngineHost.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.ResourcesPath, "StreamingAssets"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get { return "1.0"; } }
        public static string bundleIdentifier { get { return "com.game.mining"; } }
        public static string identifier { get { return bundleIdentifier; } }
        public static void LoadLevel(int index) { Scenes.Request(index); }
        public static void LoadLevel(string name) { Scenes.Request(name); }
        public static AsyncOperation LoadLevelAsync(int index) { return Scenes.Request(index); }
        public static AsyncOperation LoadLevelAsync(string name) { return Scenes.Request(name); }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        internal static bool s_quit;
        public static void Quit()
        {
            // as the phone's player quits: the app pauses, then quits (once)
            if (s_quit) return;
            s_quit = true;
            foreach (var mb in Runtime.s_behaviours.ToArray()) if (!mb.m_destroyed && mb.m_go.m_activeH) Runtime.Message(mb, "OnApplicationPause", true);
            foreach (var mb in Runtime.s_behaviours.ToArray()) if (!mb.m_destroyed) Runtime.Message(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> s_prefs = new Dictionary<string, object>();
        static bool s_loaded;
        static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); } }
        internal static void Load()
        {
            s_loaded = true; s_prefs = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            var raw = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double }) ?? new Dictionary<string, object>();
            foreach (var kv in raw) s_prefs[kv.Key] = kv.Value is long l ? (int)l : kv.Value is double d ? (float)d : (object)(kv.Value?.ToString() ?? "");
        }
        static Dictionary<string, object> P { get { if (!s_loaded) Load(); return s_prefs; } }
        static void Set(string key, object v) { P[key] = v; Save(); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return P.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return P.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return P.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return P.ContainsKey(key); }
        public static void DeleteKey(string key) { if (P.Remove(key)) Save(); }
        public static void DeleteAll() { P.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(P, Formatting.Indented));
        }
    }

    public partial class TextAsset : Object
    {
        byte[] m_bytes;
        public TextAsset() { m_bytes = new byte[0]; }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public static partial class Resources
    {
        static readonly string[] TextExt = { ".txt", ".csv", ".json", ".xml", ".bytes", ".html", ".htm", ".yaml" };
        static string Full(string path) { return Path.Combine(EngineHost.ResourcesPath, path.Replace('\\', '/')); }
        static string FindFile(string path, params string[] exts) { var f = Full(path); return exts.Select(e => f + e).FirstOrDefault(File.Exists); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        // Loaded assets are kept, so loading the same asset again gives the same object (as in Unity).
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
        internal static void ClearCache() { s_cache.Clear(); }
        static Object Cached(string key, Type type, Func<Object> make)
        {
            if (s_cache.TryGetValue((key, type), out var o) && o != null) return o;
            o = make();
            if (o != null) s_cache[(key, type)] = o;
            return o;
        }
        public static Object Load(string path, Type type)
        {
            var name = Path.GetFileName(path);
            bool so = typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject);
            var f = so ? FindFile(path, ".json", ".asset") : type == typeof(TextAsset) || type == typeof(Object) ? FindFile(path, TextExt) ?? FindFile(path, ".asset") : null;
            if (f != null) return FromFile(f, so ? type : typeof(TextAsset));
            if (so || type == typeof(TextAsset) || type == typeof(Object)) return null;
            return Cached("placeholder:" + path, type, () => Placeholder(type, name));
        }
        static Object FromFile(string file, Type type)
        {
            return Cached(Path.GetFullPath(file), type, () =>
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(file), name);
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                JsonConvert.PopulateObject(File.ReadAllText(file), so, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                so.name = name;
                Runtime.Invoke(so, "Awake"); Runtime.Invoke(so, "OnEnable");
                return so;
            });
        }
        internal static Object Placeholder(Type type, string name)
        {
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var g = Runtime.NewAsset(name, type == typeof(GameObject) ? null : type);
                return type == typeof(GameObject) ? g : (Object)g.GetComponent(type);
            }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Full(path);
            if (!Directory.Exists(dir)) return new Object[0];
            bool so = typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject), text = type == typeof(TextAsset) || type == typeof(Object);
            var files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal);
            var result = new List<Object>();
            foreach (var f in files)
            {
                var ext = Path.GetExtension(f).ToLowerInvariant();
                if (so) { if (ext == ".json" || ext == ".asset") result.Add(FromFile(f, type)); }
                else if (text) { if (TextExt.Contains(ext)) result.Add(FromFile(f, typeof(TextAsset))); }
                else result.Add(Cached("placeholder:" + Path.Combine(path, Path.GetFileNameWithoutExtension(f)), type, () => Placeholder(type, Path.GetFileNameWithoutExtension(f))));
            }
            return result.Where(o => o != null).ToArray();
        }
        public static void UnloadAsset(Object assetToUnload) { foreach (var k in s_cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) s_cache.Remove(k); }
    }

    public static partial class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;
    }


    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, Quote = 39, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public partial class UnityException : Exception { public UnityException() { } public UnityException(string message) : base(message) { } public UnityException(string message, Exception inner) : base(message, inner) { } }
    public static partial class Caching
    {
        internal static readonly List<Tuple<string, int, WWW>> s_downloads = new List<Tuple<string, int, WWW>>();
        public static bool IsVersionCached(string url, int version) { return s_downloads.Any(d => d.Item1 == url && d.Item2 == version && d.Item3.isDone && d.Item3.error == null); }
        public static bool enabled { get { return true; } }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    public sealed partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    public sealed partial class ExecuteInEditMode : Attribute { }
    public sealed partial class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public abstract partial class PropertyAttribute : Attribute { public int order { get; set; } }
    public sealed partial class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed partial class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed partial class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed partial class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    public sealed partial class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed partial class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
}
