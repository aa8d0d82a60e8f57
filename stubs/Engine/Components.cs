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
                for (int i = 1; i < 8; i++) b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? lb.min.x : lb.max.x, (i & 2) == 0 ? lb.min.y : lb.max.y, (i & 4) == 0 ? lb.min.z : lb.max.z)));
                return b;
            }
        }
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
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

    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float drag { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void Sleep() { velocity = Vector3.zero; }
        // Moves by velocity each physics step (no gravity or solver), keeping frozen axes.
        internal void Integrate()
        {
            var v = velocity; var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0; if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0; if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            if (v != Vector3.zero) transform.position += v * Time.fixedDeltaTime;
        }
    }

    public partial class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider?.gameObject; } }
        public Transform transform { get { return collider?.transform; } }
        public Rigidbody rigidbody { get { return collider?.attachedRigidbody; } }
    }
    public partial struct Ray
    {
        Vector3 m_o, m_d;
        public Ray(Vector3 origin, Vector3 direction) { m_o = origin; m_d = direction.normalized; }
        public Vector3 origin { get { return m_o; } set { m_o = value; } }
        public Vector3 direction { get { return m_d; } set { m_d = value.normalized; } }
    }
    public partial struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider?.transform; } }
        public Rigidbody rigidbody { get { return collider?.attachedRigidbody; } }
    }
    public partial struct LayerMask
    {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask m) { return m.m_Mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }
    }

    public static partial class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool Raycast(Ray ray) { return false; }
        public static bool Raycast(Ray ray, float maxDistance) { return false; }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) { hit = default; return false; }

        // Per frame, after FixedUpdate: trigger/collision messages for overlapping collider boxes (one side needs a Rigidbody, as in Unity).
        internal static readonly Dictionary<(int, int), KeyValuePair<Collider, Collider>> s_contacts = new Dictionary<(int, int), KeyValuePair<Collider, Collider>>();
        static (int, int) Key(Collider a, Collider b) { return a.m_id < b.m_id ? (a.m_id, b.m_id) : (b.m_id, a.m_id); }
        static IEnumerable<Collider> Live() { return Runtime.GameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).OfType<Collider>().Where(c => c.enabled && !c.m_destroyed); }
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
            object arg = trigger ? (object)other : new Collision { collider = other };
            foreach (var g in targets) foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.m_destroyed) Runtime.Message(mb, (trigger ? "OnTrigger" : "OnCollision") + what, arg);
        }
    }

    public partial class Renderer : Component
    {
        Material[] m_materials = { new Material((Shader)null) };
        public bool enabled { get; set; } = true;
        public Material material { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { m_materials = new[] { value }; } }
        public Material[] materials { get { return m_materials; } set { m_materials = value ?? new Material[0]; } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SpriteRenderer : Renderer { public Sprite sprite { get; set; } public Color color { get; set; } = Color.white; public bool flipX { get; set; } public bool flipY { get; set; } }
    public partial class LineRenderer : Renderer
    {
    }
    public partial class TrailRenderer : Renderer { public float time { get; set; } = 5f; public float startWidth { get; set; } = 1f; public float endWidth { get; set; } = 1f; }
    public partial class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }
    public partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
    }

    public partial class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
        public int renderQueue { get; set; } = 2000;
    }
    public partial class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        Material() : this((Shader)null) { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.m_props) m_props[kv.Key] = kv.Value; }
        public Material(string contents) { name = "Material"; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        T Get<T>(string k, T d) { return m_props.TryGetValue(k, out var v) && v is T t ? t : d; }
        public void SetColor(string n, Color c) { m_props[n] = c; }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public void SetTexture(string n, Texture t) { m_props[n] = t; }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public void SetFloat(string n, float f) { m_props[n] = f; }
        public float GetFloat(string n) { return Get(n, 0f); }
    }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public partial class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }
    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
        public Texture2D() : this(2, 2) { }
        public TextureFormat format { get; private set; }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }
    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public partial class Camera : Behaviour
    {
        public static Camera main { get { var all = Runtime.GameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).OfType<Camera>().Where(c => c.enabled).ToList(); return all.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? all.FirstOrDefault(); } }
        public static Camera current { get { return main; } }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); } }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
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
    public enum LightType { Spot, Directional, Point, Area }
    public partial class Light : Behaviour { public Color color { get; set; } = Color.white; public float intensity { get; set; } = 1f; public float range { get; set; } = 10f; public LightType type { get; set; } = LightType.Point; }

    public partial class AudioClip : Object { public float length { get; set; } public int samples { get; set; } public int channels { get; set; } = 1; public int frequency { get; set; } = 44100; public bool isReadyToPlay { get { return true; } } }
    public partial class AudioListener : Behaviour { public static float volume { get; set; } = 1f; public static bool pause { get; set; } }
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public int priority { get; set; } = 128;
        public bool isPlaying { get { return false; } }
        public void Play() { }
        public void Play(ulong delay) { }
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
        public bool playOnAwake { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float time { get; set; }
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public float gravityModifier { get; set; }
        public bool enableEmission { get; set; } = true;
        public void Play() { Play(true); }
        public void Play(bool withChildren) { if (!isPaused || !m_playing) m_start = Time.time; m_playing = true; isPaused = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_playing = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(false); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { isPaused = true; m_playing = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public partial class AnimationClip : Object { public float length { get; set; } = 1f; public float frameRate { get; set; } = 60f; public WrapMode wrapMode { get; set; } }
    public partial class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip?.length ?? 0f; } }
        public float weight { get; set; }
        public bool enabled { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public partial class Animation : Behaviour
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return false; } }
        public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }
        public void AddClip(AnimationClip c, string newName) { RemoveClip(newName); m_states.Add(new AnimationState { name = newName, clip = c }); }
        public void RemoveClip(string name) { m_states.RemoveAll(s => s.name == name); }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public bool Play() { return clip != null; }
        public bool Play(string animation) { return this[animation] != null; }
        public void Stop() { }
        public void Stop(string name) { }
        public bool IsPlaying(string name) { return false; }
    }

    public partial struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }
    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] m_keys;
        public AnimationCurve() { m_keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { m_keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        public Keyframe[] keys { get { return (Keyframe[])m_keys.Clone(); } set { m_keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); } }
        public Keyframe this[int index] { get { return m_keys[index]; } }
        public int length { get { return m_keys.Length; } }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key) { var l = m_keys.ToList(); l.Add(key); m_keys = l.OrderBy(k => k.time).ToArray(); return Array.IndexOf(m_keys, key); }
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
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) { return Linear(timeStart, valueStart, timeEnd, valueEnd); }
    }
}
