// The inventory parts of the game scene: the market screen's list of held items with its slot offer, and the
// repair screen's rows.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetInventory(Component[] all)
	{
		foreach (MarketScreen m in all.OfType<MarketScreen>().Where(m => !(m.inventoryFilter.pooledTable.contentHandler is GuiContentHandlerAllItemInInventoryOfType)))
		{
			// the held items, an ingredient or a piece of gear each, led by the offer to buy a slot
			UITableWithPooledContent table = m.inventoryFilter.pooledTable;
			if (table.contentHandler != null && table.contentHandler.transform.parent == table.transform)
			{
				Object.DestroyImmediate(table.contentHandler.gameObject);
			}
			table.contentHandler = Part<GuiContentHandlerAllItemInInventoryOfType>(table, "inventoryContent");
			// its maker (a type of the game's own assembly) holds a prefab for each kind of row
			GuiInstantier maker = (GuiInstantier)Part(typeof(Starter).Assembly.GetType("GuiInstantierInventoryItems"), table, "instantier");
			foreach (System.Reflection.FieldInfo f in maker.GetType().GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType)))
			{
				Component filled = f.GetValue(maker) as Component;
				if (filled != null && filled.transform.parent == maker.transform)
				{
					Object.DestroyImmediate(filled.gameObject);
				}
				Component prefab = Part(f.FieldType == typeof(GuiElement) ? f.Name == "EquipmentPrefab" ? typeof(GuiInventoryItemEquipment) : typeof(GuiInventoryItemIngredient) : f.FieldType, maker, f.Name);
				if (prefab.GetComponent<GuiArea>() == null)
				{
					// a row's size, which the list lays the rows out by
					Add<GuiAreaSimple>(prefab.gameObject);
				}
				// each waits hidden; the slot offer is no prefab by name, so it stays a scene part of its own
				prefab.gameObject.SetActive(false);
				if (f.Name.Contains("Prefab"))
				{
					templates.Add(prefab.gameObject);
				}
				f.SetValue(maker, prefab);
			}
			table.contentInstantier = maker;
			// the part of the list on the screen
			table.dragPanel.GetComponent<UIPanel>().clipRange = new Vector4(0f, -800f, 1000f, 1600f);
		}
		foreach (DestroyedItemScreen d in all.OfType<DestroyedItemScreen>().Where(d => !(d.itemTable.GuiContentHandlerPrefab is GuiContentHandlerDestroyedItems)))
		{
			// a row per destroyed item, shown with the screen
			d.itemTable.GuiContentHandlerPrefab = Part<GuiContentHandlerDestroyedItems>(d.itemTable, "content");
			GuiCommonInstantier maker = Part<GuiCommonInstantier>(d.itemTable, "instantier");
			Object.DestroyImmediate(maker.member.gameObject);
			maker.member = Part<DestroyedItemTableItem>(maker, "member");
			MakeTemplate(maker.member.gameObject);
			d.itemTable.GuiInstantierPrefab = maker;
			d.StaticSubGuis.Add(d.itemTable);
		}
	}
}
