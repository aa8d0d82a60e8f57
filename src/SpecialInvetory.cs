/*
 * Keeps the player's stock of coins, crystals and other string-keyed items on top of Inventory.
 * Static coin, crystal and enemy events feed the dig's session bag, and coins and crystals also
 * feed the lifetime totals. Callers can add with a fly-to-counter effect or a gain dialog, check
 * affordability with a not-enough dialog, and log crystal spending. One scene instance is cached
 * until it is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialInvetory : Inventory<string>
{
	public static string magicDustName = "magic_dust";
	public static string batteryName = "battery";

	public string coinItem = "item-coin";
	public string diamondItem = "item-crystal";
	public string coinDoublerItem = ".coinsdoubler";

	static SpecialInvetory _instance;
	public static SpecialInvetory Instance
	{
		get
		{
			// The instance is found by a scene search on first use; OnDestroy clears it, so a
			// later access searches again and may give null.
			if (_instance == null)
				_instance = FindObjectOfType(typeof(SpecialInvetory)) as SpecialInvetory;
			return _instance;
		}
	}

	// The coins and crystals taken in the dig go to the dig's bag (the score counts them on its own).
	protected override void Awake()
	{
		base.Awake();
		// These events are static and keep a reference to this object, so OnDestroy must remove
		// each handler added here.
		Coin.CoinTaked += CoinTaken;
		Diamond.DiamondTaken += DiamondTaken;
		Enemy.EnemyKilled += EnemyKilled;
	}

	void CoinTaken(Coin coin) { AddSession(CoinItem, coin.value); }
	/// <summary>
	/// Each crystal counts as one, whereas a coin adds its value.
	/// </summary>
	void DiamondTaken(Diamond diamond) { AddSession(DiamondItem, 1); }
	// the dig's killed enemies, counted under their statistics name for the missions
	void EnemyKilled(string name) { AddSession(name, 1); }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Coin.CoinTaked -= CoinTaken;
		Diamond.DiamondTaken -= DiamondTaken;
		Enemy.EnemyKilled -= EnemyKilled;
		_instance = null;
	}

	public string CoinItem { get { return coinItem; } }
	public string DiamondItem { get { return diamondItem; } }

	public int CoinsCount { get { return GetAmount(CoinItem); } }
	public int DiamondsCount { get { return GetAmount(DiamondItem); } }

	public int SessionCoins { get { return GetAmountInSessionBag(CoinItem); } }
	public int SessionDiamonds { get { return GetAmountInSessionBag(DiamondItem); } }
	public int sessionBombs { get { return GetAmountInSessionBag("bomb"); } }
	public int sessionBatteries { get { return GetAmountInSessionBag(batteryName); } }

	public int greededCoins { get; set; }

	public bool haveCoinDoubler { get { return GetAmount(coinDoublerItem) > 0; } }

	public void Add(string item, int addAmount, bool save = true, bool withMessage = false, bool showAdd = false)
	{
		base.Add(item, addAmount, save);
		// The fly-in runs only for a positive gain of coins or crystals while the screen container
		// exists; any other item is just stored.
		if (showAdd && addAmount > 0 && (item == CoinItem || item == DiamondItem) && ScreenGuiContainer.Instance != null)
		{
			// the gained coins or crystals fly to their counter
			ScreenGuiContainer.Instance.setSpriteAndMove(item, item == CoinItem ? ScreenGuiContainer.MoverSpriteTarget.Coin : ScreenGuiContainer.MoverSpriteTarget.Crystals, ScreenGuiContainer.Instance.frontPanel.position, 1f);
		}
		if (withMessage && addAmount > 0 && DialogGui.Instance != null)
		{
			// The amount is shown in the game culture's N0 format, for example 12500 as 12,500 in
			// English, and the item is passed on to the dialog.
			DialogGui.Instance.showGainDialog(Language.Get("hurray"), addAmount.ToString("N0", Language.usedCultureInfo),
				Language.Get("OK"), item, null);
		}
	}

	public void Remove(string item, int amount)
	{
		Remove(item, amount, true);
	}

	// Coins and crystals also count to the lifetime totals.
	public override void AddSession(string item, int addAmount)
	{
		base.AddSession(item, addAmount);
		if (item == CoinItem)
			base.AddSession("total-coins", addAmount);
		else if (item == DiamondItem)
			base.AddSession("total-crystals", addAmount);
	}

	// Without counting to the totals (map bonus, coin doubler).
	public void AddSessionNoCheck(string item, int addAmount)
	{
		base.AddSession(item, addAmount);
	}

	public bool canPayCrystals(int cost, bool showDialog = true, Action<object> callback = null, Action<object> hideCallback = null)
	{
		// Enough stock gives true with no dialog; otherwise the not-enough dialog, when shown,
		// gets the crystal-buying action and both callbacks, and the result is still false.
		if (DiamondsCount >= cost)
			return true;
		if (showDialog && DialogGui.Instance != null)
		{
			DialogGui.Instance.showNotEnought(DialogGui.notEnoughtType.Crystals, ScreenGuiContainer.Instance.getCrystals, hideCallback, callback);
		}
		return false;
	}

	public bool canPayCoins(int cost, bool showDialog = true, Action<object> callback = null)
	{
		if (CoinsCount >= cost)
			return true;
		if (showDialog && DialogGui.Instance != null)
		{
			DialogGui.Instance.showNotEnought(DialogGui.notEnoughtType.Coins, ScreenGuiContainer.Instance.getCoins, null, callback);
		}
		return false;
	}

	public void logSpendCrystals(string reason, int amount)
	{
		// The spend is tallied under spent-crystals with false for save, and it is sent as an
		// analytics event only when a _FlurryManager exists in the scene.
		base.Add("spent-crystals", amount, false);
		_FlurryManager flurry = FindObjectOfType(typeof(_FlurryManager)) as _FlurryManager;
		if (flurry != null)
		{
			flurry.LogEvent("spend crystals", new Dictionary<string, string> { { "reason", reason }, { "amount", amount.ToString() } }, false);
		}
	}
}
