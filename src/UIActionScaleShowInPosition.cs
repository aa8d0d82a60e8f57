/*
 * Places the target at showPosotion, sets its scale to startScale and tweens it to unit scale over
 * showTime with ease-in. The action finishes when the tween ends; assigning onFinished replaces
 * any earlier handler.
 */
using UnityEngine;

public class UIActionScaleShowInPosition : ActionBasic {
    public float showTime;
    public Vector3 showPosotion;
    public Vector3 startScale = new Vector3(0.01f, 0.01f, 1);
    protected override void StartAction() {
        phasedObjectInstance.transform.localPosition = showPosotion;
        base.StartAction();
        phasedObjectInstance.transform.localScale = startScale;
        TweenScale custom = TweenScale.Begin(phasedObjectInstance, showTime, Vector3.one);
        custom.method = UITweener.Method.EaseIn;
        custom.style = UITweener.Style.Once;
        custom.onFinished = (tween) =>
        {
            FinishAction();
        };
    }
}
