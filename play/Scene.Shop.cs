// The shop's parts of the game scene: its tabs and offers, the slot machine's reels and day boxes, and the
// map's slot machine button.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetShop(Component[] all)
	{
		foreach (ShopControler s in all.OfType<ShopControler>().Where(s => s.tabs.Tabs.Length == 0))
		{
			// the shop's own switcher with a screen and a tab per shop type
			if (s.switcher.transform.parent != s.transform)
			{
				s.switcher = Part<SwitchingGuiContainer>(s, "switcher");
			}
			string[] types = Enum.GetNames(typeof(ShopControler.ShopType));
			s.switcher.AllSwitchingGuis = types.Select(n => (Gui)Part<ShopScreen>(s.switcher, n)).ToList();
			s.tabs.Switcher = s.switcher;
			s.tabs.Tabs = types.Select((n, i) => Part<Tab>(s.tabs, n + "Tab")).ToArray();
			for (int i = 0; i < types.Length; i++)
			{
				s.tabs.Tabs[i].AssociatedScreen = s.switcher.AllSwitchingGuis[i];
			}
			// a pack's details show its name, and close with it
			s.detailName.transform.parent = s.contentDetail.transform;
		}
		foreach (ShopControler s in all.OfType<ShopControler>().Where(s => s.addEnergy.id == ""))
		{
			// the shop's offers under ids the game names: store ones listed at a dollar price, the rest paid in crystals
			s.addEnergy = Offer(".energyadd", ShopControler.OtherInApp.OtherInApps, "1.99");
			ShopScreen[] tabs = s.switcher.AllSwitchingGuis.Cast<ShopScreen>().ToArray();
			tabs[0].myInapps.AddRange(new[] { Offer(".coins1", 0, "0.99", 5000), Offer(".coins2", 0, "4.99", 30000) });
			tabs[0].specialInapps.Add(Offer(".coinsdoubler", ShopControler.OtherInApp.CoinDoubler, "2.99"));
			tabs[1].myInapps.AddRange(new[] { Offer(".crystals1", 0, "0.99", 0, 50), Offer(".crystals2", 0, "4.99", 0, 300) });
			InAppDescription pack = Offer("..regularCrystals", ShopControler.OtherInApp.recipePack, "100 item-crystal", 500);
			pack.magicDust = 5;
			pack.otherContent = new[] { "recipe_Basic helmet", "recipe_Basic clothes", "iron" };
			pack.otherContentCounts = new[] { 1, 1, 3 };
			// the limited packs, listed while their offer runs: the two the game starts itself (past mines 6 and 8)
			// are store ones, the third is paid in crystals
			InAppDescription limited = Offer("..limitedCrystals", ShopControler.OtherInApp.dustPack, "40 item-crystal");
			limited.magicDust = 20;
			InAppDescription first = Offer(".limitedoffer1", ShopControler.OtherInApp.equipmentPack, "4.99", 10000, 100);
			InAppDescription second = Offer(".limitedoffer2", ShopControler.OtherInApp.dustPack, "2.99", 0, 50);
			second.magicDust = 50;
			limited.regular = first.regular = second.regular = false;
			tabs[2].myInapps.AddRange(new[] { Offer(".regularpack1", ShopControler.OtherInApp.equipmentPack, "1.99", 2000), pack, limited, first, second });
			tabs[3].myInapps.AddRange(new[] { Offer("..WoodenChest", ShopControler.OtherInApp.treasurechest, "30 item-crystal"), Offer("..SilverChest", ShopControler.OtherInApp.treasurechest, "90 item-crystal") });
			foreach (ShopScreen t in tabs)
			{
				t.content = t.transform;
			}
		}
		foreach (spinnMachine m in all.OfType<spinnMachine>().Where(m => m.spinners.Length == 0))
		{
			// three reels of four items, each with a glow, and five days' boxes with a title, a check and a free mark
			m.spinners = Parts<SpriteSpinner>(m, "spinner", 3);
			for (int i = 0; i < 3; i++)
			{
				m.spinners[i].id = i;
				m.spinners[i].items = Parts<SpinnerItem>(m.spinners[i], "item", 4);
			}
			m.starGlows = Parts<UISprite>(m, "glow", 3).Select(p => p.gameObject).ToArray();
			m.boxSprites = Parts<UISprite>(m, "day", 5);
			m.titles = m.boxSprites.Select(d => Part<UILabel>(d, "title")).ToArray();
			m.checkers = m.boxSprites.Select(d => Part<UISprite>(d, "checker").gameObject).ToArray();
			m.frees = m.boxSprites.Select(d => Part<UISprite>(d, "free").gameObject).ToArray();
			// the won item and its count show in the win, which the machine hides once the win is taken
			m.winItem.transform.parent = m.winCount.transform.parent = m.winTransform;
		}
		foreach (MinemapSetter m in all.OfType<MinemapSetter>().Where(m => m.GetComponentInChildren<SlotMachineIco>(true) == null))
		{
			// the map's slot machine button, with the lock that the map shows on it until mine 11 is open
			SlotMachineIco button = Part<SlotMachineIco>(m, "SlotMachine");
			Add<BoxCollider>(button.gameObject);
			m.slotmachineIco.transform.parent = button.transform;
		}
	}

	static InAppDescription Offer(string id, ShopControler.OtherInApp type, string cost, int coins = 0, int crystals = 0)
	{
		bool store = id[1] != '.';
		return new InAppDescription { id = id, type = type, costInUSD = store ? cost : "", formatedCost = store ? "" : cost, coins = coins, crystals = crystals };
	}
}
