/*
 * Fill-based progress bar with three update styles: TOLERANCE_PIECES ignores small changes, DIRECT
 * applies each value, and TWEEN stores a target that Update eases toward every frame. All of them
 * end in SetProgressDirectly, which sets the front sprite's fill and raises ReachedFullProgress
 * once each time the value crosses ConsiderFinishValue from below.
 */
using UnityEngine;

public class UIProgressBar : Gui
{
    public enum STYLE
    {
        TOLERANCE_PIECES,
        DIRECT,
        TWEEN
    }

    public UISprite BackSprite;
    public UISprite LoadFrontSprite;
    public float ActualLoadValue;
    public float TweenDestinationValue;
    public STYLE UseStyle = STYLE.TWEEN;
    public float PieceChangeTolerance = 0.05f;
    public float ConsiderFinishValue = 1f;
    private bool HasFinished;

    public event System.Action ReachedFullProgress;

    public void SetProgress(float newValue)
    {
        if (UseStyle == STYLE.TOLERANCE_PIECES)
        {
            // With a tolerance of 0.05 and a current value of 0.2, an update to 0.24 is ignored
            // and one to 0.26 is applied.
            if (System.Math.Abs(ActualLoadValue - newValue) > PieceChangeTolerance)
            {
                SetProgressDirectly(newValue);
            }
        }
        else if (UseStyle == STYLE.DIRECT)
        {
            SetProgressDirectly(newValue);
        }
        else
        {
            TweenDestinationValue = newValue;
        }
    }

    public override void InitialiseObject()
    {
        base.InitialiseObject();
        SetProgressDirectly(0f);
    }

    public override void FreeResources()
    {
        base.FreeResources();
    }

    private Vector3 LoadedScale
    {
        get
        {
            return BackSprite.transform.localScale;
        }
    }

    private void SetGraphicalProgress(float newValue)
    {
        LoadFrontSprite.fillAmount = newValue;
    }

    private void SetProgressDirectly(float newValue)
    {
        if (newValue == 0f)
        {
            // An exact zero is stored as 0.00001, so after InitialiseObject the value is slightly
            // above zero.
            newValue += 1E-05f;
        }
        ActualLoadValue = newValue;
        SetGraphicalProgress(ActualLoadValue);
        if (newValue < ConsiderFinishValue)
        {
            // Dropping below the threshold re-arms the event, so it can fire again on the next
            // crossing.
            HasFinished = false;
        }
        if (newValue >= ConsiderFinishValue && !HasFinished)
        {
            if (this.ReachedFullProgress != null)
            {
                Debug.Log("calling ReachedFullProgress");
                this.ReachedFullProgress();
            }
            HasFinished = true;
        }
    }

    protected virtual void Update()
    {
        if (UseStyle == STYLE.TWEEN)
        {
            // Moves a third of the remaining gap each frame, so the speed depends on frame rate:
            // from 0 toward 1 the value goes 0.33, then 0.5511, then about 0.699.
            SetProgressDirectly(Mathf.Lerp(ActualLoadValue, TweenDestinationValue, 0.33f));
        }
    }
}
