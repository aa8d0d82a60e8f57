/*
 * Moves the target's local X and Y from Source to Destination with a separate curve per axis, both
 * sampled at ActionPhase. SetSourceAndDestination is an empty hook run before the phase-0 position
 * is applied at start.
 */
using UnityEngine;

public class moveLocalXYCurves : ActionWithDuration {
    public Vector3 Source;
    public Vector3 Destination;
    public EvaluableCurve MoveCurveX;
    public EvaluableCurve MoveCurveY;
    protected override void StartAction() {
        base.StartAction();
        this.SetSourceAndDestination();
        ToolsGameObject.UpdateLocalXYPosition(this.PhasedObjectInstance, GetPositionForPhase(this.ActionPhase));
    }

    public Vector2 GetPositionForPhase(float phase) {
        Vector2 result = Vector2.zero;
        // Mathf.Lerp clamps each factor to 0..1; a curve value of 0.5 with Source.x 0 and
        // Destination.x 4 gives 2.
        result.x = Mathf.Lerp(Source.x, Destination.x, MoveCurveX.GetYValue(phase));
        result.y = Mathf.Lerp(Source.y, Destination.y, MoveCurveY.GetYValue(phase));
        return result;
    }

    public virtual void SetSourceAndDestination() {

    }

    protected override void ActionFixedUpdate() {
        base.ActionFixedUpdate();
        ToolsGameObject.UpdateLocalXYPosition(this.PhasedObjectInstance, GetPositionForPhase(this.ActionPhase));
    }
}
