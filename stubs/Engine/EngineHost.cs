// Stands in for the Unity engine: the host API that the start and the tests use (frames, scenes, input, settings) and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static string s_dataPath, s_resPath;
        public static string PersistentDataPath
        {
            get { return s_dataPath ?? (s_dataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "savedata")); }
            set { s_dataPath = value; PlayerPrefs.Load(); }
        }
        public static string ResourcesPath { get { return s_resPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); } set { s_resPath = value; } }
        public static void Reset()
        {
            Runtime.Reset();
            Scenes.s_scenes.Clear(); Scenes.s_pending = -1; Scenes.s_loaded = -1; Scenes.s_pendingOp = null;
            Application.s_quit = false; Time.Reset(); Random.Reset(0); Input.Reset(); Debug.s_errors = 0; Physics.s_contacts.Clear(); Resources.ClearCache(); Caching.s_downloads.Clear();
            PlayerPrefs.Load();
        }
        public static void AddScene(string name, params Type[] rootComponents) { Scenes.s_scenes.Add(new KeyValuePair<string, Type[]>(name, rootComponents)); }
        public static void LoadScene(int index) { Scenes.Request(index); }
        public static int LoadedLevel { get { return Scenes.s_loaded; } }
        public static string LoadedLevelName { get { return Scenes.s_loaded >= 0 ? Scenes.s_scenes[Scenes.s_loaded].Key : ""; } }
        public static void Step() { Runtime.Step(); }
        public static void Run(int frames) { for (int i = 0; i < frames; i++) Runtime.Step(); }
        public static int ErrorCount { get { return Debug.s_errors; } }
        public static bool HasQuit { get { return Application.s_quit; } }
        public static void PressKey(KeyCode key) { Input.s_keysNext.Add(key); }
        public static void Swipe(Vector2 from, Vector2 to, int frames)
        {
            frames = Math.Max(1, frames);
            for (int i = 0; i <= frames; i++) Input.s_queue.Enqueue(new KeyValuePair<Vector2, bool>(Vector2.Lerp(from, to, i / (float)frames), true));
            Input.s_queue.Enqueue(new KeyValuePair<Vector2, bool>(to, false));
        }
        public static void SetSeed(int seed) { Random.Reset(seed); }
        // the rest of a scene file, set by the start: called with a scene's filled roots before any of them wakes
        public static Action<string, GameObject[]> SceneBuilt;
        // called with a scene's roots once they have woken (Awake, OnEnable), before the first frame
        public static Action<string, GameObject[]> SceneWoken;
        // the scene file's word on a null reference that loading fills (Default: a part beside the holder or its container
        // of that type, the scene's one object of a shared type, else a new part; an object hidden unless Shown)
        public static Func<System.Reflection.FieldInfo, FillAs> FillRule;
        // fills a component's null references as scene loading does (for a part the start adds to a scene)
        public static void Fill(Component c) { Runtime.FillFields(c, Scenes.s_instances, c.transform, 0); }
    }

    public enum FillAs { Default, Empty, Own, Shared, Shown }

    internal static partial class Scenes
    {
        internal static readonly List<KeyValuePair<string, Type[]>> s_scenes = new List<KeyValuePair<string, Type[]>>();
        internal static int s_pending = -1, s_loaded = -1;
        internal static AsyncOperation s_pendingOp;
        internal static Dictionary<Type, Component> s_instances = new Dictionary<Type, Component>();
        internal static AsyncOperation Request(int index)
        {
            if (index < 0 || index >= s_scenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings."); return new AsyncOperation { m_done = true }; }
            s_pending = index;
            return s_pendingOp = new AsyncOperation();
        }
        internal static AsyncOperation Request(string name)
        {
            int i = s_scenes.FindIndex(s => s.Key == name);
            if (i < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return new AsyncOperation { m_done = true }; }
            return Request(i);
        }
        internal static void LoadPending()
        {
            int index = s_pending; var op = s_pendingOp;
            s_pending = -1; s_pendingOp = null;
            foreach (var g in Runtime.GameObjects.Where(x => x.transform.m_parent == null && !x.m_dontDestroy).ToArray()) Runtime.DestroyNow(g);
            s_loaded = index;
            var instances = s_instances = new Dictionary<Type, Component>();
            var roots = new List<GameObject>();
            Runtime.s_suspend++;
            try
            {
                foreach (var t in s_scenes[index].Value)
                {
                    var g = new GameObject(t.Name);
                    roots.Add(g);
                    var c = g.AddComponent(t);
                    foreach (var x in g.m_components) instances[x.GetType()] = x;
                }
                foreach (var g in roots) foreach (var c in g.m_components.ToArray()) Runtime.FillFields(c, instances, g.transform, 0);
                if (EngineHost.SceneBuilt != null) EngineHost.SceneBuilt(s_scenes[index].Key, roots.ToArray());
            }
            finally { Runtime.s_suspend--; }
            Runtime.ActivateScene(roots);
            if (EngineHost.SceneWoken != null) EngineHost.SceneWoken(s_scenes[index].Key, roots.ToArray());
            if (op != null) op.m_done = true;
        }
    }
}
