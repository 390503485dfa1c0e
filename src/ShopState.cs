/*
 * Tracks in-app purchases made through GoogleIAB and the rewards they unlock. ShopItem holds the
 * product ids. InitAndroidStore starts the store, and RequestProductInfo queries it.
 * ProductsGoogle and PurchaseHistory are assigned from outside. Each purchase flag is stored under
 * a Shop. key, and its setter pushes the result into the shared game state, unlocking or relocking
 * worlds and endless levels. Revive counts are kept separately for story and endless play.
 */
using System;
using System.Collections.Generic;

public class ShopItem {
    public const string JungleAndDesert = "com.rennetra.aloha.jungleanddesert";
    public const string AntarcticaEndless = "com.rennetra.aloha.antarcticaendless";
    public const string JungleEndless = "com.rennetra.aloha.jungleendless";
    public const string DesertEndless = "com.rennetra.aloha.desertendless";
    public const string Revive = "com.rennetra.aloha.revive";
    public const string ReviveEndless = "com.rennetra.aloha.reviveendless";
}
	

[Serializable]
public class ShopState
{ 
    public ShopState()
    {

    }
    List<GooglePurchase> _purchases;
    public List<GooglePurchase> PurchaseHistory {
        get
        {
            return _purchases;
        }
        set
        {
            _purchases = value;
        }
    }
    List<GoogleSkuInfo> _products;
    public List<GoogleSkuInfo> ProductsGoogle
    {
		get
		{
			return _products;
		}
		set
		{
			_products = value;
            Utils.Log("Product list for GooglePlay set in the game state.");
            // Every assignment refreshes the shop menu, including null or unchanged lists.
            MenuFSM.shopMenu.OnShopStateChanged();
        }
    }

    public void InitAndroidStore( )
    {
		string public_key = "GOOGLE_PLAY_PUBLIC_KEY_PLACEHOLDER";
		GoogleIAB.init(public_key);
    }
	
	public void RequestProductInfo()
	{
		// Queries all six ids, including the two revive products that RestoreTransactions does not
		// handle.
		string[] items = new string[] { ShopItem.JungleAndDesert, ShopItem.AntarcticaEndless, ShopItem.JungleEndless, ShopItem.DesertEndless, ShopItem.Revive, ShopItem.ReviveEndless };
		GoogleIAB.queryInventory(items);
	}
	
	public bool HasProductInfo()
	{
		return ProductsGoogle != null;
	}
	
	public string GetProductPriceString(string productIdentifier)
	{ 
		// Scan through the products looking for a matching productIdentifier.
        foreach ( GoogleSkuInfo productData in ProductsGoogle)
		{
			if (productData.productId == productIdentifier) {
				return productData.price;
			}
		}
		Utils.LogError("Product {0} not found in GooglePlay!", productIdentifier);
        // Not found.
		return string.Empty;
	}

	public bool CanMakePayments()
	{
        return true;
	}

	public void PurchaseProduct(string productIdentifier, int quantity)
	{
		if (!CanMakePayments()) {
			Utils.Log("Cannot make payments!");
		}

        Utils.Log("preparing to purchase product on GooglePlay: " + productIdentifier);
		// Starts the purchase and refreshes the shop menu straight away.
		GoogleIAB.purchaseProduct(productIdentifier);
        MenuFSM.shopMenu.OnShopStateChanged();
	}

	public void RestoreTransactions()
	{
        Utils.Log("Restore GooglePlay transaction history: " + PurchaseHistory);

		// A null history goes to the failure callback. Otherwise all four unlock flags are
		// cleared, then set again only for products found in the history, so a product missing
		// from it is relocked. Revive counts are untouched.
		if (PurchaseHistory != null) {
			AlohaFSM.gameState.shop.JungleAndDesert			= false;
			AlohaFSM.gameState.shop.AntarcticaEndless		= false;
			AlohaFSM.gameState.shop.JungleEndless			= false;
			AlohaFSM.gameState.shop.DesertEndless			= false;

            foreach (GooglePurchase transaction in PurchaseHistory) {
                if (transaction.productId == ShopItem.JungleAndDesert) {
					AlohaFSM.gameState.shop.JungleAndDesert = true;
				}
                if (transaction.productId == ShopItem.AntarcticaEndless) {
					AlohaFSM.gameState.shop.AntarcticaEndless = true;
				}
                if (transaction.productId == ShopItem.JungleEndless) {
					AlohaFSM.gameState.shop.JungleEndless = true;
				}
                if (transaction.productId == ShopItem.DesertEndless) {
					AlohaFSM.gameState.shop.DesertEndless = true;
				}
			}	
			MenuFSM.shopMenu.OnTransactionsRestored();
		}
		else {
			MenuFSM.shopMenu.OnRestoreTransactionsFailed();
		}
	}

