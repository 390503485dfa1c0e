using UnityEngine;

/// <summary>
/// The second interstitial of the Advertisement object, shown from the splash and main menus; like
/// AlohaRevMob it shows none once the JungleAndDesert shop unlock is bought.
/// </summary>
public class AlohaChartBoost : MonoBehaviour {

	//---------------------------------------------------------------------
	public void ShowInterstitial () {

		if (!AlohaFSM.gameState.shop.JungleAndDesert)
			StartApp.StartAppWrapper.showAd();
	}
	
}
