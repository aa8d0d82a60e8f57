// Stands in for the Unity engine: Time (fixed frame step) and Input (fed by the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        internal const float Step = 0.02f;
        static double s_time, s_unscaled; static float s_scale = 1f;
        static int s_frame;
        internal static void Reset() { s_time = 0; s_unscaled = 0; s_scale = 1f; s_frame = 0; fixedDeltaTime = Step; }
        internal static void Advance() { s_frame++; s_time += 0.02 * s_scale; s_unscaled += 0.02; }
        public static float time { get { return (float)s_time; } }
        /// <summary>
        /// Every frame lasts a fixed Step of 0.02 scaled by timeScale (0.01 at a scale of 0.5),
        /// unlike Unity, where deltaTime is the measured frame time.
        /// </summary>
        public static float deltaTime { get { return Step * s_scale; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float fixedDeltaTime { get; set; } = Step;
        public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
        public static float timeScale { get { return s_scale; } set { s_scale = Math.Max(0f, value); } }
        public static int frameCount { get { return s_frame; } }
    }

    public static partial class Input
    {
        internal static readonly Queue<KeyValuePair<Vector2, bool>> s_queue = new Queue<KeyValuePair<Vector2, bool>>();
        internal static KeyValuePair<Vector2, bool> s_want;
        internal static HashSet<KeyCode> s_keysNext = new HashSet<KeyCode>(), s_keys = new HashSet<KeyCode>(), s_keysPrev = new HashSet<KeyCode>();
        static Vector2 s_pos;
        static bool s_down, s_prevDown;
        internal static void Reset() { s_queue.Clear(); s_want = default; s_keysNext.Clear(); s_keys.Clear(); s_keysPrev.Clear(); s_pos = Vector2.zero; s_down = s_prevDown = false; }
        internal static void Advance()
        {
            if (s_queue.Count > 0) s_want = s_queue.Dequeue();
            s_prevDown = s_down;
            s_pos = s_want.Key; s_down = s_want.Value;
            s_keysPrev = s_keys; s_keys = s_keysNext; s_keysNext = new HashSet<KeyCode>();
        }
        public static Vector3 mousePosition { get { return s_pos; } }
        /// <summary>
        /// Only button 0 is tracked, so other buttons never report a press here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_down && !s_prevDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !s_down && s_prevDown; }
        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }
    }
}
