/*
 * Plays this object's tk2d animated sprite at the target's position plus offset. The sprite and
 * its renderer are hidden at start. A coroutine waits DelayFrames times the current frame time,
 * shows and plays the sprite, waits the clip's length and finishes the action. Finishing stops the
 * sprite and enables the sprite and its renderer again.
 */
using UnityEngine;
using System.Collections;


 [RequireComponent(typeof(tk2dAnimatedSprite))]
public class PlayTk2dAnimationAction : ActionBasic {
    public tk2dAnimatedSprite AnimatedSprite;
    public int DelayFrames;
    private float _framesRunning;
    private float _time;


    protected override void StartAction() {
        base.StartAction();
        var animationClip = AnimatedSprite.anim.clips[AnimatedSprite.clipId];
        // Clip length in seconds from frame count and fps; for example, 12 frames at 24 fps gives
        // 0.5 s.
        _time = animationClip.frames.Length / animationClip.fps;
        this.transform.position = this.PhasedObjectInstance.transform.position + this.offset;
        AnimatedSprite.enabled = false;
        AnimatedSprite.GetComponent<Renderer>().enabled = false;
        _framesRunning = 0;
        StartCoroutine(StartAnimation());
    }

    public override void FinishAction()
    {
        base.FinishAction();
        AnimatedSprite.Stop();
        AnimatedSprite.GetComponent<Renderer>().enabled = true;
        AnimatedSprite.enabled = true;
    }

    IEnumerator StartAnimation()
    {
        // The delay uses the current frame's deltaTime, so 3 frames at 0.016 s waits 0.048 s
        // regardless of later frame rates.
        yield return new WaitForSeconds(Time.deltaTime * DelayFrames);
        AnimatedSprite.GetComponent<Renderer>().enabled = true;
        AnimatedSprite.enabled = true;
        AnimatedSprite.Play();
        
        yield return new WaitForSeconds(_time);
        FinishAction();
    }
}
