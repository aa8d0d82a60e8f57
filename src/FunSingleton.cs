/*
 * Generic singleton base in which each concrete T gets its own static m_Instance. The field is set
 * either by the first T to run Awake or lazily by Instance searching the scene. Init runs on
 * whichever path sets it.
 */
using UnityEngine;

public abstract class FunSingleton<T> : FunBehaviour
where T : FunSingleton<T>
{
    protected static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(T)) as T;
                if (m_Instance == null)
                {
                    Debug.LogError("No instance of " + typeof(T));
                    return null;
                }
                // Init runs here only when the getter finds the object before its Awake; Awake
                // then sees the field set and skips Init.
                m_Instance.Init();
            }
            return m_Instance;
        }
    }

    protected virtual void OnDestroy()
    {
        m_Instance = null;
    }

    protected override void Awake()
    {
        base.Awake();
        if (m_Instance == null)
        {

            m_Instance = this as T;
            m_Instance.Init();
        }
    }

    public virtual void Init()
    {

    }

    void OnApplicationQuit()
    {
        // release reference on exit
        m_Instance = null;
    }
}
