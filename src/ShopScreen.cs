/*
 * Lays out the shop's buttons under content: special offers are stacked first, then each regular
 * in-app and each limited one whose market offer is ready, with a chest, pack or plain button
 * prefab picked by in-app type. The buttons come from prefabs on the ShopControler singleton and
 * go into its shown-button lists, which every ShopScreen shares, so a new layout first returns the
 * previous buttons to their pool. UpdateContent asks for an unforced redraw.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopScreen : Gui
{
	public List<InAppDescription> myInapps = new List<InAppDescription>();

	public List<InAppDescription> specialInapps = new List<InAppDescription>();

	public Transform content;

	public float spacing = 220f;

	public float specialSpacing = 120f;

	/// <summary>
	/// These are static, so every screen can see which screen last filled the shared lists and
	/// which offers were ready; if both match, reDraw only refreshes the existing buttons.
	/// </summary>
	private static ShopScreen laidOutBy;

	private static string laidOutOffers;

	public override void UpdateContent()
	{
		base.UpdateContent();
		reDraw(false);
	}

	public void reDraw(bool force)
	{
		ShopControler shop = FunSingleton<ShopControler>.Instance;
		List<InAppDescription> limited = myInapps.FindAll(d => !d.regular && InGameSerializedSingleton<MarketManager>.Instance.havOffrerReady(d.id));
		string offers = string.Join(",", limited.ConvertAll(d => d.id).ToArray());
		// The layout is kept only when the redraw is unforced, this screen made the last layout
		// and the same offers are ready in the same order; a newly ready offer rebuilds
		// everything.
		if (!force && laidOutBy == this && laidOutOffers == offers)
		{
			shop.showedSpecialButtons.ForEach(o => o.reDraw());
			shop.showedButtons.ForEach(o => o.reDraw());
			shop.showedPackButtons.ForEach(o => o.reDraw());
			shop.showedChestButtons.ForEach(o => o.reDraw());
			return;
		}
		free(shop.showedSpecialButtons);
		free(shop.showedButtons);
		free(shop.showedPackButtons);
		free(shop.showedChestButtons);
		laidOutBy = this;
		laidOutOffers = offers;
		Vector3 position = Vector3.zero;
		// Each button is placed at position and then moves it down: with two specials, they sit at
		// y 0 and -120, the first in-app at -240 and the next at -460, unless a chest steps by its
		// own ySize.
		for (int i = 0; i < specialInapps.Count; i++)
		{
			SpecialShopButton special = shop.specialButtonPrefab.InstantiateGui(content) as SpecialShopButton;
			special.loadData(specialInapps[i], shop);
			special.show(content, position);
			shop.showedSpecialButtons.Add(special);
			position.y -= specialSpacing;
		}
		for (int i = 0; i < myInapps.Count; i++)
		{
			InAppDescription desc = myInapps[i];
			if (!desc.regular && !limited.Contains(desc))
			{
				continue;
			}
			shop.UpdateIAPDescription(desc, false, false);
			ShopButton button;
			float step = spacing;
			if (desc.type == ShopControler.OtherInApp.treasurechest)
			{
				ShopChestButton chest = shop.chestButtonPrefab.InstantiateGui(content) as ShopChestButton;
				shop.showedChestButtons.Add(chest);
				button = chest;
			}
			else if (desc.type == ShopControler.OtherInApp.recipePack || desc.type == ShopControler.OtherInApp.dustPack
			         || desc.type == ShopControler.OtherInApp.equipmentPack || desc.type == ShopControler.OtherInApp.equipmentAndIngredient)
			{
				ShopPackButton pack = shop.packButtonPrefab.InstantiateGui(content) as ShopPackButton;
				shop.showedPackButtons.Add(pack);
				button = pack;
			}
			else
			{
				button = shop.buttonPrefab.InstantiateGui(content) as ShopButton;
				shop.showedButtons.Add(button);
			}
			button.loadDescription(desc, shop);
			button.show(content, position);
			if (button is ShopChestButton)
			{
				step = (button as ShopChestButton).ySize;
			}
			position.y -= step;
		}
	}

	private static void free<T>(List<T> buttons) where T : PoolableObject
	{
		for (int i = 0; i < buttons.Count; i++)
		{
			buttons[i].MarkAsPoolFree();
		}
		buttons.Clear();
	}
}
