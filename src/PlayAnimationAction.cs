/*
 * Plays animationToPlay with the legacy Animation component on the target, or on PlayOn when set,
 * and lasts as long as the clip. Each time the target is assigned, the setter makes sure it has an
 * Animation component holding the clip under its name, so GetClip and Play find it.
 */
using UnityEngine;

public class PlayAnimationAction : ActionWithDuration {
    public AnimationClip animationToPlay;
    public GameObject PlayOn;

    protected override void StartAction() {
        base.StartAction();
        if (PlayOn != null) {
            PhasedObjectInstance = PlayOn;
        }
        
        // The duration is taken from the clip after the base start; for example, a 1.5 s clip ends
        // the action after 1.5 s of fixed steps.
        ActionTime = PhasedObjectInstance.GetComponent<Animation>().GetClip(this.animationToPlay.name).length;
        PhasedObjectInstance.GetComponent<Animation>().Play(animationToPlay.name);
    }

    public override GameObject PhasedObjectInstance {
        get {
            return base.PhasedObjectInstance;
        }
        set {
            base.PhasedObjectInstance = value;
            FixTargetObjectAnimations();							
        }
    }

    public void FixTargetObjectAnimations() {
        if(PhasedObjectInstance.GetComponent<Animation>()==null)
            PhasedObjectInstance.AddComponent<Animation>();
        if(PhasedObjectInstance.GetComponent<Animation>().GetClip(animationToPlay.name)==null)    
            PhasedObjectInstance.GetComponent<Animation>().AddClip(animationToPlay,animationToPlay.name);
    }
}
