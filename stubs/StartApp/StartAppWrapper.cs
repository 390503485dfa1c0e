// Stands in for the StartApp ad SDK's Unity wrapper (StartApp.StartAppWrapper). No ad service is
// here: it loads and shows nothing, logs each request and counts it (loadAdRequests,
// showAdRequests: read by tests; they run on across EngineHost.Reset, so compare before/after).
// onBackPressed shows no ad and answers false, so the caller goes on with its own back handling.
using UnityEngine;

namespace StartApp
{
	public static class StartAppWrapper
	{
		public static int loadAdRequests;
		public static int showAdRequests;

		public static void loadAd()
		{
			loadAdRequests++;
			Debug.Log("[StartApp stand-in] loadAd: nothing loaded");
		}

		public static void showAd()
		{
			showAdRequests++;
			Debug.Log("[StartApp stand-in] showAd: nothing shown");
		}

		public static bool onBackPressed(string gameObjectName)
		{
			Debug.Log("[StartApp stand-in] onBackPressed(" + gameObjectName + "): no ad");
			return false;
		}
	}
}
