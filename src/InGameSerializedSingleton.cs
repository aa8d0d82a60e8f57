/*
 * Gives each persisted component type one static instance. Awake claims the slot if it is free;
 * otherwise the Instance getter finds an object in the scene. Init is called once for each
 * assignment.
 */
using UnityEngine;

public abstract class InGameSerializedSingleton<T>: InGameSerializedObject
  where T : InGameSerializedSingleton<T> {

    private static T m_Instance;

    public static T Instance {
        get {
            if (m_Instance == null) {
                m_Instance = FindObjectOfType(typeof(T)) as T;
                if (m_Instance == null) {
                    Debug.LogError("No instance of " + typeof(T).ToString());
                    return null;
                }
                m_Instance.Init();
            }
            return m_Instance;
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        m_Instance = null;
    }

    /// <summary>
    /// base.Awake runs first, so Load happens before Init; an instance the getter has already found
    /// is not initialised again here.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        if (m_Instance == null) {
            m_Instance = this as T;
            m_Instance.Init();
        } 
    }

    public virtual void Init() {
        
    }


    private void OnApplicationQuit() {
        m_Instance = null;
    }
}
