/*
 * Runs the in-game store screen. Once the GUI scene is loaded it binds the scene's buttons and
 * texts, then redraws six shop items from the shop's purchase flags and each world's
 * endless-unlock state. Buy and restore presses turn input off and show a loading panel. The store
 * callbacks turn input back on, swap the panel for an error or hide it, and call UpdateInfo,
 * mostly only while isAlive is set. Touch drags move a target position that OnUpdate eases the
 * item list toward every frame, and an open error message captures all touches until its delegate
 * runs.
 */
using UnityEngine;

public class ShopMenu : AnimatedMenuState
{
   /// <summary>
   /// Display and input modes SetItemState applies to one item: only BUYABLE and REBUYABLE register
   /// the buy button for input, only REBUYABLE shows the count badge, and only LOCKED shows the
   /// lock overlay.
   /// </summary>
   protected enum ShopItemState
   {
      BUYABLE,
      BOUGHT,
      UNBUYABLE,
      LOCKED,
      REBUYABLE
   }

   /// <summary>
   /// Set by OnInit so that the next OnUpdate measures the slider bounds once and then marks the
   /// menu alive.
   /// </summary>
   protected bool shouldInit;

   /// <summary>
   /// Gate for the store callbacks: false from entry until the first OnUpdate after OnInit, so
   /// callbacks arriving in that window skip UpdateInfo and the message panel.
   /// </summary>
   protected bool isAlive;

   protected ForgeTextBase buyText1;

   protected ForgeTextBase buyText2;

   protected ForgeTextBase buyText3;

   protected ForgeTextBase buyText4;

   protected ForgeTextBase buyText5;

   protected ForgeTextBase buyText6;

   /// <summary>
   /// Owned-count badges for the two rebuyable items, written by UpdateInfo from shop.Revive and
   /// shop.ReviveEndless.
   /// </summary>
   protected ForgeTextBase numberText5;

   protected ForgeTextBase numberText6;

   protected Renderer messageBackgroundRenderer;

   protected ForgeTextEffect loadingTextEffect;

   protected Renderer loadingImageRenderer;

   protected ForgeTextBase errorText;

   protected ForgeTextEffect errorTextEffect;

   protected ForgeTwoStateButton errorButton;

   protected Renderer errorButtonRenderer;

   protected ForgeTextEffect errorButtonTextEffect;

   /// <summary>
   /// True while the loading panel is up; OnProductListReceived acts only when it is set, so a list
   /// arriving after an error or a cleared panel changes nothing.
   /// </summary>
   protected bool isLoading;

   /// <summary>
   /// Once set by OnPaymentNotSupported it is never cleared here, so every later UpdateInfo shows
   /// the shop-disabled message.
   /// </summary>
   protected bool paymentNotSupported;

   /// <summary>
   /// Action given to the last ShowErrorMessage; OnConsumeInput calls it on any touch end while
   /// isErrorInput is set.
   /// </summary>
   protected ForgeActionDelegate errorDelegate;

   protected GameObject sliderRoot;

   protected GameObject item1;

   protected GameObject item2;

   protected GameObject item3;

   protected GameObject item4;

   protected GameObject item5;

   protected GameObject item6;

   /// <summary>
   /// Slider root's resting local y, read in the first OnUpdate; bottomPosition sits below it by
   /// the item1-to-item6 distance.
   /// </summary>
   protected float topPosition;

   protected float bottomPosition;

   /// <summary>
   /// Where drags want the list to be; OnUpdate clamps it and moves the real position toward it.
   /// </summary>
   protected float targetSliderPosition;

   protected float slideSpeed;

   /// <summary>
   /// True between a touch Began and Ended; while set, sceneWrapper gets no input, so lifting a
   /// drag over a button does not fire it.
   /// </summary>
   protected bool sliding;

   /// <summary>
   /// Half-transparent white tint used for UNBUYABLE items.
   /// </summary>
   protected Color alphaColor;

   /// <summary>
   /// When false, OnConsumeInput swallows every event, Back included.
   /// </summary>
   protected bool inputIsActive;

   /// <summary>
   /// True while an error message is open; cleared only by OnErrorOkPressed and OnErrorBackPressed.
   /// </summary>
   protected bool isErrorInput;

