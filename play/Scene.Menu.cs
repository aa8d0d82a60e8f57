// The main menu's and the tutorial's parts of the game scene: the menu's gated buttons and the results' item panel.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetMenu(Component[] all)
	{
		foreach (TutorialProgressManager t in all.OfType<TutorialProgressManager>().Where(t => t.crafting.transform.parent == t.transform))
		{
			// the gates that the tutorial dims or lights sit on the menu's buttons, each lit while its screen shows
			EndScreen menu = all.OfType<EndScreen>().First();
			EndScreenMainContainer screens = menu.MainScreenSwitchableContainer;
			Gate(t.crafting, menu.CraftingButtonCollider, screens.GuiSubscreen_Crafting);
			Gate(t.missions, menu.MissionsButtonCollider, screens.GuiSubscreen_Missions);
			Gate(t.equipment, menu.InventoryButtonCollider, screens.GuiSubscreen_Inventory);
			Gate(t.inventory, menu.MarketButtonCollider, screens.GuiSubscreen_Market);
			Gate(t.clan, menu.ClanScreenButtonCollider, screens.clanScreen);
			// the crafting and equipment buttons flash while their lesson waits
			t.craftingIco.transform.parent = menu.CraftingButtonCollider.transform;
			t.equipmentIco.transform.parent = menu.InventoryButtonCollider.transform;
		}
		foreach (ExperimentScreen e in all.OfType<ExperimentScreen>().Where(e => !e.StaticSubGuis.Contains(e.SwitchingContainer)))
		{
			// the crafting screen shows its switching screens (the experiment table or the recipes, with their tabs) with it
			e.StaticSubGuis.Add(e.SwitchingContainer);
		}
		foreach (CollectedItemsPanel p in all.OfType<CollectedItemsPanel>().Where(p => p.GetComponent<UIDraggablePanel>() == null))
		{
			// the results' collected items scroll on a draggable panel of their own
			Add<UIDraggablePanel>(p.gameObject);
		}
		foreach (CollectedItemsPanel p in all.OfType<CollectedItemsPanel>().Where(p => p.gold.newLabel != null))
		{
			// the fixed gold, crystals and battery tiles hold no item of their own, so they have no "new" label
			p.gold.newLabel = p.crystals.newLabel = p.battery.newLabel = null;
		}
	}

	static void Gate(UISpriteOnOff gate, Collider button, Gui screen)
	{
		gate.transform.parent = button.transform;
		gate.transform.localPosition = Vector3.zero;
		gate.HookedUpGuiInstance = screen;
	}
}
