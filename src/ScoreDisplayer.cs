/// <summary>
/// Connects the label to ScoreManager's score, reset and coin events, sets the lerp step to 1 every
/// 0.1 s, and shows the current dig score without animation.
/// </summary>
class ScoreDisplayer : UILabelDynamicInteger
{
    protected override void Start()
    {
        base.Start();
        ScoreManager.Instance.scoreChanged += SetValue;
        ScoreManager.Instance.scoreReseted += SetWithNoEffect;
        ScoreManager.Instance.coinChanged += setCoins;
        integerLerpInstance.UpdateByValue = 1;
        integerLerpInstance.ValueUpdateTimeInterval = 0.1f;
        SetWithNoEffect(ScoreManager.Instance.digScore);
    }

}
