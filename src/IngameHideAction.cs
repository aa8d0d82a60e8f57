/*
 * Plays particles for the target's tag and, if that succeeds and the enemy action's pool is below
 * MaxActiveObjects, runs enemyAction on the target with this action as handler; otherwise it
 * finishes at once. A finishing child finishes this action too. A non-negative minWaitTime delays
 * the end: FinishAction called before startTime reaches minWaitTime only sets canFinish, and
 * Update completes the finish and deactivates the target when the threshold is crossed.
 */
using UnityEngine;

public class IngameHideAction : ActionBasic {
    public ActionBasic enemyAction;
    public float minWaitTime = -0.01f; //so we know that it is supposed to wait untill the flag is set
    private float startTime;
    private bool canFinish = false;

    protected override void StartAction()
    {
        canFinish = false;
        startTime = 0;
        base.StartAction();

        // A negative minWaitTime hides the target immediately instead of at the threshold.
        if (minWaitTime < 0) phasedObjectInstance.SetActive(false);

        if (ParticlesPlayer.particlePlayer.playParticles(phasedObjectInstance.tag, phasedObjectInstance.transform, phasedObjectInstance.transform.rotation)
            && enemyAction.GetPoolOfObject().poolManagers[enemyAction].UsedCount < enemyAction.MaxActiveObjects)
        {
            enemyAction.GetInstance(phasedObjectInstance, this).Run();
        }
        else
        {
            FinishAction();
        }
    }

    protected override void Update()
    {
        base.Update();
        float newStartTime = startTime + Time.deltaTime;
        // Triggers only on the frame that crosses minWaitTime; with minWaitTime 0.3 and a finish
        // requested at 0.1, the action ends on the frame passing 0.3.
        if (startTime < minWaitTime && newStartTime >= minWaitTime)
        {
            if (canFinish)
            {
                // A huge startTime makes FinishAction take the base path instead of just setting
                // canFinish again.
                startTime = float.MaxValue;
                FinishAction();
            }
            phasedObjectInstance.SetActive(false);
        }
        startTime = newStartTime;
    }

    public override void FinishAction()
    {
        if (startTime < minWaitTime)
            canFinish = true;
        else
            base.FinishAction();
    }

    public override void OnSomeActionFinished(ActionBasic finishedHideAction)
    {
        base.OnSomeActionFinished(finishedHideAction);
        FinishAction();
    }
}
