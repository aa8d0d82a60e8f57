/// <summary>
/// Shows used and total inventory slots as "(used / all)", refreshing when shown and whenever
/// InventoryControler raises SlotsCountChanged, which is subscribed in Start.
/// </summary>
public class InventorySlotsDisplayer : Gui
{
    public UILabel label;

    private void updateNums()
    {
        label.text = string.Format("({0} / {1})",InGameSerializedSingleton<InventoryControler>.Instance.usedSlots,
            InGameSerializedSingleton<InventoryControler>.Instance.slotsAll);
    }

    public override void ShowStarted()
    {
        base.ShowStarted();
        updateNums();
    }

    protected override void Start()
    {
        base.Start();
        InGameSerializedSingleton<InventoryControler>.Instance.SlotsCountChanged += updateNums;
    }
}
