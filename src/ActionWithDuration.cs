/*
 * Gives an action a fixed length: each fixed step while running sets ActionPhase to TimeRunning /
 * ActionTime and finishes the action once the phase reaches 1, unless HasInfiniteDuration is set.
 * For example, ActionTime 0.5 with 0.02 s steps adds 0.04 per step and ends after about 25 steps.
 */
using UnityEngine;

public class ActionWithDuration : ActionBasic {
    public float ActionTime;
    private float _actionPhase;

    public float ActionPhase {
        get {
            return _actionPhase;
        }
        set {
            _actionPhase = value;
        }
    }

    public float RelativeTime {
        get {
            return TimeRunning / ActionTime;
        }
    }

    /// <summary>
    /// Resets the infinite flag and phase so a reused instance starts as a finite action at phase
    /// 0.
    /// </summary>
    public override void InitialiseObject() {
        base.InitialiseObject();
        this.HasInfiniteDuration = false;
        this.ActionPhase = 0;
    }

    public bool HasInfiniteDuration {
        get;
        set;
    }

    protected override void FixedUpdate() {
        if (IsRunning) {
            base.FixedUpdate();

            if (!HasInfiniteDuration) {

                ActionPhase = this.RelativeTime;
                if (ActionPhase >= 1) {
                    FinishAction();
                }
            }
        }
    }
}
