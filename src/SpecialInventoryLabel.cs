/*
 * Base class for inventory-backed number labels. It subscribes to amount changes on Awake and
 * sends coin and diamond changes to virtual handlers, which are empty here and overridden by
 * subclasses.
 */
using UnityEngine;

class SpecialInventoryLabel : UILabelDynamicInteger
{

    protected override void Awake()
    {
        base.Awake();
        SpecialInvetory.Instance.OnItemAmountChanged += this.SomeAmountChanged;
    }

    /// <summary>
    /// Changes to any other item are ignored.
    /// </summary>
    private void SomeAmountChanged(string item, int amount, int change)
    {
        if (item.Equals(SpecialInvetory.Instance.CoinItem))
        {
            this.OnCoinsAmountChanged(amount);
        }
        else if (item.Equals(SpecialInvetory.Instance.DiamondItem))
        {
            this.OnDiamondsAmountChanged(amount);
        }
    }

    public virtual void OnCoinsAmountChanged(int newAmount)
    {

    }

    public virtual void OnDiamondsAmountChanged(int newAmount)
    {

    }
}
