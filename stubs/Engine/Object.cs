// Stands in for the Unity engine: Object, GameObject, Component, Behaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_nextId = 1;
        internal int m_id = s_nextId++;
        internal bool m_destroyed;
        internal bool m_dontDestroy;
        string m_name;
        public virtual string name { get { return m_name; } set { m_name = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override int GetHashCode() { return m_id; }
        public override bool Equals(object other) { var o = other as Object; if (other != null && o == null) return false; return this == o; }
        static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); if (an || bn) return an && bn; return ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Runtime.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroy = true; else if (target != null) target.m_dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Clone(original, null, null, null); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return Runtime.GameObjects.Where(g => g.activeInHierarchy).ToArray();
            return Runtime.GameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components)
                .Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public partial class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_activeH;
        Transform m_transform;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components) : this(name, null, components) { }
        internal GameObject(string name, Transform parent, Type[] components)
        {
            this.name = name;
            m_transform = (Transform)Runtime.CreateComponent(this, typeof(Transform));
            if (parent != null) m_transform.SetParentRaw(parent);
            Runtime.Register(this);
            foreach (var t in components) AddComponent(t);
            Runtime.RefreshActive(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeH; } }
        public void SetActive(bool value) { if (m_activeSelf == value || m_destroyed) return; m_activeSelf = value; Runtime.RefreshActive(this); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            // Only the first type named by each RequireComponent is added here. Unity's attribute
            // can name up to three types and adds every one that is missing.
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            var c = Runtime.CreateComponent(this, type);
            Runtime.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal IEnumerable<Component> Live() { return m_components.Where(c => !c.m_destroyed); }
        public Component GetComponent(Type type) { return type == null ? null : Live().FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return Live().Where(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }
        IEnumerable<GameObject> Down(bool includeInactive) { return transform.Walk().Select(t => t.gameObject).Where(g => includeInactive || g.activeInHierarchy); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return Down(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Down(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Down(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
        IEnumerable<GameObject> Up() { for (var t = transform; t != null; t = t.parent) yield return t.gameObject; }
        public Component GetComponentInParent(Type type) { return Up().Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return Up().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray(); }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in Runtime.GameObjects.Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
                { var t = r.transform.Find(parts[1]); if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
                return null;
            }
            return Runtime.GameObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        /// <summary>
        /// Any tag string that matches no active object gives null in this stub. Unity throws a
        /// UnityException when the tag is not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Runtime.GameObjects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in Live().OfType<MonoBehaviour>().ToArray()) any |= Runtime.Call(c, methodName, value, true);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var g in Down(false).ToArray()) foreach (var c in g.Live().OfType<MonoBehaviour>().ToArray()) any |= Runtime.Call(c, methodName, parameter, true);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }

    public partial class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go?.transform; } }
        public override string name { get { return m_go?.name; } set { if (m_go != null) m_go.name = value; } }
        public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
        public Component GetComponent(Type type) { return m_go.GetComponent(type); }
        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
        public Component[] GetComponentsInParent(Type t, bool includeInactive = false) { return m_go.GetComponentsInParent(t, includeInactive); }
        public void SendMessage(string m, object v) { m_go.SendMessage(m, v); }
    }

    public partial class Behaviour : Component
    {
        internal bool m_enabled = true, m_awoken, m_enabledCalled;
        public bool enabled { get { return m_enabled; } set { if (m_enabled == value) return; m_enabled = value; Runtime.EnabledChanged(this); } }
        public bool isActiveAndEnabled { get { return m_enabled && m_go != null && m_go.activeInHierarchy; } }
    }

    public partial class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { var o = (ScriptableObject)Activator.CreateInstance(type, true); o.name = ""; Runtime.Invoke(o, "Awake"); Runtime.Invoke(o, "OnEnable"); return o; }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
