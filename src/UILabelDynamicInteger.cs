/*
 * Shows an integer on the attached UILabel and counts toward new values through a pooled
 * IntegerLerp while effects are on. The lerp is taken from the pool on enable and seeded with the
 * current and target values. It reports each step through OnIntegerLerpNewValue. On disable the
 * label jumps to the target, and the lerp is unsubscribed and returned to the pool. From then on,
 * SetValue sets values instantly.
 */
using UnityEngine;

class UILabelDynamicInteger : FunBehaviour
{
    protected UILabel _updatedLabel;

    protected IntegerLerp integerLerpInstance;
    public IntegerLerp integerLerpPrefab;
    public bool canEffect;
    protected int actualValue;
    protected int targetValue;

    /// <summary>
    /// Passed to the lerp as its update interval and step; subclasses may change uVal.
    /// </summary>
    protected float uTime = 0.001f;
    protected int uVal = 7;


    protected override void Awake()
    {
        base.Awake();
        _updatedLabel = this.GetComponent<UILabel>();
    }

    public void getIntegerLerp()
    {
        if (this.integerLerpInstance == null)
        {
            integerLerpInstance = (IntegerLerp)this.integerLerpPrefab.PoolInstantiate();
            integerLerpInstance.DestinationValue = targetValue;
            integerLerpInstance.ActualValue = actualValue;
            integerLerpInstance.UpdateByValue = this.uVal;
            integerLerpInstance.ValueUpdateTimeInterval = this.uTime;
            integerLerpInstance.ValueChanged += OnIntegerLerpNewValue;
            canEffect = true;
        }
    }

    protected virtual void OnEnable()
    {
        getIntegerLerp();
    }

    /// <summary>
    /// Dropping the lerp here makes the OnDisable that follows skip the pool release.
    /// </summary>
    void OnApplicationQuit()
    {
        this.canEffect = false;
        this.integerLerpInstance = null;
    }

    void OnDisable()
    {
        if (integerLerpInstance != null)
        {
            integerLerpInstance.SetValueAndNotify(integerLerpInstance.DestinationValue);
            integerLerpInstance.ValueChanged -= OnIntegerLerpNewValue;
            integerLerpInstance.MarkAsPoolFree();
            integerLerpInstance = null;
        }
        this.canEffect = false;
    }

    /// <summary>
    /// Setting both ends of the lerp to the value leaves nothing to animate; the label is then
    /// updated directly.
    /// </summary>
    public void SetWithNoEffect(int value)
    {
        if (integerLerpInstance != null)
        {
            integerLerpInstance.DestinationValue = value;
            integerLerpInstance.ActualValue = value;
        }
        this.targetValue = value;
        this.OnIntegerLerpNewValue(value);
    }

    public void setCoins(int coins)
    {
        SetWithNoEffect(coins);
    }

    public void SetValue(int value)
    {
        // canEffect is true only while a lerp is held, so otherwise the value is set instantly.
        if (this.canEffect)
        {
            integerLerpInstance.DestinationValue = value;
            this.targetValue = value;
        }
        else
        {
            SetWithNoEffect(value);
        }
    }


    public virtual void OnIntegerLerpNewValue(int newValue)
    {
        this.actualValue = newValue;
        // With "N0", 12345 shows as 12,345 in an English culture.
        _updatedLabel.text = newValue.ToString("N0", Language.usedCultureInfo);
    }
}
