/*
 * Animates the time-bonus row. preset parks it off-screen at x -1500 with the remaining seconds,
 * and startTween slides it to x 0. After a half-second pause, Update counts the seconds down to 0
 * and passes progress and the matching share of the score to updateAction. At the end, finished
 * receives the full score and the row slides back out.
 */
using System;
using UnityEngine;

public class StatsTimeBonus: MonoBehaviour
{
    private const float outPos = -1500f;
    public UILabel timeText;

    private float myTime;
    private int myScore;

    public Action<float, float> updateAction;
    public Action<float> finished;

    private TweenPosition positionTweener;
    private bool started;
    private float animTime = 0f;
    private float totalTime = 1f;

    public void preset(float time, int score)
    {
        // Stops any running tween so it cannot move the row after it has been parked again.
        if (positionTweener != null)
            positionTweener.enabled = false;

        started = false;
        myTime = time;
        myScore = score;
        Vector3 a = transform.localPosition;
        a.x = StatsTimeBonus.outPos;
        transform.localPosition = a;

        updateLabel(myTime);

        // Seconds divided by 20, clamped to 0.25 to 1.5; for example, 12 s gives 0.6 s and 40 s
        // gives 1.5 s.
        totalTime = myTime / 20f;
        if (totalTime < 0.25f)
            totalTime = 0.25f;
        if (totalTime > 1.5f)
            totalTime = 1.5f;
        
        gameObject.SetActive(true);
    }

    public void noPreset()
    {
        gameObject.SetActive(false);
    }

    private void updateLabel(float num)
    {
        timeText.text = string.Format("{0}{1}", Mathf.Round(num), Language.Get("seconds_symbol"));
    }


    public void startTween()
    {
        Vector3 pos = transform.localPosition;
        pos.x = 0;
        positionTweener = TweenPosition.Begin(this.gameObject, 0.35f, pos);
        positionTweener.style = UITweener.Style.Once;
        positionTweener.method = UITweener.Method.EaseIn;
        positionTweener.onFinished = tweenFinish;
    }
    private void tweenFinish(UITweener tw)
    {
        started = true;
        // Starting at -0.5 holds the count for half a second after the slide-in ends.
        animTime = -0.5f;
    }

    private void Update()
    {
        if (!started)
            return;

        animTime += Time.deltaTime;
        if (animTime > 0f)
        {
            bool makeFinish = false;

            // For example, part 0.5 with score 300 passes x 150 while the label shows half the
            // seconds.
            float part = animTime / totalTime;
            if (part > 1f)
            {
                part = 1f;
                makeFinish = true;
            }
            float x = (float)myScore * part;

            updateLabel(this.myTime - this.myTime * part);

            if (updateAction != null)
                updateAction(part,x);

            if (makeFinish && finished != null)
                finished(myScore);

            if (makeFinish)
            {
                started = false;
                Vector3 pos = transform.localPosition;
                pos.x = StatsTimeBonus.outPos;
                positionTweener = TweenPosition.Begin(this.gameObject, 0.35f, pos, 0.2f);
                positionTweener.style = UITweener.Style.Once;
                positionTweener.method = UITweener.Method.EaseIn;
            }
        }

    }
}
