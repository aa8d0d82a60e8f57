/*
 * Moves an integer toward DestinationValue in steps, at most one step per ValueUpdateTimeInterval
 * seconds, and raises ValueChanged on each change of ActualValue.
 */
using System;
using UnityEngine;

internal class IntegerLerp : PoolableObjectActive
{
    public int ActualValue;
    public int DestinationValue;
    private float _actualValueInternal;

    public float ValueUpdateTimeInterval;
    public int UpdateByValue;


    public event Action<int> ValueChanged;

    private float LastTimeUpdated;

    private bool HasTimePassed()
    {
        return Time.time - LastTimeUpdated > ValueUpdateTimeInterval;
    }

    public void SetValueAndNotify(int newValue)
    {
        if (newValue != ActualValue)
        {
            ActualValue = newValue;
            if (ValueChanged != null)
            {
                ValueChanged(ActualValue);
            }
        }
    }


    protected void Update()
    {
        int distance = Mathf.Abs(ActualValue - DestinationValue);

        // Within one step of the target it snaps straight there, so the timed step below is
        // skipped this frame.
        if (distance <= UpdateByValue)
        {
            SetValueAndNotify(DestinationValue);
        }


        if ((ActualValue != DestinationValue) && HasTimePassed())
        {
            LastTimeUpdated = Time.time;

            bool upper = (ActualValue < DestinationValue);
            _actualValueInternal = ActualValue;
            int changeValue = upper ? UpdateByValue : -UpdateByValue;


            // Steps grow elevenfold past each threshold but stay below the distance, so they never
            // overshoot. With UpdateByValue 1 and distance 200 the step is 121 (200 is above 12
            // and above 130), leaving 79. The next step is 11.
            if (distance > 12 * UpdateByValue)
            {
                changeValue *= 11;
            }

            if (distance > 130 * UpdateByValue)
            {
                changeValue *= 11;
            }

            if (distance > 1400 * UpdateByValue)
            {
                changeValue *= 11;
            }

            _actualValueInternal += changeValue;

            SetValueAndNotify((int)_actualValueInternal);
        }
    }
}
