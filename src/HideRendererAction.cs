/*
 * Deactivates the target at start, then lasts its set duration.
 */
using UnityEngine;

public class HideRendererAction : ActionWithDuration {
    protected override void StartAction()
    {
        base.StartAction();
        PhasedObjectInstance.SetActive(false);
    }
}