   public bool InputActive
   {
      get
      {
         return inputIsActive;
      }
      set
      {
         inputIsActive = value;
      }
   }

   public ShopMenu(string name)
      : base(name, null)
   {
      // Hands OnInit to the scene wrapper together with the scene and root names; all lookups in
      // OnInit are relative to that root.
      sceneWrapper = new MenuSceneWrapper("GuiShop", "GuiShopRoot", OnInit);
      isAlive = false;
      inputIsActive = true;
      paymentNotSupported = false;
   }

   public override void OnEntry()
   {
      base.OnEntry();
      // isAlive is set again only by OnUpdate when shouldInit is true, which OnInit arranges.
      isAlive = false;
      inputIsActive = true;
   }

   public override void OnInit()
   {
      base.OnInit();
      shouldInit = true;
      isErrorInput = false;
      alphaColor = new Color(1f, 1f, 1f, 0.5f);
      // Every lookup below is an absolute path under the root's Background node; with a root named
      // GuiShopRoot this gives GuiShopRoot/Background/MessageBackground, and a missing node makes
      // the following member access throw.
      string path = sceneWrapper.GetSceneRoot().name + "/Background";
      messageBackgroundRenderer = GameObject.Find(path + "/MessageBackground").renderer;
      loadingTextEffect = GameObject.Find(path + "/MessageBackground/LoadingText").GetComponent<ForgeTextEffect>();
      loadingImageRenderer = GameObject.Find(path + "/MessageBackground/LoadingImageRoot/LoadingImage").renderer;
      errorText = GameObject.Find(path + "/MessageBackground/ErrorText").GetComponent<ForgeTextBase>();
      GameObject errorButtonObject = GameObject.Find(path + "/MessageBackground/ErrorButton");
      errorButton = errorButtonObject.GetComponent<ForgeTwoStateButton>();
      errorButtonRenderer = errorButtonObject.renderer;
      errorButtonTextEffect = GameObject.Find(path + "/MessageBackground/ErrorButton/ErrorButtonText").GetComponent<ForgeTextEffect>();
      // The error button label is set once here; ShowErrorMessage later changes only the message
      // text and the button's action.
      GameObject.Find(path + "/MessageBackground/ErrorButton/ErrorButtonText").GetComponent<CCText>().Text = ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_BUTTON_TEXT);
      ForgeTwoStateButton backButton = GameObject.Find(path + "/ShopBackButton").GetComponent<ForgeTwoStateButton>();
      backButton.releasedAction = new ForgeDelegateAction(OnBackPressed);
      // Back and restore buttons are registered permanently, while buy buttons are registered only
      // by SetItemState for buyable states.
      sceneWrapper.AddGuiElement(backButton);
      sliderRoot = GameObject.Find(path + "/SlidingRoot");
      item1 = GameObject.Find(path + "/SlidingRoot/Item1");
      item2 = GameObject.Find(path + "/SlidingRoot/Item2");
      item3 = GameObject.Find(path + "/SlidingRoot/Item3");
      item4 = GameObject.Find(path + "/SlidingRoot/Item4");
      item5 = GameObject.Find(path + "/SlidingRoot/Item5");
      item6 = GameObject.Find(path + "/SlidingRoot/Item6");
      sliding = false;
      ForgeTwoStateButton buyButton1 = GameObject.Find(path + "/SlidingRoot/Item1/BuyButton").GetComponent<ForgeTwoStateButton>();
      buyButton1.releasedAction = new ForgeDelegateAction(OnBuy1Pressed);
      // Each buyText field holds the button's ButtonText child, which UpdateInfo fills with a
      // price, a bought label or nothing.
      buyText1 = buyButton1.transform.FindChild("ButtonText").GetComponent<ForgeTextBase>();
      ForgeTwoStateButton buyButton2 = GameObject.Find(path + "/SlidingRoot/Item2/BuyButton").GetComponent<ForgeTwoStateButton>();
      buyButton2.releasedAction = new ForgeDelegateAction(OnBuy2Pressed);
      buyText2 = buyButton2.transform.FindChild("ButtonText").GetComponent<ForgeTextBase>();
      ForgeTwoStateButton buyButton3 = GameObject.Find(path + "/SlidingRoot/Item3/BuyButton").GetComponent<ForgeTwoStateButton>();
      buyButton3.releasedAction = new ForgeDelegateAction(OnBuy3Pressed);
      buyText3 = buyButton3.transform.FindChild("ButtonText").GetComponent<ForgeTextBase>();
      ForgeTwoStateButton buyButton4 = GameObject.Find(path + "/SlidingRoot/Item4/BuyButton").GetComponent<ForgeTwoStateButton>();
      buyButton4.releasedAction = new ForgeDelegateAction(OnBuy4Pressed);
      buyText4 = buyButton4.transform.FindChild("ButtonText").GetComponent<ForgeTextBase>();
      ForgeTwoStateButton buyButton5 = GameObject.Find(path + "/SlidingRoot/Item5/BuyButton").GetComponent<ForgeTwoStateButton>();
      buyButton5.releasedAction = new ForgeDelegateAction(OnBuy5Pressed);
      buyText5 = buyButton5.transform.FindChild("ButtonText").GetComponent<ForgeTextBase>();
      numberText5 = GameObject.Find(path + "/SlidingRoot/Item5/Number/NumberText").GetComponent<ForgeTextBase>();
      ForgeTwoStateButton buyButton6 = GameObject.Find(path + "/SlidingRoot/Item6/BuyButton").GetComponent<ForgeTwoStateButton>();
      buyButton6.releasedAction = new ForgeDelegateAction(OnBuy6Pressed);
      buyText6 = buyButton6.transform.FindChild("ButtonText").GetComponent<ForgeTextBase>();
      numberText6 = GameObject.Find(path + "/SlidingRoot/Item6/Number/NumberText").GetComponent<ForgeTextBase>();
      ForgeTwoStateButton restoreButton = GameObject.Find(path + "/SlidingRoot/RestoreButton").GetComponent<ForgeTwoStateButton>();
      restoreButton.releasedAction = new ForgeDelegateAction(OnRestoreButtonPressed);
      sceneWrapper.AddGuiElement(restoreButton);
      // Loading shows and input stays off until a store callback turns it back on; UpdateInfo then
      // draws whatever product info exists so far.
      ShowLoading();
      inputIsActive = false;
      AlohaFSM.gameState.shop.InitAndroidStore();
      UpdateInfo();
   }

   public override void OnExit()
   {
      base.OnExit();
      isAlive = false;
   }

   public override void OnUpdate()
   {
      base.OnUpdate();
      // Example: slider root at y 0, item1 at 2 and item6 at -8 gives bottomPosition 0 - (2 - -8)
      // = -10, so the clamp range below is 0 to 10, enough to lift item6 to where item1 was.
      if (shouldInit)
      {
         topPosition = sliderRoot.transform.localPosition.y;
         bottomPosition = topPosition - (item1.transform.localPosition.y - item6.transform.localPosition.y);
         targetSliderPosition = topPosition;
         slideSpeed = 0.5f;
         isAlive = true;
         shouldInit = false;
      }
      Vector3 localPosition = sliderRoot.transform.localPosition;
      targetSliderPosition = Mathf.Clamp(targetSliderPosition, topPosition, 0f - bottomPosition);
      // Moves slideSpeed of the remaining gap each frame: with 0.5, y 0 toward 10 goes 5, 7.5,
      // 8.75, halving the gap per frame rather than per second.
      localPosition.y += slideSpeed * (targetSliderPosition - localPosition.y);
      // Clamping the eased position too keeps the list in range even when the old position was
      // outside the new target range.
      localPosition.y = Mathf.Clamp(localPosition.y, topPosition, 0f - bottomPosition);
      sliderRoot.transform.localPosition = localPosition;
   }

   /// <summary>
   /// Three branches in priority order: no payments gives the shop-disabled error with back action,
   /// no product info greys out all six items, otherwise each item is drawn from flags; the first
   /// branch leaves item states as they were.
   /// </summary>
   protected void UpdateInfo()
   {
      if (!AlohaFSM.gameState.shop.CanMakePayments() || paymentNotSupported)
      {
         ShowErrorMessage(ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_SHOP_DISABLED), OnErrorBackPressed);
         InputActive = true;
      }
      else if (!AlohaFSM.gameState.shop.HasProductInfo())
      {
         SetItemState(item1, ShopItemState.UNBUYABLE);
         SetItemState(item2, ShopItemState.UNBUYABLE);
         SetItemState(item3, ShopItemState.UNBUYABLE);
         SetItemState(item4, ShopItemState.UNBUYABLE);
         SetItemState(item5, ShopItemState.UNBUYABLE);
         SetItemState(item6, ShopItemState.UNBUYABLE);
      }
      else
      {
         // Item 1, the region pack: bought label once owned, otherwise its store price.
         if (AlohaFSM.gameState.shop.JungleAndDesert)
         {
            buyText1.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_BOUGHT);
            SetItemState(item1, ShopItemState.BOUGHT);
         }
         else
         {
            buyText1.textString = AlohaFSM.gameState.shop.GetProductPriceString("com.rennetra.aloha.jungleanddesert");
            SetItemState(item1, ShopItemState.BUYABLE);
         }
         if (AlohaFSM.gameState.shop.AntarcticaEndless)
         {
            buyText2.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_BOUGHT);
            SetItemState(item2, ShopItemState.BOUGHT);
         }
         else if (!AlohaFSM.gameState.shop.AntarcticaEndless && AlohaFSM.gameState.worlds[0].endless.Unlocked)
         {
            buyText2.textString = string.Empty;
            SetItemState(item2, ShopItemState.UNBUYABLE);
         }
         else
         {
            buyText2.textString = AlohaFSM.gameState.shop.GetProductPriceString("com.rennetra.aloha.antarcticaendless");
            SetItemState(item2, ShopItemState.BUYABLE);
         }
         if (AlohaFSM.gameState.shop.JungleEndless)
         {
            buyText3.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_BOUGHT);
            SetItemState(item3, ShopItemState.BOUGHT);
         }
         else if (AlohaFSM.gameState.worlds[1].endless.Unlocked || !AlohaFSM.gameState.shop.JungleAndDesert)
         {
            buyText3.textString = string.Empty;
            SetItemState(item3, ShopItemState.UNBUYABLE);
         }
         else
         {
            buyText3.textString = AlohaFSM.gameState.shop.GetProductPriceString("com.rennetra.aloha.jungleendless");
            SetItemState(item3, ShopItemState.BUYABLE);
         }
         if (AlohaFSM.gameState.shop.DesertEndless)
         {
            buyText4.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_BOUGHT);
            SetItemState(item4, ShopItemState.BOUGHT);
         }
         else if (AlohaFSM.gameState.worlds[2].endless.Unlocked || !AlohaFSM.gameState.shop.JungleAndDesert)
         {
            buyText4.textString = string.Empty;
            SetItemState(item4, ShopItemState.UNBUYABLE);
         }
         else
         {
            buyText4.textString = AlohaFSM.gameState.shop.GetProductPriceString("com.rennetra.aloha.desertendless");
            SetItemState(item4, ShopItemState.BUYABLE);
         }
         // Revive stays rebuyable; the label shows "3x " plus the price and the badge the owned
         // count, so Revive 2 shows "x2".
         buyText5.textString = "3x " + AlohaFSM.gameState.shop.GetProductPriceString("com.rennetra.aloha.revive");
         numberText5.textString = "x" + AlohaFSM.gameState.shop.Revive;
         SetItemState(item5, ShopItemState.REBUYABLE);
         buyText6.textString = "1x " + AlohaFSM.gameState.shop.GetProductPriceString("com.rennetra.aloha.reviveendless");
         numberText6.textString = "x" + AlohaFSM.gameState.shop.ReviveEndless;
         // Item 6 becomes rebuyable once any of worlds 0 to 2 has endless unlocked; otherwise
         // LOCKED, though its price and count texts are still written above.
         if (AlohaFSM.gameState.worlds[0].endless.Unlocked || AlohaFSM.gameState.worlds[1].endless.Unlocked || AlohaFSM.gameState.worlds[2].endless.Unlocked)
         {
            SetItemState(item6, ShopItemState.REBUYABLE);
         }
         else
         {
            SetItemState(item6, ShopItemState.LOCKED);
         }
      }
   }

   /// <summary>
   /// Redraws items on outside shop changes, only once the menu is alive.
   /// </summary>
   public void OnShopStateChanged()
   {
      if (isAlive)
      {
         UpdateInfo();
      }
   }

   public void OnProductListReceived()
   {
      if (isAlive && isLoading)
      {
         // Input is turned on through the instance held in MenuFSM.shopMenu, not through this.
         MenuFSM.shopMenu.InputActive = true;
         ResetMessages();
         UpdateInfo();
      }
   }

   /// <summary>
   /// The flag is recorded even before the menu is alive, so the next UpdateInfo, including the one
   /// at the end of OnInit, shows the disabled message.
   /// </summary>
   public void OnPaymentNotSupported()
   {
      MenuFSM.shopMenu.InputActive = true;
      paymentNotSupported = true;
      if (isAlive)
      {
         UpdateInfo();
      }
   }

   public void OnProductListError()
   {
      if (isAlive)
      {
         MenuFSM.shopMenu.InputActive = true;
         // Dismissing a connection error leaves the shop; UpdateInfo afterward can replace it with
         // the shop-disabled message if payments are unavailable.
         ShowErrorMessage(ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_CONNECTION), OnErrorBackPressed);
         UpdateInfo();
      }
   }

   public void OnPurchaseFailed()
   {
      if (isAlive)
      {
         MenuFSM.shopMenu.InputActive = true;
         // Purchase errors use OnErrorOkPressed, which only closes the message and keeps the shop
         // open.
         ShowErrorMessage(ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_PURCHASE_FAILED), OnErrorOkPressed);
         UpdateInfo();
      }
   }

   public void OnPurchaseCancelled()
   {
      if (isAlive)
      {
         MenuFSM.shopMenu.InputActive = true;
         ShowErrorMessage(ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_PURCHASE_CANCELED), OnErrorOkPressed);
         UpdateInfo();
      }
   }

   public void OnPurchaseSuccessful()
   {
      if (isAlive)
      {
         MenuFSM.shopMenu.InputActive = true;
         // Items are redrawn with the new flags before the loading panel is hidden.
         UpdateInfo();
         ResetMessages();
      }
   }

   public void OnTransactionsRestored()
   {
      if (isAlive)
      {
         InputActive = true;
         ResetMessages();
         UpdateInfo();
      }
   }

   public void OnRestoreTransactionsFailed()
   {
      if (isAlive)
      {
         InputActive = true;
         // A failed restore closes with OK, unlike a failed product list, which leaves the shop.
         ShowErrorMessage(ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_CONNECTION), OnErrorOkPressed);
         UpdateInfo();
      }
   }

   /// <summary>
   /// Order matters: input off swallows all, Back always leaves, an open error captures all
   /// touches, then buttons get the event unless a drag is running, and only then is the touch read
   /// as a drag.
   /// </summary>
   public override bool OnConsumeInput(AppFSM.InputEvent e)
   {
      if (!inputIsActive)
      {
         return true;
      }
      if (e is AppFSM.BackEvent)
      {
         OnBackPressed();
         return true;
      }
      if (isErrorInput)
      {
         if (e is AppFSM.TouchEvent && ((AppFSM.TouchEvent)e).phase == TouchPhase.Ended)
         {
            // Any touch end runs the delegate, not just one over the error button; sceneWrapper is
            // not consulted while the error is open.
            errorDelegate();
         }
         return true;
      }
      bool consumed = false;
      if (!sliding)
      {
         consumed = sceneWrapper.OnConsumeInput(e);
      }
      if (consumed)
      {
         return true;
      }
      if (e is AppFSM.TouchEvent)
      {
         AppFSM.TouchEvent touchEvent = e as AppFSM.TouchEvent;
         // Multi-touch frames are swallowed without moving the list.
         if (touchEvent.touchCountThisFrame > 1)
         {
            return true;
         }
         switch (touchEvent.phase)
         {
            // Began only marks sliding; the list moves on Moved and Ended deltas.
            case TouchPhase.Began:
               sliding = true;
               return true;
            case TouchPhase.Ended:
            {
               sliding = false;
               // An orthographic camera sees 2 × size world units vertically: size 5 on a
               // 1000-pixel screen gives 0.01 units per pixel, so a 30-pixel drag adds 0.3 units
               // when both delta times match.
               float worldUnitsPerPixel = (2f * Camera.mainCamera.orthographicSize) / Camera.mainCamera.GetScreenHeight();
               // The delta is scaled by this frame's time over the touch's own delta time, so a
               // drag moves the list about the same distance whatever the touch sampling rate.
               targetSliderPosition += worldUnitsPerPixel * (touchEvent.deltaPosition.y * (Time.deltaTime / touchEvent.deltaTime));
               return true;
            }
            case TouchPhase.Moved:
            {
               float worldUnitsPerPixel = (2f * Camera.mainCamera.orthographicSize) / Camera.mainCamera.GetScreenHeight();
               targetSliderPosition += worldUnitsPerPixel * (touchEvent.deltaPosition.y * (Time.deltaTime / touchEvent.deltaTime));
               return true;
            }
         }
      }
      // Non-touch events, other than Back, pass through unconsumed.
      return false;
   }

   /// <summary>
   /// Each buy press follows the same order: input off, loading panel, a purchase of quantity 1,
   /// then an immediate redraw; only a purchase callback turns input back on.
   /// </summary>
   protected void OnBuy1Pressed()
   {
      InputActive = false;
      ShowLoading();
      AlohaFSM.gameState.shop.PurchaseProduct("com.rennetra.aloha.jungleanddesert", 1);
      UpdateInfo();
   }

   protected void OnBuy2Pressed()
   {
      InputActive = false;
      ShowLoading();
      AlohaFSM.gameState.shop.PurchaseProduct("com.rennetra.aloha.antarcticaendless", 1);
      UpdateInfo();
   }

   protected void OnBuy3Pressed()
   {
      InputActive = false;
      ShowLoading();
      AlohaFSM.gameState.shop.PurchaseProduct("com.rennetra.aloha.jungleendless", 1);
      UpdateInfo();
   }

   protected void OnBuy4Pressed()
   {
      InputActive = false;
      ShowLoading();
      AlohaFSM.gameState.shop.PurchaseProduct("com.rennetra.aloha.desertendless", 1);
      UpdateInfo();
   }

   /// <summary>
   /// Requests one unit of the revive product; the "3x" exists only in the label UpdateInfo writes.
   /// </summary>
   protected void OnBuy5Pressed()
   {
      InputActive = false;
      ShowLoading();
      AlohaFSM.gameState.shop.PurchaseProduct("com.rennetra.aloha.revive", 1);
      UpdateInfo();
   }

   protected void OnBuy6Pressed()
   {
      InputActive = false;
      ShowLoading();
      AlohaFSM.gameState.shop.PurchaseProduct("com.rennetra.aloha.reviveendless", 1);
      UpdateInfo();
   }

   /// <summary>
   /// No redraw here; OnTransactionsRestored or OnRestoreTransactionsFailed turns input back on and
   /// redraws.
   /// </summary>
   protected void OnRestoreButtonPressed()
   {
      InputActive = false;
      ShowLoading();
      AlohaFSM.gameState.shop.RestoreTransactions();
   }

   /// <summary>
   /// Clears the four unlock flags, sets Revive to 1 and ReviveEndless to 0, then redraws with
   /// those values.
   /// </summary>
   protected void OnResetPressed()
   {
      AlohaFSM.gameState.shop.JungleAndDesert = false;
      AlohaFSM.gameState.shop.AntarcticaEndless = false;
      AlohaFSM.gameState.shop.JungleEndless = false;
      AlohaFSM.gameState.shop.DesertEndless = false;
      AlohaFSM.gameState.shop.Revive = 1;
      AlohaFSM.gameState.shop.ReviveEndless = 0;
      UpdateInfo();
   }

   protected void OnBackPressed()
   {
      // The transition target is read before the field is reset to "MainMenu", so a caller must
      // set it again before each visit to return anywhere else.
      parent.AddTransition(new AppFSM.Transition(name, MenuFSM.returnFromShopMenu, AppFSM.TransitionType.TAILCALL));
      MenuFSM.returnFromShopMenu = "MainMenu";
   }

   /// <summary>
   /// Looks up the item's children by name on every call (BuyButton, ButtonText, Patch, Icon, Lock,
   /// Description, Number, NumberText), so renaming one in the scene makes this throw.
   /// </summary>
   protected void SetItemState(GameObject item, ShopItemState itemState)
   {
      ForgeTwoStateButton buyButton = item.transform.FindChild("BuyButton").GetComponent<ForgeTwoStateButton>();
      Collider buyButtonCollider = buyButton.GetComponent<Collider>();
      ForgeSprite buyButtonSprite = buyButton.GetComponent<ForgeSprite>();
      ForgeTextEffect buyTextEffect = buyButton.transform.FindChild("ButtonText").GetComponent<ForgeTextEffect>();
      ForgeSprite itemSprite = item.GetComponent<ForgeSprite>();
      ForgeSprite patchSprite = item.transform.FindChild("Patch").GetComponent<ForgeSprite>();
      ForgeSprite iconSprite = item.transform.FindChild("Icon").GetComponent<ForgeSprite>();
      ForgeOnOffGuiImage iconImage = iconSprite.GetComponent<ForgeOnOffGuiImage>();
      MeshRenderer lockRenderer = (MeshRenderer)item.transform.FindChild("Lock").renderer;
      CCText descriptionText = item.transform.FindChild("Description").GetComponent<CCText>();
      MeshRenderer numberRenderer = (MeshRenderer)item.transform.FindChild("Number").renderer;
      ForgeTextEffect numberTextEffect = numberRenderer.transform.FindChild("NumberText").GetComponent<ForgeTextEffect>();
      switch (itemState)
      {
         case ShopItemState.BUYABLE:
            // Removing before adding means each redraw starts with the button unregistered instead
            // of registering it again.
            sceneWrapper.RemoveGuiElement(buyButton);
            sceneWrapper.AddGuiElement(buyButton);
            buyButtonCollider.enabled = true;
            buyButtonSprite.color = Color.white;
            buyButtonSprite.renderer.enabled = true;
            buyTextEffect.visible = true;
            itemSprite.color = Color.white;
            patchSprite.color = Color.white;
            iconSprite.color = Color.white;
            iconImage.SwitchOn();
            lockRenderer.enabled = false;
            // Only the alpha of the description changes; its RGB is kept, with 1 for normal states
            // and 0.455 for UNBUYABLE.
            descriptionText.Color = new Color(descriptionText.Color.r, descriptionText.Color.g, descriptionText.Color.b, 1f);
            numberRenderer.enabled = false;
            numberTextEffect.visible = false;
            break;
         case ShopItemState.BOUGHT:
            sceneWrapper.RemoveGuiElement(buyButton);
            buyButtonCollider.enabled = false;
            buyButtonSprite.color = Color.white;
            buyButtonSprite.renderer.enabled = true;
            buyTextEffect.visible = true;
            itemSprite.color = Color.white;
            patchSprite.color = Color.white;
            iconSprite.color = Color.white;
            iconImage.SwitchOn();
            lockRenderer.enabled = false;
            descriptionText.Color = new Color(descriptionText.Color.r, descriptionText.Color.g, descriptionText.Color.b, 1f);
            numberRenderer.enabled = false;
            numberTextEffect.visible = false;
            break;
         case ShopItemState.UNBUYABLE:
            sceneWrapper.RemoveGuiElement(buyButton);
            buyButtonCollider.enabled = false;
            buyButtonSprite.color = alphaColor;
            // UNBUYABLE hides the button sprite and its text entirely, on top of the half-alpha
            // tint.
            buyButtonSprite.renderer.enabled = false;
            buyTextEffect.visible = false;
            itemSprite.color = alphaColor;
            patchSprite.color = alphaColor;
            iconSprite.color = alphaColor;
            iconImage.SwitchOff();
            lockRenderer.enabled = false;
            descriptionText.Color = new Color(descriptionText.Color.r, descriptionText.Color.g, descriptionText.Color.b, 0.455f);
            numberRenderer.enabled = false;
            numberTextEffect.visible = false;
            break;
         case ShopItemState.LOCKED:
            sceneWrapper.RemoveGuiElement(buyButton);
            buyButtonCollider.enabled = false;
            buyButtonSprite.color = Color.white;
            buyButtonSprite.renderer.enabled = true;
            buyTextEffect.visible = true;
            itemSprite.color = Color.white;
            patchSprite.color = Color.white;
            iconSprite.color = Color.white;
            iconImage.SwitchOn();
            // LOCKED matches BOUGHT apart from the lock overlay.
            lockRenderer.enabled = true;
            descriptionText.Color = new Color(descriptionText.Color.r, descriptionText.Color.g, descriptionText.Color.b, 1f);
            numberRenderer.enabled = false;
            numberTextEffect.visible = false;
            break;
         case ShopItemState.REBUYABLE:
            sceneWrapper.RemoveGuiElement(buyButton);
            sceneWrapper.AddGuiElement(buyButton);
            buyButtonCollider.enabled = true;
            buyButtonSprite.color = Color.white;
            buyButtonSprite.renderer.enabled = true;
            buyTextEffect.visible = true;
            itemSprite.color = Color.white;
            patchSprite.color = Color.white;
            iconSprite.color = Color.white;
            iconImage.SwitchOn();
            lockRenderer.enabled = false;
            descriptionText.Color = new Color(descriptionText.Color.r, descriptionText.Color.g, descriptionText.Color.b, 1f);
            // The count badge is shown only for REBUYABLE items.
            numberRenderer.enabled = true;
            numberTextEffect.visible = true;
            break;
      }
   }

   /// <summary>
   /// Shows the panel with the spinner and clears any error text and button; isErrorInput is left
   /// as it was.
   /// </summary>
   public void ShowLoading()
   {
      messageBackgroundRenderer.enabled = true;
      loadingTextEffect.visible = true;
      loadingImageRenderer.enabled = true;
      errorText.textString = string.Empty;
      errorButtonRenderer.enabled = false;
      errorButtonTextEffect.visible = false;
      sceneWrapper.RemoveGuiElement(errorButton);
      isLoading = true;
   }

   /// <summary>
   /// Hides the whole panel; callers that close an error clear isErrorInput themselves afterward.
   /// </summary>
   public void ResetMessages()
   {
      messageBackgroundRenderer.enabled = false;
      loadingTextEffect.visible = false;
      loadingImageRenderer.enabled = false;
      errorText.textString = string.Empty;
      errorButtonRenderer.enabled = false;
      errorButtonTextEffect.visible = false;
      sceneWrapper.RemoveGuiElement(errorButton);
      isLoading = false;
   }

   /// <summary>
   /// The same delegate serves the error button and the tap-anywhere path in OnConsumeInput, and
   /// the error button is registered each time this runs.
   /// </summary>
   public void ShowErrorMessage(string errorMessage, ForgeActionDelegate ad)
   {
      messageBackgroundRenderer.enabled = true;
      loadingTextEffect.visible = false;
      loadingImageRenderer.enabled = false;
      errorText.textString = errorMessage;
      errorButtonRenderer.enabled = true;
      errorButtonTextEffect.visible = true;
      sceneWrapper.AddGuiElement(errorButton);
      errorButton.releasedAction = new ForgeDelegateAction(ad);
      isErrorInput = true;
      isLoading = false;
      errorDelegate = ad;
   }

   public void OnErrorOkPressed()
   {
      ResetMessages();
      isErrorInput = false;
   }

   /// <summary>
   /// Closes the message, then leaves the shop the same way OnBackPressed does.
   /// </summary>
   public void OnErrorBackPressed()
   {
      ResetMessages();
      isErrorInput = false;
      parent.AddTransition(new AppFSM.Transition(name, MenuFSM.returnFromShopMenu, AppFSM.TransitionType.TAILCALL));
      MenuFSM.returnFromShopMenu = "MainMenu";
   }
}
