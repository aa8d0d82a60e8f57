/*
 * Shakes the target each frame. It undoes the previous random shift, samples
 * VibrationOffsetDuringPhase at ActionPhase to get an amplitude, and picks ActualOffset at random
 * within plus or minus that amplitude. It then shifts local X and Y by independent random values
 * within plus or minus ActualOffset.
 */
using System;
using UnityEngine;

public class MannualLocalVibrationAction : ActionWithDuration {
    public EvaluableCurve VibrationOffsetDuringPhase;
    private float actualOffsetX;
    private float actualOffsetY;
    public float ActualOffset = 0.1f;

    protected override void StartAction() {
        base.StartAction();
        // Starting at zero means the first frame has no earlier shift to undo.
        this.actualOffsetX = 0;
        this.actualOffsetY = 0;
    }

    protected override void ActionUpdate() {
        base.ActionUpdate();

        var _transform = this.phasedObjectInstance.transform;
        
        // Undoing the last shift first keeps the shake centred on the resting position: a shift of
        // +0.05 followed by a new shift of -0.02 leaves a net -0.02.
        ToolsGameObject.ShiftLocalXPosition(_transform, -actualOffsetX);
        ToolsGameObject.ShiftLocalYPosition(_transform, -actualOffsetY);

        float WhatSampleToGet = VibrationOffsetDuringPhase.GetYValue(ActionPhase);
        this.ActualOffset = UnityEngine.Random.Range(-WhatSampleToGet, WhatSampleToGet); 

        this.actualOffsetX = UnityEngine.Random.Range(-ActualOffset, ActualOffset);
        this.actualOffsetY = UnityEngine.Random.Range(-ActualOffset, ActualOffset);
        ToolsGameObject.ShiftLocalXPosition(_transform, actualOffsetX);
        ToolsGameObject.ShiftLocalYPosition(_transform, actualOffsetY);
    }
}
