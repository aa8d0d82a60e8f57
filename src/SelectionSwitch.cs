/*
 * Boolean toggle that fires OnSelectedState or OnDeselectedState, whichever matches the state it
 * has just flipped to.
 */
using System;

public class SelectionSwitch
{
    public bool IsSelected;

    public Action OnSelectedState;

    public Action OnDeselectedState;

    public void SwitchState()
    {
        IsSelected = !IsSelected;
        // Exactly one callback can fire per call, and a missing callback is skipped.
        if (IsSelected && OnSelectedState != null)
        {
            OnSelectedState();
        }
        if (!IsSelected && OnDeselectedState != null)
        {
            OnDeselectedState();
        }
    }
}
