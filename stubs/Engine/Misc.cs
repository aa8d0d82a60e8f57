// Stands in for the Unity engine: Debug, Application, PlayerPrefs, Resources, Screen, attributes, enums.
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
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + S(message)); }
        public static void LogError(object message) { s_errors++; Console.Error.WriteLine("Error: " + S(message)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { s_errors++; Console.Error.WriteLine("Exception: " + exception); }
    }

    public enum NetworkReachability { ReachableViaLocalAreaNetwork = 2 }

    public static partial class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.ResourcesPath, "StreamingAssets"); } }
        /// <summary>
        /// Always reports a local-area connection, unlike Unity, which reports the device's actual
        /// network state, including NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        public static void LoadLevel(int index) { Scenes.Request(index); }
        public static void LoadLevel(string name) { Scenes.Request(name); }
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
        /// <summary>
        /// Each set writes the whole JSON file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit.
        /// </summary>
        static void Set(string key, object v) { P[key] = v; Save(); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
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
        internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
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
            // A path with no matching file still yields a blank placeholder for any type that is
            // not text or a ScriptableObject, unlike Unity, whose Resources.Load returns null when
            // no asset exists at the path.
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
        /// <summary>
        /// These are fixed defaults of 640 by 960 that callers may set, unlike Unity, where width
        /// and height are read-only and give the real screen or window size.
        /// </summary>
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;
    }

    public enum KeyCode { Escape = 27 }

    public partial class UnityException : Exception { public UnityException() { } public UnityException(string message) : base(message) { } }
    public static partial class Caching
    {
        internal static readonly List<Tuple<string, int, WWW>> s_downloads = new List<Tuple<string, int, WWW>>();
        /// <summary>
        /// Counts only downloads that LoadFromCacheOrDownload started in this process and that
        /// finished without error, unlike Unity, which checks its cache on disk and so remembers
        /// earlier sessions.
        /// </summary>
        public static bool IsVersionCached(string url, int version) { return s_downloads.Any(d => d.Item1 == url && d.Item2 == version && d.Item3.isDone && d.Item3.error == null); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
