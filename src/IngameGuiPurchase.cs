/*
 * Runs the purchase dialog called from the revive screens. OnInit does not contact the shop
 * itself: it raises LevelFSM.doProductRequest or doIngamePurchase, and those flags are serviced in
 * the OnUpdate of GameOverScreen and IngameReviveEndless. Meanwhile "Purchasing" animates its dots
 * every half second. The shop callbacks act only while this state is active. Success sets
 * LevelFSM.ingamePurchaseSuccess and returns; a failure or cancellation shows an error and an OK
 * button that returns.
 */
using UnityEngine;
using System.Text;

public class IngameGuiPurchase : AppFSM.GuiSceneState
{
	/// <summary>
	/// Seconds left until the next dot step; reset to 0.5 after each step.
	/// </summary>
	float timeout;
	bool tickTimeout;
	/// <summary>
	/// Number of dots shown, cycling through 0 to 3.
	/// </summary>
	int tickCounter;

	AppFSM.Transition returnTr;

	ForgeTextBase purchasingText;
	ForgeTextBase errorText;

	GameObject okButtonObj;
	GameObject purchasingTextObj;
	ForgeTwoStateButton okButton;

	public IngameGuiPurchase(string name) : base(name)
	{
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiPurchase", "InGameGuiPurchaseRoot", OnInit);

		returnTr = new AppFSM.Transition(name, null, AppFSM.TransitionType.RETURN);
	}

	public override void OnEntry()
	{
		base.OnEntry();

		tickTimeout = false;
	}

	public override void OnInit()
	{
		base.OnInit();

		Transform root = sceneWrapper.GetSceneRoot().transform;

		purchasingTextObj = root.FindChild("Background/PurchasingText").gameObject;
		purchasingText = purchasingTextObj.GetComponent<ForgeTextBase>();
		purchasingText.textString = "Purchasing";

		errorText = root.FindChild("Background/ErrorText").GetComponent<ForgeTextBase>();

		okButtonObj = root.FindChild("Background/OkButton").gameObject;
		okButton = okButtonObj.GetComponent<ForgeTwoStateButton>();
		okButton.releasedAction = new ForgeDelegateAction(OnOkPressed);

		timeout = 0.5f;
		tickTimeout = true;
		tickCounter = 0;

		// Without product info, the list is requested first, and OnProductListReceived then raises
		// doIngamePurchase.
		if(!AlohaFSM.gameState.shop.HasProductInfo())
		{
			LevelFSM.doProductRequest = true;
		}
		else
		{
			LevelFSM.doIngamePurchase = true;
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if(tickTimeout)
		{
			timeout -= Time.deltaTime;

			if(timeout <= 0.0f)
			{
				tickCounter++;
				// The counter wraps from 3 back to 0, so the text cycles "Purchasing.",
				// "Purchasing..", "Purchasing...", then "Purchasing".
				tickCounter = tickCounter > 3 ? 0 : tickCounter;

				StringBuilder builder = new StringBuilder("Purchasing");

				for(int i = 0; i < tickCounter; i++)
				{
					builder.Append(".");
				}

				purchasingText.textString = builder.ToString();

				timeout = 0.5f;
			}

		}
	}

	public void OnProductListReceived()
	{
		// Ignores the callback unless this state is the active one in its parent machine.
		if(parent.IsActive(name))
		{
			Utils.Log("OnProductListReceived");

			LevelFSM.doIngamePurchase = true;
		}
	}

	public void OnProductListRequestFailed()
	{
		if(parent.IsActive(name))
		{
			Utils.Log("OnProductListRequestFailed");

			errorText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_CONNECTION);

			purchasingTextObj.SetActive(false);
			okButtonObj.SetActive(true);

			// The OK button is registered only once an error is shown, so it cannot be pressed
			// while purchasing.
			sceneWrapper.AddGuiElement(okButton);
		}
	}

	public void OnPurchaseFailed()
	{
		if(parent.IsActive(name))
		{
			Utils.Log("OnPurchaseFailed");

			// Uses CanMakePayments to tell a failed purchase apart from payments being disabled on
			// the device.
			if(AlohaFSM.gameState.shop.CanMakePayments())
			{
				errorText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_PURCHASE_FAILED);
			}
			else
			{
				errorText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_SHOP_DISABLED);
			}


			purchasingTextObj.SetActive(false);
			okButtonObj.SetActive(true);

			sceneWrapper.AddGuiElement(okButton);
		}
	}

	public void OnPurchaseCancelled()
	{
		if(parent.IsActive(name))
		{
			Utils.Log("OnPurchaseCancelled");

			errorText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_PURCHASE_CANCELED);

			purchasingTextObj.SetActive(false);
			okButtonObj.SetActive(true);

			sceneWrapper.AddGuiElement(okButton);
		}
	}

	public void OnPurchaseSuccessful()
	{
		if(parent.IsActive(name))
		{
			Utils.Log("OnPurchaseSuccessful");

			// The calling screen's OnUpdate reads this flag after the return and refreshes its
			// revive labels.
			LevelFSM.ingamePurchaseSuccess = true;
			((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);

			parent.AddTransition(returnTr);
		}
	}

	void OnOkPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);

		parent.AddTransition(returnTr);
	}
}
