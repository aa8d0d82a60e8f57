/*
 * Moves the target by MoveVectorInLocalspace through a MoveAction child and then puts it back. The
 * child's destination is the local offset converted to world space through the parent transform,
 * and the child takes this action's ActionTime. This action's own timer is disabled, so it ends
 * only when a child made from MoveActionPrefab reports finishing. The original local position is
 * restored then.
 */
using UnityEngine;

public class UIActionMoveAndShiftBack : ActionWithDuration {
    public MoveAction MoveActionPrefab;
    public Vector3 MoveVectorInLocalspace;
    private Vector3 _OriginalLocalPosition;
    private MoveAction MoveActionInstance;
    
    protected override void StartAction() {
        base.StartAction();
        MoveActionInstance = (MoveAction)MoveActionPrefab.GetInstance(phasedObjectInstance, this);
        _OriginalLocalPosition = phasedObjectInstance.transform.localPosition;
        MoveActionInstance.Source = phasedObjectInstance.transform.position;
        MoveActionInstance.Destination = phasedObjectInstance.transform.parent.TransformPoint(phasedObjectInstance.transform.localPosition + MoveVectorInLocalspace);
        MoveActionInstance.ActionTime = ActionTime;
        // Set before any fixed step runs, so this action's own timer never finishes it.
        HasInfiniteDuration = true;
        MoveActionInstance.Run();
    }

    public override void finisNow()
    {
        base.finisNow();
        MoveActionInstance.finisNow();
    }

    public override void OnSomeActionFinished(ActionBasic finishedHideAction) {
        // The local position is restored for every finished child before the base handling, not
        // only for the move.
        phasedObjectInstance.transform.localPosition = _OriginalLocalPosition;
        base.OnSomeActionFinished(finishedHideAction);
        if (finishedHideAction.IsInstanceOf(MoveActionPrefab)) {
            FinishAction();
        } 
    }
}
