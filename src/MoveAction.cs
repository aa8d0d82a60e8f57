/*
 * Moves the target's world X and Y from Source to Destination, using MoveCurve's value at
 * ActionPhase as the factor. SetSourceAndDestination is a hook run at start before the first
 * placement; finisNow snaps to the phase-1 position and finishes.
 */
using UnityEngine;

public class MoveAction : ActionWithDuration {
    public Vector3 Source;
    public Vector3 Destination;
    public EvaluableCurve MoveCurve;

    protected override void StartAction() {
        base.StartAction();
        this.SetSourceAndDestination();
        ToolsGameObject.UpdateXYPosition(this.PhasedObjectInstance.transform, GetPositionForPhase(this.ActionPhase));
    }

    public Vector2 GetPositionForPhase(float phase) {
        // Vector2.Lerp clamps the factor to 0..1 and drops Z from both points.
        return Vector2.Lerp(Source, Destination, MoveCurve.GetYValue(phase));
    }

    public virtual void SetSourceAndDestination() {

    }

    protected override void ActionFixedUpdate() {
        base.ActionFixedUpdate();
        // ActionPhase still holds the previous step's value here, since ActionWithDuration updates
        // it after this override returns.
        ToolsGameObject.UpdateXYPosition(this.PhasedObjectInstance.transform, GetPositionForPhase(this.ActionPhase));
    }

    public override void finisNow() {
        base.finisNow();
        ToolsGameObject.UpdateXYPosition(this.PhasedObjectInstance.transform, GetPositionForPhase(1.0f));
        FinishAction();
    }
}
