// Stands in for the Google Play in-app billing plugin's event source (GoogleIABManager): the
// results of GoogleIAB's calls arrive as these static events. The answers wait on a hidden object
// (made at the first call, kept across scene loads) and are raised in the LateUpdate of a frame
// after the one that asked. billingNotSupportedEvent, queryInventoryFailedEvent and
// purchaseCancelledEvent are never raised here: the stand-in always answers the unpaid store.
// Handlers on objects that were destroyed without OnDestroy (EngineHost.Reset) are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string> purchaseCancelledEvent;

	private class Answer
	{
		public int frame;
		public Action raise;
	}

	private static GoogleIABManager instance;

	private List<Answer> answers = new List<Answer>();
	private bool nextPurchaseSucceeds;
	private List<GooglePurchase> purchases = new List<GooglePurchase>();

	private static GoogleIABManager Get()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GoogleIABManager>();
		}
		return instance;
	}

	private static void Queue(Action raise)
	{
		Answer answer = new Answer();
		answer.frame = Time.frameCount;
		answer.raise = raise;
		Get().answers.Add(answer);
	}

	void LateUpdate()
	{
		List<Answer> due = answers.FindAll(a => a.frame < Time.frameCount);
		answers.RemoveAll(a => a.frame < Time.frameCount);
		foreach (Answer answer in due)
			answer.raise();
	}

	private static T Live<T>(T handlers) where T : Delegate
	{
		Delegate live = null;
		if (handlers != null)
		{
			foreach (Delegate d in handlers.GetInvocationList())
			{
				if (!(d.Target is UnityEngine.Object) || (UnityEngine.Object)d.Target != null)
					live = Delegate.Combine(live, d);
			}
		}
		return live as T;
	}

	internal static void AnswerBillingSupported()
	{
		Queue(() => { billingSupportedEvent = Live(billingSupportedEvent); if (billingSupportedEvent != null) billingSupportedEvent(); });
	}

	internal static void AnswerInventory(List<GoogleSkuInfo> products)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>(Get().purchases);
		Queue(() => { queryInventorySucceededEvent = Live(queryInventorySucceededEvent); if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, products); });
	}

	internal static void AnswerPurchaseSucceeded(GooglePurchase purchase)
	{
		Get().purchases.Add(purchase);
		Queue(() => { purchaseSucceededEvent = Live(purchaseSucceededEvent); if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); });
	}

	internal static void AnswerPurchaseFailed(string error)
	{
		Queue(() => { purchaseFailedEvent = Live(purchaseFailedEvent); if (purchaseFailedEvent != null) purchaseFailedEvent(error); });
	}

	internal static void SetNextPurchaseSucceeds()
	{
		Get().nextPurchaseSucceeds = true;
	}

	internal static bool TakeNextPurchaseSucceeds()
	{
		GoogleIABManager manager = Get();
		bool succeeds = manager.nextPurchaseSucceeds;
		manager.nextPurchaseSucceeds = false;
		return succeeds;
	}
}
