// Stands in for the Google Play in-app billing plugin's calls (GoogleIAB). No store is here and
// nothing is paid: init answers billing supported, queryInventory answers the products asked for,
// each at StandInPrice, with the purchases it answered as succeeded (none unless a test set one),
// and purchaseProduct answers failed. Answers come as the events of GoogleIABManager, in a later
// frame, as the store's do.
//
// TEST-ONLY: GoogleIAB.SucceedNextPurchase() makes the next purchaseProduct answer succeeded. Only
// tests call it; nothing in the game or the host does, and no start or setting sets it. It is
// forgotten at EngineHost.Reset, and so are the purchases it let succeed.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	public const string StandInPrice = "$0.99";

	public static void init(string publicKey)
	{
		Debug.Log("[GoogleIAB stand-in] init: billing supported");
		GoogleIABManager.AnswerBillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		Debug.Log("[GoogleIAB stand-in] queryInventory: " + skus.Length + " products");
		List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.price = StandInPrice;
			products.Add(info);
		}
		GoogleIABManager.AnswerInventory(products);
	}

	public static void purchaseProduct(string sku)
	{
		if (GoogleIABManager.TakeNextPurchaseSucceeds())
		{
			Debug.Log("[GoogleIAB stand-in] purchaseProduct(" + sku + "): succeeded (set by a test)");
			GooglePurchase purchase = new GooglePurchase();
			purchase.productId = sku;
			GoogleIABManager.AnswerPurchaseSucceeded(purchase);
		}
		else
		{
			Debug.Log("[GoogleIAB stand-in] purchaseProduct(" + sku + "): failed, not paid");
			GoogleIABManager.AnswerPurchaseFailed("not paid: no store here");
		}
	}

	public static void SucceedNextPurchase()
	{
		GoogleIABManager.SetNextPurchaseSucceeds();
	}
}
