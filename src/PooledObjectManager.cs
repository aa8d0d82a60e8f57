/*
 * A pool of instances of one prefab. Every instance is kept in `allInstances`. The unused queue
 * stores each instance's own node from `allInstances`, which is also held in `nodeInPoolManager`,
 * so returning an object re-queues that node. `GetInstance` takes from the front of the queue and
 * allocates when the queue is empty or when forced. `FreeInstance` and `MarkInstanceAsFree` hand
 * objects back. `MarkObject` keeps the counts here and the owning `ObjectPool` totals in step.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PooledObjectManager {
	public string Name;
	/// <summary>
	/// The queue is first-in first-out: instances are taken from the front and returned at the
	/// back.
	/// </summary>
	private LinkedList<LinkedListNode<PoolableObject> > unusedInstanced;
	public List<PoolableObject> allInstancesList = new List<PoolableObject>(); 
	private LinkedList<PoolableObject> allInstances;
	public int  AllocatedCount	= 0;
	public int  UsedCount		= 0;
	public int  NotUsedCount	= 0;
	public int  MarkedAsFreeCount	= 0;
	[HideInInspector]
	public ObjectPool PoolOwner;
	public GameObject DefaultInstancesParent;
	public PoolableObject Prefab;
	
	public PooledObjectManager(ObjectPool PoolOwner, PoolableObject instancePrefab, int preAlloc){
		this.PoolOwner = PoolOwner;
		if(instancePrefab.StateInPool != PoolableObject.STATE_IN_POOL.WILL_BE_ALLOCATED){
			Debug.LogWarning("prefab "+instancePrefab.gameObject.name+" is not in WILL_BE_ALLOCATED state");
		}
		Name = instancePrefab.name;
		Prefab = instancePrefab;
		allInstances = new LinkedList<PoolableObject>();
		unusedInstanced = new LinkedList<LinkedListNode<PoolableObject>>();
		
		// A parent for idle instances, placed on the GUI layer under the pool owner and named
		// after the prefab.
		DefaultInstancesParent = new GameObject();
		DefaultInstancesParent.layer = FunSingleton<GuiManager>.Instance.GUILayer;
		DefaultInstancesParent.transform.parent = PoolOwner.transform;
		DefaultInstancesParent.transform.position = Vector3.zero;
		DefaultInstancesParent.name = instancePrefab.name + "(Pooled)";
		
		// `preAlloc` instances are created inactive here; 0 means instances are only created on
		// demand.
		Allocate(preAlloc);
	}
	
	private bool IsFreeInstanceAvailable(){
		return unusedInstanced.Count > 0;
	}
	
	private void Allocate(int count){
		for(int i = 0;i < count;i++){
			PushUnusedInstance();
		}
	}
	
	private PoolableObject PopUnusedInstance(){
		// Needs a non-empty queue; `GetInstance` ensures this by allocating first.
		LinkedListNode<PoolableObject> freeNode = unusedInstanced.First.Value;
		unusedInstanced.RemoveFirst();
		return freeNode.Value;
	}
	
	private void ReturnToUnused(PoolableObject objInstance){
		unusedInstanced.AddLast(objInstance.nodeInPoolManager);
		objInstance.transform.parent = DefaultInstancesParent.transform;
	}
	
	private void PushUnusedInstance(){
		PoolableObject newInstance = (GameObject.Instantiate(Prefab.gameObject) as GameObject).GetComponent<PoolableObject>();
		// `AllocatedCount` is read before it is incremented, so a prefab "Coin" yields Coin0,
		// Coin1 and so on.
		newInstance.name = Prefab.name + AllocatedCount.ToString();
		newInstance.transform.parent = DefaultInstancesParent.transform;
		allInstances.AddLast(newInstance);
		newInstance.nodeInPoolManager = allInstances.Last;
		newInstance.Prefab = Prefab;
		// An instance whose state is not USED, MARKED_AS_FREE or NOT_USED decrements no counter
		// here, so only the NOT_USED counts rise.
		MarkObject(newInstance,PoolableObject.STATE_IN_POOL.NOT_USED);
		unusedInstanced.AddLast(newInstance.nodeInPoolManager);
		newInstance.transform.parent = DefaultInstancesParent.transform;
		AllocatedCount++;
		PoolOwner.InstatiatedTotal++;
		allInstancesList.Add(newInstance);
		newInstance.gameObject.SetActive(false);
	}
	
	public PoolableObject GetInstance(bool forced = false){
		// A forced allocation is added at the back while the pop takes the front. Example: queue
		// [A] with forced gives [A, N]; A is returned and the new N stays queued.
		if(!IsFreeInstanceAvailable() || forced){
			PushUnusedInstance();
		}
		PoolableObject objInstance = PopUnusedInstance();
		MarkObject(objInstance, PoolableObject.STATE_IN_POOL.USED);
		// Clears leftover velocity from the instance's previous use.
		if(objInstance.GetComponent<Rigidbody>() != null){
			objInstance.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		objInstance.NotifyAllFunBehavioursAboutInstatiating();
		return objInstance;
	}
	/// <summary>
	/// Moves an object between counters: it decrements the pair for its old state and increments
	/// the pair for the new one. Example: USED to NOT_USED gives UsedCount -1, NotUsedCount +1,
	/// UsedTotal -1 and FreeTotal +1.
	/// </summary>
	private void MarkObject(PoolableObject objectInstance, PoolableObject.STATE_IN_POOL setState){
		if(objectInstance.StateInPool == PoolableObject.STATE_IN_POOL.USED){
			UsedCount--;
			PoolOwner.UsedTotal--;
		}
		else if(objectInstance.StateInPool == PoolableObject.STATE_IN_POOL.MARKED_AS_FREE){
			MarkedAsFreeCount--;
			PoolOwner.MarkedAsFreeTotal--;
		}
		else if(objectInstance.StateInPool == PoolableObject.STATE_IN_POOL.NOT_USED){
			NotUsedCount--;
			PoolOwner.FreeTotal--;
		}
		
		if(setState == PoolableObject.STATE_IN_POOL.USED){
			UsedCount++;
			PoolOwner.UsedTotal++;
		}
		else if(setState == PoolableObject.STATE_IN_POOL.MARKED_AS_FREE){
			MarkedAsFreeCount++;
			PoolOwner.MarkedAsFreeTotal++;
		}
		else if(setState == PoolableObject.STATE_IN_POOL.NOT_USED){
			NotUsedCount++;
			PoolOwner.FreeTotal++;
		}
		objectInstance.StateInPool = setState;
	}
	
	/// <summary>
	/// A prefab throws. A NOT_USED object is ignored, so freeing twice has no further effect. Only
	/// a USED object is re-queued, because a MARKED_AS_FREE one is already in the queue and is only
	/// reclassified, deactivated and notified.
	/// </summary>
	public void FreeInstance(PoolableObject objInstance){
		if(objInstance.IsPrefab){
			throw new System.Exception("tryin to free prefab");
		}
		if(objInstance.StateInPool != PoolableObject.STATE_IN_POOL.NOT_USED){
			if(objInstance.StateInPool == PoolableObject.STATE_IN_POOL.USED){
				ReturnToUnused(objInstance);
			}
			MarkObject(objInstance, PoolableObject.STATE_IN_POOL.NOT_USED);
			objInstance.gameObject.SetActive(false);
			objInstance.NotifyAllFunBehavioursAboutFreeing();
		}
	}
	
	/// <summary>
	/// Acts only on USED objects. It re-queues and notifies but leaves the object active, so it
	/// stays visible until `GetInstance` reuses it or `FreeInstance` deactivates it.
	/// </summary>
	public void MarkInstanceAsFree(PoolableObject objInstance){
		if(objInstance.StateInPool == PoolableObject.STATE_IN_POOL.USED){
			ReturnToUnused(objInstance);
			MarkObject(objInstance, PoolableObject.STATE_IN_POOL.MARKED_AS_FREE);
			objInstance.NotifyAllFunBehavioursAboutFreeing();
		}
	}
	
}
