/*
 * Shows the diamond amount the same way as the coin label, except that its counting animation
 * steps by one instead of the base step of seven.
 */
using UnityEngine;

class DiamondsLabel : SpecialInventoryLabel
{

    protected override void Start()
    {
        base.Start();
        this.uVal = 1;
        // Unity runs OnEnable before Start, so the lerp may already exist with the old step and
        // must be given the new one here.
        if (this.integerLerpInstance != null)
        {
            this.integerLerpInstance.UpdateByValue = this.uVal;
        }
        SetWithNoEffect(SpecialInvetory.Instance.GetAmount(SpecialInvetory.Instance.DiamondItem));
    }
    

    public override void OnDiamondsAmountChanged(int newAmount)
    {
        base.OnDiamondsAmountChanged(newAmount);
        this.SetValue(newAmount);
    }
}
