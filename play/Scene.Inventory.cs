// The inventory parts of the game scene: the market screen's list of held items with its slot offer, the repair
// screen's rows, a slot's selection of items and the skills' descriptions.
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
				if (prefab is GuiInventoryItemIngredient)
				{
					// an ingredient row fades by its own panel, which it shows whole again when freed
					Add<UIPanel>(prefab.gameObject);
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
		foreach (EquipmentItemSelectionPanel p in all.OfType<EquipmentItemSelectionPanel>().Where(p => TemplateOf(p.transform) == null && p.panel.panelClip.z == 0f))
		{
			// a slot's selection places its items side by side across the part of the screen its panel shows
			UIPanel clip = p.panel.GetComponent<UIPanel>() ?? Add<UIPanel>(p.panel.gameObject);
			clip.clipRange = new Vector4(0f, 0f, 1280f, 720f);
		}
		foreach (SkillDescriptionHolder h in all.OfType<SkillDescriptionHolder>().Where(h => h._HideActionPrefab == null))
		{
			// a skill's description hides and shows again, a fifth of a second each, when another skill's replaces it
			h._HideActionPrefab = Part<ActionWithDuration>(h, "hideAction");
			h._ShowUpActionPrefab = Part<ActionWithDuration>(h, "showAction");
			foreach (ActionWithDuration a in new[] { h._HideActionPrefab, h._ShowUpActionPrefab })
			{
				a.UsePool = PoolableObject.USE_POOL.ACTIONS;
				a.ActionTime = 0.2f;
				MakeTemplate(a.gameObject);
			}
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
