/*
 * Scales a tk2d sprite from its first-seen scale to that scale times Scale over the action's
 * duration, and places this object at the target with Z set to ZDEPTH. The original scale is
 * captured only while _originalScale is still zero, then restored at each later start and at
 * finish, so pooled reuse does not compound the scaling.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class ActionResizeTk2dSprite : ActionWithDuration {
    public float Scale;
    public int Frames = 1;
    public int Framerate = 30;
    public tk2dSprite Sprite;
    private Vector3 _originalScale;
    private Vector3 _finalScale;
    private int _frame = 0;
    public float ZDEPTH = 0;

    protected override void StartAction() {
        base.StartAction();

        if (_originalScale == Vector3.zero) {
            _originalScale = Sprite.scale;
            _finalScale = _originalScale * Scale;
        } else {
            Sprite.scale = _originalScale;
        }

        _frame = 0;
        this.transform.position = this.PhasedObjectInstance.transform.position;
        UpdateZPosition(ZDEPTH);
    }

    protected override void Update() {
        base.Update();
        // Vector3.Lerp clamps the factor, so RelativeTime 1.2 (0.6 s of a 0.5 s action) still
        // gives the final scale.
        this.Sprite.scale = Vector3.Lerp(_originalScale, _finalScale, RelativeTime);
    }

    public override void FinishAction() {
        this.Sprite.scale = _originalScale;
        base.FinishAction();
    }
}
