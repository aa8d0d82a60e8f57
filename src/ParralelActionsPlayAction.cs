/*
 * Starts an instance of every non-null prefab at once on the same target, and finishes when the
 * completion count reaches the list's length.
 */
using UnityEngine;

public class ParralelActionsPlayAction : ContainerOfPlayedActions {
    protected override void StartAction() {
        base.StartAction();
        foreach (ActionBasic action in ListOfActionsPrefabs) {
            if (action != null) {
                action.GetInstance(phasedObjectInstance, this).Run();
            }
        }
    }

    protected override void AllActionsFinished() {
        base.AllActionsFinished();
        FinishAction();
    }
}
