/*
 * Drives the outlaw management screen, where cards for the user's outlaws and empty slots can be
 * inspected, sold, sent to evolution or levelled up by forging other outlaws into one target. Init
 * builds the cards from the app model and subscribes to the event manager; OnDestroy removes the
 * same subscriptions. A card tap either opens a toolbox pop-up or, when forgeUserOutlaw is set,
 * toggles that outlaw in forgeMaterialOutlaws, which drives the oil cost and stat preview. Sell,
 * slot purchase and forge requests go through ServiceManager callbacks that reload or adjust the
 * user model and then redraw the cards. The screen stays disabled until a response or a matching
 * service error arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class OutlawSceneRoot : MonoBehaviour 
{
   /// <summary>
   /// Largest number of material outlaws one forge can consume. It caps both selection and the
   /// affordability search.
   /// </summary>
   private const int                                MAX_FORGE_MATERIAL_OUTLAW_COUNT = 5;
   
   private const string                             OUTLAW_CONTEXT_MENU_POP_UP_ID = "OutlawContextMenuPopUp";
   private const string                             BUY_SLOT_CONFIRMATION_PROMPT_POP_UP_ID = "ButSlotConfirmationPromptPopUp";
   
   private const string                             OUTLAW_OPTION_INFO = "OUTLAW_OPTION_INFO";
   private const string                             OUTLAW_OPTION_FORGE = "OUTLAW_OPTION_FORGE";
   private const string                             OUTLAW_OPTION_EVOLVE = "OUTLAW_OPTION_EVOLVE";
   private const string                             OUTLAW_OPTION_SELL = "OUTLAW_OPTION_SELL";
   
   public OutlawView                                outlawView;
   
   private List<UserOutlaw>                         forgeMaterialOutlaws = new List<UserOutlaw>();
   /// <summary>
   /// Outlaw whose sale is pending, kept so the sell response callback can remove its card and log
   /// it.
   /// </summary>
   private UserOutlaw                               tempUserOutlaw;
   /// <summary>
   /// Count of empty slot cards already added to the view, used by UpdateEmptySlots to add only the
   /// missing ones.
   /// </summary>
   private int                                      currentEmptySlots;
   /// <summary>
   /// How many materials the user can pay oil for, found when forge mode starts. It is never above
   /// MAX_FORGE_MATERIAL_OUTLAW_COUNT, so it also limits selection.
   /// </summary>
   private int                                      numberOfAffordableOutlaws = MAX_FORGE_MATERIAL_OUTLAW_COUNT;
   private GameObject                               contextMenuPopUp;
   private ToolboxPopUpView                         toolboxPopUpView;
   /// <summary>
   /// Forge target; non-null means forge mode is active and card taps select materials instead of
   /// opening the toolbox.
   /// </summary>
   private UserOutlaw                               forgeUserOutlaw;
   private User                                     user;
   /// <summary>
   /// Oil cost of the last previewed material group, kept so the build response can log it.
   /// </summary>
   private int                                      lastOilCost;
    void Start() 
   {
      Init();
   }
   void OnDestroy()
   {
      // Removes exactly the nine listeners Init adds, so handlers do not run on a destroyed scene.
      EventManager.RemoveListener("AppViewEvent.OUTLAW_CARD_HOLD", OnOutlawCardHold);
      EventManager.RemoveListener("AppViewEvent.OUTLAW_CARD_TAP", OnOutlawCardTap);
      EventManager.RemoveListener("AppViewEvent.CONTEXT_MENU_OPTION_SELECTED", OnOutlawContextMenuOptionSelected);
      EventManager.RemoveListener("AppViewEvent.CONTEXT_MENU_CANCEL", OnOutlawContextMenuCancel);
      EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
      EventManager.RemoveListener("AppEvent.SERVICE_ERROR", OnServiceError);
      EventManager.RemoveListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
      EventManager.RemoveListener("AppEvent.OUTLAW_SORTING_CHANGED", OnOutlawSortingChanged);
      EventManager.RemoveListener("ForgeViewEvent.PANEL_COLLAPSED", OnForgePanelCollapsed);
      UnregisterDLSAliases();
   }

   #region Private Methods
   private void Init()
   {
      // Clears the management roster and refreshes the user bar before any cards are built, so the
      // screen starts from a clean roster.
      RoosterManager.ClearRooster(RoosterCategory.MANAGEMENT);
      UserBarView.Instance.RefreshRoosters();
      InitOutlaws();
      UpdateUI();
      RegisterDLSAliases();
      UserBarView.Instance.Refresh();
      // The ready event is dispatched before this scene subscribes to its own listeners below.
      EventManager.DispatchEvent(this, "AppEvent.OUTLAW_SCENE_READY", null);
      AnalyticManager.LogScene(Scene.OUTLAW);

      EventManager.AddListener("AppViewEvent.OUTLAW_CARD_HOLD", OnOutlawCardHold);
      EventManager.AddListener("AppViewEvent.OUTLAW_CARD_TAP", OnOutlawCardTap);
      EventManager.AddListener("AppViewEvent.CONTEXT_MENU_OPTION_SELECTED", OnOutlawContextMenuOptionSelected);
      EventManager.AddListener("AppViewEvent.CONTEXT_MENU_CANCEL", OnOutlawContextMenuCancel);
      EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
      EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
      EventManager.AddListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
      EventManager.AddListener("AppEvent.OUTLAW_SORTING_CHANGED", OnOutlawSortingChanged);
      EventManager.AddListener("ForgeViewEvent.PANEL_COLLAPSED", OnForgePanelCollapsed);

      // The loading panel is hidden only after cards, aliases and listeners are all in place.
      ViewUtils.HideLoadingPanel();
   }

   private void OnForgePanelCollapsed(object source, Dictionary<string, object> data)
   {
      // Leaving forge mode: clearing the target sends later taps back to the toolbox, and clearing
      // materials resets the selection.
      forgeUserOutlaw = null;
      forgeMaterialOutlaws.Clear();
      outlawView.EnableAllOutlawCards();
   }

   private void OnOutlawSortingChanged(object source, Dictionary<string, object> data)
   {
      outlawView.SortOutlaws();
   }

   private void RegisterDLSAliases()
   {
      // Lets other systems disable or re-enable this screen by name; UnregisterDLSAliases removes
      // both entries on destroy.
      DLSManager.RegisterAction("OutlawSceneRoot:Disable", Disable);
      DLSManager.RegisterAction("OutlawSceneRoot:Enable", Enable);
   }

   private void InitOutlaws()
   {
      user = AppModel.Instance._User;
      List<UserOutlaw> outlaws = AppModel.Instance._User.Outlaws.Values.ToList();

      foreach (UserOutlaw userOutlaw in outlaws) 
      {
         // Each card gets its squad flag and whether NewOutlawManager still lists it as new.
         outlawView.AddOutlawCardView(userOutlaw, user.IsUserOutlawSquad(userOutlaw), NewOutlawManager.ContainsOutlaw(userOutlaw.Id));
      }

      // The new-outlaw list is cleared only after every card has read its flag.
      NewOutlawManager.ClearOutlaws();

      // Pads the grid with empty slot cards; if the user holds as many outlaws as slots or more,
      // none are added and currentEmptySlots keeps its value.
      if (outlaws.Count < user.Slots) {
         currentEmptySlots = user.Slots - outlaws.Count;
         
         for(var i = 0; i < currentEmptySlots; i++)
         {
            outlawView.AddEmptyOutlawCardView();
         }
      }
      // The virtualised scroll list is refreshed once after all cards are added, then sorted.
      outlawView.virtualisedScrollRect.UpdateItems();

      outlawView.SortOutlaws();
   }
   #endregion

   #region OutlawCard Event Listeners
   private void OnOutlawCardHold(object source, Dictionary<string, object> data)
   {
      // A hold closes any open toolbox first, so the info panel is never shown on top of a context
      // menu.
      if (toolboxPopUpView != null) 
      {
         toolboxPopUpView.Close();
      }
      ShowInfo((source as OutlawCardView).CustomData as UserOutlaw);
   }

   private void OnOutlawCardTap(object source, Dictionary<string, object> data)
   {
      AudioManager.Instance.PlayEffect("sfx_action", false);

      OutlawCardView outlawCardView = source as OutlawCardView;
      UserOutlaw userOutlaw = outlawCardView.CustomData as UserOutlaw;

      // Mode switch: a set forge target means the tap picks material, otherwise it opens the
      // context menu.
      if (forgeUserOutlaw != null)
         TrySelectOutlawAsForgeMaterial(userOutlaw); //For Forge Mode
      else
         ShowToolbox(userOutlaw, outlawCardView); //Normal Mode
   }

   void TrySelectOutlawAsForgeMaterial(UserOutlaw userOutlaw)
   {
      // The forge target and squad members can never be materials; tapping them only refreshes the
      // forge button state below.
      if (userOutlaw.Id != forgeUserOutlaw.Id && !user.IsUserOutlawSquad(userOutlaw))
      {
         int idx = forgeMaterialOutlaws.IndexOf(userOutlaw);
         // A second tap on a selected material deselects it, and the available cards are
         // re-enabled or disabled according to the new count.
         if (idx != -1) 
         {
            forgeMaterialOutlaws.Remove(userOutlaw);
            if (forgeMaterialOutlaws.Count == MAX_FORGE_MATERIAL_OUTLAW_COUNT)
            {
               outlawView.DisableAvailableOutlawCards();
            }
            else
            {
               outlawView.EnableAvailableOutlawCards();
            }

            UpdateOutlawIndexes();
            UpdateUI();
            UpdateForgeStats();
         }
         else if (forgeMaterialOutlaws.Count < numberOfAffordableOutlaws)
         {
            forgeMaterialOutlaws.Add(userOutlaw);
            EventManager.DispatchEvent(userOutlaw, "ForgeEvent.OUTLAW_SELECTED", null);

            UpdateOutlawIndexes();
            UpdateUI();
            UpdateForgeStats();

            // Reaching the hard cap disables the remaining available cards so no sixth outlaw can
            // be picked.
            if (forgeMaterialOutlaws.Count == MAX_FORGE_MATERIAL_OUTLAW_COUNT) {
               outlawView.DisableAvailableOutlawCards();
            }
         }
         else
         {
            // The selection is at the affordable limit, so the warning shows the oil still missing
            // for one more material.
            ShowWarningIfNotEnoughOilForMaterial();
         }
      }

      // Runs for every tap in forge mode, including ignored ones, so the forge button always
      // matches the current material count.
      outlawView.forgePanelView.UpdateForgeButtonState(forgeMaterialOutlaws.Count);
   }

   /// <summary>
   /// Redraws every card except the forge target. Selected materials flip and show the XP they add,
   /// and the rest flip back with no text. This assumes each outlaw in the user model has a card
   /// view.
   /// </summary>
   void UpdateOutlawIndexes()
   {
      foreach (UserOutlaw userOutlaw in user.Outlaws.Values)
      {
         if (userOutlaw.Id != forgeUserOutlaw.Id)
         {
            int idx = forgeMaterialOutlaws.IndexOf(userOutlaw);
            OutlawCardView outlawCardView = outlawView.GetOutlawCardView(userOutlaw);
            bool isMaterial = idx != -1;

            if (isMaterial)
            {
               // Same per-material XP formula as GetTotalXPToBeAdded; for example xPWorthBase 12.5
               // at level 3 gives 37.5, rounded to 38 and shown as "+38".
               outlawCardView.SetTextExtra1(string.Format("+{0}", Mathf.RoundToInt((float)(userOutlaw.Outlaw.xPWorthBase * userOutlaw.Level))));
               outlawCardView.Flip(false);
            }
            else
            {
               outlawCardView.SetTextExtra1(string.Empty);
               outlawCardView.Flip(true);
            }
         }
      }
   }

   /// <summary>
   /// Tries group sizes 1 to 5 in order and stops at the first one the current oil cannot pay for.
   /// It returns 0 when even one material is unaffordable. Needs forgeUserOutlaw set, because the
   /// cost depends on its level.
   /// </summary>
   int GetMaxNumberOutlawsUserCanAfford()
   {
      int oil = AppModel.Instance._User.Oil;
      int maxNumber = 0;
      
      for (int i = 1; i <= MAX_FORGE_MATERIAL_OUTLAW_COUNT; ++i)
      {
         int oilCost = GetOilCostForOutlawGroup(i);
         if (oilCost > oil)
            break;
            
         maxNumber = i;
      }
      
      return maxNumber;
   }

   /// <summary>
   /// Cost is target level times the per-outlaw config rate, times the group size, reduced by the
   /// discount rate once for each outlaw beyond the first, then rounded up. For example rate 10,
   /// level 3, four outlaws and discount 0.05 give 120 × 0.85 = 102. A single outlaw gets no
   /// discount, and zero outlaws cost 0.
   /// </summary>
   int GetOilCostForOutlawGroup(int numberOfOutlaws)
   {
      int oilCostPerSpentOutlaw = Convert.ToInt32(AppModel.Instance.GetConfigObject("oilCostPerSpentOutlaw"));
      int oilPerOutlaw = forgeUserOutlaw.Level * oilCostPerSpentOutlaw;
      int finalOilCost = oilPerOutlaw * numberOfOutlaws;
      return Mathf.CeilToInt(finalOilCost * (1.0f - (Convert.ToSingle(AppModel.Instance.GetConfigObject("multipleBuildOutlawOilDiscount")) * (numberOfOutlaws - 1))));
   }

   private void ShowToolbox(UserOutlaw userOutlaw, OutlawCardView outlawCardView)
   {
      // A tap while a toolbox is open only closes it, so taps toggle the menu.
      if (toolboxPopUpView != null)
      {
         toolboxPopUpView.Close();
         return;
      }
      
      if (userOutlaw == null) //Do not show pop-up if there is no outlaw on a slot
         return;
      
      List<string> buttonIds = new List<string>();
      List<ToolboxPopUpView.ButtonType> buttonTypes = new List<ToolboxPopUpView.ButtonType>();

      //Conditions are checked for context menu buttons
      bool showSell = !user.IsUserOutlawSquad(userOutlaw);
      bool showEvolve = userOutlaw.Outlaw._evolveProd != null;
      bool showForge = userOutlaw.Level < userOutlaw.Outlaw.levelCap;

      // Sell and Evolve are offered only once the tutorial is complete; Forge is offered at any
      // time while the outlaw is below its level cap.
      if (user.TutorialComplete)
      {
         // Some options should only be available after tutorial complete
         if (showSell)
         {
            buttonIds.Add(OUTLAW_OPTION_SELL);
            buttonTypes.Add(ToolboxPopUpView.ButtonType.Sell);
         }
         if (showEvolve)
         {
            buttonIds.Add(OUTLAW_OPTION_EVOLVE);
            buttonTypes.Add(ToolboxPopUpView.ButtonType.Mutate);
         }
      }

      if (showForge)
      {
         buttonIds.Add(OUTLAW_OPTION_FORGE);
         buttonTypes.Add(ToolboxPopUpView.ButtonType.Forge);
      }
      
      // Scrolling is locked and the card is brought into position first. The pop-up is created in
      // the callback so it is placed against the card's final position.
      outlawView.DisableScrolling();
      outlawView.PositionScrolling(outlawCardView, () =>
      {
      
         toolboxPopUpView = ViewUtils.ShowToolboxPopUp(OUTLAW_CONTEXT_MENU_POP_UP_ID, buttonIds, buttonTypes);
         toolboxPopUpView.SetContainer(outlawView.outlawCardContainerScrollRect.gameObject);
         toolboxPopUpView.SetTargetObject(outlawCardView.gameObject);
         toolboxPopUpView.CustomData = userOutlaw;
         // The closing and closed callbacks find the card again through the target object set just
         // above.
         toolboxPopUpView.OnClosing = OnPopUpViewClosing;
         toolboxPopUpView.OnClosed = OnPopUpViewClosed;
         toolboxPopUpView.CalculationPosition();
         // The info icon appears on the card only when the pop-up's buttons extend to the left.
         outlawCardView.ShowInfoIcon(toolboxPopUpView.buttonDirection == ToolboxPopUpView.ButtonDirection.Left);
      });
      
   }

   private void OnPopUpViewClosing(ToolboxPopUpView toolboxPopUpView) 
   {
      OutlawCardView outlawCardView = toolboxPopUpView.target.GetComponent<OutlawCardView>();
      outlawCardView.HideInfoIcon();
   }

   private void OnPopUpViewClosed(ToolboxPopUpView toolboxPopUpView) 
   {
      OutlawCardView outlawCardView = toolboxPopUpView.target.GetComponent<OutlawCardView>();
      // Undoes the scroll lock set in ShowToolbox once the pop-up has fully closed.
      outlawCardView.Enable();
      outlawView.EnableScrolling();
   }

   #endregion

   #region Outlaw Context Menu Pop-Up Event Listeners
   private void OnOutlawContextMenuOptionSelected(object source, Dictionary<string, object> data)
   {
      var popUpView = source as ToolboxPopUpView;
      // Other pop-ups raise the same option event, so only this scene's context menu id is
      // handled.
      if (popUpView != null && popUpView.Id == OUTLAW_CONTEXT_MENU_POP_UP_ID)
      {
         UserOutlaw userOutlaw = popUpView.CustomData as UserOutlaw;
         string optionId = data["optionId"] as string;
         switch (optionId)
         {
            case OUTLAW_OPTION_INFO:
               ShowInfo(userOutlaw);
               Enable();
               break;

            case OUTLAW_OPTION_FORGE:
               InitForgeMode(userOutlaw);
               break;

            case OUTLAW_OPTION_EVOLVE:
               App.Instance.TryLoadSceneRequestDispatch(Scene.EVOLUTION, 
                  new Dictionary<string, object>{{"userOutlaw", userOutlaw}});
               break;
            
            case OUTLAW_OPTION_SELL:
               ShowSellConfirmationPromptPopUp(userOutlaw);
               break;
         }

         // The reference is dropped after any option so the next tap opens a new menu instead of
         // closing one.
         toolboxPopUpView = null;
      }
   }

   private void InitForgeMode(UserOutlaw userOutlaw)
   {
      forgeUserOutlaw = userOutlaw;
      // Affordability is fixed here for the whole forge session; materials are then limited to
      // this count.
      numberOfAffordableOutlaws = GetMaxNumberOutlawsUserCanAfford();
      if (numberOfAffordableOutlaws == 0)
      {
         // The user cannot pay for even one material, so forge mode is cancelled and taps return
         // to normal mode.
         ShowWarningIfNotEnoughOil(); //If user can not make forge with minimum cost
         forgeUserOutlaw = null;
      }
      else
      {
         outlawView.ShowForgePanel();
         // The target card is disabled so it cannot be picked as its own material, and cards that
         // can never be materials are disabled too.
         outlawView.DisableOutlawCard(userOutlaw);
         outlawView.DisableUnavailableForgeOutlawCards();
         InitForgeOutlaw();

         SetBaseOutlawStats();
      }
   }

   private void InitForgeOutlaw()
   {
      SMOutlaw outlaw = forgeUserOutlaw.Outlaw;
      SMElement element = outlaw._element;
      
      outlawView.forgePanelView.AddOutlaw(
          outlaw._image.Id, 
          element._minicardBackgroundImage.Id,
          element._minicardForegroundImage.Id, 
          outlaw.portraitZoom, 
          outlaw.portraitReg, 
          user.IsUserOutlawSquad(forgeUserOutlaw), 
          user.IsUserOutlawSquadLeader(forgeUserOutlaw),
          forgeUserOutlaw);
   }

   /// <summary>
   /// Fills the forge panel with the target's current stats and zero gains before any material is
   /// chosen. The XP bar shows progress within the current level: with level XP 100, next-level XP
   /// 250 and 160 XP held, the fill is 60 / 150 = 0.4. At max level both XP counters are 0 and the
   /// bar is full.
   /// </summary>
   private void SetBaseOutlawStats()
   {
      SMOutlaw outlaw = forgeUserOutlaw.Outlaw;
      Outlaw currentOutlaw = new Outlaw(outlaw, forgeUserOutlaw.Level, forgeUserOutlaw.AbilityLevel);
      
      bool isMaxLevel = currentOutlaw.Level >= outlaw.levelCap;
      int xpToNext = isMaxLevel ? 0 : StaticModelUtils.GetRequiredXPForOutlawLevel(currentOutlaw.Level + 1, outlaw.maxXPTier) - forgeUserOutlaw.Xp;
      int xpToMax = isMaxLevel ? 0 : StaticModelUtils.GetRequiredXPForOutlawLevel(outlaw.levelCap, outlaw.maxXPTier) - forgeUserOutlaw.Xp;

      // The forge button starts disabled; TrySelectOutlawAsForgeMaterial updates its state as
      // materials are picked.
      outlawView.forgePanelView.DisableForgeButton();
      outlawView.forgePanelView.SetAttack(currentOutlaw.Attack, 0);
      outlawView.forgePanelView.SetDefence(currentOutlaw.Defense, 0);
      outlawView.forgePanelView.SetHP(currentOutlaw.HP, 0);
      outlawView.forgePanelView.SetRecovery(currentOutlaw.Recovery, 0);
      outlawView.forgePanelView.SetXPToNext(xpToNext);
      outlawView.forgePanelView.SetXPToMax(xpToMax);
      outlawView.forgePanelView.SetLevel(forgeUserOutlaw.Level, 0);
      outlawView.forgePanelView.SetOilCost(0);
      outlawView.forgePanelView.SetElement(outlaw._element);
      
      int outlawLevelXP = StaticModelUtils.GetRequiredXPForOutlawLevel(forgeUserOutlaw.Level, outlaw.maxXPTier);
      int nextLevelXP = StaticModelUtils.GetRequiredXPForOutlawLevel(forgeUserOutlaw.Level + 1, outlaw.maxXPTier);
      int outlawLevelXPDif = nextLevelXP - outlawLevelXP;
      float outlawLevelXPProgress = Mathf.Clamp01((float)(forgeUserOutlaw.Xp - outlawLevelXP) / outlawLevelXPDif);
      outlawView.forgePanelView.SetXPFill(0, isMaxLevel ? 1 : outlawLevelXPProgress, false);
      outlawView.forgePanelView.SetXPBarPreviewFill(isMaxLevel ? 1 : outlawLevelXPProgress);
   }

   /// <summary>
   /// Previews the forge result: it adds all material XP to the target's XP, converts that to a
   /// level, and shows each stat gain as modified minus current. It also stores the oil cost of the
   /// current group in lastOilCost.
   /// </summary>
   private void UpdateForgeStats()
   {
      SMOutlaw outlaw = forgeUserOutlaw.Outlaw;
      Outlaw currentOutlaw = new Outlaw(outlaw, forgeUserOutlaw.Level, forgeUserOutlaw.AbilityLevel);
      int xpToBeAdded = GetTotalXPToBeAdded();
      lastOilCost = GetOilCostForOutlawGroup(forgeMaterialOutlaws.Count);

      int outlawLevel = StaticModelUtils.GetOutlawLevelFromXP(forgeUserOutlaw.Xp + xpToBeAdded, outlaw.maxXPTier);
      Outlaw modifiedOutlaw = new Outlaw(outlaw, outlawLevel, forgeUserOutlaw.AbilityLevel);
      bool isMaxLevel = modifiedOutlaw.Level >= outlaw.levelCap;
      int levelUpCount = outlawLevel - forgeUserOutlaw.Level;
      
      // Caps the displayed level gain at the level cap: level 8 with cap 10 and a projected level
      // 12 gives 4 − 2 = 2.
      if (forgeUserOutlaw.Level + levelUpCount > outlaw.levelCap)
      {
          levelUpCount -= (forgeUserOutlaw.Level + levelUpCount) - outlaw.levelCap;
      }

      outlawView.forgePanelView.SetAttack(currentOutlaw.Attack, modifiedOutlaw.Attack - currentOutlaw.Attack);
      outlawView.forgePanelView.SetDefence(currentOutlaw.Defense, modifiedOutlaw.Defense - currentOutlaw.Defense);
      outlawView.forgePanelView.SetHP(currentOutlaw.HP, modifiedOutlaw.HP - currentOutlaw.HP);
      outlawView.forgePanelView.SetRecovery(currentOutlaw.Recovery, modifiedOutlaw.Recovery - currentOutlaw.Recovery);
      outlawView.forgePanelView.SetLevel(forgeUserOutlaw.Level, levelUpCount);
      outlawView.forgePanelView.SetOilCost(lastOilCost);
      
      int outlawLevelXP = StaticModelUtils.GetRequiredXPForOutlawLevel(modifiedOutlaw.Level, outlaw.maxXPTier);
      int nextLevelXP = StaticModelUtils.GetRequiredXPForOutlawLevel(modifiedOutlaw.Level + 1, outlaw.maxXPTier);
      int outlawLevelXPDif = nextLevelXP - outlawLevelXP;
      float outlawLevelXPProgress = Mathf.Clamp01((float)(forgeUserOutlaw.Xp + xpToBeAdded - outlawLevelXP) / outlawLevelXPDif);

      // A projected level-up or max level fills the preview bar completely; otherwise it shows
      // progress within the same level.
      if (modifiedOutlaw.Level > currentOutlaw.Level || isMaxLevel) //Indicate level up on experience bar
      {
         outlawView.forgePanelView.SetXPBarPreviewFill(1);
      }
      else //Show experience preview without level up by filling the experience bar
      {
         outlawView.forgePanelView.SetXPBarPreviewFill(outlawLevelXPProgress);
      }
   }

   private void ShowWarningIfNotEnoughOil()
   {
      // The missing amount is the cost of a single material minus the user's oil, matching the
      // check that made the affordable count 0.
      int missingOil = (GetOilCostForOutlawGroup(1) - user.Oil);
      ViewUtils.ShowPromptPopUp(false, LocalisationManager.Format("forge_screen_need_more_oil", missingOil), LocalisationManager.Get("ok"), true);
   }

   private void ShowWarningIfNotEnoughOilForMaterial()
   {
      // Prices the group one larger than the current selection, so the amount shown is what the
      // next pick would need.
      int missingOil = GetOilCostForOutlawGroup(forgeMaterialOutlaws.Count + 1) - user.Oil;
      ViewUtils.ShowPromptPopUp(false, LocalisationManager.Format("forge_screen_need_more_oil", missingOil), LocalisationManager.Get("ok"), true);
   }

   private void OnOutlawContextMenuCancel(object source, Dictionary<string, object> data)
   {
      var popUpView = source as ToolboxPopUpView;
      if (popUpView != null && popUpView.Id == OUTLAW_CONTEXT_MENU_POP_UP_ID)
      {
         // Cancelling the menu re-enables the screen and clears the reference so the next tap
         // opens a new menu.
         Enable();
         toolboxPopUpView = null;
      }
   }
   #endregion

   #region Prompt Pop-Up Event Listeners
   private void OnPromptPopUpAccept(object source, Dictionary<string, object> data)
   {
      var popUpView = source as PromptPopUpView;
      // Accept events from all prompt pop-ups arrive here; only the scene-disabled prompt and the
      // slot purchase prompt are acted on, by id.
      switch (popUpView.Id)
      {
         case "SceneDisabledPromptPopUp":
            Enable();
            break;
         
         case BUY_SLOT_CONFIRMATION_PROMPT_POP_UP_ID:
            BuySlot();
            break;
      }
   }
   #endregion

   #region Information
   private void ShowInfo(UserOutlaw userOutlaw)
   {         
       App.Instance.ShowOutlawInfoPanel(userOutlaw, false); 
   }

   private void ShowSellConfirmationPromptPopUp(UserOutlaw userOutlaw)
   {
      SMOutlaw outlaw = userOutlaw.Outlaw;
      // The offered oil is the outlaw's base oil value times its level.
      string message = LocalisationManager.Format("sell_outlaw_confirmation_prompt", LocalisationManager.Get(outlaw._nameKey.Id), (outlaw.oilValueBase * userOutlaw.Level));
      PromptPopUpView popUpView = ViewUtils.ShowPromptPopUp("SellOutlawConfirmationPromptPopUp", true, message, LocalisationManager.Get("yes"), LocalisationManager.Get("no"), false);
      popUpView.CustomData = userOutlaw;
      // The three handlers below each detach all three, so whichever fires first leaves no handler
      // on this pop-up.
      popUpView.OnAccept += OnSellConfirmationPromptPopUpAccept;
      popUpView.OnCancel += OnSellConfirmationPromptPopUpCancel;
      popUpView.OnClose += OnSellConfirmationPromptPopUpClose;
   }

   private void OnSellConfirmationPromptPopUpAccept(PromptPopUpView source)
   {
      source.OnAccept -= OnSellConfirmationPromptPopUpAccept;
      source.OnCancel -= OnSellConfirmationPromptPopUpCancel;
      source.OnClose -= OnSellConfirmationPromptPopUpClose;
      SellOutlaw(source.CustomData as UserOutlaw);
   }

   private void OnSellConfirmationPromptPopUpCancel(PromptPopUpView source)
   {
      source.OnAccept -= OnSellConfirmationPromptPopUpAccept;
      source.OnCancel -= OnSellConfirmationPromptPopUpCancel;
      source.OnClose -= OnSellConfirmationPromptPopUpClose;
      // Declining or closing the prompt re-enables the screen without selling.
      Enable();
      UpdateUI();
   }

   private void OnSellConfirmationPromptPopUpClose(PromptPopUpView source)
   {
      source.OnAccept -= OnSellConfirmationPromptPopUpAccept;
      source.OnCancel -= OnSellConfirmationPromptPopUpCancel;
      source.OnClose -= OnSellConfirmationPromptPopUpClose;
      Enable();
      UpdateUI();
   }

   #endregion
   #region Sell

   private void SellOutlaw(UserOutlaw userOutlaw)
   {
      // Stored because the sell callback receives only the response and must still know which card
      // to remove.
      tempUserOutlaw = userOutlaw;

      ServiceManager.CallManagementOutlawSellService(OnCallManagementOutlawSellServiceResponse, userOutlaw.Id);
   }

   private void OnCallManagementOutlawSellServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
   {
      Dictionary<string, object> data = responseData as Dictionary<string, object>;
      // A null response does nothing here; failures are handled in OnServiceError, which
      // re-enables the screen.
      if (data != null)
      {
         User user = AppModel.Instance._User;
         // The server's user data replaces the local model, so oil and the outlaw list reflect the
         // sale before the user bar refresh.
         user.Parse(data["user"] as Dictionary<string, object>);
         UserBarView.Instance.Refresh();

         outlawView.RemoveOutlawCardViewWithId(tempUserOutlaw.Id);
         // Removing the sold card frees a slot, so a matching empty slot card is added.
         UpdateEmptySlots();
         Enable();
         UpdateUI();
         AudioManager.Instance.PlayEffect("sfx_outlaw_sold", false);
      AnalyticManager.LogEvent("MANAGEMENT", "SELL_OUTLAW", tempUserOutlaw.Outlaw.Id);
      }
   }
   #endregion
   #region Buy Slot

   private void BuySlot()
   {
      // The screen stays disabled until the slot response or a slot service error re-enables it.
      Disable();
      ServiceManager.CallManagementSlotBuyService(OnCallManagementSlotBuyServiceResponse);
   }

   private void OnCallManagementSlotBuyServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
   {
      Dictionary<string, object> data = responseData as Dictionary<string, object>;
      if (data != null)
      {
         int oilCost = Convert.ToInt32(data["oilCost"]);
         int cobaltCost = Convert.ToInt32(data["cobaltCost"]);

         User user = AppModel.Instance._User;
         // The user model is adjusted locally from the returned costs and one extra slot instead
         // of being parsed from the server.
         user.ConsumeOil(oilCost);
         user.ConsumeCobalt(cobaltCost);
         user.IncrementSlots();
         UserBarView.Instance.Refresh();

         UpdateEmptySlots();
         Enable();
         UpdateUI();
         AnalyticManager.LogEvent("MANAGEMENT", "BUY_SLOT");
      }
   }

   private void UpdateEmptySlots()
   {
      // Adds only the empty cards not yet shown: 20 slots, 17 outlaws and 2 empty cards shown give
      // 1 new card. The max with 0 keeps the count from going negative.
      int availableEmptySlots = Mathf.Max(user.Slots - user.Outlaws.Count - currentEmptySlots, 0);
      for(int i = 0; i < availableEmptySlots; i++)
      {
         outlawView.AddEmptyOutlawCardView();
      }

      currentEmptySlots += availableEmptySlots;
   }
   #endregion

   #region UI
   void UpdateUI()
   {
      outlawView.UpdateUI();
   }
   #endregion

   #region Common
   void Disable()
   {
      UserBarView.Instance.Disable();
      outlawView.Disable();
      // The forge button is switched with the rest of the screen, so Enable also re-enables it
      // even when no forge is in progress.
      outlawView.forgePanelView.DisableForgeButton();
   }

   void Enable()
   {
      UserBarView.Instance.Enable();
      outlawView.Enable();
      outlawView.forgePanelView.EnableForgeButton();
   }

   private void UnregisterDLSAliases()
   {
      DLSManager.Unregister("OutlawSceneRoot:Disable");
      DLSManager.Unregister("OutlawSceneRoot:Enable");
   }
   #endregion

   #region Service Error Handler
   private void OnServiceError(object source, Dictionary<string, object> data)
   {
      // Assumes the error payload always carries a ServiceError under "error".
      ServiceError serviceError = data["error"] as ServiceError;

      switch(serviceError.ServiceName)
      {
         // Only sell, slot and forge failures are handled; they show a generic error and re-enable
         // the screen so it is not left locked after Disable.
         case "management/outlaw/sell":
         case "management/slot/buy":
            ViewUtils.ShowErrorPopUp(String.Empty, LocalisationManager.Get("non_fatal_error"));
            Enable();
            UpdateUI();
            break;
         case "forge/outlaw/build":
            // A failed build detaches the animation callback that Forge attached, so a later
            // animation cannot finish a forge that never happened.
            outlawView.forgePanelView.OnLevelUpAnimationComplete -= OnLevelUpAnimationComplete;
            ViewUtils.ShowErrorPopUp(String.Empty, LocalisationManager.Get("non_fatal_error"));
            Enable();
            break;
      }
   }
   #endregion


   #region Forge

   private void Forge()
   {
      // Input stays disabled from here until OnLevelUpAnimationComplete or a forge service error.
      Disable();

      // Attached before the request so the panel's level-up animation can end forge mode once it
      // finishes.
      outlawView.forgePanelView.OnLevelUpAnimationComplete += OnLevelUpAnimationComplete;

      //Lets prepare materials array for service
      List<string> outlawIds = new List<string>();
      foreach (UserOutlaw userOutlaw in forgeMaterialOutlaws)
      {
         outlawIds.Add(userOutlaw.Id);
      }
      // Sends the target id, an empty list and the ids of the selected materials.
      ServiceManager.CallForgeOutlawBuildService(OnCallForgeOutlawBuildServiceResponse, forgeUserOutlaw.Id, new List<string>(), outlawIds);
   }

   private void OnLevelUpAnimationComplete()
   {
      // Detaches itself so it runs once per forge, then clears the selection, restores the cards,
      // hides the panel and re-enables input.
      outlawView.forgePanelView.OnLevelUpAnimationComplete -= OnLevelUpAnimationComplete;
      forgeMaterialOutlaws.Clear();
      outlawView.EnableAllOutlawCards();
      outlawView.HideForgePanel();
      Enable();
      EventManager.DispatchEvent(this, "ForgeEvent.OUTLAW_BUILT", null);
   }

   /// <summary>
   /// Sums the per-material XP (xPWorthBase times level, rounded per outlaw); an empty selection
   /// gives 0.
   /// </summary>
   int GetTotalXPToBeAdded()
   {
      int xp = 0;
      
      
       foreach (UserOutlaw userOutlaw in forgeMaterialOutlaws)
       {
           xp += Mathf.RoundToInt((float)(userOutlaw.Outlaw.xPWorthBase * userOutlaw.Level));
       }
      
      return xp;
   }

   private void OnCallForgeOutlawBuildServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
   {
      Dictionary<string, object> data = responseData as Dictionary<string, object>;
      if (data != null)
      {
          EventManager.DispatchEvent(this, "ForgeEvent.BUILD_STARTED", null);

         // The old level is read before Parse replaces the user data, so the gain can be measured
         // afterwards.
         int prevLevel = forgeUserOutlaw.Level;

         User user = AppModel.Instance._User;
         user.Parse(data["user"] as Dictionary<string, object>);
         UserBarView.Instance.Refresh();

          // The target is looked up again by id in the parsed outlaw list, so the panel and later
          // steps use the updated entry.
          forgeUserOutlaw = user.Outlaws[forgeUserOutlaw.Id];
          outlawView.forgePanelView.SetCustomData(forgeUserOutlaw);
          int newLevel = forgeUserOutlaw.Level;
         // A level gain below zero is treated as zero.
         int levelUpCount = Mathf.Max(newLevel - prevLevel, 0);

         foreach (UserOutlaw userOutlaw in user.Outlaws.Values)
         {
            if(userOutlaw.Id != forgeUserOutlaw.Id)
            {
               // Every other card gets its entry from the parsed data, so cards do not keep the
               // pre-forge objects.
               outlawView.GetOutlawCardView(userOutlaw).SetCustomData(userOutlaw);
            }
         }

          bool max = forgeUserOutlaw.Level >= forgeUserOutlaw.Outlaw.levelCap;
          if (max) {
              // Reaching the level cap through a forge completes the platform achievement.
              PlatformSocialManager.CompleteAchievement("LevelUpOutlawToMaxLevel");
          }
          
          AnalyticManager.LogEvent("MANAGEMENT", "BUILD_OUTLAW", forgeUserOutlaw.Outlaw.Id, (long)lastOilCost);
         
         // The visual finish runs as a coroutine started through CoroutineManager so the effects
         // can play before the cards change.
         CoroutineManager.Instance.StartCoroutine(CompleteForge(levelUpCount));
      }
   }

   IEnumerator CompleteForge(int levelUpCount)
   {
      AudioManager.Instance.PlayEffect("sfx_forge", false);

      foreach (UserOutlaw userOutlaw in forgeMaterialOutlaws)
      {
          outlawView.ShowForgeEffect(userOutlaw);
      }
      // Material cards stay visible for four seconds so their forge effects can play before
      // removal.
      yield return new WaitForSeconds(4); //Let animations run

      int levelXP = StaticModelUtils.GetRequiredXPForOutlawLevel(forgeUserOutlaw.Level, forgeUserOutlaw.Outlaw.maxXPTier);
      int nextLevelXP = StaticModelUtils.GetRequiredXPForOutlawLevel(forgeUserOutlaw.Level + 1, forgeUserOutlaw.Outlaw.maxXPTier);
      int levelXPDif = nextLevelXP - levelXP;
      // Progress within the new level, clamped to 0–1 the same way as in SetBaseOutlawStats.
      float levelXPProgress = Mathf.Clamp((float)(forgeUserOutlaw.Xp - levelXP) / levelXPDif, 0, 1);

      bool isMaxLevel = forgeUserOutlaw.Level >= forgeUserOutlaw.Outlaw.levelCap;
      // The panel receives the level gain and final fill; its level-up animation later raises
      // OnLevelUpAnimationComplete.
      outlawView.forgePanelView.SetXPFill(levelUpCount, isMaxLevel ? 1 : levelXPProgress, true);

      foreach (UserOutlaw userOutlaw in forgeMaterialOutlaws)
      {
         // Materials are still listed here because forgeMaterialOutlaws is cleared only when the
         // level-up animation completes.
         outlawView.RemoveOutlawCardView(userOutlaw);
      }

      outlawView.UpdateOutlaw(forgeUserOutlaw);
   }
   #endregion

   #region Device Events
   private void OnDeviceBackButtonClick(object source, Dictionary<string, object> data)
   {
      // The device back button always leaves the scene, even in forge mode, unlike the on-screen
      // back button.
      Disable();
      EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST", null);
   }
   #endregion

   #region UI Event Handlers
   public void OnBackButtonClick()
   {
      // In forge mode the on-screen back button only hides the forge panel; otherwise it disables
      // the screen and requests leaving the scene.
      if (forgeUserOutlaw != null)
      {
         outlawView.HideForgePanel();
      }
      
      else
      {
         Disable();
         EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST", null);
      }
   }
   public void OnBuySlotButtonClick()
   {
      SMOutlawSlot nextOutlawSlot = StaticModelUtils.GetNextOutlawSlot();
      string confirmButtonText = LocalisationManager.Get("yes");
      string message = string.Empty;

      int cost = nextOutlawSlot.cost;
      // Paid slots show the price on the confirm button and in the message for Oil or Cobalt.
      // Another currency keeps "yes" and an empty message, and a free slot shows a generic
      // confirmation.
      if (cost > 0)
      {
         if (nextOutlawSlot.currency == "Oil")
         {
            confirmButtonText = LocalisationManager.Format("oil_amount", cost);
            message = LocalisationManager.Format("outlaw_slot_purchase_oil_prompt", cost);
         }
         else if (nextOutlawSlot.currency == "Cobalt")
         {
            confirmButtonText = LocalisationManager.Format("cobalt_amount", cost);
            message = LocalisationManager.Format("outlaw_slot_purchase_cobalt_prompt", cost);
         }
      }
      else
      {
         message = LocalisationManager.Get("confirmation_prompt");
      }

     // Accepting this prompt reaches OnPromptPopUpAccept by its id, which calls BuySlot.
     ViewUtils.ShowPromptPopUp(BUY_SLOT_CONFIRMATION_PROMPT_POP_UP_ID, true, message, confirmButtonText, LocalisationManager.Get("no"), true);
   }

   public void OnSortingPressed()
   {
      ViewUtils.ShowOutlawSortingPopup();
   }

   public void OnForgeButtonClick()
   {
      // Forge sends whatever materials are selected; the button state set during selection
      // controls when this can be pressed.
      Forge();
   }

   #endregion
}
