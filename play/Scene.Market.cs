// The market's parts of the game scene: the market screen's two screens (the offers and the held items) with a tab
// each, the offers' table of market items, a filter button per category on both screens, and the daily rewards screen's days.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetMarket(Component[] all)
	{
		foreach (MarketScreen m in all.OfType<MarketScreen>().Where(m => m.AllSwitchingGuis.Count == 0 && TemplateOf(m.transform) == null))
		{
			// the offers screen holds the offer filter, the refresh and the online notes; the inventory screen the held items
			GuiRoot offers = Part<GuiRoot>(m, "Offers");
			GuiRoot held = Part<GuiRoot>(m, "Inventory");
			foreach (Transform t in new[] { m.marketFilter.transform, m.resetCounter.transform, m.refreshButton.transform, m.refreshCost.transform, m.marketMessage.transform, m.noOnline.transform, m.gcText.transform, m.gpgsLogin.transform })
			{
				t.parent = offers.transform;
			}
			m.inventoryFilter.transform.parent = held.transform;
			m.AllSwitchingGuis = new List<Gui> { offers, held };
			m.DefaultGui = offers;
			TabContainer tabs = Part<TabContainer>(m, "tabs");
			tabs.Switcher = m;
			tabs.Tabs = new[] { Part<Tab>(tabs, "OffersTab"), Part<Tab>(tabs, "InventoryTab") };
			tabs.Tabs[0].AssociatedScreen = offers;
			tabs.Tabs[1].AssociatedScreen = held;
			tabs.DefaultTab = tabs.Tabs[0];
			m.inventoryExplanationMark.transform.parent = tabs.Tabs[1].transform;
			// a filter button per category, tagged as RecipeFilter reads it
			foreach (RecipeFilter f in new[] { m.marketFilter, m.inventoryFilter })
			{
				f.filterButtons = new[] { "Helm", "PickAxe", "Clothes", "Magic", "Ring", "Lantern", "Ingredient" }.Select(t => Part<FilterButton>(f, t)).ToArray();
				foreach (FilterButton b in f.filterButtons)
				{
					b.gameObject.tag = b.name;
				}
			}
			// the offers' table makes a market line per ingredient or equipment offered
			UITableWithPooledContent table = m.marketFilter.pooledTable;
			GuiInstantier maker = (GuiInstantier)Part(typeof(Starter).Assembly.GetType("GuiInstantierInventoryItems"), table, "instantier");
			table.contentInstantier = maker;
			// its panel shows seven lines at a time
			table.myPanel = table.dragPanel.panel;
			table.myPanel.clipRange = new Vector4(0f, -700f, 1000f, 1400f);
			GuiElement ingredient = MarketLine<GuiMarketItemIngredient>(maker, "IngredientItemPrefab");
			GuiElement equipment = MarketLine<GuiMarketItemEquipment>(maker, "EquipmentPrefab");
			maker.GetType().GetField("IngredientItemPrefab").SetValue(maker, ingredient);
			maker.GetType().GetField("EquipmentPrefab").SetValue(maker, equipment);
		}
		foreach (MarketScreen m in all.OfType<MarketScreen>().Where(m => m.AllSwitchingGuis.Count == 2))
		{
			// each screen shows its filter's table (the held items' table is set by the inventory's own parts)
			RecipeFilter[] filters = { m.marketFilter, m.inventoryFilter };
			for (int i = 0; i < 2; i++)
			{
				List<Gui> shown = ((GuiRoot)m.AllSwitchingGuis[i]).StaticSubGuis;
				if (!shown.Contains(filters[i].pooledTable))
				{
					shown.Clear();
					shown.Add(filters[i].pooledTable);
				}
			}
			// a held piece of gear's row fades with a panel of its own, as a market line does
			GuiInstantier held = m.inventoryFilter.pooledTable.contentInstantier;
			GuiInventoryItemEquipment gear = held == null ? null : held.GetType().GetField("EquipmentPrefab")?.GetValue(held) as GuiInventoryItemEquipment;
			if (gear != null && gear.GetComponent<ScaleObjectsByGuiArea>() == null)
			{
				Add<ScaleObjectsByGuiArea>(gear.gameObject).myPanel = gear.GetComponent<UIPanel>() ?? Add<UIPanel>(gear.gameObject);
			}
		}
		foreach (DailyRewardsScreen d in all.OfType<DailyRewardsScreen>().Where(d => d.dayLabels.Length == 0))
		{
			// a box per day of the week: its title, the reward's icon and amount, a claimed and a today mark
			UISprite[] days = Parts<UISprite>(d, "day", 7);
			d.dayLabels = days.Select(b => Part<UILabel>(b, "title")).ToArray();
			d.rewardSprites = days.Select(b => Part<UISprite>(b, "reward")).ToArray();
			d.amountLabels = days.Select(b => Part<UILabel>(b, "amount")).ToArray();
			d.claimedMarks = days.Select(b => Mark(b, "claimed", "menu-equipment-selected")).ToArray();
			d.todayMarks = days.Select(b => Mark(b, "today", "menu-crafting-smallbox-selected")).ToArray();
			// the screen waits hidden until the game shows it
			d.gameObject.SetActive(false);
		}
	}

	static GameObject Mark(Component holder, string name, string sprite)
	{
		UISprite mark = Part<UISprite>(holder, name);
		mark.spriteName = sprite;
		return mark.gameObject;
	}

	// A market line's prefab: its area (a line of the table), its panel and the parts the line fills.
	static GuiElement MarketLine<T>(Component maker, string name) where T : GuiElement
	{
		T line = Part<T>(maker, name);
		GuiAreaSimple area = Add<GuiAreaSimple>(line.gameObject);
		area.Size = area.DefaultSize = new Vector2(1000f, 200f);
		Add<UIPanel>(line.gameObject);
		Add<ScaleObjectsByGuiArea>(line.gameObject).myPanel = line.GetComponent<UIPanel>();
		MakeTemplate(line.gameObject);
		return line;
	}
}
