/*
 * Fades every UIPanel under the target, inactive ones included, to DestinationAlpha over
 * ActionTime with an ease-in-out TweenAlpha, first setting StartAlpha when setStartAlpha is on. If
 * the target has no panels, the parent's panel is faded instead. The action ends on its own timer,
 * and finisNow ends it at once without touching the running tweens.
 */
using UnityEngine;

class RecPanelAlphaTweenAction : ActionWithDuration {
    public float DestinationAlpha;
    public float StartAlpha = 1.0f;
    public bool setStartAlpha = true;
    public override void finisNow()
    {
        base.finisNow();
        FinishAction();
    }

    protected override void StartAction() {
        UIPanel[] allScopedPanels = PhasedObjectInstance.GetComponentsInChildren<UIPanel>(true);
        foreach (var panel in allScopedPanels) {
            if (setStartAlpha)
                panel.alpha = StartAlpha;
            var tween = TweenAlpha.Begin(panel.gameObject, ActionTime, DestinationAlpha);
            tween.method = UITweener.Method.EaseInOut;
        }
        // This fallback runs only when no panel was found on the target or its children.
        if (allScopedPanels.Length == 0) {
            UIPanel panel = PhasedObjectInstance.transform.parent.GetComponent<UIPanel>();
            if (panel != null) {
                if (setStartAlpha)
                    panel.alpha = StartAlpha;
                var tween = TweenAlpha.Begin(panel.gameObject, ActionTime, DestinationAlpha);
                tween.method = UITweener.Method.EaseInOut;
            }
        }
        base.StartAction();
    }
}
