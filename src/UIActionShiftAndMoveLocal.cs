/*
 * Slides the target into its current local position from that position plus
 * ShiftVectorInLocalspace through a MoveActionLocal child running for ActionTime. This action's
 * own timer is disabled; it finishes when the child made from MoveActionPrefab finishes. finisNow
 * forwards to the child, which snaps to the end position and finishes.
 */
using UnityEngine;

class UIActionShiftAndMoveLocal : ActionWithDuration {
    public MoveActionLocal MoveActionPrefab;
    public Vector3 ShiftVectorInLocalspace;
    private MoveActionLocal MoveActionInstance;
    
    protected override void StartAction() {
        base.StartAction();
        MoveActionInstance = (MoveActionLocal)MoveActionPrefab.GetInstance(phasedObjectInstance, this);
        MoveActionInstance.Source = phasedObjectInstance.transform.localPosition + ShiftVectorInLocalspace;
        MoveActionInstance.ActionTime = ActionTime;
        // Captured before Run, while the target is still at its resting local position.
        MoveActionInstance.Destination = phasedObjectInstance.transform.localPosition;
        HasInfiniteDuration = true;
        MoveActionInstance.Run();
    }

    public override void finisNow()
    {
        base.finisNow();
        MoveActionInstance.finisNow();
    }

    public override void OnSomeActionFinished(ActionBasic finishedHideAction) {
        base.OnSomeActionFinished(finishedHideAction);
        if (finishedHideAction.IsInstanceOf(MoveActionPrefab)) {
            FinishAction();
        }
    }
}
