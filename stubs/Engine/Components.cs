// Stands in for the Unity engine: built-in components and assets (colliders with box overlap triggers; rendering, audio, animation inert).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }
        public Bounds bounds
        {
            get
            {
                var lb = LocalBox; var b = new Bounds(transform.TransformPoint(lb.min), Vector3.zero);
                // Boxes the eight transformed corners of the local box, so a rotated sphere or
                // capsule gets a larger box than Unity gives it.
                for (int i = 1; i < 8; i++) b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? lb.min.x : lb.max.x, (i & 2) == 0 ? lb.min.y : lb.max.y, (i & 4) == 0 ? lb.min.z : lb.max.z)));
                return b;
            }
        }
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }
    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
    }
    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBox { get { var s = Vector3.one * radius * 2f; s[direction] = Mathf.Max(height, radius * 2f); return new Bounds(center, s); } }
    }

    public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }
    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        // Moves by velocity each physics step (no gravity or solver), keeping frozen axes.
        internal void Integrate()
        {
            var v = velocity; var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0; if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0; if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            if (v != Vector3.zero) transform.position += v * Time.fixedDeltaTime;
        }
    }

    public partial class Collision { }
    public partial struct RaycastHit { public Collider collider { get; set; } }

    public static partial class Physics
    {
        // Per frame, after FixedUpdate: trigger/collision messages for overlapping collider boxes (one side needs a Rigidbody, as in Unity).
        internal static readonly Dictionary<(int, int), KeyValuePair<Collider, Collider>> s_contacts = new Dictionary<(int, int), KeyValuePair<Collider, Collider>>();
        static (int, int) Key(Collider a, Collider b) { return a.m_id < b.m_id ? (a.m_id, b.m_id) : (b.m_id, a.m_id); }
        static IEnumerable<Collider> Live() { return Runtime.GameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).OfType<Collider>().Where(c => c.enabled && !c.m_destroyed); }
        /// <summary>
        /// Tests boxes, not shapes; x and y need real overlap, while faces that only touch on z
        /// already count.
        /// </summary>
        static bool Overlap(Bounds a, Bounds b) { var p = a.min; var q = a.max; var r = b.min; var s = b.max; return p.x < s.x && q.x > r.x && p.y < s.y && q.y > r.y && p.z <= s.z && q.z >= r.z; }
        internal static void Check()
        {
            foreach (var rb in Runtime.GameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).OfType<Rigidbody>().ToArray())
                if (!rb.isKinematic && !rb.m_destroyed) rb.Integrate();
            var cols = Live().ToArray();
            var bodies = cols.Select(c => (object)c.attachedRigidbody).ToArray();
            if (bodies.All(b => b == null)) { s_contacts.Clear(); return; }
            var boxes = cols.Select(c => c.bounds).ToArray();
            var now = new Dictionary<(int, int), KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < cols.Length; i++)
                if (bodies[i] != null)
                    for (int j = 0; j < cols.Length; j++)
                    {
                        // Kinematic isn't checked, so two kinematic bodies also get OnCollision
                        // messages here, unlike in Unity.
                        if (j == i || bodies[j] == bodies[i] || bodies[j] != null && j < i || !Overlap(boxes[i], boxes[j])) continue;
                        var k = Key(cols[i], cols[j]);
                        now[k] = i < j ? new KeyValuePair<Collider, Collider>(cols[i], cols[j]) : new KeyValuePair<Collider, Collider>(cols[j], cols[i]);
                    }
            foreach (var kv in now) Send(kv.Value.Key, kv.Value.Value, s_contacts.ContainsKey(kv.Key) ? "Stay" : "Enter");
            foreach (var kv in s_contacts.ToArray())
                if (!now.ContainsKey(kv.Key) && kv.Value.Key && kv.Value.Value && kv.Value.Key.gameObject.activeInHierarchy && kv.Value.Value.gameObject.activeInHierarchy)
                    Send(kv.Value.Key, kv.Value.Value, "Exit");
            s_contacts.Clear();
            foreach (var kv in now) s_contacts[kv.Key] = kv.Value;
        }
        static void Send(Collider a, Collider b, string what)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            SendTo(a, b, trigger, what); SendTo(b, a, trigger, what);
        }
        static void SendTo(Collider self, Collider other, bool trigger, string what)
        {
            if (self.m_destroyed || !self.gameObject.activeInHierarchy) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody; if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            // OnCollision handlers get a Collision built with no contact, collider or velocity
            // data, where Unity's Collision carries them.
            object arg = trigger ? (object)other : new Collision();
            foreach (var g in targets) foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.m_destroyed) Runtime.Message(mb, (trigger ? "OnTrigger" : "OnCollision") + what, arg);
        }
    }

    public partial class Renderer : Component
    {
        Material[] m_materials = { new Material((Shader)null) };
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Gives the shared material itself, whereas Unity's material property hands out a
        /// per-renderer copy on first access.
        /// </summary>
        public Material material { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { m_materials = new[] { value }; } }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); }
    public partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
    }

    public partial class Shader : Object { }
    public partial class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        Material() : this((Shader)null) { }
        public Material(Shader shader) { name = shader?.name ?? "Material"; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        T Get<T>(string k, T d) { return m_props.TryGetValue(k, out var v) && v is T t ? t : d; }
        public void SetTexture(string n, Texture t) { m_props[n] = t; }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
    }
    public enum TextureFormat { RGBA32 = 4 }
    public enum FilterMode { }
    public partial class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
    }
    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
        public Texture2D() : this(2, 2) { }
        /// <summary>
        /// Nothing is decoded: any non-empty data gives true and the size stays as it was, whereas
        /// Unity decodes the image and resizes the texture.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public partial class Camera : Behaviour
    {
        /// <summary>
        /// With no enabled camera tagged MainCamera, this falls back to any enabled camera, where
        /// Unity gives null.
        /// </summary>
        public static Camera main { get { var all = Runtime.GameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).OfType<Camera>().Where(c => c.enabled).ToList(); return all.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? all.FirstOrDefault(); } }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); } }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        /// <summary>
        /// Setting aspect is ignored; in Unity it overrides the ratio.
        /// </summary>
        public float aspect { get { return pixelWidth / Mathf.Max(1f, pixelHeight); } set { } }
        // Orthographic mapping: a screen pixel is (2 * orthographicSize / screen height) world units; the camera looks along +z.
        float UnitsPerPixel { get { return orthographicSize * 2f / Mathf.Max(1f, pixelHeight); } }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var pr = pixelRect; float u = UnitsPerPixel;
            return transform.TransformPoint(new Vector3((p.x - pr.center.x) * u, (p.y - pr.center.y) * u, p.z));
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) { var pr = pixelRect; return ScreenToWorldPoint(new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z)); }
    }

    public partial class AudioClip : Object { }
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>
        /// Audio is silent: playing does nothing and isPlaying is always false, unlike in Unity.
        /// </summary>
        public bool isPlaying { get { return false; } }
        public void Play() { }
        public void PlayDelayed(float delay) { }
        public void Stop() { }
        public void Pause() { }
        public void UnPause() { }
    }

    public partial class ParticleSystem : Component
    {
        bool m_playing; float m_start;
        public bool isPlaying { get { return m_playing && (loop || Time.time < m_start + startDelay + duration + startLifetime); } }
        public bool isPaused { get; private set; }
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float time { get; set; }
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float gravityModifier { get; set; }
        public bool enableEmission { get; set; } = true;
        public void Play() { Play(true); }
        public void Play(bool withChildren) { if (!isPaused || !m_playing) m_start = Time.time; m_playing = true; isPaused = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_playing = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(false); }
        /// <summary>
        /// Clear does nothing here, whereas Unity's Clear removes the live particles.
        /// </summary>
        public void Clear() { }
    }

    public partial class AnimationClip : Object { public float length { get; set; } = 1f; }
    public partial class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
    }
    public partial class Animation : Behaviour
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }
        public void AddClip(AnimationClip c, string newName) { RemoveClip(newName); m_states.Add(new AnimationState { name = newName, clip = c }); }
        public void RemoveClip(string name) { m_states.RemoveAll(s => s.name == name); }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        /// <summary>
        /// Only checks that the clip is registered; nothing is sampled or animated.
        /// </summary>
        public bool Play(string animation) { return this[animation] != null; }
    }

    public partial struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
        /// <summary>
        /// Tangents are dropped, and Evaluate interpolates linearly between keys, where Unity's
        /// curve is a Hermite spline that uses them.
        /// </summary>
        public Keyframe(float time, float value, float inTangent, float outTangent) : this(time, value) { }
    }
    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] m_keys;
        public AnimationCurve() { m_keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { m_keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        public int length { get { return m_keys.Length; } }
        public float Evaluate(float time)
        {
            if (m_keys.Length == 0) return 0f;
            if (time <= m_keys[0].time) return m_keys[0].value;
            var last = m_keys[m_keys.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 1; i < m_keys.Length; i++)
                if (time <= m_keys[i].time) { var a = m_keys[i - 1]; var b = m_keys[i]; float d = b.time - a.time; return d <= 0 ? b.value : a.value + (b.value - a.value) * (time - a.time) / d; }
            return last.value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
    }
}
