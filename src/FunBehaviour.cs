/*
 * Base component for pooled objects that spreads the pool lifecycle to every FunBehaviour on the
 * same GameObject. NotifyAllFunBehavioursAboutInstatiating runs InitialiseObject on each one.
 * NotifyAllFunBehavioursAboutFreeing invokes each one's ObjectFreed callback and then its
 * FreeResources. WasObjectFreed records which of the two ran last, and IsPrefab tells a prefab
 * asset from a live copy.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class FunBehaviour : TransformController
{

    public bool IsPrefab = true;
    public Action<FunBehaviour> ObjectFreed;

    /// <summary>
    /// Starts true, so a FreeResources before the first InitialiseObject is reported as a repeated
    /// free.
    /// </summary>
    protected bool WasObjectFreed = true;

    virtual public void InitialiseObject()
    {
        WasObjectFreed = false;
    }

    virtual public void FreeResources()
    {
        if (WasObjectFreed)
        {
            Debug.LogError("FREE RESOURCES WAS ALREADY CALLED ! at " + gameObject.name);
            return;
        }
        WasObjectFreed = true;

        ObjectFreed = null;
    }

    protected virtual void Awake()
    {
        // Unity runs Awake only on objects in a scene, so a prefab asset keeps the serialized true
        // while every awakened copy turns false.
        IsPrefab = false;
    }

    protected virtual void Start()
    {

 

    }
    public void NotifyAllFunBehavioursAboutInstatiating()
    {
        foreach (var funBehaviour in GameObjectFunBehaviours)
        {
            funBehaviour.FunBehavioursObjectInstatiatedInPool();
        }
    }

    public void NotifyAllFunBehavioursAboutFreeing()
    {
        foreach (var funBehaviour in GameObjectFunBehaviours)
        {
            funBehaviour.FunBehavioursObjectDestroyedInPool();
        }
    }


    private void FunBehavioursObjectInstatiatedInPool()
    {
        InitialiseObject();
    }

    private void FunBehavioursObjectDestroyedInPool()
    {
        // ObjectFreed is raised before FreeResources because FreeResources clears it.
        if (ObjectFreed != null)
        {
            ObjectFreed.Invoke(this);
        }
        FreeResources();
    }

    virtual public void OnSomeActionStarted(ActionBasic startedAction)
    {

    }

    virtual public void OnSomeActionFinished(ActionBasic finishedHideAction)
    {

    }

    private FunBehaviour[] _scriptBehaviours;

    public FunBehaviour[] GameObjectFunBehaviours
    {
        get
        {
            // Cached on first access, so FunBehaviour components added to the GameObject later are
            // not in the array.
            if (_scriptBehaviours == null)
            {
                _scriptBehaviours = GetComponents<FunBehaviour>();
            }

            return _scriptBehaviours;
        }
    }
}
