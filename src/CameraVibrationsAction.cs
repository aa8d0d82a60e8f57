/*
 * Shakes the main camera, swapping it in as target after the base start.
 */
using UnityEngine;

class CameraVibrationsAction : MannualLocalVibrationAction {
    protected override void StartAction() {
        base.StartAction();
        PhasedObjectInstance = Camera.main.gameObject; 
    }
}
