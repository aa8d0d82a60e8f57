/*
 * A lazily created single instance that links InAppDescription offers to store products.
 * Descriptions are keyed by short id, and the store sees InAppPrefix plus that id. Init registers
 * the shop's offers and requests products. productsLoaded stores matched products and copies their
 * formatted prices. Purchase and restore results reach onBuy with the short id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IAPManager
{
	public enum BuyResult
	{
		Success,
		Fail,
		Cancel
	}

	private static IAPManager instance;

	public static IAPManager GetInstance()
	{
		if (instance == null)
		{
			instance = new IAPManager();
		}
		return instance;
	}

	// ".coins1" gives the product id "local.game.coins1".
	public string InAppPrefix = "local.game";

	public event Action<bool> onIAPDataLoaded;

	public event Action<BuyResult, string, string> onBuy;

	public event Action<bool> onRestorePurchases;

	private Dictionary<string, InAppDescription> descriptions = new Dictionary<string, InAppDescription>();

	private Dictionary<string, StoreProduct> products = new Dictionary<string, StoreProduct>();

	private bool loading;

	// The store is asked at once for the offers the shop lists, so their prices show when it first opens.
	public void Init()
	{
		ShopControler shop = FunSingleton<ShopControler>.Instance;
		register(shop.addEnergy);
		foreach (ShopScreen screen in shop.switcher.AllSwitchingGuis.OfType<ShopScreen>())
		{
			screen.myInapps.ForEach(register);
			screen.specialInapps.ForEach(register);
		}
		LoadIAPData();
	}

	public void Release()
	{
		onIAPDataLoaded = null;
		onBuy = null;
		onRestorePurchases = null;
	}

	private void register(InAppDescription desc)
	{
		// Skipped ids never reach the store request, and a repeated id replaces the earlier
		// description.
		if (desc != null && !string.IsNullOrEmpty(desc.id) && desc.id[1] != '.')
		{
			descriptions[desc.id] = desc;
		}
	}

	public InAppDescription GetIAPDescription(string productId)
	{
		if (productId != null && productId.StartsWith(InAppPrefix))
		{
			// An id without the prefix is looked up unchanged, and a null id returns null.
			productId = productId.Substring(InAppPrefix.Length);
		}
		InAppDescription desc;
		return productId != null && descriptions.TryGetValue(productId, out desc) ? desc : null;
	}

	public bool IsIAPLoaded(InAppDescription desc)
	{
		register(desc);
		return products.ContainsKey(desc.id);
	}

	public void LoadIAPData()
	{
		// Only one request runs at a time; later calls are dropped until productsLoaded clears the
		// flag.
		if (loading)
		{
			return;
		}
		loading = true;
		Dictionary<string, string> asked = new Dictionary<string, string>();
		foreach (InAppDescription desc in descriptions.Values)
		{
			asked[InAppPrefix + desc.id] = desc.costInUSD;
		}
		AppStoreBilling.requestProducts(asked, productsLoaded);
	}

	private void productsLoaded(bool success, List<StoreProduct> loaded)
	{
		// The flag is cleared even on failure, so a later call can retry; products matched earlier
		// stay.
		loading = false;
		foreach (StoreProduct product in loaded)
		{
			InAppDescription desc = GetIAPDescription(product.productId);
			if (desc != null)
			{
				products[desc.id] = product;
				// Without force, onChange fires only when the formatted price differs.
				UpdateIAPDescription(desc, false, false);
			}
		}
		if (onIAPDataLoaded != null)
		{
			onIAPDataLoaded(success);
		}
	}

	public void UpdateIAPDescription(InAppDescription desc, bool allowReload, bool force)
	{
		register(desc);
		StoreProduct product;
		if (products.TryGetValue(desc.id, out product))
		{
			if (force || desc.formatedCost != product.formattedPrice)
			{
				desc.formatedCost = product.formattedPrice;
				if (desc.onChange != null)
				{
					desc.onChange();
				}
			}
		}
		else if (allowReload)
		{
			// With no matched product, allowReload starts a request, which is skipped if one is
			// already running.
			LoadIAPData();
		}
	}

	public void Buy(InAppDescription desc)
	{
		register(desc);
		AppStoreBilling.purchase(InAppPrefix + desc.id, purchaseFinished);
	}

	private void purchaseFinished(StorePurchaseResult result, string productId, string transactionId, string error)
	{
		InAppDescription desc = GetIAPDescription(productId);
		// An unrecognised product id is reported as given.
		string id = desc != null ? desc.id : productId;
		if (result != StorePurchaseResult.Purchased)
		{
			Debug.Log(string.Format("purchase of {0} ended {1}: {2}", id, result, error));
		}
		if (onBuy != null)
		{
			// Any result other than Purchased or Cancelled is reported as Fail.
			onBuy(result == StorePurchaseResult.Purchased ? BuyResult.Success : result == StorePurchaseResult.Cancelled ? BuyResult.Cancel : BuyResult.Fail, id, transactionId);
		}
	}

	public void RestorePurchases()
	{
		AppStoreBilling.restorePurchases(restoreFinished);
	}

	private void restoreFinished(bool success, List<string> restored)
	{
		foreach (string productId in restored)
		{
			InAppDescription desc = GetIAPDescription(productId);
			if (desc != null && onBuy != null)
			{
				// Each restored known product counts as a success with no transaction id, and
				// these are raised before onRestorePurchases.
				onBuy(BuyResult.Success, desc.id, null);
			}
		}
		if (onRestorePurchases != null)
		{
			onRestorePurchases(success);
		}
	}
}
