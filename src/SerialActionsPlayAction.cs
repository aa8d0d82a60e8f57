/*
 * Plays ListOfActionsPrefabs one at a time: each child reports its finish to this action, which
 * starts the next, and the action finishes once the index reaches the list's count. An empty list
 * finishes at start.
 */
using UnityEngine;

public class SerialActionsPlayAction : ContainerOfPlayedActions {
    public int SerieToPlay = 0;

    protected override void StartAction() {
        base.StartAction();
        SerieToPlay = 0;
        PlayNextActionSerie();
    }

    public override void OnSomeActionFinished(ActionBasic finishedAction) {
        base.OnSomeActionFinished(finishedAction);
        PlayNextActionSerie();
    }

    public void PlayNextActionSerie() {
        if (SerieToPlay == ListOfActionsPrefabs.Count) {
            FinishAction();
        } else if (SerieToPlay > ListOfActionsPrefabs.Count) {
            Debug.LogWarning("THIS IS NOT SUPPOSED TO HAPPEN AT ALL !");
        } else {
            ActionBasic prefabAction = ListOfActionsPrefabs[SerieToPlay];
            ActionBasic actionInstance = prefabAction.GetInstance(phasedObjectInstance, this);
            actionInstance.Run();
            // The index advances after the child starts, so the next finish report plays the
            // following entry.
            SerieToPlay++;
        }
    }
}
