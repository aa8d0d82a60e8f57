/// <summary>
/// Holds an inventory item together with a count; it only stores the two constructor values.
/// </summary>
public class TakenItemElementContent
{
    public InventoryItem inventoryItem;
    public int TakenCount;

    public TakenItemElementContent(InventoryItem inventoryItem, int TakenCount)
    {
        this.inventoryItem = inventoryItem;
        this.TakenCount = TakenCount;
    }
}
