/*
 * Applies the same curve-driven move as MoveAction to the target's local X and Y, without a source
 * and destination hook. The first placement happens at start; finisNow snaps to the phase-1
 * position and finishes.
 */
using UnityEngine;

public class MoveActionLocal : ActionWithDuration {
    public Vector3 Source;
    public Vector3 Destination;
    public EvaluableCurve MoveCurve;

    protected override void StartAction() {
        base.StartAction();
        ToolsGameObject.UpdateLocalXYPosition(this.PhasedObjectInstance, GetPositionForPhase(this.ActionPhase));
    }

    public Vector2 GetPositionForPhase(float phase) {
        return Vector2.Lerp(Source, Destination, MoveCurve.GetYValue(phase));
    }

    protected override void ActionFixedUpdate() {
        base.ActionFixedUpdate();
        // Uses the phase from the previous fixed step, as ActionWithDuration sets the new one
        // after this returns.
        ToolsGameObject.UpdateLocalXYPosition(this.PhasedObjectInstance, GetPositionForPhase(this.ActionPhase));
    }

    public override void finisNow() {
        base.finisNow();
        ToolsGameObject.UpdateLocalXYPosition(this.PhasedObjectInstance, GetPositionForPhase(1.0f));
        FinishAction();
    }
}
