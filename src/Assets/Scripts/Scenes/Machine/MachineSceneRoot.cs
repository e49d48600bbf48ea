/*
 * Runs one lottery-machine screen: a play button calls a basic or premium lottery service, and the
 * reply is turned into tappable drops that the player opens one at a time or all together. The
 * machine type is read from the scene data in Init and picks which play listener is added there
 * and removed again in OnDestroy. A service reply updates the user, stores the drops and a
 * snapshot of previously owned outlaws, then starts ShowDrops. Basic plays lay out cans and
 * coffins directly, while premium plays first show one pack that spills them out when tapped. Each
 * opened item ends in CheckAllItemsRevealed, which either advances the reveal or, once no drop
 * views remain, clears the machine after a delay and re-enables input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class MachineSceneRoot : MonoBehaviour
{

    /// <summary>
    /// Id given to the not-enough-cobalt prompt, so OnPromptPopUpAccept can tell that prompt's
    /// accept from other prompts that raise the same event.
    /// </summary>
    public const string PREMIUM_MACHINE_GO_TO_SHOP_PROMPT_POP_UP_ID = "PremiumMachineGoToShopPromptPopUp";


    [SerializeField]
    private MachineView machineView;

    /// <summary>
    /// Passed to CoroutineManager.DelayCall in CheckAllItemsRevealed as the wait before revealed
    /// items are cleared and the screen is enabled again.
    /// </summary>
    [SerializeField]
    private float delayBeforeClearingItems;


    private MachineType machineType;
    /// <summary>
    /// Drops from the latest lottery reply, rebuilt on each reply and read by every Show*Drops
    /// method.
    /// </summary>
    private List<Drop> drops;

    /// <summary>
    /// Ownership snapshot taken before the reply updates the user; OpenCoffin uses it to decide
    /// whether a basic-machine outlaw is new.
    /// </summary>
    private List<string> previousOwnedOutlawIds;

    /// <summary>
    /// Set by OnOpenAllPressed and reset on each new reply; while true, each finished reveal opens
    /// the next drop instead of re-enabling taps.
    /// </summary>
    private bool revealAll;

    /// <summary>
    /// Pending delayed clear-up from CheckAllItemsRevealed, or null when none is waiting.
    /// </summary>
    private Coroutine clearItemsCoroutine;


    void OnDestroy()
    {
        // The delayed call is held by CoroutineManager, not by this component, so it is stopped
        // here explicitly so that it cannot touch this scene's views after it is gone.
        if (clearItemsCoroutine != null)
        {
            CoroutineManager.Instance.StopCoroutine(clearItemsCoroutine);
        }

        // Releases the particles that Init added through MachineParticleGroup.
        ParticleSystemPool.Instance.ClearGroup(ParticlePoolGroupType.Machine);

        // Mirrors the branch in Init, so only the play listener that was added is removed.
        if (machineType == MachineType.BASIC)
        {
            EventManager.RemoveListener("MachineViewEvent.PLAY_BUTTON_BASIC_CLICK", OnPlayButtonBasicClick);
        }
        else
        {
            EventManager.RemoveListener("MachineViewEvent.PLAY_BUTTON_PREMIUM_CLICK", OnPlayButtonPremiumClick);
        }

        EventManager.RemoveListener("MachineViewEvent.CAN_DROP_TAP", OnCanTap);
        EventManager.RemoveListener("MachineViewEvent.COFFIN_DROP_TAP", OnCoffinDropTap);
        EventManager.RemoveListener("MachineViewEvent.PACK_DROP_TAP", OnPackDropTap);
        EventManager.RemoveListener("AppViewEvent.OUTLAW_INFO_PANEL_CLOSE", OnOutlawInfoPanelClose);
        EventManager.RemoveListener("AppViewEvent.OUTLAW_CARD_HOLD", OnOutlawCardHold);
        EventManager.RemoveListener("AppViewEvent.OUTLAW_CARD_TAP", OnOutlawCardTap);
        EventManager.RemoveListener("AppEvent.SERVICE_ERROR", OnServiceError);
        EventManager.RemoveListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
        EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
    }


    void Start()
    {
        Init();
    }

    private void Init()
    {
        revealAll = false;

        // The double cast unboxes, so SceneData must hold a boxed int; any other boxed type throws
        // InvalidCastException here.
        machineType = (MachineType)(int)AppModel.Instance.SceneData;

        ParticleSystemPool.Instance.AddPrepopulatedParticles(new MachineParticleGroup());

        // UI is refreshed and the ready event dispatched before listeners are added, so no tap or
        // play event is handled until the rest of Init has run.
        UpdateUI();

        EventManager.DispatchEvent(this, "AppEvent.MACHINE_SCENE_READY");

        AnalyticManager.LogScene(Scene.MACHINE);

        if (machineType == MachineType.BASIC)
        {
            EventManager.AddListener("MachineViewEvent.PLAY_BUTTON_BASIC_CLICK", OnPlayButtonBasicClick);
        }
        else
        {
            EventManager.AddListener("MachineViewEvent.PLAY_BUTTON_PREMIUM_CLICK", OnPlayButtonPremiumClick);
        }

        EventManager.AddListener("MachineViewEvent.COFFIN_DROP_TAP", OnCoffinDropTap);
        EventManager.AddListener("MachineViewEvent.CAN_DROP_TAP", OnCanTap);
        EventManager.AddListener("MachineViewEvent.PACK_DROP_TAP", OnPackDropTap);
        EventManager.AddListener("AppViewEvent.OUTLAW_INFO_PANEL_CLOSE", OnOutlawInfoPanelClose);
        EventManager.AddListener("AppViewEvent.OUTLAW_CARD_HOLD", OnOutlawCardHold);
        EventManager.AddListener("AppViewEvent.OUTLAW_CARD_TAP", OnOutlawCardTap);
        EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
        EventManager.AddListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
        EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);

        ViewUtils.HideLoadingPanel();
    }


    private void OnCanTap(object source, Dictionary<string, object> data)
    {
        MachineCanView canView = source as MachineCanView;

        machineView.DisableDropViews();
        

        // Basic plays use the basic effect prefab and premium plays use the premium one, loaded
        // from the Machine folder, e.g. "Machine/MachineDropEffectBasic".
        string effectName = machineType == MachineType.BASIC ? "MachineDropEffectBasic" : "MachineDropEffectPremium";
        GameObject dropEffect = GameObjectUtils.InstantiatePrefab(string.Format("Machine/{0}", effectName), effectName, canView.transform.parent);
        dropEffect.transform.position = canView.transform.position;

        AudioManager.Instance.PlayEffect("sfx_reveal");

        // Taps on the other drops stay disabled from the line above until OpenCan reaches
        // CheckAllItemsRevealed.
        CoroutineManager.Instance.ExternalStartCoroutine(OpenCan(canView));

    }

    private void UpdateUI()
    {
        UserBarView.Instance.Refresh();
        machineView.UpdateUI();
    }

    private void Disable()
    {
        UserBarView.Instance.Disable();
        machineView.Disable();
    }

    /// <summary>
    /// Counterpart of Disable; it also refreshes the rooster display, which UpdateUI alone does
    /// not.
    /// </summary>
    private void Enable()
    {
        UserBarView.Instance.Enable();
        UserBarView.Instance.RefreshRoosters();
        UpdateUI();
    }

    // NETWORKING

    private void PlayBasic(int spins)
    {
        // Both play paths share one reply handler; shaking runs until ShowDrops or OnServiceError
        // stops it.
        ServiceManager.CallLotteryMachineBasicService(OnCallLotteryMachineServiceResponse, spins);
        machineView.StartShaking();
    }

    private void PlayPremium()
    {
        ServiceManager.CallLotteryMachinePremiumService(OnCallLotteryMachineServiceResponse);
        machineView.StartShaking();
    }

    private void OnCallLotteryMachineServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
    {
        // A reply that is not a dictionary is ignored, so the machine stays disabled and shaking.
        Dictionary<string, object> data = responseData as Dictionary<string, object>;

        if (data != null)
        {
            User user = AppModel.Instance._User;
            // The clone must be taken before user.Parse below, or outlaws won in this play would
            // already count as owned.
            previousOwnedOutlawIds = PersistentModelManager.persistentModel.GetOwnedOutlawIdClone();
            user.Parse(data["user"] as Dictionary<string, object>);
            UserBarView.Instance.Refresh();

            // Parse Drops
            drops = new List<Drop>();
            // The indexer throws KeyNotFoundException if the reply lacks "user" or "drops".
            List<object> dropsData = data["drops"] as List<object>;
            revealAll = false;
            machineView.ShowOpenAllButton(false);

            List<string> outlawIds = new List<string>();
            
            for (int i = 0; i < dropsData.Count; i++)
            {
                Dictionary<string, object> dropData = dropsData[i] as Dictionary<string, object>;
                Drop drop = new Drop(dropData);

                switch (drop.Type)
                {
                    case "Currency":
                        if (drop.Subtype == "Cobalt")
                        {
                            // The bar is set to the value before the drop and animated up later in
                            // OpenCan. Example: if Cobalt is 150 after parsing and the drop is 50,
                            // the bar shows 100 now and 150 once the can is opened.
                            UserBarView.Instance.cobaltContainer.SetValue(user.Cobalt - drop.Quantity, true);
                        }
                        else if (drop.Subtype == "Oil")
                        {
                            UserBarView.Instance.oilContainer.SetValue(user.Oil - drop.Quantity, true);
                        }
                        break;
                    case "Outlaw":
                        if (drop.Subtype == "Rarity")
                        {
                            // One rarity drop can carry several outlaw ids; each is collected for
                            // the analytics string.
                            List<object> outlawIdsData = dropData["outlawIds"] as List<object>;
                            foreach (object outlawId in outlawIdsData)
                            {
                                outlawIds.Add(outlawId as string);
                            }
                        }
                        break;
                }
                    

                drops.Add(drop);
            }

            // Joins the ids with commas and no trailing comma, e.g. ["a","b","c"] becomes "a,b,c".
            string outlawIdString = string.Empty;
            for (int i = 0; i < outlawIds.Count; i++)
            {
                outlawIdString += outlawIds[i];
                if (i < outlawIds.Count - 1)
                {
                    outlawIdString += ",";
                }
            }

            AnalyticManager.LogEvent("LOTTERY", (machineType == MachineType.BASIC ? "PLAY_MACHINE_BASIC" : "PLAY_MACHINE_PREMIUM"), outlawIdString);

            CoroutineManager.Instance.StartCoroutine(ShowDrops());
        }
    }

    /// <summary>
    /// Timeline: machine sound, 0.5 s for the handle, machine effect, 1 s more, then shaking stops
    /// and the drops are laid out.
    /// </summary>
    private IEnumerator ShowDrops()
    {
        AudioManager.Instance.PlayEffect("sfx_machine");

        // Give the pull handle some time to go back down
        yield return new WaitForSeconds(0.5f);
        
        machineView.ShowMachineEffect();

        yield return new WaitForSeconds(1);

        machineView.StopShaking();

        if (machineType == MachineType.BASIC)
        {
            ShowBasicDrops();
        }
        else
        {
            ShowPremiumDrops();
        }

        // With no drops nothing is left to open, so input is given back at once; otherwise the
        // machine is darkened while drops wait to be opened.
        if(drops.Count == 0)
        {
            Enable();
        }
        else
        {
            machineView.Darken();
        }
            
    }

    private void ShowBasicDrops()
    {
        // One index runs across cans and coffins, so slots follow drop order. Example: an Oil drop
        // then a rarity drop with two ids give slots 0, 1 and 2.
        int dropIndex = 0;

        foreach (Drop drop in drops)
        {
            switch (drop.Type)
            {
                case "Currency":
                    if (drop.Subtype == "Oil" || drop.Subtype == "Cobalt")
                    {
                        machineView.AddMachineCanDrop(dropIndex, drop.Subtype, drop.Quantity);
                        dropIndex++;
                    }
                    break;
                case "Outlaw":
                    if (drop.Subtype == "Rarity")
                    {
                        List<object> outlawIds = drop.RawData["outlawIds"] as List<object>;
                        // The foreach casts each element to string, so a non-string id throws
                        // InvalidCastException.
                        foreach (string outlawId in outlawIds)
                        {
                            machineView.AddMachineCoffinDrop(dropIndex, outlawId, drop.Quality);
                            dropIndex++;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Runs after the pack is tapped; after 0.5 s the pack is removed and its drops are laid out
    /// from its position with the same slot numbering as ShowBasicDrops.
    /// </summary>
    private IEnumerator ShowPackDrops(GameObject dropGO)
    {
        yield return new WaitForSeconds(0.5f);

        GameObject.Destroy(dropGO);
        // Destroy takes effect at the end of the frame, so the transform can still be read on this
        // line.
        Vector3 packPosition = dropGO.transform.position;

        int outlawDropIndex = 0;

        foreach (Drop drop in drops)
        {
            switch (drop.Type)
            {
                case "Currency":
                    if (drop.Subtype == "Oil" || drop.Subtype == "Cobalt")
                    {
                        machineView.AddPackCanDrop(outlawDropIndex, drop.Subtype, drop.Quantity, packPosition);
                        outlawDropIndex++;
                    }

                    break;
                case "Outlaw":

                    if (drop.Subtype == "Rarity")
                    {
                        List<object> outlawIds = drop.RawData["outlawIds"] as List<object>;
                        foreach (string outlawId in outlawIds)
                        {
                            machineView.AddPackCoffinDrop(outlawDropIndex, outlawId, drop.Quality, packPosition);
                            outlawDropIndex++;
                        }
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Only the best rarity is passed to the pack view. Example: rarity drops of quality 2 and 4
    /// give 4, and with no rarity drops the value stays 0.
    /// </summary>
    private void ShowPremiumDrops()
    {
        int highestQuality = 0;
        foreach (Drop drop in drops)
        {
            if (drop.Subtype == "Rarity" && drop.Quality > highestQuality)
            {
                highestQuality = drop.Quality;
            }
        }

        machineView.AddPackDrop(highestQuality);
    }

    private void OnPackDropTap(object source, Dictionary<string, object> data)
    {
        MachinePackDropView packDropView = source as MachinePackDropView;
        GameObject dropGO = packDropView.gameObject;

        GameObject dropEffect = GameObjectUtils.InstantiatePrefab("Machine/MachineDropEffectPremium", "MachineDropEffectPremium", dropGO.transform.parent);
        // Places the effect 0.3 units nearer on z than the pack.
        dropEffect.transform.position = dropGO.transform.position - new Vector3(0f, 0f, 0.3f);

        CoroutineManager.Instance.ExternalStartCoroutine(ShowPackDrops(dropGO));
    }

    private void OnCoffinDropTap(object source, Dictionary<string, object> data)
    {
        machineView.DisableDropViews();

        MachineCoffinDropView coffinDropView = source as MachineCoffinDropView;
        string outlawId = coffinDropView.OutlawId;

        string effectName = machineType == MachineType.BASIC ? "MachineDropEffectBasic" : "MachineDropEffectPremium";
        GameObject dropEffect = GameObjectUtils.InstantiatePrefab(string.Format("Machine/{0}", effectName), effectName, coffinDropView.transform.parent);
        dropEffect.transform.position = coffinDropView.transform.position;

        CoroutineManager.Instance.ExternalStartCoroutine(OpenCoffin(outlawId, coffinDropView));

    }

    /// <summary>
    /// Same 0.5 s and 0.1 s timing as OpenCan, then builds a UserOutlaw at its base level with the
    /// XP required for that level and shows its card at the coffin's old position.
    /// </summary>
    private IEnumerator OpenCoffin(string outlawId, MachineCoffinDropView coffinDropView)
    {
        Vector3 dropPosition = coffinDropView.transform.position;

        yield return new WaitForSeconds(0.5f);

        // Remove View and wait a bit for the user to see the outlaw
        machineView.RemoveDropView(coffinDropView);
        yield return new WaitForSeconds(0.1f);

        SMOutlaw staticOutlaw = AppModel.Instance.GetStaticModelObject<SMOutlaw>(outlawId);
        int outlawXP = StaticModelUtils.GetRequiredXPForOutlawLevel(staticOutlaw.levelBase, staticOutlaw.maxXPTier);
        UserOutlaw userOutlaw = new UserOutlaw(string.Empty, staticOutlaw, outlawXP, staticOutlaw.levelBase, 0);

        PlatformSocialManager.IncrementEvent("PLAY_GAMES_EVENT_ID_PLACEHOLDER", 1);

        // Premium outlaws always get the full reveal, and basic ones only when not owned before
        // this play. The id is added to the snapshot so a second coffin of the same outlaw in one
        // basic play takes the quiet branch.
        if (machineType == MachineType.PREMIUM || !previousOwnedOutlawIds.Contains(staticOutlaw.Id))
        {
            previousOwnedOutlawIds.Add(staticOutlaw.Id);

            // Reveal
            ViewUtils.ShowFlashPanel();
            yield return new WaitForSeconds(1);    

            // Reveal card

            App.Instance.ShowOutlawInfoPanel(new UserOutlaw(string.Empty, staticOutlaw, outlawXP, staticOutlaw.levelBase, 0), true);

            machineView.AddOutlawCardView(userOutlaw, dropPosition);
        }
        else
        {
            machineView.AddOutlawCardView(userOutlaw, dropPosition);
            CheckAllItemsRevealed();
        }

    }

    private IEnumerator OpenCan(MachineCanView canView)
    {
        Vector3 dropPosition = canView.transform.position;

        yield return new WaitForSeconds(0.5f);

        // Remove View and wait a bit for the user to see the content
        machineView.RemoveDropView(canView);
        yield return new WaitForSeconds(0.1f);

        User user = AppModel.Instance._User;
        // Brings the bar to the real total that was held back in
        // OnCallLotteryMachineServiceResponse; other content types leave the bar unchanged.
        switch (canView.ContentType)
        {
            case "Oil":
                UserBarView.Instance.oilContainer.SetValue(user.Oil, true);
                break;
            case "Cobalt":
                UserBarView.Instance.cobaltContainer.SetValue(user.Cobalt, true);
                break;
        }

        // The label is the can content with a plus sign, e.g. a content of 50 shows "+50".
        machineView.AddCanContentItem(canView.ContentType, string.Format("+{0}", canView.Content), dropPosition);
        CheckAllItemsRevealed();
        
    }
    // EVENT HANDLERS

    private void OnPlayButtonBasicClick(object source, Dictionary<string, object> data)
    {
        PlatformSocialManager.CompleteAchievement("UseQuickDraw");
        machineView.ClearItemViews();

        // The event data must hold "spins" as a boxed int, or the unboxing cast throws.
        int spins = (int)data["spins"];
        Disable();
        PlayBasic(spins);

        
    }

    private void OnPlayButtonPremiumClick(object source, Dictionary<string, object> data)
    {
        // Check user has enough cobalt
        int cost = AppModel.Instance.AdminModel.premiumMachineCobaltCost;

        // Only the premium play checks cobalt on this side; too little brings up the shop prompt
        // instead of calling the service.
        if (AppModel.Instance._User.Cobalt >= cost)
        {
            PlatformSocialManager.CompleteAchievement("UseMegaDraw");
            machineView.ClearItemViews();
            Disable();
            PlayPremium();
            AudioManager.Instance.PlayEffect("sfx_machine_start_btn");
        }
        else
        {
            AudioManager.Instance.PlayEffect("sfx_machine_start_btn_error");
            ViewUtils.ShowPromptPopUp(PREMIUM_MACHINE_GO_TO_SHOP_PROMPT_POP_UP_ID, true, LocalisationManager.Get("lottery_go_to_shop_prompt"), LocalisationManager.Get("ok"), LocalisationManager.Get("no"), true);
        }
    }

    private void OnOutlawInfoPanelClose(object source, Dictionary<string, object> data)
    {
        CheckAllItemsRevealed();
    }

    /// <summary>
    /// Called after each reveal. When no drop views are left, it hides the open-all button and,
    /// after the delay, clears the items and dispatches MachineEvent.REVEALED. Otherwise it opens
    /// the next drop in reveal-all mode, or lets the player tap again.
    /// </summary>
    private void CheckAllItemsRevealed()
    {
        if (machineView.DropItemCount == 0)
        {
            machineView.ShowOpenAllButton(false);
            clearItemsCoroutine = CoroutineManager.Instance.DelayCall(() =>
            {
                machineView.Enlighten();
                machineView.ClearItemViews();

                // The user bar and machine are re-enabled only once the tutorial is complete,
                // although the revealed event is dispatched either way.
                if (AppModel.Instance._User.TutorialComplete)
                {
                    Enable();
                }

                EventManager.DispatchEvent(this, "MachineEvent.REVEALED");
                clearItemsCoroutine = null;
            }, delayBeforeClearingItems);
        }
        else if(revealAll)
        {
            machineView.RevealNext();
        }
        else
        {
            machineView.EnableDropViews();
        }
    }

    private void OnOutlawCardHold(object source, Dictionary<string, object> data)
    {
        App.Instance.ShowOutlawInfoPanel((source as OutlawCardView).CustomData as UserOutlaw, false);
    }

    private void OnOutlawCardTap(object source, Dictionary<string, object> data)
    {
        AudioManager.Instance.PlayEffect("sfx_action");
        App.Instance.ShowOutlawInfoPanel((source as OutlawCardView).CustomData as UserOutlaw, false);
    }

    // ERRORS

    private void OnServiceError(object source, Dictionary<string, object> data)
    {
        ServiceError serviceError = data["error"] as ServiceError;

        switch (serviceError.ServiceName)
        {
            // Only the two lottery services are handled here; the machine was disabled and shaking
            // when they were called, so both are undone.
            case "lottery/machine/basic":
            case "lottery/machine/premium":
                ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("non_fatal_error"));
                machineView.StopShaking();
                Enable();
                break;
        }
    }

    // SYSTEM EVENTS

    private void OnDeviceBackButtonClick(object source, Dictionary<string, object> data)
    {
        // Input is disabled before the exit request so no further play or drop tap starts while
        // the scene is leaving.
        Disable();
        EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST");
    }

    private void OnPromptPopUpAccept(object source, Dictionary<string, object> data)
    {
        PromptPopUpView promptPopUpView = source as PromptPopUpView;

        if (promptPopUpView.Id == PREMIUM_MACHINE_GO_TO_SHOP_PROMPT_POP_UP_ID)
        {
            App.Instance.TryLoadSceneRequestDispatch(Scene.SHOP);
        }
        
    }

    /// <summary>
    /// Disables single taps and starts the chain; each CheckAllItemsRevealed then calls RevealNext
    /// until no drop views are left.
    /// </summary>
    public void OnOpenAllPressed()
    {
        revealAll = true;
        machineView.DisableDropViews();
        machineView.ShowOpenAllButton(false);
        machineView.RevealNext();
    }

    /// <summary>
    /// Typed view of one entry of the reply's "drops" list; the raw dictionary is kept for fields
    /// such as "outlawIds".
    /// </summary>
    private class Drop
    {
        public Drop(Dictionary<string, object> rawData)
        {
            Type = rawData["type"] as string;
            Subtype = rawData["subtype"] as string;
            // Convert.ToInt32 accepts any numeric type the parser produced and turns null into 0,
            // but a missing key throws KeyNotFoundException.
            Quality = Convert.ToInt32(rawData["quality"]);
            Quantity = Convert.ToInt32(rawData["quantity"]);

            RawData = rawData;
        }

        public string Type { get; private set; }
        public string Subtype { get; private set; }
        public int Quality { get; private set; }
        public int Quantity { get; private set; }

        public Dictionary<string, object> RawData { get; private set; }
    }
}
