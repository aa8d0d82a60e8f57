// Stands in for the Unity engine: MonoBehaviour, coroutines, yield instructions and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var r = Runtime.CallResult(this, methodName, value) as IEnumerator;
            return r == null ? null : Runtime.StartCoroutine(this, r, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutines(c => c.m_owner == this && c.m_root == routine); }
        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(c => c.m_owner == this && c == routine); }
        public void StopCoroutine(string methodName) { Runtime.StopCoroutines(c => c.m_owner == this && c.m_method == methodName); }
        public void StopAllCoroutines() { Runtime.StopCoroutines(c => c.m_owner == this); }

        public void Invoke(string methodName, float time) { Runtime.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Runtime.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Runtime.s_invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Runtime.s_invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking() { return Runtime.s_invokes.Any(i => i.owner == this); }
        public bool IsInvoking(string methodName) { return Runtime.s_invokes.Any(i => i.owner == this && i.method == methodName); }

    }

    public partial class YieldInstruction { }
    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_method;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_waitUntil;
        internal int m_waitFrame;
        internal bool m_done;
    }
    public sealed partial class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }
    public partial class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        public bool isDone { get { return m_done; } }
        public float progress { get { return m_done ? 1f : 0.9f; } }
        public int priority { get; set; }
    }
}
