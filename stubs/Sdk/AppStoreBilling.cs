// Stand-in for the platform app store's in-app billing (product query, purchase, restore) that
// IAPManager talks to. The catalogue answers the product ids it is asked for with the US dollar
// prices the caller lists for them. Nothing can be paid here: every purchase ends failed with no
// transaction, and a restore succeeds with nothing restored.
using System;
using System.Collections.Generic;
using System.Globalization;

public class StoreProduct
{
	public string productId;
	public double price;
	public string formattedPrice;
}

public enum StorePurchaseResult
{
	Purchased,
	Failed,
	Cancelled
}

public static class AppStoreBilling
{
	public const string paymentsUnavailable = "payments are not available";

	/// <summary>
	/// Answers one product for each asked id whose listed price reads as a number; ids without one
	/// are unknown to the store. The list is empty, and success false, when nothing was found.
	/// </summary>
	public static void requestProducts(Dictionary<string, string> usdPrices, Action<bool, List<StoreProduct>> done)
	{
		var products = new List<StoreProduct>();
		foreach (var pair in usdPrices)
		{
			double price;
			if (double.TryParse(pair.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out price))
				products.Add(new StoreProduct { productId = pair.Key, price = price, formattedPrice = price.ToString("$0.00", CultureInfo.InvariantCulture) });
		}
		done(products.Count > 0, products);
	}

	/// <summary>done(result, productId, transactionId, error)</summary>
	public static void purchase(string productId, Action<StorePurchaseResult, string, string, string> done)
	{
		UnityEngine.Debug.Log("app store: " + productId + " not paid");
		done(StorePurchaseResult.Failed, productId, null, paymentsUnavailable);
	}

	/// <summary>done(success, restored product ids)</summary>
	public static void restorePurchases(Action<bool, List<string>> done)
	{
		done(true, new List<string>());
	}
}
