/*
 * Runs the world-map level picker. After its scene loads, OnInit wires the run, buy and back
 * buttons. The first OnUpdate then scans the map for level selectors, builds a next-hop route
 * table and places the player marker on the current level. Picking a level walks that table one
 * hop at a time, queues each hop's position on the marker and moves it, with input blocked until
 * the marker's stop callback fires. All selection handlers share LevelFSM.currentLevel and the
 * status panel under LevelStatusRoot, resetting it before filling it in, and OnExit empties the
 * per-map tables so the next entry can rebuild them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectorMenu : AnimatedMenuState
{
	/// <summary>
	/// Leads back to the world selector; the back input event and the on-screen back button both
	/// use it.
	/// </summary>
	private AppFSM.Transition    tBack;
	private AppFSM.Transition    tRun;
	private AppFSM.Transition    tHowToPlay;
	private AppFSM.Transition    tShop;

	/// <summary>
	/// Maps each level selector object's name to its transform. Route hops and the marker's start
	/// position are looked up here by level name, so map objects must be named after their levels.
	/// </summary>
	private Dictionary<String, Transform>       levelPosition;
	/// <summary>
	/// Next-hop table: routeTables[from][to] is the neighbouring level or bonus to move to next on
	/// the way from 'from' to 'to'. InitRouteTables fills it.
	/// </summary>
	private Dictionary<string, Dictionary<string, String>> routeTables;

	private PlayerLocator                       playerLocator;
	/// <summary>
	/// The selector currently shown as selected. The locked handlers reset it to null because they
	/// never give a locked level the selected state.
	/// </summary>
	private LevelSelectorBase                   currentSelected;

	/// <summary>
	/// Stays false while the marker is walking a route; OnPlayerSelectorStopped sets it back to
	/// true.
	/// </summary>
	private bool                                inputEnabled;

	/// <summary>
	/// Read from the map's WorldMap component. It keeps its value across exits, so the next OnInit
	/// sees the world of the previous visit.
	/// </summary>
	private string                              worldName;
		
	/// <summary>
	/// OnInit sets this so the map scan runs once on the next OnUpdate, which then clears it.
	/// </summary>
	private bool                                initializeMap;
	private ForgeTwoStateButton                 runButton;
	private ForgeTwoStateButton                 buyButton;

	private Animation                           playerLocatorAnimation;

	/// <summary>
	/// Seconds left before the next lock hint animation; it restarts at playerHintTimeoutValue
	/// after each play.
	/// </summary>
	private float                               playerHintTimeout;
	private float                               playerHintTimeoutValue;

	public LevelSelectorMenu(string name, string sceneName) : base(name, null)
	{
		// OnInit is handed to the scene wrapper as its init callback.
		this.sceneWrapper = new MenuSceneWrapper(sceneName, "GuiWorldMapRoot", OnInit);
 
		this.tBack    = new AppFSM.Transition(name, "WorldSelectorMenu", AppFSM.TransitionType.TAILCALL);
		this.tShop    = new AppFSM.Transition(name, "ShopMenu", AppFSM.TransitionType.TAILCALL);
		// Unlike the other transitions, this one names MenuFSM and LevelFSM rather than this
		// state, and OnRunPressed adds it to the parent's parent.
		this.tRun     = new AppFSM.Transition("MenuFSM", "LevelFSM", AppFSM.TransitionType.TAILCALL);
		this.tHowToPlay = new AppFSM.Transition(name, "HowToPlay1", AppFSM.TransitionType.TAILCALL);

		this.levelPosition = new Dictionary<String, Transform>();
		this.routeTables = new Dictionary<string, Dictionary<string, String>>();

		inputEnabled = true;
	}

	/// <summary>
	/// While the marker moves, every event is swallowed by returning true without acting on it.
	/// With input enabled, a back event becomes the back transition and everything else goes to the
	/// base menu.
	/// </summary>
	public override bool OnConsumeInput(AppFSM.InputEvent e)
	{				

		if (inputEnabled)
		{
			if (e is AppFSM.BackEvent)
			{
				parent.AddTransition(this.tBack);
				return true;
			}

			return base.OnConsumeInput(e);
		}
		return true;
	}

	public override void OnEntry()
	{
		// A one-shot static request: clearing the flag after telling the wrapper means only the
		// next entry replaces the scene.
		if (MenuFSM.replaceSceneOnNextLoad)
		{
			((MenuSceneWrapper) this.sceneWrapper).ReplaceOnNextLoad();
			MenuFSM.replaceSceneOnNextLoad = false;
		}

		base.OnEntry ();
	}

	public override void OnInit()
	{
		base.OnInit ();

		this.initializeMap = true;
		// worldName still holds the previous map's world here, and on the first visit it is null
		// so no branch matches. The world selector's initial target therefore follows the last map
		// shown.
		if (this.worldName == "Antarctic")
		{
			MenuFSM.initialWorldSelectionTarget = 0;
		}
		else if (this.worldName == "Jungle")
		{
			MenuFSM.initialWorldSelectionTarget = 1;
		}
		else if (this.worldName == "Desert")
		{
			MenuFSM.initialWorldSelectionTarget = 2;
		}

		// The hint countdown restarts at 5 seconds on each scene init.
		this.playerHintTimeoutValue = 5.0f;
		this.playerHintTimeout      = this.playerHintTimeoutValue;

		string bgRoot = ((MenuSceneWrapper) this.sceneWrapper).GetSceneRoot().name + "/Background";

		// Two layouts are accepted, with the button under a GuiElement_ wrapper or directly under
		// Background; if neither path exists, GetComponent is called on null.
		GameObject runGO = GameObject.Find(bgRoot + "/GuiElement_runbutton/RunButton");
		if(runGO == null)
		{
			runGO = GameObject.Find (bgRoot + "/RunButton");
		}

		this.runButton = runGO.GetComponent<ForgeTwoStateButton>();
		this.runButton.releasedAction = new ForgeDelegateAction(OnRunPressed);
		this.sceneWrapper.AddGuiElement(this.runButton);

		// The buy button sits inside the level status panel and has a single fixed path.
		this.buyButton = GameObject.Find (bgRoot + "/GuiElement_levelstatus/LevelStatusImage/LevelStatusRoot/BuyButton").GetComponent<ForgeTwoStateButton>();
		this.buyButton.releasedAction = new ForgeDelegateAction(OnBuyPressed);
		this.sceneWrapper.AddGuiElement(this.buyButton);


		GameObject backGO = GameObject.Find(bgRoot + "/GuiElement_backbutton/BackButton");
		if(backGO == null)
		{
			backGO = GameObject.Find (bgRoot + "/BackButton");
		}

		ForgeTwoStateButton back = backGO.GetComponent<ForgeTwoStateButton>();
		// The on-screen back button fires the same tBack transition as the back input event,
		// through the parent FSM.
		back.releasedAction      = new ForgeFsmTransitionAction(this.parent, this.tBack);
		this.sceneWrapper.AddGuiElement(back);

		AlohaFSM.musicHandler.SetCurrentMusic("Common/Sounds/Musics/alh_m_menu");
	}

	public override void OnUpdate()
	{
		base.OnUpdate ();

		if (this.initializeMap)
		{
			// Uses a fixed root name here, whereas OnInit reads the root name from the wrapper.
			string bgRoot = "GuiWorldMapRoot/Background";

			GameObject mapGO = GameObject.Find (bgRoot + "/WorldMap");

			this.worldName = mapGO.GetComponent<WorldMap>().world;

			// Each direct child of WorldMap is a slot whose first child carries the selector;
			// slots with no children or no LevelSelectorBase are skipped. Dictionary.Add throws on
			// a repeated name, which is why OnExit empties both tables.
			foreach (Transform levelTransform in mapGO.transform)
			{
				if (levelTransform.childCount > 0)
				{
					Transform levelChild = levelTransform.GetChild (0);
					ForgeTwoStateButton button = null;

					LevelSelectorBase levelSelector = levelChild.GetComponent<LevelSelectorBase>();
					if (levelSelector != null)
					{
						this.levelPosition.Add (levelChild.name, levelChild);
						this.routeTables.Add(levelChild.name, new Dictionary<string, String>());

						levelSelector.SetUnlockedActionCallback (OnLevelSelected);

						// Each selector kind gets its own locked handler, and each handler shows a
						// different unlock text in the status panel.
						if (levelSelector is EndlessLevelSelector)
						{
							levelSelector.SetLockedActionCallback (OnLockedEndlessSelected);
						}
						else if (levelSelector is LevelSelector)
						{
							levelSelector.SetLockedActionCallback (OnLockedLevelSelected);
						}
						else if (levelSelector is BonusLevelSelector)
						{
							levelSelector.SetLockedActionCallback (OnLockedBonusSelected);
						}

						// The current level's selector goes through SelectLevel, which registers
						// its button after Select. Every other selector has its active button
						// registered here directly.
						if (levelSelector.GetLevelName() != LevelFSM.currentLevel.name)
						{
							button = levelSelector.GetActiveButton().GetComponent<ForgeTwoStateButton>();
							this.sceneWrapper.AddGuiElement(button);
						}
						else
						{
							SelectLevel(levelSelector);
						}
					}
				}
			}

			// Must follow the scan, because it adds entries into the per-selector tables the scan
			// created.
			InitRouteTables ();

			this.playerLocator = GameObject.Find (bgRoot + "/PlayerLocator").GetComponent<PlayerLocator>();
			this.playerLocator.SetStopCallback (OnPlayerSelectorStopped);
			// The marker starts at the current level's transform; the indexer throws if no
			// selector on the map carries that name.
			this.playerLocator.PlaceInitial (this.levelPosition[LevelFSM.currentLevel.name].position);

			this.playerLocatorAnimation = playerLocator.transform.GetChild(0).animation;

			UpdateLevelStatus ();

			// A level unlocked by the last run is selected automatically, which walks the marker
			// there. The field is then cleared so this happens only once.
			if(LevelFSM.unlockedNextLevel != null)
			{
				UnityEngine.Object[] levels = GameObject.FindObjectsOfType(typeof(LevelSelectorBase));

				foreach(LevelSelectorBase level in levels) 
				{
					if(level.GetLevelName() == LevelFSM.unlockedNextLevel)
					{
						OnLevelSelected(level);
						break;
					}
				}

				LevelFSM.unlockedNextLevel = null;
			}

			this.initializeMap = false;
		}

		// The countdown runs every frame but fires only while the marker is stopped. During a walk
		// it stays at or below zero, so the Lock clip plays as soon as the marker stops, and then
		// the timer restarts at 5 seconds.
		this.playerHintTimeout -= Time.deltaTime;
		if (this.playerHintTimeout <= 0.0f && this.playerLocator.isStopped())
		{
			// Find the "Lock" animation
			int k = 0;
			// The last state whose clip is named Lock becomes the default clip. If none matches,
			// Play uses whichever clip is already the default.
			foreach (AnimationState clip in this.playerLocatorAnimation)
			{
				if (clip.clip.name == "Lock")
				{
					this.playerLocatorAnimation.clip = clip.clip;
				}
				k++;
			}

			this.playerLocatorAnimation.Play();

			this.playerHintTimeout = this.playerHintTimeoutValue;
		}
	}

	public override void OnExit()
	{
		base.OnExit();
		// Both tables are emptied because the next map scan adds into them with Dictionary.Add.
		this.levelPosition.Clear();
		this.routeTables.Clear();

		// Records this map's world so the world selector menu can start on it.
		if (this.worldName == "Antarctic")
		{
			MenuFSM.initialWorldSelectionTarget = 0;
		}
		else if (this.worldName == "Jungle")
		{
			MenuFSM.initialWorldSelectionTarget = 1;
		}
		else if (this.worldName == "Desert")
		{
			MenuFSM.initialWorldSelectionTarget = 2;
		}
	}

	private void OnRunPressed()
	{
		// When the how-to-play flag is set, the tutorial screen opens inside this menu FSM instead
		// of the level starting.
		if (AlohaFSM.gameState.ShowHowToPlayBeforeRun == false)
		{
			// tRun goes one level up, to the parent's parent, because it switches from MenuFSM to
			// LevelFSM rather than between menus.
			this.parent.GetParent ().AddTransition (this.tRun);
		}
		else
		{
			MenuFSM.SetHowToPlayFromWorldMap ();
			parent.AddTransition(this.tHowToPlay);
		}
	}

	private void OnBuyPressed()
	{
		// Opening the shop first makes the world's last unlocked level current, and stores this
		// menu's name so the shop can return here.
		LevelFSM.currentLevel = LevelFSM.currentWorld.GetLastUnlockedLevel ();
		MenuFSM.returnFromShopMenu = this.name;
		this.parent.AddTransition(this.tShop);
	}

	/// <summary>
	/// Selecting the level that is already selected does nothing. Otherwise the old selection is
	/// unselected and the new one selected; around each Select or Unselect the active button is
	/// removed and then fetched again, so the GUI list holds whichever button is active afterward.
	/// </summary>
	private void SelectLevel(LevelSelectorBase l)
	{

		if (this.currentSelected != null)
		{
			if (l.GetLevelName () == this.currentSelected.GetLevelName())
			{
				return;
			}
			else
			{
				this.sceneWrapper.RemoveGuiElement(this.currentSelected.GetActiveButton().GetComponent<ForgeTwoStateButton>());
				this.currentSelected.Unselect();
				this.sceneWrapper.AddGuiElement(this.currentSelected.GetActiveButton().GetComponent<ForgeTwoStateButton>());
			}
		}

		this.sceneWrapper.RemoveGuiElement(l.GetActiveButton().GetComponent<ForgeTwoStateButton>());
		l.Select ();
		this.sceneWrapper.AddGuiElement(l.GetActiveButton().GetComponent<ForgeTwoStateButton>());

		this.currentSelected = l;
	}

	/// <summary>
	/// Moves the marker along the route table from the current level to the chosen one. With levels
	/// A, B, C, going from A to C the table gives B, then from B to C it gives C, so two hops are
	/// queued and the loop ends once currentName equals C.
	/// </summary>
	private void OnLevelSelected(LevelSelectorBase levelSelector)
	{	
		var newLevelName = levelSelector.GetLevelName ();
		if (newLevelName == LevelFSM.currentLevel.name)
		{
			return;
		}

		string currentName = LevelFSM.currentLevel.name;
		// currentLevel switches at once, before the walk, and UpdateLevelStatus below reads it.
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel (newLevelName);

		// Input stays blocked until the marker's stop callback fires.
		this.inputEnabled = false;

		bool validRoute = true;
		while (currentName != newLevelName)
		{
			if (this.routeTables [currentName].ContainsKey (newLevelName))
			{
				String target = this.routeTables[currentName][newLevelName];
				this.playerLocator.AppendMovement(this.levelPosition[target].position);
				currentName = target;
			}
			else
			{
				// No hop is known from here, so the marker jumps straight to the target and stops,
				// and input is re-enabled directly.
				this.inputEnabled = true;
				this.playerLocator.PlaceInitial(this.levelPosition[newLevelName].position);
				this.playerLocator.Stop();
				validRoute = false;
				break;
			}
		}

		if(validRoute)
		{
			// Movement starts only after every hop is queued.
			this.playerLocator.Move (AppSettings.PLAYER_LOCATOR_SPEED);
		}

		SelectLevel(levelSelector);
		UpdateLevelStatus ();
	}

	/// <summary>
	/// Walks the marker the same way as OnLevelSelected but never marks the locked level as
	/// selected. The previous selection is cleared, and the panel shows the general unlock text
	/// with the buy button in place of the run button.
	/// </summary>
	private void OnLockedEndlessSelected(LevelSelectorBase levelSelector)
	{
		var newLevelName = levelSelector.GetLevelName ();
		if (newLevelName == LevelFSM.currentLevel.name)
		{
			return;
		}

		string currentName = LevelFSM.currentLevel.name;
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel (newLevelName);

		this.inputEnabled = false;

		bool validRoute = true;
		while (currentName != newLevelName)
		{
			if (this.routeTables [currentName].ContainsKey (newLevelName))
			{
				String target = this.routeTables[currentName][newLevelName];
				this.playerLocator.AppendMovement(this.levelPosition[target].position);
				currentName = target;
			}
			else
			{
				this.inputEnabled = true;
				this.playerLocator.PlaceInitial(this.levelPosition[newLevelName].position);
				this.playerLocator.Stop();
				validRoute = false;
				break;
			}
		}

		if(validRoute)
		{
			this.playerLocator.Move (AppSettings.PLAYER_LOCATOR_SPEED);
		}

		// If the locked level is already the current selection, the method returns here and leaves
		// the status panel unchanged.
		if (this.currentSelected != null)
		{
			if (levelSelector.GetLevelName () == this.currentSelected.GetLevelName())
			{
				return;
			}
			else
			{
				this.sceneWrapper.RemoveGuiElement(this.currentSelected.GetActiveButton().GetComponent<ForgeTwoStateButton>());
				this.currentSelected.Unselect();
				this.sceneWrapper.AddGuiElement(this.currentSelected.GetActiveButton().GetComponent<ForgeTwoStateButton>());
				this.currentSelected = null;
			}
		}

		// The button is re-registered without Select, so the level keeps its unselected state.
		this.sceneWrapper.RemoveGuiElement(levelSelector.GetActiveButton().GetComponent<ForgeTwoStateButton>());
		this.sceneWrapper.AddGuiElement(levelSelector.GetActiveButton().GetComponent<ForgeTwoStateButton>());


		ForgeTextBase 		levelNameText 			= 	GameObject.Find("LevelStatusRoot/LevelNameText").GetComponent<ForgeTextBase>();

		ForgeTextBase 		endlessName 			= 	GameObject.Find("LevelStatusRoot/EndlessNameText").GetComponent<ForgeTextBase>();

		ForgeTextBase 		bestText 				= 	GameObject.Find("LevelStatusRoot/BestText").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	bestLabel 				= 	GameObject.Find("LevelStatusRoot/BestLabel").GetComponent<ForgeTextEffect>();

		ForgeTextBase 		bestTextEndless 		= 	GameObject.Find("LevelStatusRoot/BestTextEndless").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	bestLabelEndless 		= 	GameObject.Find("LevelStatusRoot/BestLabelEndless").GetComponent<ForgeTextEffect>();

		ForgeTextBase 		distText 				=	GameObject.Find("LevelStatusRoot/DistText").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	distLabel 				=	GameObject.Find("LevelStatusRoot/DistLabel").GetComponent<ForgeTextEffect>();

		ForgeTextEffect 	lockText				= 	GameObject.Find ("LevelStatusRoot/UnlockText").GetComponent<ForgeTextEffect>();
		ForgeTextEffect 	lockLevelText			= 	GameObject.Find ("LevelStatusRoot/UnlockLevelText").GetComponent<ForgeTextEffect>();
		ForgeTextEffect 	lockBonusText			= 	GameObject.Find ("LevelStatusRoot/UnlockBonusText").GetComponent<ForgeTextEffect>();

		// Every panel field is cleared, and only the general unlock text is made visible.
		levelNameText.textString = String.Empty;

		endlessName.textString = String.Empty;

		bestText.textString = String.Empty;
		bestLabel.visible = false;

		bestTextEndless.textString = String.Empty;
		bestLabelEndless.visible = false;

		distText.textString = String.Empty;
		distLabel.visible = false;

		lockText.visible = true;
		lockLevelText.visible = false;
		lockBonusText.visible = false;

		this.runButton.renderer.enabled = false;
		this.runButton.collider.enabled = false;
		this.runButton.transform.FindChild ("GuiTextNew").GetComponent<ForgeTextEffect>().visible = false;
		// This is the only locked kind that offers the buy button.
		this.buyButton.renderer.enabled = true;
		this.buyButton.collider.enabled = true;
		this.buyButton.transform.FindChild ("GuiTextNew").GetComponent<ForgeTextEffect>().visible = true;
	}

	/// <summary>
	/// Same walk and deselection as the endless case, but the panel shows the level-unlock text and
	/// both the run and buy buttons are hidden.
	/// </summary>
	private void OnLockedLevelSelected(LevelSelectorBase levelSelector)
	{
		var newLevelName = levelSelector.GetLevelName ();
		if (newLevelName == LevelFSM.currentLevel.name)
		{
			return;
		}

		string currentName = LevelFSM.currentLevel.name;
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel (newLevelName);

		this.inputEnabled = false;

		bool validRoute = true;
		while (currentName != newLevelName)
		{
			if (this.routeTables [currentName].ContainsKey (newLevelName))
			{
				String target = this.routeTables[currentName][newLevelName];
				this.playerLocator.AppendMovement(this.levelPosition[target].position);
				currentName = target;
			}
			else
			{
				this.inputEnabled = true;
				this.playerLocator.PlaceInitial(this.levelPosition[newLevelName].position);
				this.playerLocator.Stop();
				validRoute = false;
				break;
			}
		}

		if(validRoute)
		{
			this.playerLocator.Move (AppSettings.PLAYER_LOCATOR_SPEED);
		}

		if (this.currentSelected != null)
		{
			if (levelSelector.GetLevelName () == this.currentSelected.GetLevelName())
			{
				return;
			}
			else
			{
				this.sceneWrapper.RemoveGuiElement(this.currentSelected.GetActiveButton().GetComponent<ForgeTwoStateButton>());
				this.currentSelected.Unselect();
				this.sceneWrapper.AddGuiElement(this.currentSelected.GetActiveButton().GetComponent<ForgeTwoStateButton>());
				this.currentSelected = null;
			}
		}

		this.sceneWrapper.RemoveGuiElement(levelSelector.GetActiveButton().GetComponent<ForgeTwoStateButton>());
		this.sceneWrapper.AddGuiElement(levelSelector.GetActiveButton().GetComponent<ForgeTwoStateButton>());


		ForgeTextBase 		levelNameText 			= 	GameObject.Find("LevelStatusRoot/LevelNameText").GetComponent<ForgeTextBase>();
		
		ForgeTextBase 		endlessName 			= 	GameObject.Find("LevelStatusRoot/EndlessNameText").GetComponent<ForgeTextBase>();
		
		ForgeTextBase 		bestText 				= 	GameObject.Find("LevelStatusRoot/BestText").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	bestLabel 				= 	GameObject.Find("LevelStatusRoot/BestLabel").GetComponent<ForgeTextEffect>();
		
		ForgeTextBase 		bestTextEndless 		= 	GameObject.Find("LevelStatusRoot/BestTextEndless").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	bestLabelEndless 		= 	GameObject.Find("LevelStatusRoot/BestLabelEndless").GetComponent<ForgeTextEffect>();
		
		ForgeTextBase 		distText 				=	GameObject.Find("LevelStatusRoot/DistText").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	distLabel 				=	GameObject.Find("LevelStatusRoot/DistLabel").GetComponent<ForgeTextEffect>();
		
		ForgeTextEffect 	lockText				= 	GameObject.Find ("LevelStatusRoot/UnlockText").GetComponent<ForgeTextEffect>();
		ForgeTextEffect 	lockLevelText			= 	GameObject.Find ("LevelStatusRoot/UnlockLevelText").GetComponent<ForgeTextEffect>();
		ForgeTextEffect 	lockBonusText			= 	GameObject.Find ("LevelStatusRoot/UnlockBonusText").GetComponent<ForgeTextEffect>();


		levelNameText.textString = String.Empty;
		
		endlessName.textString = String.Empty;
		
		bestText.textString = String.Empty;
		bestLabel.visible = false;
		
		bestTextEndless.textString = String.Empty;
		bestLabelEndless.visible = false;
		
		distText.textString = String.Empty;
		distLabel.visible = false;
		
		lockText.visible = false;
		lockLevelText.visible = true;
		lockBonusText.visible = false;

		this.runButton.renderer.enabled = false;
		this.runButton.collider.enabled = false;
		this.runButton.transform.FindChild ("GuiTextNew").GetComponent<ForgeTextEffect>().visible = false;
		this.buyButton.renderer.enabled = false;
		this.buyButton.collider.enabled = false;
		this.buyButton.transform.FindChild ("GuiTextNew").GetComponent<ForgeTextEffect>().visible = false;
	}

	/// <summary>
	/// Same again, showing the bonus-unlock text with both buttons hidden.
	/// </summary>
	private void OnLockedBonusSelected(LevelSelectorBase levelSelector)
	{
		var newLevelName = levelSelector.GetLevelName ();
		if (newLevelName == LevelFSM.currentLevel.name)
		{
			return;
		}
		
		string currentName = LevelFSM.currentLevel.name;
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel (newLevelName);
		
		this.inputEnabled = false;
		
		bool validRoute = true;
		while (currentName != newLevelName)
		{
			if (this.routeTables [currentName].ContainsKey (newLevelName))
			{
				String target = this.routeTables[currentName][newLevelName];
				this.playerLocator.AppendMovement(this.levelPosition[target].position);
				currentName = target;
			}
			else
			{
				this.inputEnabled = true;
				this.playerLocator.PlaceInitial(this.levelPosition[newLevelName].position);
				this.playerLocator.Stop();
				validRoute = false;
				break;
			}
		}
		
		if(validRoute)
		{
			this.playerLocator.Move (AppSettings.PLAYER_LOCATOR_SPEED);
		}
		
		if (this.currentSelected != null)
		{
			if (levelSelector.GetLevelName () == this.currentSelected.GetLevelName())
			{
				return;
			}
			else
			{
				this.sceneWrapper.RemoveGuiElement(this.currentSelected.GetActiveButton().GetComponent<ForgeTwoStateButton>());
				this.currentSelected.Unselect();
				this.sceneWrapper.AddGuiElement(this.currentSelected.GetActiveButton().GetComponent<ForgeTwoStateButton>());
				this.currentSelected = null;
			}
		}
		
		this.sceneWrapper.RemoveGuiElement(levelSelector.GetActiveButton().GetComponent<ForgeTwoStateButton>());
		this.sceneWrapper.AddGuiElement(levelSelector.GetActiveButton().GetComponent<ForgeTwoStateButton>());
		
		
		ForgeTextBase 		levelNameText 			= 	GameObject.Find("LevelStatusRoot/LevelNameText").GetComponent<ForgeTextBase>();
		
		ForgeTextBase 		endlessName 			= 	GameObject.Find("LevelStatusRoot/EndlessNameText").GetComponent<ForgeTextBase>();
		
		ForgeTextBase 		bestText 				= 	GameObject.Find("LevelStatusRoot/BestText").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	bestLabel 				= 	GameObject.Find("LevelStatusRoot/BestLabel").GetComponent<ForgeTextEffect>();
		
		ForgeTextBase 		bestTextEndless 		= 	GameObject.Find("LevelStatusRoot/BestTextEndless").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	bestLabelEndless 		= 	GameObject.Find("LevelStatusRoot/BestLabelEndless").GetComponent<ForgeTextEffect>();
		
		ForgeTextBase 		distText 				=	GameObject.Find("LevelStatusRoot/DistText").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	distLabel 				=	GameObject.Find("LevelStatusRoot/DistLabel").GetComponent<ForgeTextEffect>();
		
		ForgeTextEffect 	lockText				= 	GameObject.Find ("LevelStatusRoot/UnlockText").GetComponent<ForgeTextEffect>();
		ForgeTextEffect 	lockLevelText			= 	GameObject.Find ("LevelStatusRoot/UnlockLevelText").GetComponent<ForgeTextEffect>();
		ForgeTextEffect 	lockBonusText			= 	GameObject.Find ("LevelStatusRoot/UnlockBonusText").GetComponent<ForgeTextEffect>();
		
		
		levelNameText.textString = String.Empty;
		
		endlessName.textString = String.Empty;
		
		bestText.textString = String.Empty;
		bestLabel.visible = false;
		
		bestTextEndless.textString = String.Empty;
		bestLabelEndless.visible = false;
		
		distText.textString = String.Empty;
		distLabel.visible = false;
		
		lockText.visible = false;
		lockLevelText.visible = false;
		lockBonusText.visible = true;
		
		this.runButton.renderer.enabled = false;
		this.runButton.collider.enabled = false;
		this.runButton.transform.FindChild ("GuiTextNew").GetComponent<ForgeTextEffect>().visible = false;
		this.buyButton.renderer.enabled = false;
		this.buyButton.collider.enabled = false;
		this.buyButton.transform.FindChild ("GuiTextNew").GetComponent<ForgeTextEffect>().visible = false;
	}

	/// <summary>
	/// Resets every panel field, turns the run button on and the buy button off, then fills either
	/// the endless fields (name, best score, best distance) or the regular fields (name, best
	/// score) from LevelFSM.currentLevel.
	/// </summary>
	private void UpdateLevelStatus()
	{
		ForgeTextBase 		levelNameText 			= 	GameObject.Find("LevelStatusRoot/LevelNameText").GetComponent<ForgeTextBase>();
		
		ForgeTextBase 		endlessName 			= 	GameObject.Find("LevelStatusRoot/EndlessNameText").GetComponent<ForgeTextBase>();

		ForgeTextBase 		bestText 				= 	GameObject.Find("LevelStatusRoot/BestText").GetComponent<ForgeTextBase>();
		// BestLabel, BestLabelEndless and DistLabel are each fetched twice: as a text component to
		// set the string and as an effect to toggle visibility.
		ForgeTextBase 		bestLabelObj 			= 	GameObject.Find("LevelStatusRoot/BestLabel").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	bestLabel 				= 	GameObject.Find("LevelStatusRoot/BestLabel").GetComponent<ForgeTextEffect>();

		ForgeTextBase 		bestTextEndless 		= 	GameObject.Find("LevelStatusRoot/BestTextEndless").GetComponent<ForgeTextBase>();
		ForgeTextBase 		bestLabelEndlessObj 	= 	GameObject.Find("LevelStatusRoot/BestLabelEndless").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	bestLabelEndless 		= 	GameObject.Find("LevelStatusRoot/BestLabelEndless").GetComponent<ForgeTextEffect>();

		ForgeTextBase 		distText 				=	GameObject.Find("LevelStatusRoot/DistText").GetComponent<ForgeTextBase>();
		ForgeTextBase 		distLabel 				=	GameObject.Find("LevelStatusRoot/DistLabel").GetComponent<ForgeTextBase>();
		ForgeTextEffect 	distLabelEffect 		=	GameObject.Find("LevelStatusRoot/DistLabel").GetComponent<ForgeTextEffect>();

		ForgeTextEffect 	lockText				= 	GameObject.Find ("LevelStatusRoot/UnlockText").GetComponent<ForgeTextEffect>();
		ForgeTextEffect 	lockLevelText			= 	GameObject.Find ("LevelStatusRoot/UnlockLevelText").GetComponent<ForgeTextEffect>();
		ForgeTextEffect 	lockBonusText			= 	GameObject.Find ("LevelStatusRoot/UnlockBonusText").GetComponent<ForgeTextEffect>();

		levelNameText.textString = String.Empty;

		endlessName.textString = String.Empty;

		bestText.textString = String.Empty;
		bestLabelObj.textString = String.Empty;
		bestLabel.visible = false;

		bestTextEndless.textString = String.Empty;
		bestLabelEndlessObj.textString = String.Empty;
		bestLabelEndless.visible = false;

		distText.textString = String.Empty;
		distLabel.textString = String.Empty;
		distLabelEffect.visible = false;

		lockText.visible = false;
		lockLevelText.visible = false;
		lockBonusText.visible = false;

		this.runButton.renderer.enabled = true;
		this.runButton.collider.enabled = true;
		this.runButton.transform.FindChild ("GuiTextNew").GetComponent<ForgeTextEffect>().visible = true;
		this.buyButton.renderer.enabled = false;
		this.buyButton.collider.enabled = false;
		this.buyButton.transform.FindChild ("GuiTextNew").GetComponent<ForgeTextEffect>().visible = false;
	
		// Endless levels use their own name and best-score fields plus the distance row; the
		// is-check guarantees the cast below succeeds.
		if (LevelFSM.currentLevel is EndlessLevelState)
		{
			endlessName.textString = ForgeTextManager.GetText(LevelFSM.currentLevel.textId);

			bestTextEndless.textString = LevelFSM.currentLevel.BestScore.ToString();
			bestLabelEndlessObj.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_BEST_SCORE);
			bestLabelEndless.visible = true;

			distText.textString = ((EndlessLevelState) LevelFSM.currentLevel).BestDistance.ToString();
			distLabel.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_LONGEST_DISTANCE);
			distLabelEffect.visible = true;
		}
		else
		{
			levelNameText.textString = 	ForgeTextManager.GetText(LevelFSM.currentLevel.textId);

			bestText.textString 	= 	LevelFSM.currentLevel.BestScore.ToString();
			bestLabelObj.textString = 	ForgeTextManager.GetText(AppSettings.TEXT_ID_BEST_SCORE);
			bestLabel.visible = true;
		}

		// UpdateText and UpdateEffects run for every field, set or cleared, after all strings and
		// visibility flags have been assigned.
		levelNameText.UpdateText();
		endlessName.UpdateText();

		bestText.UpdateText();
		bestLabel.UpdateEffects();

		bestTextEndless.UpdateText();
		bestLabelEndless.UpdateEffects ();

		distText.UpdateText();
		distLabelEffect.UpdateEffects();
	}

	/// <summary>
	/// The marker's stop callback, registered in OnUpdate; it reopens input after a walk.
	/// </summary>
	private void OnPlayerSelectorStopped()
	{
		this.inputEnabled = true;
	}

	/// <summary>
	/// Builds routes that follow the world's level order, so the marker walks only between
	/// neighbouring entries. From levels[i] to levels[j] the next hop is levels[i-1] when j &lt; i
	/// and levels[i+1] when j &gt; i, and a route to levels[j]'s bonus uses the same hop. With A,
	/// B, C and bonus Cb on C, A to Cb goes A, B, C, Cb.
	/// </summary>
	private void InitRouteTables()
	{
		// Finds the world whose name matches the map; if none matches, world stays null and the
		// loop below throws.
		WorldState world = null;

		foreach (var w in AlohaFSM.gameState.worlds) 
		{
			if (w.name == this.worldName)
			{
				world = w;
				break;
			}
		}

		for (int i = 0; i < world.levels.Length; i++)
		{
			var from = world.levels[i].name;

			for (int j = 0; j < world.levels.Length; j++)
			{
				var to   = world.levels[j].name;

				String target;

				if (i > j)
				{
					target = world.levels[i-1].name;
				}
				else if (i < j)
				{
					target = world.levels[i+1].name;
				}
				else
				{
					// A level gets no entry to itself; the route to its own bonus is added after
					// the inner loop.
					continue;
				}

				// routeTables[from] exists only if the map had a selector named after this level;
				// otherwise the indexer throws.
				this.routeTables[from].Add(to, target);

				to = world.levels[j].bonus;

				if (to != null && to != String.Empty)
				{
					this.routeTables[from].Add(to, target);
				}
			}

			var bonus = world.levels[i].bonus;
			if (bonus != null && bonus != String.Empty)
			{

				// A level reaches its own bonus in one direct hop.
				this.routeTables[from].Add(bonus, bonus);

				// Every route out of a bonus returns to its host level first: Cb to A gives C,
				// then the level rules go C, B, A.
				var target  = from;
				var newFrom = bonus; 

				for (int j = 0; j < world.levels.Length; j++)
				{
					var to   = world.levels[j].name;
					// routeTables[bonus] must already exist, so each bonus named in the world data
					// needs a selector of that name on the map.
					this.routeTables[newFrom].Add(to, target);

					to = world.levels[j].bonus;

					if (to != null && to != String.Empty)
					{
						this.routeTables[newFrom].Add(to, target);
					}
				}
			}
		}
	}

}
