/*
 * Base for pooled actions applied to a target GameObject: a prefab creates a pooled instance
 * through GetInstance, and Run marks it running, zeroes TimeRunning and calls StartAction.
 * StartAction subscribes to the target's ObjectFreed event and tells the handler the action
 * started. While running, Update and FixedUpdate forward to ActionUpdate and ActionFixedUpdate,
 * and the latter accumulates TimeRunning. FinishAction unsubscribes and calls PoolDestroy, while
 * FreeResources tells the handler the action finished.
 */
using UnityEngine;
using System;

public class ActionBasic : PoolableObjectActive {
    public Vector3 offset = Vector3.zero;
    protected GameObject phasedObjectInstance;

    public virtual GameObject PhasedObjectInstance {
        get {
            return phasedObjectInstance;
        }
        set {
            phasedObjectInstance = value;
        }
    }

    public FunBehaviour ActionHandlerObject;
    public float TimeRunning;
    public bool IsRunning;

    /// <summary>
    /// The IsRunning check means a second release of a stopped action does not report completion to
    /// the handler again.
    /// </summary>
    public override void FreeResources() {
        if (IsRunning) {
            base.FreeResources();
            OnActionFinished();
        }
    }

    public virtual ActionBasic GetInstance(GameObject phasedGameObject, FunBehaviour actionHandler) {
        // Only prefabs may spawn instances; the handler and target are set on the fresh pooled
        // instance before it is returned, and Run must still be called on it.
        if (!IsPrefab) {
            throw new System.Exception("you are trying to create instance from instance, you can call this function only from prefab objects");
        }
        ActionBasic actionInstance = PoolInstantiate() as ActionBasic;
        actionInstance.ActionHandlerObject = actionHandler;
        actionInstance.PhasedObjectInstance = phasedGameObject;
        return actionInstance;
    }

    public virtual void finisNow() {

    }

    public ActionBasic Run() {
        IsRunning = true;
        TimeRunning = 0;
        StartAction();
        return this;
    }

    protected virtual void StartAction() {
        DetectInfluencedObjFree(true); 
        ActionHandlerObject.OnSomeActionStarted(this);
    }

    void OnInfluencedObjectFreed(FunBehaviour funObj) { //this is for stopping action when "influenced object is destroyed
        FinishAction();
    }
    

    void DetectInfluencedObjFree(bool value)
    {
        // A target without a PoolableObject is not watched, so freeing it cannot stop the action.
        PoolableObject freeableObject = PhasedObjectInstance.GetComponent<PoolableObject>(); 
        if (freeableObject != null)
        {
            if(value)
                freeableObject.ObjectFreed += OnInfluencedObjectFreed;
            else
                freeableObject.ObjectFreed -= OnInfluencedObjectFreed;
        }
    }


    public virtual void FinishAction() {
        DetectInfluencedObjFree(false); //remove influence listener
        PoolDestroy();
    }

    protected virtual void OnActionFinished() {
        IsRunning = false;
        ActionHandlerObject.OnSomeActionFinished(this);
    }

    protected virtual void Update() {
        if (IsRunning) {
            ActionUpdate();
        }
    }

    protected virtual void FixedUpdate() {
        if (IsRunning) {
            ActionFixedUpdate();
        }
    }

    protected virtual void ActionUpdate() {

    }

    protected virtual void ActionFixedUpdate() {
        // TimeRunning advances only in fixed steps, so durations follow the fixed timestep rather
        // than the frame rate.
        TimeRunning += Time.fixedDeltaTime;
    }
}
