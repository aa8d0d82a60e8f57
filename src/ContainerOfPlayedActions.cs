/*
 * Base for actions that run child actions: each child completion reported to it as handler is
 * counted, and AllActionsFinished runs once the count equals the number of entries in
 * ListOfActionsPrefabs; the counter resets at each start.
 */
using System.Collections.Generic;

public class ContainerOfPlayedActions : ActionBasic {
    public List<ActionBasic> ListOfActionsPrefabs;
    public int FinishedActionsCounter;

    protected override void StartAction() {
        base.StartAction();
        FinishedActionsCounter = 0;
    }

    public override void OnSomeActionFinished(ActionBasic finishedHideAction) {
        base.OnSomeActionFinished(finishedHideAction);
        FinishedActionsCounter++;
        if (FinishedActionsCounter == ListOfActionsPrefabs.Count) {
            AllActionsFinished();
        }
    }

    protected virtual void AllActionsFinished() {

    }
}
