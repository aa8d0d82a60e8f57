// Stands in for the Unity engine: the player loop (objects, messages, coroutines, invokes, destroys, cloning, triggers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Runtime
    {
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal partial class InvokeEntry { public MonoBehaviour owner; public string method; public float time, rate; }
        internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        internal static int s_suspend;

        internal static void Register(GameObject g) { GameObjects.Add(g); }
        // a prefab-like object outside the scene (a placeholder for missing art)
        internal static GameObject NewAsset(string name, Type component)
        {
            s_suspend++;
            try { var g = new GameObject(name); if (component != null) g.AddComponent(component); GameObjects.Remove(g); foreach (var mb in g.m_components.OfType<MonoBehaviour>()) s_behaviours.Remove(mb); return g; }
            finally { s_suspend--; }
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.m_go = go;
            go.m_components.Add(c);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { if (ctor != null) ctor.Invoke(c, null); else if (c is Behaviour b) b.m_enabled = true; }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            c.m_go = go;
            if (c is MonoBehaviour mb) s_behaviours.Add(mb);
            return c;
        }
        internal static void ComponentAdded(Component c)
        {
            if (s_suspend > 0 || !c.m_go.m_activeH || !(c is MonoBehaviour mb)) return;
            Activate(mb);
        }
        static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_awoken) { mb.m_awoken = true; Message(mb, "Awake"); }
            if (mb.m_enabled && !mb.m_enabledCalled && !mb.m_destroyed && mb.m_go.m_activeH) { mb.m_enabledCalled = true; Message(mb, "OnEnable"); }
        }
        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_enabledCalled) { mb.m_enabledCalled = false; Message(mb, "OnDisable"); }
            StopCoroutines(c => c.m_owner == mb);
            s_invokes.RemoveAll(i => i.owner == mb);
        }
        internal static void RefreshActive(GameObject g)
        {
            if (s_suspend > 0) return;
            var p = g.transform.m_parent;
            bool h = !g.m_destroyed && g.m_activeSelf && (p == null || p.gameObject.m_activeH);
            if (h != g.m_activeH)
            {
                g.m_activeH = h;
                foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.m_destroyed || g.m_activeH != h) continue;
                    if (h) Activate(mb); else Deactivate(mb);
                }
            }
            foreach (var c in g.transform.m_children.ToArray()) RefreshActive(c.gameObject);
        }
        // a loaded scene: the whole scene is active before the first Awake (FindObjectOfType in an Awake sees
        // objects not awoken yet), then each object's behaviours get Awake and OnEnable, parents first
        internal static void ActivateScene(List<GameObject> roots)
        {
            var all = roots.SelectMany(r => r.transform.Walk()).Select(t => t.gameObject).ToList();
            foreach (var g in all) { var p = g.transform.m_parent; g.m_activeH = !g.m_destroyed && g.m_activeSelf && (p == null || p.gameObject.m_activeH); }
            foreach (var g in all)
                foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                    if (g.m_activeH && !mb.m_destroyed) Activate(mb);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || s_suspend > 0 || !mb.m_go.m_activeH || !mb.m_awoken) return;
            if (mb.m_enabled && !mb.m_enabledCalled) { mb.m_enabledCalled = true; Message(mb, "OnEnable"); }
            else if (!mb.m_enabled && mb.m_enabledCalled) { mb.m_enabledCalled = false; Message(mb, "OnDisable"); }
        }

        // ---- messages by name
        static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
        static MethodInfo[] Methods(Type t, string name)
        {
            if (s_methods.TryGetValue((t, name), out var m)) return m;
            var list = new List<MethodInfo>();
            for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                list.AddRange(x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name && !mi.IsGenericMethodDefinition && !list.Any(o => o.GetBaseDefinition() == mi.GetBaseDefinition())));
            return s_methods[(t, name)] = list.ToArray();
        }
        internal static bool HasMethod(object target, string name) { return Methods(target.GetType(), name).Length > 0; }
        // calls target.name(arg) if it exists; returns whether a method was found
        internal static bool Call(object target, string name, object arg, bool withArg)
        {
            var ms = Methods(target.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo pick = null;
            // a method fits when the value fills its first parameter (or it takes none) and the rest have defaults
            Func<MethodInfo, int, bool> fits = (m, given) => m.GetParameters().Skip(given).All(p => p.HasDefaultValue);
            if (withArg && arg != null) pick = ms.FirstOrDefault(m => m.GetParameters().Length >= 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg) && fits(m, 1));
            if (pick == null) pick = ms.FirstOrDefault(m => fits(m, 0))
                ?? (withArg && arg == null ? ms.FirstOrDefault(m => m.GetParameters().Length >= 1 && !m.GetParameters()[0].ParameterType.IsValueType && fits(m, 1)) : null);
            if (pick == null) return false;
            var ps = pick.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = i == 0 && withArg && arg != null && ps[0].ParameterType.IsInstanceOfType(arg) ? arg : ps[i].HasDefaultValue ? ps[i].DefaultValue : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            object r = null;
            try { r = pick.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            // Any message method on a MonoBehaviour that returns an IEnumerator is started as a
            // coroutine here, Awake and Update included. Unity runs Start and some event messages
            // as coroutines but not Awake, Update, LateUpdate or FixedUpdate.
            if (r is IEnumerator en && target is MonoBehaviour mb) StartCoroutine(mb, en);
            return true;
        }
        internal static void Message(object target, string name) { Call(target, name, null, false); }
        internal static void Message(object target, string name, object arg) { Call(target, name, arg, true); }
        internal static void Invoke(object target, string name) { Call(target, name, null, false); }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.m_destroyed || !owner.m_go.m_activeH)
            { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!"); return null; }
            var co = new Coroutine { m_owner = owner, m_root = routine };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in s_coroutines.Where(which).ToArray()) { c.m_done = true; s_coroutines.Remove(c); }
        }
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                var top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; co.m_stack.Clear(); }
                if (co.m_done) return;
                if (!moved)
                {
                    if (co.m_stack.Count > 0) co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        co.m_done = true; s_coroutines.Remove(co);
                        foreach (var waiter in s_coroutines.Where(x => x.m_wait == co).ToArray()) Advance(waiter);
                        return;
                    }
                    continue;
                }
                var cur = top.Current;
                co.m_wait = cur; co.m_waitFrame = Time.frameCount;
                if (cur is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                if (cur is Coroutine other && other.m_done) continue;
                if (cur is WaitForSeconds w) co.m_waitUntil = Time.time + w.m_Seconds;
                return;
            }
        }
        internal enum Phase { Fixed, Update, EndOfFrame }
        static void RunCoroutines(Phase phase)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                var w = co.m_wait;
                bool ready;
                switch (phase)
                {
                    case Phase.Fixed: ready = w is WaitForFixedUpdate && co.m_waitFrame < Time.frameCount; break;
                    case Phase.EndOfFrame: ready = w is WaitForEndOfFrame; break;
                    default:
                        ready = w is WaitForSeconds ? Time.time >= co.m_waitUntil - 1e-5f
                            : w is Coroutine c ? c.m_done
                            : w is WWW www ? www.isDone
                            : w is AsyncOperation op ? op.isDone
                            : w is WaitForFixedUpdate || w is WaitForEndOfFrame ? false
                            : co.m_waitFrame < Time.frameCount;
                        break;
                }
                if (ready) Advance(co);
            }
        }

        // ---- invokes
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            if (!HasMethod(mb, method)) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            s_invokes.Add(new InvokeEntry { owner = mb, method = method, time = Time.time + Math.Max(0f, time), rate = rate });
        }
        static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(i) || Time.time < i.time - 1e-5f) continue;
                if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
                if (i.rate > 0) i.time += i.rate; else s_invokes.Remove(i);
                Message(i.owner, i.method);
            }
        }

        // ---- destroy
        internal static void ScheduleDestroy(Object o, float t) { s_destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
        static void RunDestroys()
        {
            var due = s_destroys.Where(d => d.Value <= Time.time + 1e-5f).ToList();
            s_destroys.RemoveAll(due.Contains);
            foreach (var d in due) if (!d.Key.m_destroyed) DestroyNow(d.Key);
        }
        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject g)
            {
                var all = g.transform.Walk().Select(t => t.gameObject).ToList();
                var mbs = all.SelectMany(x => x.m_components.OfType<MonoBehaviour>()).Where(m => !m.m_destroyed).ToList();
                foreach (var mb in mbs) Deactivate(mb);
                foreach (var mb in mbs) if (mb.m_awoken && !mb.m_destroyed) Message(mb, "OnDestroy");
                foreach (var x in all)
                {
                    x.m_destroyed = true; x.m_activeH = false;
                    foreach (var c in x.m_components) { c.m_destroyed = true; if (c is MonoBehaviour mb) s_behaviours.Remove(mb); }
                    GameObjects.Remove(x);
                }
                g.transform.SetParentRaw(null);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb) { Deactivate(mb); if (mb.m_awoken) Message(mb, "OnDestroy"); s_behaviours.Remove(mb); }
                c.m_destroyed = true;
                c.m_go.m_components.Remove(c);
            }
            else { o.m_destroyed = true; if (o is ScriptableObject) { Message(o, "OnDisable"); Message(o, "OnDestroy"); } }
        }

        // ---- per frame
        static void ForEachRunning(string msg)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_started && mb.m_enabled && mb.m_go.m_activeH) Message(mb, msg);
        }
        static void RunStarts()
        {
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_started && mb.m_awoken && !mb.m_destroyed && mb.m_enabled && mb.m_go.m_activeH) { mb.m_started = true; Message(mb, "Start"); }
        }
        internal static void Step()
        {
            if (Application.s_quit) return; // the app has quit: no more frames
            if (Scenes.s_pending >= 0) Scenes.LoadPending();
            Time.Advance();
            Input.Advance();
            RunStarts();
            if (Time.timeScale > 0)
            {
                // FixedUpdate runs exactly once per frame here whenever timeScale is above zero,
                // whatever time has passed. Unity steps it on a fixed timestep, so one frame may
                // run it zero, one or several times.
                ForEachRunning("FixedUpdate");
                RunCoroutines(Phase.Fixed);
                Physics.Check();
                RunStarts();
            }
            ForEachRunning("Update");
            RunCoroutines(Phase.Update);
            ForEachRunning("LateUpdate");
            RunInvokes();
            RunCoroutines(Phase.EndOfFrame);
            RunDestroys();
            if (Scenes.s_pending >= 0) Scenes.LoadPending();
        }
        internal static void Reset()
        {
            foreach (var g in GameObjects.Where(x => x.transform.m_parent == null).ToArray()) DestroyNow(g);
            GameObjects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear(); s_suspend = 0;
        }

        // ---- cloning (Instantiate) and serialized fields
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }
        static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }
        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(ScriptableObject) && x != typeof(Object) && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsEngineType(x) ? !f.IsStatic && !f.IsLiteral : IsSerialized(f) && CanSerialize(f.FieldType, true)) yield return f;
        }
        // what Unity's serializer keeps: plain values, engine objects, [Serializable] classes, and arrays/lists of these
        static bool CanSerialize(Type t, bool allowCollection)
        {
            // Every value type passes this check, including custom structs without [Serializable].
            // Unity's serializer keeps a custom struct only when it is marked [Serializable].
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return CanSerialize(t.GetElementType(), false);
            if (allowCollection && IsListType(t)) return CanSerialize(t.GetGenericArguments()[0], false);
            return IsPlainSerializable(t);
        }
        static bool IsListType(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool IsPlainSerializable(Type t) { return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType && !IsListType(t)) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null; }
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (IsListType(v.GetType()))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in (IList)v) n.Add(CopyValue(e, map, depth));
                return n;
            }
            // Past eight nested levels the value is returned as is, so the clone shares that
            // object with the original. Unity's serializer copies nested serializable classes,
            // with a depth limit of ten.
            if (depth < 8 && IsPlainSerializable(v.GetType()))
            {
                var n = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, n, SerializedFields(v.GetType()), map, depth + 1);
                return n;
            }
            return v;
        }
        static void CopyFields(object from, object to, IEnumerable<FieldInfo> fields, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in fields) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                var n = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, n, SerializedFields(original.GetType()), new Dictionary<Object, Object>(), 0);
                n.name = original.name + "(Clone)";
                return n;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            s_suspend++;
            try
            {
                copy = CloneTree(go, parent, map);
                copy.name = go.name + "(Clone)";
                foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, SerializedFields(c.GetType()), map, 0);
                if (pos.HasValue) copy.transform.position = pos.Value;
                if (rot.HasValue) copy.transform.rotation = rot.Value;
            }
            finally { s_suspend--; }
            RefreshActive(copy);
            return original is Component oc ? map[oc] : copy;
        }
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, parent, Type.EmptyTypes) { tag = src.tag, layer = src.layer };
            g.m_activeSelf = src.m_activeSelf;
            map[src] = g; map[src.transform] = g.transform;
            var t = g.transform; t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            foreach (var c in src.m_components) if (!(c is Transform) && !c.m_destroyed)
                {
                    var n = CreateComponent(g, c.GetType());
                    if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                    map[c] = n;
                }
            foreach (var ch in src.transform.m_children.ToArray()) CloneTree(ch.gameObject, t, map);
            return g;
        }

        // ---- scene loading: fill null serialized fields as a saved scene would have them
        // a type that keeps its one instance in a static field or property of its own type
        static readonly Dictionary<Type, bool> s_singletons = new Dictionary<Type, bool>();
        static bool IsSingleton(Type t)
        {
            if (!s_singletons.TryGetValue(t, out var s))
                s_singletons[t] = s = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(x => x.FieldType == t)
                    || t.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(x => x.PropertyType == t);
            return s;
        }
        internal static void FillFields(object target, Dictionary<Type, Component> instances, Transform owner, int depth)
        {
            if (depth > 8) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (IsEngineType(f.DeclaringType)) continue;
                var cur = f.GetValue(target);
                if (cur != null)
                {
                    // a plain serializable value made by a field initializer: its own references are filled too
                    if (!(cur is Object) && IsPlainSerializable(cur.GetType())) FillFields(cur, instances, owner, depth + 1);
                    continue;
                }
                var ft = f.FieldType;
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (IsListType(ft)) v = Activator.CreateInstance(ft);
                else if (ft == typeof(GameObject)) { var g = new GameObject(f.Name, owner, Type.EmptyTypes); g.m_activeSelf = EngineHost.FillRule != null && EngineHost.FillRule(f) == FillAs.Shown; v = g; }
                else if (ft == typeof(Transform)) v = new GameObject(f.Name, owner, Type.EmptyTypes).transform;
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(MonoBehaviour) && ft != typeof(Behaviour) && ft != typeof(Component))
                {
                    // the scene file's word first: left empty, a part of its own, or the scene's one object of that type
                    var rule = EngineHost.FillRule == null ? FillAs.Default : EngineHost.FillRule(f);
                    if (rule == FillAs.Empty) continue;
                    var own = owner == null ? null : owner.gameObject;
                    bool game = ft.Assembly != typeof(Object).Assembly;
                    Component found = null;
                    if (rule != FillAs.Own)
                    {
                        // a part beside the holder (never the holder itself), else for the game's types the holder's container of that type
                        found = own?.m_components.FirstOrDefault(c => c != target && !c.m_destroyed && ft.IsInstanceOfType(c)) ?? (ft == typeof(Rigidbody) && own != null ? own.AddComponent(ft) : null);
                        for (var p = owner?.m_parent; found == null && game && p != null; p = p.m_parent) found = p.gameObject.m_components.FirstOrDefault(c => c.GetType() == ft);
                    }
                    // one object the scene shares: a root, a singleton, a camera, or what the scene file names as one
                    bool shared = rule == FillAs.Shared || ft == typeof(Camera) || IsSingleton(ft) || instances.Values.Any(c => c.GetType() == ft);
                    if (found == null && shared)
                        found = instances.Values.Concat(GameObjects.SelectMany(g => g.m_components)).FirstOrDefault(c => !c.m_destroyed && (c.GetType() == ft || (rule == FillAs.Shared || IsSingleton(ft)) && ft.IsInstanceOfType(c)));
                    if (found == null)
                    {
                        // a part named after one of the holder's objects and more (fourthButtonText after fourthButton) sits in that object
                        var named = typeof(MonoBehaviour).IsAssignableFrom(ft) ? SerializedFields(target.GetType()).Where(x => x.FieldType == typeof(GameObject) && f.Name.Length > x.Name.Length && f.Name.StartsWith(x.Name))
                            .OrderBy(x => x.Name.Length).Select(x => x.GetValue(target) as GameObject).LastOrDefault(x => x != null && x.transform.m_parent == owner) : null;
                        var g = new GameObject(f.Name, named != null ? named.transform : owner, Type.EmptyTypes);
                        found = g.AddComponent(ft);
                        if (shared) instances[ft] = found;
                        foreach (var c in g.m_components.ToArray()) FillFields(c, instances, g.transform, depth + 1);
                    }
                    v = found;
                }
                else if (IsEngineType(ft) && ft != typeof(Object) && typeof(Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft) && !typeof(ScriptableObject).IsAssignableFrom(ft))
                    v = Resources.Placeholder(ft, f.Name); // art the scene would hold: a blank placeholder
                else if (!typeof(Object).IsAssignableFrom(ft) && IsPlainSerializable(ft))
                {
                    v = Activator.CreateInstance(ft, true);
                    FillFields(v, instances, owner, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }
    }
}
