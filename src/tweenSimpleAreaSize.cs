/*
 * Changes a GuiAreaSimple's Size each fixed step from its size at start toward DestinationScale,
 * using scaleCurve at ActionPhase as the factor.
 */
using UnityEngine;

public class TweenSimpleAreaSize : ActionWithDuration {
    Vector2 StartScale;
    public Vector2 DestinationScale;
    public EvaluableCurve scaleCurve;
    public GuiAreaSimple phasedSimpleArea;
    protected override void StartAction()
    {
        base.StartAction();
        this.phasedSimpleArea = PhasedObjectInstance.GetComponent<GuiAreaSimple>();
        this.StartScale = this.phasedSimpleArea.Size;
    }

    protected override void ActionFixedUpdate() {
        base.ActionFixedUpdate();
        float scale = this.scaleCurve.GetYValue(this.ActionPhase);
        Vector2 NewSize = ToolsVector.NonClamperLerp(this.StartScale, this.DestinationScale, scale);
        // Only the height is rounded to a whole number; the width keeps its fraction.
        NewSize.y = Mathf.Round(NewSize.y);
        this.phasedSimpleArea.Size = NewSize;
    }
}
