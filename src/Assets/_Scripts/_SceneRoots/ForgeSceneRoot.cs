/*
 * Runs the forge screen, where the user spends other outlaws and oil to add XP to one built outlaw
 * taken from AppModel.SceneData. Start calls Init, which draws the built outlaw, builds the card
 * grid, works out how many outlaws the user's oil can pay for, and subscribes to view events. Taps
 * on cards add entries to or remove them from spentUserOutlaws, and each change reruns UpdateUI to
 * recompute the cost, the XP gain and the card states. Forge sends the selected ids to the build
 * service; its response reparses the user, removes the spent cards and starts CompleteForge, which
 * waits, clears the selection and animates the XP bar. Input comes back on the XP fill animation
 * event or on a build service error, and OnDestroy removes the listeners and DLS actions that Init
 * added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ForgeSceneRoot : MonoBehaviour
{
    /// <summary>
    /// Upper bound on how many outlaws can be spent in one forge, and the largest group size
    /// GetMaxNumberOutlawsUserCanAfford tries.
    /// </summary>
    private const int MAX_SPENT_OUTLAW_COUNT = 5;

    public ForgeView forgeView;

    private User user;

    /// <summary>
    /// The outlaw receiving XP; after each forge response it is replaced by the instance from the
    /// reparsed user, so level and XP reads see the new values.
    /// </summary>
    private UserOutlaw builtUserOutlaw;
    /// <summary>
    /// Selected outlaws in tap order; a position in this list is both the slot passed to the view
    /// and, plus one, the number UpdateOutlawIndexes prints on the card.
    /// </summary>
    private List<UserOutlaw> spentUserOutlaws = new List<UserOutlaw>();
    /// <summary>
    /// Snapshot of the user's outlaws taken once in Init and sorted by level;
    /// GetAvailableOutlawsToSpend counts from it.
    /// </summary>
    private List<UserOutlaw> userOutlawList;

    /// <summary>
    /// Cap on how many outlaws can be selected, recomputed from the user's oil by
    /// CheckForEnoughOil; it holds the maximum until Init computes it.
    /// </summary>
    private int numberOfAffordableOutlaws = MAX_SPENT_OUTLAW_COUNT;

    /// <summary>
    /// Cost of the current selection, set by UpdateUI and reported with the analytics event after a
    /// successful forge.
    /// </summary>
    private int lastOilCost;

    //---------------------------------------
    // INITIALIZE
    //---------------------------------------
    private void Start ()
    {
        Init();
    }

    /**
     * Initialization.
     */ 
    private void Init ()
    {
        // Must run first: it sets user and builtUserOutlaw, which UpdateBuiltOutlaw, InitOutlaws
        // and the oil checks all read.
        InitBuiltOutlaw();
        UpdateBuiltOutlaw(0, animate: false);

        RegisterDLSAliases();

        // Must be filled before InitOutlaws, which sorts it and creates a card for each entry.
        userOutlawList = AppModel.Instance._User.Outlaws.Values.ToList();

        InitOutlaws();

        // Runs after InitOutlaws because UpdateUI looks up a card view for every outlaw except the
        // built one, and before the warning, which reads the count this sets.
        CheckForEnoughOil();
        ShowWarningIfNotEnoughOil();

        // The warning is checked again after every level-up animation, so a user whose oil ran out
        // during a forge is told.
        forgeView.OnLevelUpAnimationComplete += ShowWarningIfNotEnoughOil;

        UserBarView.Instance.Refresh();

        EventManager.DispatchEvent(this, "AppEvent.FORGE_SCENE_READY", null);
        AnalyticManager.LogScene(Scene.FORGE);

        // listen
        EventManager.AddListener("AppViewEvent.OUTLAW_CARD_HOLD", OnOutlawCardHold);
        EventManager.AddListener("AppViewEvent.OUTLAW_CARD_TAP", OnOutlawCardTap);
        EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
        EventManager.AddListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
        EventManager.AddListener("ForgeViewEvent.XP_FILL_ANIMATION_COMPLETE", OnXpFillAnimationComplete);
        
        ViewUtils.HideLoadingPanel();
    }

    private void CheckForEnoughOil()
    {
        // UpdateUI follows so card states and the selection cap match the new count.
        numberOfAffordableOutlaws = GetMaxNumberOutlawsUserCanAfford();
        UpdateUI();
    }

    private void ShowWarningIfNotEnoughOil()
    {
        if (numberOfAffordableOutlaws == 0)
        {
            // The shortfall shown is the price of one outlaw minus current oil: at level 3 and 100
            // oil per spent outlaw one costs 300, so a user with 120 oil is asked for 180 more.
            int oneOutlawCost = GetOilCostForOutlawGroup(1);

            ViewUtils.ShowPromptPopUp(false,
                                      LocalisationManager.Format("forge_screen_need_more_oil", oneOutlawCost - user.Oil),
                                      LocalisationManager.Get("ok"),
                                      true);
        }
    }

    private void InitBuiltOutlaw()
    {
        user = AppModel.Instance._User;

        // SceneData must hold a UserOutlaw; with anything else the as cast gives null and the next
        // line cannot read Outlaw.
        builtUserOutlaw = AppModel.Instance.SceneData as UserOutlaw;
        SMOutlaw outlaw = builtUserOutlaw.Outlaw;
        SMElement element = outlaw._element;
        forgeView.builtOutlawCardView.Init(outlaw._image.Id,
                                           element._minicardBackgroundImage.Id,
                                           element._minicardForegroundImage.Id,
                                           outlaw.portraitZoom,
                                           outlaw.portraitReg);

        // Squad membership only adds the in-use icon, flagged for the leader.
        if (user.IsUserOutlawSquad(builtUserOutlaw))
        {
            forgeView.builtOutlawCardView.ShowInUseIcon((user.IsUserOutlawSquadLeader(builtUserOutlaw)));
        }

        // The UserOutlaw travels as the card's custom data, which the hold and tap handlers read
        // back.
        forgeView.builtOutlawCardView.SetCustomData(builtUserOutlaw);
    }

    /// <summary>
    /// Recomputes the stat and XP texts; levelUpCount and animate are passed to SetXPFill so the
    /// view can animate the bar through gained levels.
    /// </summary>
    private void UpdateBuiltOutlaw(int levelUpCount = 0, bool animate = false)
    {
        SMOutlaw smOutlaw = builtUserOutlaw.Outlaw;
        Outlaw outlaw = new Outlaw(smOutlaw, builtUserOutlaw.Level, builtUserOutlaw.AbilityLevel);

        // When animating, the level text is left for the view to update.
        if (animate == false)
        {
            forgeView.builtOutlawCardView.SetTextLevel(builtUserOutlaw.Level);
        }

        string maxLevelString = LocalisationManager.Get("max_skill_value_label");
        // At or above the cap both remaining-XP values are 0, shown as the max label, and the bar
        // is drawn full.
        bool isMaxLevel = outlaw.Level >= smOutlaw.levelCap;

        // Remaining XP is the total needed for the target level minus current XP: if level 6 needs
        // 1,000 and Xp is 850, 150 is shown.
        int toNextValue = isMaxLevel ? 0 : StaticModelUtils.GetRequiredXPForOutlawLevel(outlaw.Level + 1, smOutlaw.maxXPTier) - builtUserOutlaw.Xp;
        int toMaxValue = isMaxLevel ? 0 : StaticModelUtils.GetRequiredXPForOutlawLevel(smOutlaw.levelCap, smOutlaw.maxXPTier) - builtUserOutlaw.Xp;

        string toNextString = isMaxLevel ? maxLevelString : toNextValue.ToString ("n0");
        string toMaxString = isMaxLevel ? maxLevelString : toMaxValue.ToString("n0");

        string textXPToNextLabel = LocalisationManager.Get("xp_to_next_label");
        string textXPToMaxLabel = LocalisationManager.Get("xp_to_max_label");
        string skillLevelLabel = LocalisationManager.Get("skill_level_label");
        string maxLevelLabel = LocalisationManager.Get("max_level_label");

        // The Outlaw built from the current level and ability level supplies the four stats, one
        // per line.
        forgeView.SetTextData0(string.Format("{0}\n{1}\n{2}\n{3}",
                                             outlaw.Attack,
                                             outlaw.Defense,
                                             outlaw.HP,
                                             outlaw.Recovery));

        forgeView.SetXPToNext    (textXPToNextLabel, toNextString);
        forgeView.SetXPToMax     (textXPToMaxLabel,  toMaxString);
        forgeView.SetMaxLevel    (maxLevelLabel,     smOutlaw.levelCap);
        forgeView.SetSkillLevel  (skillLevelLabel,   builtUserOutlaw.AbilityLevel);

        int requiredXpForCurrentLevel = StaticModelUtils.GetRequiredXPForOutlawLevel(builtUserOutlaw.Level, smOutlaw.maxXPTier);
        int requiredXPForNextLevel = StaticModelUtils.GetRequiredXPForOutlawLevel(builtUserOutlaw.Level + 1, smOutlaw.maxXPTier);
        int deltaXpForNextLevel = requiredXPForNextLevel - requiredXpForCurrentLevel;

        // Fraction of the way through the current level: if the current level needs 1000, the next
        // 1500, and Xp is 1200, the fill is 200 / 500 = 0.4; the clamp keeps it within 0 to 1.
        float progressionToNextLevel = Mathf.Clamp((builtUserOutlaw.Xp - requiredXpForCurrentLevel) / (float)deltaXpForNextLevel, 0, 1);

        forgeView.SetXPFill(levelUpCount, isMaxLevel ? 1f : progressionToNextLevel, animate);

        if (isMaxLevel)
        {
            // Runs whenever a maxed outlaw is shown, including on opening the screen.
            PlatformSocialManager.CompleteAchievement("LevelUpOutlawToMaxLevel");
        }
    }

    /// <summary>
    /// Exposes these actions to DLSManager under string names so it can drive the screen by name;
    /// the same names are removed in UnregisterDLSAliases.
    /// </summary>
    private void RegisterDLSAliases ()
    {
        DLSManager.RegisterAction("ForgeSceneRoot:Disable",                          Disable);
        DLSManager.RegisterAction("ForgeSceneRoot:Enable",                           Enable);
        DLSManager.RegisterAction("ForgeSceneRoot:UpdateForgeButtonUI",              UpdateForgeButtonUI);
        DLSManager.RegisterAction("ForgeView:ShowPointerOnTopFreeOutlawCard",        forgeView.ShowPointerOnTopFreeOutlawCard);
        DLSManager.RegisterAction("ForgeView:EnableSwitchPanelButton",               forgeView.EnableSwitchPanelButton);
        DLSManager.RegisterAction("ForgeView:DisableSwitchPanelButton",              forgeView.DisableSwitchPanelButton);
    }

    //---------------------------------------
    // INSTANTIATION
    //---------------------------------------
    private void InitOutlaws ()
    {
        // Highest level first; the subtraction comparer puts uo2 before uo1 when uo2 has the
        // higher level.
        userOutlawList.Sort((UserOutlaw uo1, UserOutlaw uo2) => { return uo2.Level - uo1.Level; });

        foreach (UserOutlaw userOutlaw in userOutlawList)
        {
            // The built outlaw gets no grid card; squad members get one with the in-use flag.
            if (userOutlaw.Id != builtUserOutlaw.Id)
            {
                forgeView.AddOutlawCardView(userOutlaw, (user.IsUserOutlawSquad(userOutlaw)));
            }
        }
    }

    //---------------------------------------
    // FORGE
    //---------------------------------------
    private int GetAvailableOutlawsToSpend()
    {
        // Counts outlaws that can be selected at all, not built and not in the squad;
        // UpdateForgeButtonUI uses it to decide whether the selection is full.
        int availableOutlawCount = 0;

        foreach (UserOutlaw userOutlaw in userOutlawList)
        {
            if (userOutlaw.Id != builtUserOutlaw.Id && !user.IsUserOutlawSquad(userOutlaw))
            {
                availableOutlawCount++;
            }
        }

        return availableOutlawCount;
    }

    private void Forge()
    {
        // disable UI
        Disable();

        // collect the ids
        List<string> spentOutlawIds = new List<string>();

        foreach (UserOutlaw userOutlaw in spentUserOutlaws)
        {
            spentOutlawIds.Add(userOutlaw.Id);
        }

        // service call
        ServiceManager.CallForgeOutlawBuildService(OnCallForgeOutlawBuildServiceResponse,
                                                   builtUserOutlaw.Id,
                                                   new List<string>(),
                                                   spentOutlawIds);
    }
    
    //---------------------------------------
    // CALLBACKS
    //---------------------------------------
    private void OnCallForgeOutlawBuildServiceResponse (IServiceRequest serviceRequest,
                                                        IServiceResponse response,
                                                        object responseData,
                                                        object customData)
    {
        Dictionary<string, object> data = responseData as Dictionary<string, object>;

        // Only a dictionary response is handled; anything else changes nothing.
        if (data != null)
        {
            EventManager.DispatchEvent(this, "ForgeEvent.BUILD_STARTED", null);

            // Captured before Parse so the levels gained can be computed afterwards.
            int oldLevel = builtUserOutlaw.Level;

            User user = AppModel.Instance._User;
            // Parse updates the shared user model, so user.Outlaws and Oil below reflect the
            // server's result.
            user.Parse(data["user"] as Dictionary<string, object>);

            UserBarView.Instance.Refresh();

            foreach (UserOutlaw userOutlaw in spentUserOutlaws)
            {
                forgeView.RemoveOutlawCardView(userOutlaw.Id);
            }

            // Reread from the reparsed dictionary so later level and XP reads use the server's
            // values.
            builtUserOutlaw = user.Outlaws[builtUserOutlaw.Id];
            forgeView.builtOutlawCardView.SetCustomData(builtUserOutlaw);

            int newLevel = builtUserOutlaw.Level;
            // Max with 0 keeps the count passed to the view from going negative.
            int levelUpCount = Mathf.Max((newLevel - oldLevel), 0);

            foreach (UserOutlaw userOutlaw in user.Outlaws.Values)
            {
                if (userOutlaw.Id != builtUserOutlaw.Id)
                {
                    // Each remaining card gets the reparsed object, so later taps and holds read
                    // current data.
                    forgeView.GetOutlawCardView(userOutlaw.Id).SetCustomData(userOutlaw);
                }
            }

            // analytics
            AnalyticManager.LogEvent("MANAGEMENT", "BUILD_OUTLAW", builtUserOutlaw.Outlaw.Id, lastOilCost);

            // Started on CoroutineManager rather than on this component.
            CoroutineManager.Instance.StartCoroutine(CompleteForge(levelUpCount));
        }
    }

    private void UpdateOutlawIndexes()
    {
        foreach (UserOutlaw userOutlaw in user.Outlaws.Values)
        {
            if (userOutlaw.Id != builtUserOutlaw.Id)
            {
                // -1 means not selected and gives an empty label; otherwise the card shows its
                // 1-based order, so the first pick shows 1.
                int index = spentUserOutlaws.IndexOf(userOutlaw);
                OutlawCardView outlawCardView = forgeView.GetOutlawCardView(userOutlaw.Id);

                // Cards of outlaws just spent have been removed, so a lookup can come back null.
                if (outlawCardView != null)
                {
                    outlawCardView.SetTextExtra1((index == -1) ? string.Empty : (index + 1).ToString());
                }
            }
        }
    }

    //---------------------------------------
    // COMPLETE FORGE
    //---------------------------------------
    private IEnumerator CompleteForge(int levelUpCount)
    {
        AudioManager.Instance.PlayEffect("sfx_forge", false);

        // show forge animation
        forgeView.ShowForgeEffect();

        // Fixed four-second wait for the forge effect before the UI is reset.
        yield return new WaitForSeconds(4);
        
        // clean up UI
        Clear();

        // show a fresh outlaw
        UpdateBuiltOutlaw(levelUpCount, animate: true);

        // Affordability is recomputed because both oil and the built outlaw's level changed, and
        // the per-outlaw cost scales with level; its UpdateUI call also resets the panel for the
        // now empty selection.
        CheckForEnoughOil();

        EventManager.DispatchEvent(this, "ForgeEvent.OUTLAW_BUILT", null);
    }

    /// <summary>
    /// Does not refresh totals or card states itself; OnClearButtonClick and CheckForEnoughOil
    /// follow it with UpdateUI.
    /// </summary>
    private void Clear()
    {
        spentUserOutlaws.Clear();

        forgeView.Clear();

        // update indexes
        UpdateOutlawIndexes();
    }

    /// <summary>
    /// Cost is level times per-outlaw oil times count, reduced by the discount for each outlaw
    /// after the first and rounded up: level 4, 50 oil, a discount of 0.05 and 3 outlaws give 600 ×
    /// 0.9 = 540.
    /// </summary>
    private int GetOilCostForOutlawGroup(int numberOfOutlaws)
    {
        int oilCostPerSpentOutlaw = Convert.ToInt32(AppModel.Instance.GetConfigObject("oilCostPerSpentOutlaw"));
        int oilCost = builtUserOutlaw.Level * oilCostPerSpentOutlaw * numberOfOutlaws;

        return Mathf.CeilToInt(oilCost * (1f - (Convert.ToSingle(AppModel.Instance.GetConfigObject("multipleBuildOutlawOilDiscount")) * (numberOfOutlaws - 1))));
    }

    /// <summary>
    /// Tries group sizes from 1 upward and stops at the first the user cannot pay, so it returns 0
    /// when even one outlaw is too expensive.
    /// </summary>
    private int GetMaxNumberOutlawsUserCanAfford()
    {
        User user = AppModel.Instance._User;
        int userOil = user.Oil;

        int maxNumberOutlawsUserCanAfford = 0;

        for (int i = 1; i <= MAX_SPENT_OUTLAW_COUNT; i++)
        {
            int cost = GetOilCostForOutlawGroup(i);

            // track the group
            if (cost <= userOil)
            {
                maxNumberOutlawsUserCanAfford = i;
            }
            else
            {
                break;
            }
        }

        return maxNumberOutlawsUserCanAfford;
    }
    
    //---------------------------------------
    // UI
    //---------------------------------------
    private void UpdateUI()
    {
        // With a selection the totals and card states are recomputed; with none, texts, buttons
        // and panel are reset.
        if (spentUserOutlaws.Count > 0)
        {
            // xp increment
            int xpIncrement = 0;

            foreach (UserOutlaw userOutlaw in spentUserOutlaws)
            {
                // Each spent outlaw is worth its base XP times its level, rounded to the nearest
                // integer.
                int xpWorth = Mathf.RoundToInt(userOutlaw.Outlaw.xPWorthBase * userOutlaw.Level);

                xpIncrement += xpWorth;
            }

            // spent outlaws
            lastOilCost = GetOilCostForOutlawGroup(spentUserOutlaws.Count);
            forgeView.SetTextOilCost(lastOilCost.ToString());

            forgeView.SetTextXPIncrement(string.Format("XP: +{0}", xpIncrement));
            forgeView.EnableClearButton();

            // disable certain outlaw cards
            List<UserOutlaw> userOutlaws = user.Outlaws.Values.ToList();

            foreach (UserOutlaw userOutlaw in userOutlaws)
            {
                if (!spentUserOutlaws.Contains(userOutlaw) &&
                    userOutlaw.Id != builtUserOutlaw.Id)
                {
                    // Once the selection reaches the affordable count every unselected card is
                    // disabled so nothing more can be added; squad members stay disabled
                    // throughout.
                    if (spentUserOutlaws.Count == numberOfAffordableOutlaws ||
                        user.IsUserOutlawSquad(userOutlaw))
                    {
                        forgeView.GetOutlawCardView(userOutlaw.Id).ShowDisabled();
                    }
                    else
                    {
                        forgeView.GetOutlawCardView(userOutlaw.Id).ShowEnabled();
                    }
                }
            }

            // check button's state
            UpdateForgeButtonUI();
        }
        else
        {
            forgeView.SetTextOilCost("0");
            forgeView.SetTextXPIncrement("XP: +0");

            forgeView.DisableClearButton();

            forgeView.DisableSwitchPanelButton();

            // disable forge button
            forgeView.DisableForgeButton();

            // collapse panel
            forgeView.CollapsePanel();

            // enable free cards when oil allows, disable them otherwise
            List<UserOutlaw> userOutlaws = user.Outlaws.Values.ToList();

            foreach (UserOutlaw userOutlaw in userOutlaws)
            {
                // Squad members are skipped here, so this branch leaves their card state as it
                // was.
                if (!spentUserOutlaws.Contains(userOutlaw) &&
                    userOutlaw.Id != builtUserOutlaw.Id &&
                    !user.IsUserOutlawSquad(userOutlaw))
                {
                    if (numberOfAffordableOutlaws == 0)
                    {
                        forgeView.GetOutlawCardView(userOutlaw.Id).ShowDisabled();
                    }
                    else
                    {
                        forgeView.GetOutlawCardView(userOutlaw.Id).ShowEnabled();
                    }
                }
            }

            forgeView.DeGlowSwitchPanelButton();
        }
    }

    private void UpdateForgeButtonUI()
    {
        // switch panel button
        if (user.Oil >= forgeView.GetOilCost() && builtUserOutlaw.Level < builtUserOutlaw.Outlaw.levelCap)
        {
            forgeView.EnableSwitchPanelButton();
            forgeView.EnableForgeButton();
        }
        else
        {
            forgeView.DisableSwitchPanelButton();
            forgeView.DisableForgeButton();
        }

        // The button glows only when it is usable and the selection is full, either by the oil cap
        // or by running out of outlaws to spend.
        if (forgeView.switchPanelButton.interactable == true)
        {
            if (spentUserOutlaws.Count == numberOfAffordableOutlaws ||
                spentUserOutlaws.Count == GetAvailableOutlawsToSpend())
            {
                forgeView.GlowSwitchPanelButton();
            }
            else
            {
                forgeView.DeGlowSwitchPanelButton();
            }
        }
        else
        {
            forgeView.DeGlowSwitchPanelButton();
        }
    }
    
    private void Disable()
    {
        UserBarView.Instance.Disable();
        forgeView.Disable();
    }

    /// <summary>
    /// Ends with UpdateUI so the blanket enable of outlaw cards is narrowed back to what the
    /// selection and oil allow.
    /// </summary>
    private void Enable()
    {
        UserBarView.Instance.Enable();

        forgeView.EnableBackButton();
        forgeView.EnableOutlawCardViews();

        forgeView.Enable();

        // update UI
        UpdateUI();
    }

    private void UnregisterDLSAliases ()
    {
        DLSManager.Unregister("ForgeSceneRoot:Disable");
        DLSManager.Unregister("ForgeSceneRoot:Enable");
        DLSManager.Unregister("ForgeSceneRoot:UpdateForgeButtonUI");
        DLSManager.Unregister("ForgeView:ShowPointerOnTopFreeOutlawCard");
        DLSManager.Unregister("ForgeView:EnableSwitchPanelButton");
        DLSManager.Unregister("ForgeView:DisableSwitchPanelButton");
    }

    private void OnDestroy ()
    {
        UnregisterDLSAliases();

        EventManager.RemoveListener("AppViewEvent.OUTLAW_CARD_HOLD", OnOutlawCardHold);
        EventManager.RemoveListener("AppViewEvent.OUTLAW_CARD_TAP", OnOutlawCardTap);
        EventManager.RemoveListener("AppEvent.SERVICE_ERROR", OnServiceError);
        EventManager.RemoveListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
        EventManager.RemoveListener("ForgeViewEvent.XP_FILL_ANIMATION_COMPLETE", OnXpFillAnimationComplete);
    }

    private void OnXpFillAnimationComplete (object source, Dictionary<string, object> data)
    {
        Enable();
    }

    private void OnOutlawCardHold (object source, Dictionary<string, object> data)
    {
        // Holding a card opens the info panel only outside the forge tutorial.
        if (!AppModel.Instance._User.ShowForgeTutorial)
        {
            App.Instance.ShowOutlawInfoPanel((source as OutlawCardView).CustomData as UserOutlaw, false);
        }
    }

    private void OnOutlawCardTap (object source, Dictionary<string, object> data)
    {
        AudioManager.Instance.PlayEffect("sfx_action", false);
        
        UserOutlaw userOutlaw = (source as OutlawCardView).CustomData as UserOutlaw;

        // Taps on the built outlaw or a squad member are ignored.
        if (userOutlaw.Id != builtUserOutlaw.Id && user.IsUserOutlawSquad(userOutlaw) == false)
        {
            int index = spentUserOutlaws.IndexOf(userOutlaw);

            if (index != -1)
            {
                // remove outlaw card
                spentUserOutlaws.Remove(userOutlaw);
                forgeView.RemoveSpentOutlawCardView(userOutlaw.Id);

                // animate reorder
                for (int i = 0; i < spentUserOutlaws.Count; ++i)
                {
                    OutlawCardView outlawCardView = forgeView.GetSpentOutlawCardView(spentUserOutlaws[i].Id);
                    forgeView.PlaceSpentOutlawCardView(i, outlawCardView);
                }

                // update indexes
                UpdateOutlawIndexes();
                
                // update UI
                UpdateUI();
            }
            else
            {
                // At the cap the tap adds nothing, but indexes and UI are still refreshed.
                if (spentUserOutlaws.Count < numberOfAffordableOutlaws)
                {
                    spentUserOutlaws.Add(userOutlaw);

                    // add outlaw card
                    index = spentUserOutlaws.IndexOf(userOutlaw);
                    // After Add the index is always the last position, Count - 1.
                    forgeView.AddSpentOutlawCardView(index, userOutlaw);
                    EventManager.DispatchEvent(userOutlaw, "ForgeEvent.OUTLAW_SELECTED", null);
                }

                // update indexes
                UpdateOutlawIndexes();

                // update UI
                UpdateUI();
            }
        }
    }
    
    private void OnServiceError (object source, Dictionary<string, object> data)
    {
        ServiceError serviceError = data["error"] as ServiceError;

        switch (serviceError.ServiceName)
        {
            // Only build service errors are handled; Enable undoes the Disable that Forge applied
            // before the call.
            case "forge/outlaw/build":
                ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("non_fatal_error"));
                Enable();
                break;
        }
    }

    private void OnDeviceBackButtonClick (object source, Dictionary<string, object> data)
    {
        // Input is disabled before the exit request so nothing more can be tapped during the
        // transition.
        Disable();
        EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST", null);
    }
    
    //---------------------------------------
    // BUTTON HANDLERS
    //---------------------------------------
    public void OnBackButtonClick()
    {
        Disable();
        EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST", null);
    }

    public void OnClearButtonClick ()
    {
        Clear();
        // UpdateUI resets the cost, XP text and card states that Clear leaves as they were.
        UpdateUI();
    }

    public void OnSwitchPanelButtonClick ()
    {
        forgeView.SwitchPanel();
        forgeView.DeGlowSwitchPanelButton();
    }

    public void OnForgeButtonClick()
    {
        Forge();
    }
}
