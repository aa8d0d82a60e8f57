/*
 * Scales the target to RescaleValue times its local scale and back, each leg taking half of
 * TotalPingPongTime with methodUsed. The end of the first tween raises OnReachedPing and starts
 * the return tween, whose end finishes the action. For example, scale 1, RescaleValue 1.2 and a
 * total of 1 s go from 1 to 1.2 in 0.5 s, then back in 0.5 s.
 */
using UnityEngine;
using System;

public class ScalePingPongOnceAction : ActionBasic {
    private Vector3 OriginalLocalScale;
    private Vector3 DestinationScale;
    public float RescaleValue = 0;
    public UITweener.Method methodUsed;
    public event System.Action OnReachedPing;
    public float TotalPingPongTime = 1;
    protected override void StartAction() {
        base.StartAction();
        OriginalLocalScale = this.PhasedObjectInstance.transform.localScale;
        // With the default RescaleValue of 0, the target shrinks to zero and returns.
        DestinationScale = this.OriginalLocalScale*RescaleValue;
        TweenScale scale = TweenScale.Begin(this.PhasedObjectInstance, this.TotalPingPongTime /2, DestinationScale);
        scale.method = methodUsed;
        scale.style = UITweener.Style.Once;
        scale.onFinished += this.FirstPingFinished;
    }

   public void FirstPingFinished(UITweener tween) {
       if (OnReachedPing != null) OnReachedPing();
       tween = TweenScale.Begin(this.PhasedObjectInstance, this.TotalPingPongTime / 2, this.OriginalLocalScale);
       tween.method = methodUsed;
       tween.style = UITweener.Style.Once;
       tween.onFinished += this.FirstPongFinished;
    }

   public void FirstPongFinished(UITweener tween)
   {
       this.FinishAction();
   }
}
