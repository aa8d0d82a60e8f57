// The crafting parts of the game scene: the crafting screen shows its switching container (the experiment
// table or the recipes) and their tabs with it, and the container marks the screen's own experiment slots.
// The general screen shows the ingredient table, clipped by the draggable panel, whose items are
// experiment items; the screen has three experiment slots, each with a tab of no screen of its own.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetCrafting(Component[] all)
	{
		foreach (ExperimentScreen s in all.OfType<ExperimentScreen>().Where(s => TemplateOf(s.transform) == null && !s.StaticSubGuis.Contains(s.SwitchingContainer)))
		{
			// a scene object: it initialises itself on waking
			s.StateInPool = PoolableObject.STATE_IN_POOL.STATIC;
			s.StaticSubGuis.Add(s.SwitchingContainer);
			s.StaticSubGuis.Add(s.SwitchingContainer.tabs);
			s.SwitchingContainer.slots = s.CraftingSlotsGui;
			s.CraftingSlotsGui.Slots = Parts<GuiCraftingSlot>(s.CraftingSlotsGui, "slot", 3);
			foreach (GuiCraftingSlot slot in s.CraftingSlotsGui.Slots)
			{
				slot.slots = s.CraftingSlotsGui;
				slot.tabs = s.SwitchingContainer.tabs;
			}
			GuiContainerExperiment_Tables t = s.GuiContainer_ExperimentTablesInstance;
			t.experimentScreen = s;
			UIPanel clip = s.DraggablePanel.GetComponent<UIPanel>() ?? Add<UIPanel>(s.DraggablePanel.gameObject);
			clip.clipRange = new Vector4(0f, 0f, 1280f, 700f);
			t.transform.parent = clip.transform;
			ExperimentInvetoryItem item = Part<ExperimentInvetoryItem>(t, "InventoryItemPrefab");
			GuiAreaSimple area = Add<GuiAreaSimple>(item.gameObject);
			area.AreaCollider = Part<BoxCollider>(item, "area");
			area.AreaCollider.transform.localScale = new Vector3(250f, 340f, 1f);
			// its button scales when pressed: the scale sits on the button's collider, where the row switches it off
			// while none of the item is left
			Object.DestroyImmediate(item.ButtonScale.gameObject);
			item.ButtonScale = Add<UIButtonScale>(item.ButtonCollider.gameObject);
			MakeTemplate(item.gameObject);
			t.InventoryItemPrefab = item;
			t.ItemsTablePrefM = Part<UITableDynamicXY>(t, "ItemsTablePrefM");
			t.ItemsTablePrefM.gameObject.SetActive(false);
			Add<GuiAreaSimple>(t.ItemsTablePrefM.gameObject);
			Part<GuiArea>(t.ItemsTablePrefM, "GuiArea");
		}
		foreach (GuiSubScreenExperimentInProgress p in all.OfType<GuiSubScreenExperimentInProgress>().Where(p => p.collectButton.GetComponent<BoxCollider>() == null))
		{
			// a scene object, it initialises itself on waking; the collect button is tapped by its collider
			p.StateInPool = PoolableObject.STATE_IN_POOL.STATIC;
			p.collectButton.AddComponent<BoxCollider>();
			// the check mark of a finished run is a sprite
			Add<UISprite>(p.completeChacker.gameObject);
		}
		foreach (LevelRequiredLabel l in all.OfType<LevelRequiredLabel>().Where(l => l.GetComponent<UILabel>() == null))
		{
			// the level a result needs is a label of its own object
			Add<UILabel>(l.gameObject);
		}
		foreach (GuiRecipeCraftButton b in all.OfType<GuiRecipeCraftButton>().Where(b => b.guiItemPositionsNormal.Length == 0))
		{
			// a known recipe's row places its two ingredients side by side, a special recipe's the same
			b.guiItemPositionsNormal = b.guiItemPositionsSpecial = new[] { new Vector3(-150f, 0f, 0f), new Vector3(0f, 0f, 0f) };
			// its result is a piece of gear, shown with its attributes
			if (!(b._GuiItemResult is GuiEquipment))
			{
				b._GuiItemResult = Part<GuiEquipment>(b, "result");
			}
		}
		foreach (GuiContainerCraftingRecipesExp r in all.OfType<GuiContainerCraftingRecipesExp>().Where(r => r.filter.pooledTable.contentHandler == r.recipeHandler && !r.StaticSubGuis.Contains(r.filter.pooledTable)))
		{
			// the recipes screen shows its table of owned recipes, its part on the screen clipped by the panel
			r.StaticSubGuis.Add(r.filter.pooledTable);
			r.filter.pooledTable.dragPanel.GetComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 1280f, 700f);
			// the no-recipe text sits in its holder, shown while the list is empty
			r.noRecipeLabel.transform.parent = r.noRecipeHolder.transform;
		}
		foreach (ExperimentSwitchingContainer c in all.OfType<ExperimentSwitchingContainer>().Where(c => c.tabs.Tabs != null && c.tabs.Tabs.Length == 2))
		{
			// the table sits on the general screen; the three slots' tabs follow the two screens' tabs; the
			// experiment detail is a scene object that initialises itself on waking
			c.ExperimentDetail.StateInPool = PoolableObject.STATE_IN_POOL.STATIC;
			((GuiRoot)c.GeneralScreen).StaticSubGuis.Add(((ExperimentGeneralScreen)c.GeneralScreen).experimentScreen.GuiContainer_ExperimentTablesInstance);
			c.tabs.Tabs = c.tabs.Tabs.Concat(Parts<Tab>(c.tabs, "slotTab", 3)).ToArray();
		}
	}
}
