/*
 * On show, flags the inventory menu active, runs the base show, then lets returned online-market
 * items be shown and checks the player's market listings.
 */
using UnityEngine;

internal class GuiContainerMain_Inventory_Drag : GuiRootWithScrollPanel
{

    public override void ShowStarted()
    {
        FunSingleton<GameController>.Instance.setMenu("menu - inventory", true);
        base.ShowStarted();
        
        EquipmentInventory.Instance.mayShowOnolineMarketReturnedItems();

        InGameSerializedSingleton<OnlineFeatures>.Instance.checkMyMarketItems();
    }

}
