/*
 * Moves from the target's world position at start to Destination.
 */
using UnityEngine;

public class MoveToAction : MoveAction {
    public override void SetSourceAndDestination() {
        base.SetSourceAndDestination();
        Source = phasedObjectInstance.transform.position;
    }
}
