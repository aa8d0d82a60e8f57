/*
 * Pooled GameObject component. A prefab creates copies through the ObjectPool that UsePool selects
 * from the ObjectPoolsManager singleton, and each copy keeps its source in Prefab. The
 * PoolInstantiate and Instantiate variants differ only in how they place, parent and activate the
 * copy, while PreAllocate goes through ForceInstantiate. Copies go back through PoolDestroy or
 * SimplePoolDestory, which call the pool's FreeObject, or through MarkAsPoolFree. Objects set to
 * STATIC in the scene initialise themselves in Awake.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class PoolableObject :FunBehaviour
{
    public PoolableObject.USE_POOL UsePool;
    public PoolableObject.STATE_IN_POOL StateInPool = PoolableObject.STATE_IN_POOL.WILL_BE_ALLOCATED;
    public LinkedListNode<PoolableObject> nodeInPoolManager;
    public int MaxActiveObjects = int.MaxValue;

    public enum USE_POOL
    {
        INGAME,
        ACTIONS,
        GUI,
        HELP,
    }

    public enum STATE_IN_POOL
    {
        MARKED_AS_FREE,
        NOT_USED,
        USED,
        WILL_BE_ALLOCATED,
        STATIC
    }

    /// <summary>
    /// Source prefab of a pooled copy; IsInstanceOf and the pool's routing compare by this
    /// reference.
    /// </summary>
    [HideInInspector]
    public PoolableObject Prefab;

    /// <summary>
    /// Set by PoolDestroy so that a repeated call or a delayed hide can tell a destroy is pending;
    /// InitialiseObject clears it.
    /// </summary>
    [HideInInspector]
    public bool WasDestroyPooledCalled = false;

    [HideInInspector]
    public float LastInstatiationTime=0;

    public override void InitialiseObject()
    {
        base.InitialiseObject();

        WasDestroyPooledCalled = false;
        LastInstatiationTime = Time.time;
    }

    public override void FreeResources()
    {
        base.FreeResources();
    }

    protected override void Awake()
    {
        base.Awake();
        // A STATIC object runs OnStaticInstatiation and then InitialiseObject on every
        // FunBehaviour of its GameObject from its own Awake.
        if (StateInPool == STATE_IN_POOL.STATIC)
        {
            OnStaticInstatiation();
            NotifyAllFunBehavioursAboutInstatiating();
        }
    }

    virtual public void OnStaticInstatiation()
    {
    }

    private PoolableObject getInstanceObject()
    {
        // Only a prefab may spawn copies; calling this on a copy throws.
        if (!IsPrefab)
            throw new Exception(name + " is not a prefab!");

        PoolableObject sessionElement = GetPoolOfObject().Instantiate(this);

        return sessionElement;
    }

    public PoolableObject PoolInstantiate()
    {
        PoolableObject sessionElement = getInstanceObject();

        // Copies the prefab's own world rotation and position, then activates the copy.
        sessionElement.transform.rotation = transform.rotation;
        sessionElement.transform.position = transform.position;
        sessionElement.gameObject.SetActive(true);

        return sessionElement;
    }

    public PoolableObject PoolInstantiate(Vector3 position, Quaternion rotation)
    {
        PoolableObject sessionElement = getInstanceObject();
        sessionElement.gameObject.SetActive(true);
        sessionElement.transform.position = position;
        sessionElement.transform.rotation = rotation;

        return sessionElement;
    }

  
    public PoolableObject InstantiateAsChild(Vector3 position, Quaternion rotation, GameObject parent)
    {
        PoolableObject sessionElement = PoolInstantiate(position, rotation);
        // The parent is set after the world placement. Unity keeps the world position when
        // transform.parent is assigned, so the copy stays where PoolInstantiate put it.
        sessionElement.transform.parent = parent.transform;

        return sessionElement;
    }

    public virtual PoolableObject InstantiateAsChildAtLocal(Vector3 position, Quaternion rotation, Transform parent)
    {
        PoolableObject sessionElement = getInstanceObject();
        // Parented first so that the position is local to parent. Rotation is still set in world
        // space, scale is reset to one, and activation comes last.
        sessionElement.transform.parent = parent;
        sessionElement.transform.localPosition = position;
        sessionElement.transform.rotation = rotation;
        sessionElement.transform.localScale = Vector3.one;
        sessionElement.gameObject.SetActive(true);
        return sessionElement;
    }

    public PoolableObject InstantiateGui(Transform parent)
    {
        PoolableObject sessionElement = getInstanceObject();

        sessionElement.gameObject.SetActive(true);
        sessionElement.transform.parent = parent;
        // The prefab's rotation is applied as the local rotation under parent, and the position is
        // left as the pool produced it.
        sessionElement.transform.localRotation = transform.rotation;
        sessionElement.transform.localScale = Vector3.one;

        return sessionElement;
    }

    public virtual PoolableObject PreAllocate()
    {
        if (!IsPrefab)
            throw new Exception(name + " is not a prefab!");

        // Makes the same prefab check, but goes through ForceInstantiate and neither places nor
        // activates the copy.
        PoolableObject sessionElement = GetPoolOfObject().ForceInstantiate(this);
   
        return sessionElement;
    }

    public ObjectPool GetPoolOfObject()
    {
        // Returns null when no ObjectPoolsManager exists; MarkAsPoolFree and SimplePoolDestory
        // then skip the pool.
        if (FunSingleton<ObjectPoolsManager>.Instance == null)
        {
            return null;
        }

        if (UsePool == USE_POOL.ACTIONS)
            return FunSingleton<ObjectPoolsManager>.Instance.Actions;
        if (UsePool == USE_POOL.INGAME)
            return FunSingleton<ObjectPoolsManager>.Instance.Ingame;
        if (UsePool == USE_POOL.GUI)
            return FunSingleton<ObjectPoolsManager>.Instance.Gui;
        // HELP and any other value fall through to the Help pool.
        return FunSingleton<ObjectPoolsManager>.Instance.Help;
    }

    public bool IsInstanceOf(PoolableObject testedPrefab)
    {
        if (IsPrefab)
        {
            throw new Exception("You are testing if " + gameObject.name + " is instance of prefab, but this is not instance but prefab");
        }

        // A null prefab matches nothing, while the other two misuse cases throw.
        if (testedPrefab == null)
        {
            return false;
        }

        if (!testedPrefab.IsPrefab)
        {
            throw new Exception("You are testing if " + gameObject.name + " is instance of prefab, but tested prefab " + testedPrefab.name + " is actually instance ");
        }

        // Reference comparison, so only copies made from this very prefab match.
        return Prefab == testedPrefab;
    }

    virtual public void PoolDestroy()
    {

        WasDestroyPooledCalled = true;
        SimplePoolDestory();
    }

    virtual public void MarkAsPoolFree()
    {
        ObjectPool pool = GetPoolOfObject();
        if (pool != null) pool.MarkObjectAsPoolFree(this);

        // Deactivated even when no pool is found.
        gameObject.SetActive(false);
    }

    public void SimplePoolDestory()
    {
        ObjectPool pool = GetPoolOfObject();
        if (pool != null) pool.FreeObject(this);
    }
}
