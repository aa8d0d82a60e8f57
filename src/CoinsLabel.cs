/*
 * Shows the coin amount from the special inventory, set at once on start and then animated toward
 * each new amount.
 */
using UnityEngine;

class CoinsLabel : SpecialInventoryLabel
{
    protected override void Start()
    {
        base.Start();

        SetWithNoEffect(SpecialInvetory.Instance.GetAmount(SpecialInvetory.Instance.CoinItem));
    }


    public override void OnCoinsAmountChanged(int newAmount)
    {
        base.OnCoinsAmountChanged(newAmount);
        this.SetValue(newAmount);
    }
}
