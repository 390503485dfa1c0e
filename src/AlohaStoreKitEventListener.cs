/*
 * Connects the static GoogleIABManager billing events to the shop state and both purchase screens.
 * Awake subscribes seven handlers and OnDestroy removes the same seven, so a destroyed instance is
 * not left attached to the static events. When billing is supported, a product request follows;
 * the inventory answer is stored on the shop state before MenuFSM.shopMenu and then
 * LevelFSM.ingameGuiPurchase are notified. Failures and cancellations only log and notify.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Listens to the billing service's events: hands each answer to the shop menu and the in-game
/// purchase dialog (each checks whether it is showing), and credits a purchase before telling them.
/// </summary>
public class AlohaStoreKitEventListener : MonoBehaviour {

	void Awake()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.purchaseCancelledEvent += purchaseCancelledEvent;
	}

	void OnDestroy()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.purchaseCancelledEvent -= purchaseCancelledEvent;
	}

	void billingSupportedEvent()
	{
		Utils.Log("Billing supported.");
		// Product info is requested only after support is confirmed, and the answer comes back
		// through queryInventorySucceededEvent or queryInventoryFailedEvent.
		AlohaFSM.gameState.shop.RequestProductInfo();
	}

	void billingNotSupportedEvent(string error)
	{
		Utils.Log("Billing not supported: {0}", error);
		// Unlike the other failure handlers, this one tells only the shop menu; the in-game dialog
		// gets no call.
		MenuFSM.shopMenu.OnPaymentNotSupported();
	}

	void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		// Both lists are stored before either screen is told, so the shop state already holds them
		// when the notifications run.
		AlohaFSM.gameState.shop.PurchaseHistory = purchases;
		AlohaFSM.gameState.shop.ProductsGoogle = skus;
		MenuFSM.shopMenu.OnProductListReceived();
		LevelFSM.ingameGuiPurchase.OnProductListReceived();
	}

	void queryInventoryFailedEvent(string error)
	{
		Utils.Log("Product list request failed: {0}", error);
		MenuFSM.shopMenu.OnProductListError();
		LevelFSM.ingameGuiPurchase.OnProductListRequestFailed();
	}

	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		ShopState shop = AlohaFSM.gameState.shop;
		// Unlock items set a flag, so buying one again changes nothing. Revive adds 3 and
		// ReviveEndless adds 1 per purchase; for example, two Revive purchases starting from 0
		// give 6. A productId matching no case credits nothing but still reaches
		// OnPurchaseSuccessful.
		switch (purchase.productId)
		{
			case ShopItem.JungleAndDesert:
				shop.JungleAndDesert = true;
				break;
			case ShopItem.AntarcticaEndless:
				shop.AntarcticaEndless = true;
				break;
			case ShopItem.JungleEndless:
				shop.JungleEndless = true;
				break;
			case ShopItem.DesertEndless:
				shop.DesertEndless = true;
				break;
			case ShopItem.Revive:
				shop.Revive += 3;
				break;
			case ShopItem.ReviveEndless:
				shop.ReviveEndless += 1;
				break;
		}
		MenuFSM.shopMenu.OnPurchaseSuccessful();
		LevelFSM.ingameGuiPurchase.OnPurchaseSuccessful();
	}

	void purchaseFailedEvent(string error)
	{
		Utils.Log("Purchase failed: {0}", error);
		MenuFSM.shopMenu.OnPurchaseFailed();
		LevelFSM.ingameGuiPurchase.OnPurchaseFailed();
	}

	void purchaseCancelledEvent(string error)
	{
		Utils.Log("Purchase cancelled: {0}", error);
		MenuFSM.shopMenu.OnPurchaseCancelled();
		LevelFSM.ingameGuiPurchase.OnPurchaseCancelled();
	}
}
