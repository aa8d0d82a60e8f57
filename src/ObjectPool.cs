/*
 * Pool that keeps one PooledObjectManager per prefab, created on first request and stored both in
 * poolManagers by prefab and in managersList. Instantiate and ForceInstantiate hand out instances
 * through the prefab's manager. FreeObject and MarkObjectAsPoolFree route an instance back to the
 * manager of its Prefab. Instantiate rejects instances and the free paths reject prefabs, throwing
 * before any manager is touched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : FunBehaviour
{
    public int InstatiatedTotal = 0;
    public int UsedTotal = 0;
    public int FreeTotal = 0;
    public int MarkedAsFreeTotal = 0;

    public Dictionary<PoolableObject, PooledObjectManager> poolManagers = new Dictionary<PoolableObject, PooledObjectManager>();
    public List<PooledObjectManager> managersList = new List<PooledObjectManager>();

    private bool ExistPoolManagerForPrefab(PoolableObject prefab)
    {
        return poolManagers.ContainsKey(prefab);
    }


    void AddPoolmanagerForPrefab(PoolableObject objectPrefab)
    {
        poolManagers.Add(objectPrefab, new PooledObjectManager(this, objectPrefab, 1));
        // managersList holds the same manager objects as the dictionary values, in creation order.
        managersList.Add(poolManagers[objectPrefab]);
    }

    void CheckPrefabParameter(PoolableObject objectPrefab)
    {
        if (!objectPrefab.IsPrefab)
        {
            throw new Exception("You are not sending prefab in parameter, but instance " + objectPrefab.name + " instead");
        }
    }

    void CheckInstanceParameter(PoolableObject objInstance)
    {
        if (objInstance.IsPrefab)
        {
            throw new Exception("You are not sending instance in parameter, but prefab " + objInstance.name + " instead");
        }
    }

    public PoolableObject Instantiate(PoolableObject objectPrefab)
    {

        CheckPrefabParameter(objectPrefab);


        if (!ExistPoolManagerForPrefab(objectPrefab))
        {
            AddPoolmanagerForPrefab(objectPrefab);
        }
        PoolableObject go = poolManagers[objectPrefab].GetInstance(false);

        return go;
    }

    public void FreeObject(PoolableObject objInstance)
    {
        CheckInstanceParameter(objInstance);

        // An instance whose prefab never got a manager in this pool is destroyed outright instead
        // of pooled.
        if (!ExistPoolManagerForPrefab(objInstance.Prefab))
        {
            Destroy(objInstance.gameObject);
        }
        else
        {
            poolManagers[objInstance.Prefab].FreeInstance(objInstance);

        }
    }

    public void MarkObjectAsPoolFree(PoolableObject objInstance)
    {
        CheckInstanceParameter(objInstance);

        if (!ExistPoolManagerForPrefab(objInstance.Prefab))
        {
            Destroy(objInstance.gameObject);
        }
        else
        {
            poolManagers[objInstance.Prefab].MarkInstanceAsFree(objInstance);

        }
    }

    public PoolableObject ForceInstantiate(PoolableObject objectPrefab)
    {
        // Unlike Instantiate, no prefab check is made here, and true is passed to GetInstance.
        if (!ExistPoolManagerForPrefab(objectPrefab))
        {
            AddPoolmanagerForPrefab(objectPrefab);
        }
        PoolableObject go = poolManagers[objectPrefab].GetInstance(true);

        return go;
    }
}
