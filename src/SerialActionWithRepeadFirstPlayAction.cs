/*
 * Plays the prefabs one after another, with each child's finish starting the next, but can repeat
 * the first prefab playFirst times before moving on. The action finishes when the index reaches
 * the list's count. GetInstance copies playFirst to each new instance.
 */
using UnityEngine;

public class SerialActionWithRepeadFirstPlayAction : ContainerOfPlayedActions {
    public int SerieToPlay = 0;
    public int playFirst = 0;
    private int repeated;

    protected override void StartAction() {
        base.StartAction();
        SerieToPlay = 0;
        repeated = 0;
        // With playFirst 0 or less, the sequence starts at index 1 and skips the first prefab.
        if(playFirst <= 0)
            SerieToPlay++;
        PlayNextActionSerie();
    }



    public override ActionBasic GetInstance(GameObject phasedGameObject, FunBehaviour actionHandler) {
        var action = base.GetInstance(phasedGameObject, actionHandler);
        if (action is SerialActionWithRepeadFirstPlayAction)
        {
            ((SerialActionWithRepeadFirstPlayAction)action).playFirst = playFirst;
        }
        return action;
    }

    public override void OnSomeActionFinished(ActionBasic finishedAction) {
        base.OnSomeActionFinished(finishedAction);
        PlayNextActionSerie();
    }

    public void PlayNextActionSerie() {
        // The count is checked before playing, so after the last child finishes the index equals
        // the count and the action ends.
        if (SerieToPlay == ListOfActionsPrefabs.Count) {
            FinishAction();
        } else if (SerieToPlay > ListOfActionsPrefabs.Count) {
            Debug.LogWarning("THIS IS NOT SUPPOSED TO HAPPEN AT ALL !");
        } else {
            ActionBasic prefabAction = ListOfActionsPrefabs[SerieToPlay];
            ActionBasic actionInstance = prefabAction.GetInstance(phasedObjectInstance, this);
            actionInstance.Run();
            // With playFirst 3, repeated goes 0 to 1 to 2 over the first two runs, then the third
            // run advances the index, so the first prefab plays three times; with playFirst 1 it
            // plays once.
            if (SerieToPlay == 0 && playFirst > repeated + 1)
            {
                repeated++;
            }
            else
                SerieToPlay++;
        }
    }
}
