/*
 * Flies one reward star into its slot once the stats animation controller reports a score at or
 * above a limit. presetToShow hides the star, stores the limit and subscribes onScoreShow only
 * when the star should appear. Removing the handler before adding it keeps at most one
 * subscription.
 */
using System;
using UnityEngine;

public class StarShower : MonoBehaviour
{

    public UISprite star;

    public UISprite placeholder;

    private bool showInProgress;

    private float scoreLimit;

    public StatsAnimController animControler;

    private bool toShow;

    private Vector3 baseSize;

    public AudioClip starSound;

    public Transform progressStar;

    private float showTime = -3.40282347E+38f;

    public void presetToShow(bool canShow, float limit)
    {
        this.showInProgress = false;
        this.star.enabled = false;
        this.scoreLimit = limit;
        this.toShow = canShow;
        this.star.MakePixelPerfect();
        this.baseSize = this.star.cachedTransform.localScale;
        this.showTime = float.MinValue;
        if (canShow)
        {
            // Removing first keeps repeated presets from stacking duplicate handlers.
            this.animControler.scoreReached -= new Action<float>(this.onScoreShow);
            this.animControler.scoreReached += new Action<float>(this.onScoreShow);
        }
        else
        {
            this.animControler.scoreReached -= new Action<float>(this.onScoreShow);
        }
        this.placeholder.gameObject.SetActive(false);
    }

    private void onScoreShow(float score)
    {
        // Only the first score at or above the limit acts, and the handler then unsubscribes, so
        // the star animates once per preset.
        if (!this.showInProgress && this.scoreLimit <= score)
        {
            this.showInProgress = true;
            this.star.enabled = true;
            this.animControler.scoreReached -= new Action<float>(this.onScoreShow);
            this.star.MakePixelPerfect();
            Vector3 localScale = this.star.cachedTransform.localScale;
            // The star starts at the progress star's scale, world position and a -145° tilt, then
            // tweens over 0.4 s to its own pixel-perfect size, the placeholder's local position
            // and no rotation.
            this.star.cachedTransform.localScale = this.progressStar.localScale;
            TweenScale.Begin(this.star.gameObject, 0.4f, localScale, 0f);
            // The variable is reused to hold the placeholder's local position as the movement
            // target.
            localScale = this.placeholder.cachedTransform.localPosition;
            this.star.cachedTransform.position = this.progressStar.position;
            TweenPosition.Begin(this.star.gameObject, 0.4f, localScale, 0f);
            this.star.cachedTransform.localRotation = Quaternion.Euler(0f, 0f, -145f);
            TweenRotation.Begin(this.star.gameObject, 0.4f, Quaternion.identity, 0f);
            ScreenGuiContainer.Instance.playExplosionOnPos(this.placeholder.cachedTransform.position, this.star.cachedTransform.parent, 0.33f, 2);
            ParticlesPlayer.particlePlayer.playSound(this.starSound, 1f);
        }
    }

    /// <summary>
    /// Unsubscribes so the controller does not call back into a destroyed star.
    /// </summary>
    private void OnDestroy()
    {
        if (this.animControler != null)
        {
            this.animControler.scoreReached -= new Action<float>(this.onScoreShow);
        }
    }
}
