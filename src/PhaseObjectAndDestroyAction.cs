/*
 * Its overrides only call the base versions, and its hook is empty.
 */
using UnityEngine;

class PhaseObjectAndDestroyAction : ActionBasic {
    ActionBasic UsedActionPrefab;


    protected override void StartAction() {
        base.StartAction();
    }

    public virtual void SetSourceAndDestination() {

    }

    protected override void ActionFixedUpdate() {
        base.ActionFixedUpdate();
    }
}
