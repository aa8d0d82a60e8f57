/*
 * Adds the camera's vertical travel since start to the curve-driven Y position each fixed step.
 * SetSourceAndDestination throws, so a subclass must override it.
 */
using UnityEngine;

public class MoveFixedToCameraAction : MoveAction {
    float CameraYAtStartOfAction = 0;

    protected override void StartAction() {
        base.StartAction();
        CameraYAtStartOfAction = Camera.main.transform.position.y;
    }

    public override void SetSourceAndDestination() {
        throw new System.Exception("implement this in inherited class");
    }

    protected override void ActionFixedUpdate() {
        base.ActionFixedUpdate();
        // Total camera movement since start, added to the Y the base move just set.
        var actual = Camera.main.transform.position.y - CameraYAtStartOfAction;
        ToolsGameObject.UpdateYPosition(PhasedObjectInstance.transform, actual + PhasedObjectInstance.transform.position.y);
    }
}
