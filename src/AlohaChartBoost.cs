using UnityEngine;

/// <summary>
/// The interstitial of the splash and main menus, the twin of AlohaRevMob on the Advertisement
/// object.
/// </summary>
public class AlohaChartBoost : MonoBehaviour {

	//---------------------------------------------------------------------
	public void ShowInterstitial () {

		if (!AlohaFSM.gameState.shop.JungleAndDesert)
			StartApp.StartAppWrapper.showAd();
	}
	
}
