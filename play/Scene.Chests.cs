// The chest parts of the game scene: the chest manager's prefab is the generator's chest, so that its
// one-chest-per-dig rule reaches the chests the generator places; the decision screen's sell price; the chest items' names.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetChests(Component[] all)
	{
		GeneratedObject chest = all.OfType<Generator>().Where(g => TemplateOf(g.transform) == null).SelectMany(g => g.Prefabs).FirstOrDefault(p => p != null && p.GetType().Name == "TreasureChest");
		foreach (TreasureChestManager m in all.OfType<TreasureChestManager>().Where(m => chest != null && m.treasurechestPrefab != chest))
		{
			m.treasurechestPrefab = chest;
		}
		foreach (GuiScreen_TreasureChestDecision d in all.OfType<GuiScreen_TreasureChestDecision>())
		{
			// the sell price shows on the sell button, which the first megaquest chest hides
			d.UILabel_SellPrice.transform.parent = d.UIButton_Sell.transform;
		}
		foreach (ItemToFoundInChest i in all.OfType<ItemToFoundInChest>())
		{
			// a chest item's name is looked up by the game itself, so its label shows the text as it is given
			i.showName.localizeText = false;
		}
	}
}