	public bool JungleAndDesert {
		get { return HashedPlayerPrefs.GetBool("Shop.JungleAndDesert", false); }
		set { 
			HashedPlayerPrefs.SetBool("Shop.JungleAndDesert", value);
			if (value) {
				// Uses positions 1 and 2 of the worlds array. Clearing the flag marks both worlds
				// unpurchased and locked, whatever they were before.
				AlohaFSM.gameState.worlds[1].Purchased = true;
				AlohaFSM.gameState.worlds[1].Locked = false;
				AlohaFSM.gameState.worlds[2].Purchased = true;
				AlohaFSM.gameState.worlds[2].Locked = false;
			} else {
				AlohaFSM.gameState.worlds[1].Purchased = false;
				AlohaFSM.gameState.worlds[1].Locked = true;
				AlohaFSM.gameState.worlds[2].Purchased = false;
				AlohaFSM.gameState.worlds[2].Locked = true;
			}
		}
	}

	public bool AntarcticaEndless {
		get { return HashedPlayerPrefs.GetBool("Shop.AntarcticaEndless", false); }
		set { 
			HashedPlayerPrefs.SetBool("Shop.AntarcticaEndless", value);
			if (value) {
				// Writes world 0's endless unlocked flag directly, so clearing the purchase
				// relocks that endless level.
				AlohaFSM.gameState.worlds[0].endless.Unlocked = true;
			} else {
				AlohaFSM.gameState.worlds[0].endless.Unlocked = false;
			}
		}
	}

	public bool JungleEndless {
		get { return HashedPlayerPrefs.GetBool("Shop.JungleEndless", false); }
		set { 
			HashedPlayerPrefs.SetBool("Shop.JungleEndless", value);
			if (value) {
				AlohaFSM.gameState.worlds[1].endless.Unlocked = true;
			} else {
				AlohaFSM.gameState.worlds[1].endless.Unlocked = false;
			}
		}
	}

	public bool DesertEndless {
		get { return HashedPlayerPrefs.GetBool("Shop.DesertEndless", false); }
		set { 
			HashedPlayerPrefs.SetBool("Shop.DesertEndless", value);
			if (value) {
				AlohaFSM.gameState.worlds[2].endless.Unlocked = true;
			} else {
				AlohaFSM.gameState.worlds[2].endless.Unlocked = false;
			}
		}
	}
	
	// Number of revives in story mode
	public int Revive {
		// Story revives start at 1 and endless revives at 0, until a value is stored.
		get { return HashedPlayerPrefs.GetInt("Shop.Revive", 1); }
		set { HashedPlayerPrefs.SetInt("Shop.Revive", value); }
	}

	// Number of revives in endless mode
	public int ReviveEndless {
		get { return HashedPlayerPrefs.GetInt("Shop.ReviveEndless", 0); }
		set { HashedPlayerPrefs.SetInt("Shop.ReviveEndless", value); }
	}

	public int CurrentLevelRevive {
		get {
			// Story and bonus levels share Revive; any other current level, endless or null, uses
			// ReviveEndless.
			if (LevelFSM.currentLevel is LevelState || LevelFSM.currentLevel is BonusLevelState) {
				return Revive;
			} else {
				return ReviveEndless;
			}
		}
		set {
			if (LevelFSM.currentLevel is LevelState || LevelFSM.currentLevel is BonusLevelState) {
				Revive = value;
			} else {
				ReviveEndless = value;
			}
		}
	}
}
