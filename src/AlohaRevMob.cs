/*
 * Shows full-screen StartApp ads only while the shop's JungleAndDesert flag is false. Awake caches
 * one ad, and each ShowInterstitial shows the cached ad and then requests the next, so one ad
 * stays loaded ahead of every display.
 */
using UnityEngine;

public class AlohaRevMob : MonoBehaviour {

	//---------------------------------------------------------------------
	public AlohaRevMob () {
	}

	//---------------------------------------------------------------------
	public void Awake ()
	{
        if (AlohaFSM.gameState.shop.JungleAndDesert)
        {
            Utils.Log("[StartApp] Game unlocked! Do NOT create StartApp object.");
        }
        else
        {
            Utils.Log("[StartApp] Awake & Init.");

            // Cache a full-screen ad.
			StartApp.StartAppWrapper.loadAd();
		}
	}

	//---------------------------------------------------------------------
	void Update () {

	}
	
	//---------------------------------------------------------------------
	public void ShowInterstitial () {

		if (AlohaFSM.gameState.shop.JungleAndDesert)
		{
			Utils.Log("[StartApp] Game unlocked! Do NOT show Interstitial.");
			// Returning before showAd also skips loadAd, so no further ad is requested once the
			// flag is set.
			return;
		}

		Utils.Log("[StartApp] Show Interstitial.");

		// Show the full-screen ad
		StartApp.StartAppWrapper.showAd();

		// Request a new full-screen ad for the next time.
		StartApp.StartAppWrapper.loadAd();
	}
	
}
