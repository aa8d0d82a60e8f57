/*
 * Slides the target into its current place through a MoveAction child. The move starts at the
 * current local position plus ShiftVectorInLocalspace, converted to world space through the
 * parent, and ends at the current world position over ActionTime. This action's own timer is
 * disabled, and it finishes when the child made from MoveActionPrefab finishes.
 */
using UnityEngine;

class UIActionShiftAndMove : ActionWithDuration {
    public MoveAction MoveActionPrefab;
    public Vector3 ShiftVectorInLocalspace;
    
    protected override void StartAction() {
        base.StartAction();
        var moveActionInstance  = (MoveAction)MoveActionPrefab.GetInstance(phasedObjectInstance, this);
        moveActionInstance.Source = phasedObjectInstance.transform.parent.TransformPoint(phasedObjectInstance.transform.localPosition + ShiftVectorInLocalspace);
        moveActionInstance.ActionTime = ActionTime;
        // Read before Run, so it is the target's resting position before the child moves it to
        // Source.
        moveActionInstance.Destination = phasedObjectInstance.transform.position;
        HasInfiniteDuration = true;
        moveActionInstance.Run();
    }

    public override void OnSomeActionFinished(ActionBasic finishedHideAction) {
        base.OnSomeActionFinished(finishedHideAction);
        if (finishedHideAction.IsInstanceOf(MoveActionPrefab)) {
            FinishAction();
        }
    }
}
