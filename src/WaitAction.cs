/*
 * Lasts WaitTime seconds, copied into ActionTime at start.
 */
using UnityEngine;

class WaitAction : ActionWithDuration {
    public float WaitTime = 0.5f;

    protected override void StartAction() {
        base.StartAction();
        ActionTime = WaitTime;
    }
}
