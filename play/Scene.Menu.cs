// The main menu's and the tutorial's parts of the game scene: the menu's gated buttons and its screens, and the
// results' item panel.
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
		foreach (EndScreen e in all.OfType<EndScreen>().Where(e => !e.StaticSubGuis.Contains(e.MainScreenSwitchableContainer)))
		{
			// the menu shows its switching screens with it: the map, unless it opens another itself
			e.StaticSubGuis.Add(e.MainScreenSwitchableContainer);
			e.MainScreenSwitchableContainer.DefaultGui = e.MainScreenSwitchableContainer.GuiSubscreen_MineMap;
		}
		foreach (ExperimentScreen e in all.OfType<ExperimentScreen>().Where(e => !e.StaticSubGuis.Contains(e.SwitchingContainer)))
		{
			// the crafting screen shows its switching screens (the experiment table or the recipes, with their tabs) with it
			e.StaticSubGuis.Add(e.SwitchingContainer);
		}
		foreach (TutorialGameController t in all.OfType<TutorialGameController>().Where(t => t.generator.Prefabs.Count > 0 && !templates.Contains(t.stoneLine.gameObject)))
		{
			// the drill lesson's line of stones, a prefab: the generator's stone as wide as the five columns right of
			// where the lesson places it
			GeneratedObject line = (GeneratedObject)Object.Instantiate(t.generator.Prefabs.First(p => p.GetType() == typeof(Enemy)));
			line.name = "stoneLine";
			line.TakenCols = 5;
			BoxCollider stones = line.GetComponent<BoxCollider>();
			stones.center = new Vector3(2f * 5f, 0f, 0f);
			stones.size = new Vector3(23f, 3f, 1f);
			MakeTemplate(line.gameObject);
			t.stoneLine = line;
			// the trigger that meets a stone a row before the miner does goes down with the miner
			Miner miner = all.OfType<Miner>().First();
			t.beforeTrigger.transform.parent = miner.transform;
			t.beforeTrigger.transform.localPosition = new Vector3(0f, -5f, 0f);
			BoxCollider ahead = t.beforeTrigger.gameObject.AddComponent<BoxCollider>();
			ahead.isTrigger = true;
			ahead.size = new Vector3(1f, 1f, 10f);
		}
		foreach (TutorialGameController t in all.OfType<TutorialGameController>().Where(t => t.hintSprites.Length == 0))
		{
			// the hint box's sprite places beside its text, as many as the longest hint shows
			t.hintSprites = Parts<UISprite>(t.helpBoxTransform, "hintSprite", 3);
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
