/*
 * Runs one battle of a match-three mission. It builds the grid, the player's squad and, for each
 * encounter, the enemy group, then drives every turn through chained tween callbacks and
 * event-manager listeners. A finished drag goes to ProcessMatches, then ProcessBombs (repeated
 * while chained bombs remain), then ProcessFall, then FillGrid, and back to ProcessMatches for
 * cascades. When a pass clears nothing, ProcessCombos hands over to healing, attacks and the enemy
 * turn, and control returns to WaitForAction. The State property gates input between these steps.
 * The static Instance, the event listeners and the script actions stay registered until Destroy is
 * called.
 */
using Opencoding.CommandHandlerSystem;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Opencoding.Console;
using UnityEngine;

public class Battle
{
    /// <summary>
    /// The three pop-up ids tag the prompts opened from the defeat panel. OnPromptPopUpAccept and
    /// OnPromptPopUpCancel switch on PromptPopUpView.Id against these constants to decide what the
    /// button means.
    /// </summary>
    private const string CONTINUE_FOR_COBALT_CONFIRMATION_PROMPT_POP_UP_ID="ContinueForCobaltConfirmationPromptPopUpId";

    private const string GO_TO_SHOP_PROMPT_POP_UP_ID="GoToShopPromptPopUp";

    private const string NOT_ENOUGH_COBALT_PROMPT_POP_UP_ID="NotEnoughCobaltPromptPopUp";

    /// <summary>
    /// Tuning values from AppModel: attack, linked-tile and combo multipliers, minDamage,
    /// maxDefense, multiAttackMinMatchSize and the cobalt cost of continuing. Destroy sets it to
    /// null.
    /// </summary>
    private TokenAdminModel adminModel;

    private User user;

    /// <summary>
    /// Parallel to guildElementBonus: entry i of the bonus list belongs to entry i here. Both stay
    /// null when the user has no guild or the guild has no elements, and CalculateDamage checks for
    /// that null.
    /// </summary>
    private List<SMElement> guildElements;

    private List<float> guildElementBonus;

    /// <summary>
    /// Optional borrowed leader, added after the squad as an extra BattleOutlaw. It is null when
    /// there is none. Its Tokens are sent with a successful mission-complete call.
    /// </summary>
    private ExternalOutlaw externalLeader;

    private BattleVictory battleVictory;

    private SMEncounter encounter;

    /// <summary>
    /// Mission drop count, oil and cobalt captured when an encounter starts, so RestartEncounter
    /// can roll the mission back to these values.
    /// </summary>
    private int startEncounterDropCount;

    private int startEncounterOil;

    private int startEncounterCobalt;

    /// <summary>
    /// True only when the encounter defines a positive time limit. ContinueEncounter switches it
    /// off for the rest of the encounter.
    /// </summary>
    private bool showTimer;

    private int totalTime;

    /// <summary>
    /// Seconds elapsed in the current encounter, counted only while the battle is in an active
    /// state.
    /// </summary>
    private float time;

    /// <summary>
    /// Set once time reaches totalTime. It does not interrupt a turn in progress: it is only
    /// checked after the player's action and after the enemy turn.
    /// </summary>
    private bool timeOut;

    /// <summary>
    /// Starts at -1 so the first timer update redraws the label right away. From then on the label
    /// is refreshed about once per second.
    /// </summary>
    private float lastUpdatedTime = -1;

    /// <summary>
    /// Attacks launched in the current action, sent with BattleEvent.ACTION_COMPLETE. It is reset
    /// only when a normal action completes, so attacks from an active ability carry over into the
    /// next report.
    /// </summary>
    private int actionAttacks;

    /// <summary>
    /// Incremented once for every match and every detonated bomb during one action, cascades
    /// included. Every fifth step can add a bomb drop, ProcessCombos scales rewards by it, and
    /// ProcessAttackComplete resets it to zero.
    /// </summary>
    private int combo;

    private int highestCombo;

    /// <summary>
    /// Healing gathered during the current action from heal matches and heal tiles caught in bomb
    /// blasts. ProcessHealing applies it and ProcessAttackComplete clears it.
    /// </summary>
    private int totalHealedHP;

    /// <summary>
    /// Every match found during the current action, cascades included. ProcessPassiveAbilities
    /// reads it to check element and heal triggers.
    /// </summary>
    private List<Match> turnMatches = new List<Match>();

    /// <summary>
    /// Element ids of bombs to add at the next refill. ProcessMatches resets it at the start of
    /// each pass, and FillGrid passes it to grid.Fill before the next pass begins.
    /// </summary>
    private List<string> bombsToDrop;

    /// <summary>
    /// Queue of bombs waiting to explode. ProcessBombs empties it and refills it with bombs caught
    /// in each blast, and OnProcessBombsComplete keeps looping while it is not empty.
    /// </summary>
    private List<Bomb> bombsToDetonate;

    /// <summary>
    /// Damage per mission element id in the current action, reset by OnBattleViewDragComplete. The
    /// element with the largest total becomes currentMaxDamageElement, which is the element chosen
    /// for bomb drops.
    /// </summary>
    private Dictionary<string, int> elementDamage;

    private int currentMaxDamage;

    private string currentMaxDamageElement;


    /// <summary>
    /// Whether dragging was on when the exit pop-up opened, so cancelling the pop-up only turns
    /// dragging back on if it was enabled before.
    /// </summary>
    private bool wasDragEnabled;

    private float battleStartTime;

    private float encounterStartTime;

    /// <summary>
    /// Counters for the whole battle, used only to build the averages in LogAnalyticEvent.
    /// </summary>
    private int totalActions;

    private int totalMatches;

    private int totalCombos;

    private int totalAttacks;

    private int totalDamage;

    private int totalEnemyActions;

    private int totalEnemyDamage;

    /// <summary>
    /// Infamy taken before any mission result is parsed into the user. BattleVictory receives it as
    /// the value before the battle.
    /// </summary>
    private int previousUserInfamy;

    public BattleView battleView { get; private set; }

    public Battle3DView battle3DView { get; private set; }

    public GridView gridView { get; private set; }

    public Grid grid { get; private set; }

    /// <summary>
    /// Set by the constructor to the newest battle. Destroy does not clear it.
    /// </summary>
    public static Battle Instance { get; private set; }

    public BattleOutlawGroup OutlawGroup { get; private set; }

    public BattleEnemyOutlawGroup EnemyOutlawGroup { get; private set; }

    public BattleState State { get; private set; }

    /// <summary>
    /// False while no encounter is being played (not started, between encounters, defeat, victory).
    /// Update, drag completion and enemy taps do nothing in those states.
    /// </summary>
    private bool IsActiveState
    {
        get { return State != BattleState.NOT_STARTED && State != BattleState.INTER_ENCOUNTER && State != BattleState.DEFEAT && State != BattleState.VICTORY; }
    }

    public Mission Mission { get; private set; }

    /// <summary>
    /// The view fields must be assigned before RegisterDLSAliases, because two of the registered
    /// actions are bound to battleView methods. Initialize then builds the model and starts the
    /// first encounter.
    /// </summary>
    public Battle(Mission mission, ExternalOutlaw externalLeader, BattleView battleView, Battle3DView battle3DView, GridView gridView)
    {
        Instance = this;
        this.Mission = mission;
        this.externalLeader = externalLeader;
        this.battleView = battleView;
        this.battle3DView = battle3DView;
        this.gridView = gridView;
        RegisterDLSAliases();
        Initialize();
    }

    /// <summary>
    /// Order matters here. The random source is seeded before the grid is built. The grid comes
    /// before the views that mirror it. Outlaws are created before StartEncounter, which reads
    /// OutlawGroup.TotalHP. Listeners are added last, and world-movement completion arrives
    /// afterwards to spawn the enemies.
    /// </summary>
    private void Initialize()
    {
        State = BattleState.NOT_STARTED;
        adminModel = AppModel.Instance.AdminModel;
        user = AppModel.Instance._User;
        previousUserInfamy = user.Infamy;
        if (user.HasGuild)
        {
            Guild guild = user.Guild;
            if (guild.Elements.Values.Count > 0)
            {
                // The level's elementBonus array is indexed by the position of each element in
                // guild.Elements, so it must have at least as many entries as the guild has
                // elements.
                SMGuildLevel level = StaticModelUtils.GetGuildLevelByLevel(guild.Level);
                int i = 0;
                guildElements = new List<SMElement>();
                guildElementBonus = new List<float>();
                foreach ( var element  in guild.Elements.Values)
                {
                    guildElements.Add(element.Element);
                    guildElementBonus.Add(level.elementBonus[i]);
                    i++;
                }
            }
        }

        // Start of the whole battle, used for the elapsed-time figures in analytics.
        battleStartTime = Time.time;

        InitializeRandom();
        InitializeGrid();
        InitializeBattleView();
        InitializeOutlaws();

        AudioManager.Instance.Execute(new CrossFade(AudioChannel.Music, "battle_main_loop_155bpm", 0, 0.5f, 0));

        StartEncounter();

        EventManager.AddListener("BattleViewEvent.EXIT_POP_UP_ACCEPT", OnBattleViewExitPopUpAccept);
        EventManager.AddListener("BattleViewEvent.EXIT_POP_UP_CANCEL", OnBattleViewExitPopUpCancel);
        EventManager.AddListener("BattleViewEvent.WORLD_MOVEMENT_COMPLETE", OnBattleViewWorldMovementComplete);
        EventManager.AddListener("BattleViewEvent.OUTLAW_TAP", OnBattleViewOutlawTap);
        EventManager.AddListener("BattleViewEvent.ACTIVE_ABILITY_POP_UP_ACCEPT", OnBattleActiveAbilityPopUpAccept);
        EventManager.AddListener("BattleViewEvent.ACTIVE_ABILITY_POP_UP_CLOSE", OnBattleActiveAbilityPopUpClose);
        EventManager.AddListener("BattleViewEvent.ENEMY_OUTLAW_TAP", OnBattleViewEnemyOutlawTap);
        EventManager.AddListener("GridViewEvent.DRAG_COMPLETE", OnBattleViewDragComplete);
        EventManager.AddListener("GridViewEvent.DRAG_FAILED", OnBattleViewDragFailed);
        EventManager.AddListener("GridViewEvent.FALL_PROCESSING_COMPLETE", OnBattleViewFallComplete);
        EventManager.AddListener("BattleViewEvent.ENEMY_OUTLAW_DEAD", OnBattleViewEnemyOutlawDead);
        EventManager.AddListener("BattleViewEvent.DEFEAT_PANEL_ACCEPT", OnBattleViewDefeatPanelAccept);
        EventManager.AddListener("BattleViewEvent.DEFEAT_PANEL_CANCEL", OnBattleViewDefeatPanelCancel);
        EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
        EventManager.AddListener("BattleViewEvent.RUN_ACTIVE_ABILITY", OnRunActiveAbility);
    }

    /// <summary>
    /// Exposes these methods to the DLSManager script system under string names.
    /// UnregisterDLSAliases removes the same four names, and the two lists must stay in step.
    /// </summary>
    private void RegisterDLSAliases()
    {
        DLSManager.RegisterAction<List<object>, List<object>>("Battle:ShowDragPointerAndRestrict", ShowDragPointerAndRestrict);
        DLSManager.RegisterAction("Battle:HideDragPointerAndUnrestrict", HideDragPointerAndUnrestrict);
        DLSManager.RegisterAction("BattleView:ShowOutlawCardViews", battleView.ShowOutlawCardViews);
        DLSManager.RegisterAction("BattleView:HideOutlawCardViews", battleView.HideOutlawCardViews);
    }

    /// <summary>
    /// Sets up the 2D battle view and the 3D scene from the mission environment and shows the
    /// current drop count. Tutorial missions hide the menu button.
    /// </summary>
    private void InitializeBattleView()
    {
        SMEnvironment environment = Mission._Mission._environment;
        battleView.Init(environment);
        battleView.SetTextCoffin(Mission.DropCount);
        battleView.InitialiseHealthParticles();
        if (Mission._Mission.tutorial)
        {
            battleView.HideMenuButton();
        }
        battle3DView.Init(environment);
    }

    /// <summary>
    /// Aligns the 2D background with the screen position of the farthest terrain vertex of the 3D
    /// view.
    /// </summary>
    public void Set2DBackgroundPosition() {
        Vector3 position = battle3DView.GetTerrainFurthestVertexScreenPosition();
        battleView.SetBackgroundPosition (position);
    }

    /// <summary>
    /// Seeds RandomUtils with the mission seed. Because this runs before InitializeGrid, any draws
    /// the grid makes from RandomUtils follow the mission seed.
    /// </summary>
    private void InitializeRandom()
    {
        RandomUtils.Init(Mission.Seed);
    }

    /// <summary>
    /// Fills the grid with no pre-existing matches, or from the mission's template, then creates
    /// one item view per cell without animation. elementDamage gets a zero entry for every mission
    /// element, because ProcessMatches and ProcessBombs add to these keys directly.
    /// </summary>
    private void InitializeGrid()
    {
        SMMission mission = Mission._Mission;
        grid = new Grid(mission.healItemProbability, mission._elements);
        grid.FillEmpty();
        int i;
        string[] missionElements = grid.GetMissionElements();
        elementDamage = new Dictionary<string, int>();
        for (i = 0; i < missionElements.Length; i++)
        {
            elementDamage.Add(missionElements[i], 0);
        }
        if (mission.battleGridTemplate != null)
        {
            grid.FillFromTemplate(mission.battleGridTemplate);
        }
        else
        {
            grid.FillNoMatches();
        }
        for (i = 0; i < Grid.COLUMNS; i++)
        {
            for (int j = 0; j < Grid.ROWS; j++)
            {
                gridView.AddItem(i, j, grid.GetItem(i, j), false);
            }
        }
    }

    /// <summary>
    /// Builds the squad, keyed by slot index. Slot 0 is the leader. Server-sent mission outlaws
    /// take their levels from outlawLevels and outlawSkillLevels at the same index, so both arrays
    /// must be at least as long as _outlaws. The external leader, if any, takes the key equal to
    /// the current count and is also flagged as leader.
    /// </summary>
    private void InitializeOutlaws() {
        Dictionary<int, BattleOutlaw> outlaws = new Dictionary<int, BattleOutlaw> ();
        SMOutlaw[] missionOutlaws = Mission._Mission._outlaws;

        // Add the user's outlaws and their levels if the server
        // hasn't sent any outlaws. Those outlaws ignore the mission's difficulty setting
        if (missionOutlaws == null) {
            List<UserOutlaw> userOutlaws = user.Squad;
            for (int index = 0; index < userOutlaws.Count; index++) {
                UserOutlaw userOutlaw = userOutlaws [index];
                // Empty squad slots are skipped, so the keys can have gaps and the card views are
                // only created for filled slots.
                if (userOutlaw != null) {
                    Outlaw outlaw = new Outlaw (userOutlaw.Outlaw, userOutlaw.Level, userOutlaw.AbilityLevel);
                    BattleOutlaw battleOutlaw = new BattleOutlaw (index, outlaw, index == 0);
                    outlaws [index] = battleOutlaw;
                }
            }
        } else {
            int[] missionOutlawLevels = Mission._Mission.outlawLevels;
            int[] missionOutlawSkillLevels = Mission._Mission.outlawSkillLevels;
            for (int index = 0; index < missionOutlaws.Length; index++) {
                Outlaw outlaw = new Outlaw (missionOutlaws [index], missionOutlawLevels [index], missionOutlawSkillLevels [index]);
                BattleOutlaw battleOutlaw = new BattleOutlaw (index, outlaw, index == 0);
                outlaws [index] = battleOutlaw;
            }
        }

        if (externalLeader != null) {
            UserOutlaw userOutlaw = externalLeader._UserOutlaw;
            Outlaw outlaw = new Outlaw (userOutlaw.Outlaw, userOutlaw.Level, userOutlaw.AbilityLevel);
            BattleOutlaw battleOutlaw = new BattleOutlaw (outlaws.Count, outlaw, true);
            outlaws [outlaws.Count] = battleOutlaw;
        }

        OutlawGroup = new BattleOutlawGroup (outlaws);
        // Permanent passive abilities of leaders are applied once, here. Non-permanent ones wait
        // for their triggers in ProcessPassiveAbilities.
        foreach (BattleOutlaw battleOutlaw in outlaws.Values) {
            SMOutlaw outlaw = battleOutlaw._Outlaw._Outlaw;
            if (battleOutlaw.IsLeader && !battleOutlaw.IsPassiveAbilityApplied && outlaw._passiveAbility != null && outlaw._passiveAbility.permanent) {
                ApplyPassiveAbility (battleOutlaw);
            }
        }
        foreach (int index in OutlawGroup.Outlaws.Keys) {
            BattleOutlaw battleOutlaw = OutlawGroup.Outlaws [index];
            SMOutlaw outlaw = battleOutlaw._Outlaw._Outlaw;
            SMElement element = outlaw._element;
            // Pads the card row to six before the last card. Example: three squad outlaws plus an
            // external leader give a count of 4. At index 3, two empty cards are added, so the
            // leader's card comes after the padding.
            if (index == OutlawGroup.Outlaws.Count - 1 && externalLeader != null || index == OutlawGroup.Outlaws.Count && externalLeader == null) {
                for (int i = 0; i < (6 - OutlawGroup.Outlaws.Count); i++) {
                    battleView.AddEmptyOutlawCardView ();
                }
            }
            battleView.AddOutlawCardView (index, outlaw._image.Id, element, outlaw.portraitZoom, outlaw.portraitReg, Mission._Mission.showElementIcon);
        }
    }

    /// <summary>
    /// Called for the first encounter and for every later one. It snapshots the loot for
    /// RestartEncounter, resets the timer, fades the music and starts the world movement with the
    /// grid locked. Enemy outlaws are created only when BattleViewEvent.WORLD_MOVEMENT_COMPLETE
    /// arrives.
    /// </summary>
    private void StartEncounter()
    {
        encounterStartTime = Time.time;
        encounter = Mission.CurrentEncounter;
        startEncounterDropCount = Mission.DropCount;
        startEncounterOil = Mission.Oil;
        startEncounterCobalt = Mission.Cobalt;
        totalTime = encounter.time;
        time = 0;
        // Resetting to -1 makes the next timer update redraw the label at once.
        lastUpdatedTime = -1;
        timeOut = false;
        showTimer = totalTime > 0;

        battleView.Reset(showTimer);
        // Squad HP is read before InitializeForEncounter runs, so the view starts from the group's
        // current total.
        battleView.SetInitialHP(OutlawGroup.TotalHP);

        InitializeOutlawForEncounter();
        InitializeBattleViewForEncounter();

        AudioManager.Instance.Execute(new FadeVolume(AudioChannel.Music, 2, 0));

        if (encounter.boss)
        {
            AudioManager.Instance.PlayEffect(battleView.battleAudioPlayer.sfxBossWave, false);
        }
        else
        {
            AudioManager.Instance.PlayEffect(battleView.battleAudioPlayer.sfxNewWave, false);
        }

        battle3DView.StartWorldMovement();
        gridView.ShowDisabledPanel();
    }

    /// <summary>
    /// Runs when the camera has reached the encounter. It spawns the enemies and starts the boss
    /// loop with a 0.75 s delay on boss waves. Then either the player acts first or, if
    /// encounter.enemyStarts, the enemy turn begins after a 0.1 s coroutine delay.
    /// </summary>
    private void OnBattleViewWorldMovementComplete(object source, Dictionary<string, object> data)
    {
        InitializeEnemyOutlawForEncounter();
        AudioManager.Instance.SetVolumeForChannel(AudioChannel.Music, 1);

        if (encounter.boss) {
            AudioManager.Instance.Execute(new PlayDelayed(AudioChannel.Music, "boss_main_loop_155bpm", 0.75f));
        }

        UpdateOutlawAbilites();
        if (!encounter.enemyStarts)
        {
            WaitForAction();
        }
        else
        {
            CoroutineManager.Instance.ExternalStartCoroutine(DelayedProcessEnemyTurn(0.1f));
        }
    }

    /// <summary>
    /// Hands control back to the player. grid.Save takes the snapshot that OnBattleViewDragFailed
    /// restores if a drag produces no valid move.
    /// </summary>
    private void WaitForAction()
    {
        State = BattleState.WAITING_FOR_ACTION;
        grid.Save();
        gridView.EnableDrag();
    }

    /// <summary>
    /// Advances the mission to its next encounter and starts it. Reached from the victory coroutine
    /// when the mission is not yet complete.
    /// </summary>
    private void NextEncounter()
    {
        Mission.NextEncounter();
        encounter = Mission.CurrentEncounter;
        StartEncounter();
    }

    /// <summary>
    /// Rolls the drop count, oil and cobalt back to the values taken at the start of the encounter,
    /// then starts the same encounter again.
    /// </summary>
    private void RestartEncounter()
    {
        Mission.SetDropCount(startEncounterDropCount);
        Mission.SetOil(startEncounterOil);
        Mission.SetCobalt(startEncounterCobalt);
        StartEncounter();
    }

    /// <summary>
    /// Runs after a paid continue succeeds. A timed encounter loses its timer for good. Squad HP is
    /// refilled, and the player gets the next action.
    /// </summary>
    private void ContinueEncounter()
    {
        LogAnalyticEvent("BATTLE", "CONTINUE_BATTLE");
        if (showTimer)
        {
            showTimer = false;
            timeOut = false;
            battleView.DestroyTimer();
        }
        OutlawGroup.ResetHP();
        battleView.SetHP(OutlawGroup.TotalHP, OutlawGroup.HPFill);
        WaitForAction();
    }

    private void InitializeOutlawForEncounter()
    {
        OutlawGroup.InitializeForEncounter();
    }

    /// <summary>
    /// Creates one BattleEnemyOutlaw and one view per drop-pool entry, both indexed by position in
    /// the list. The coffin sprite index is the rarity capped at 7: rarity 3 uses "coffin_3",
    /// rarity 9 uses "coffin_7". The coffin is tinted with the element's RGB colour.
    /// </summary>
    private void InitializeEnemyOutlawForEncounter()
    {
        List<SMDropPoolOutlaw> dropPoolOutlaws = Mission.GetDropPoolOutlaws(encounter.Id);
        BattleEnemyOutlaw[] enemyOutlaws = new BattleEnemyOutlaw[dropPoolOutlaws.Count];
        for (int i = 0; i < dropPoolOutlaws.Count; i++)
        {
            SMDropPoolOutlaw dropPoolOutlaw = dropPoolOutlaws[i];
            Outlaw outlaw = new Outlaw(dropPoolOutlaw);
            BattleEnemyOutlaw enemyOutlaw = new BattleEnemyOutlaw(i, outlaw, dropPoolOutlaw.armor, dropPoolOutlaw.attackTurns, dropPoolOutlaw._activeAbility, dropPoolOutlaw.activeAbilityWeights);
            enemyOutlaws[i] = enemyOutlaw;
            int index = Math.Min(7, outlaw._Outlaw.rarity);
            SMOutlaw unitOutlaw = outlaw._Outlaw;
            SMElement element = unitOutlaw._element;
            Color coffinColor = new Color(element.colorR, element.colorG, element.colorB);
            battleView.AddEnemyOutlawView(i, unitOutlaw._image.Id, element._hPFillImage.Id, string.Format("coffin_{0}", index), coffinColor, unitOutlaw.imageReg, dropPoolOutlaw.scale, dropPoolOutlaw.deadDissolveEffect, dropPoolOutlaw.deadDissolveEffectDuration, dropPoolOutlaw.deadExplosionEffect, dropPoolOutlaw._warOutlaw != null, dropPoolOutlaw._tournamentOutlaw != null);
        }
        EnemyOutlawGroup = new BattleEnemyOutlawGroup(enemyOutlaws);
        // Sets each enemy's attack icon and shows the turns left before it attacks. The icon check
        // uses the squad's HP as it is at this moment.
        for (int i = 0; i < EnemyOutlawGroup.Outlaws.Length; i++)
        {
            BattleEnemyOutlaw enemyOutlaw = EnemyOutlawGroup.GetOutlaw(i);
            BattleEnemyOutlawView enemyOutlawView = battleView.GetEnemyOutlawView(i);
            SetAttackIconType(enemyOutlaw, enemyOutlawView);
            enemyOutlawView.SetTextTurn(enemyOutlaw.PendingAttackTurns);
        }
    }

    /// <summary>
    /// Shows the wave banner: boss text on boss waves, otherwise the encounter order out of the
    /// mission's encounter count. The timer label appears only for timed encounters.
    /// </summary>
    private void InitializeBattleViewForEncounter()
    {
        if (encounter.boss)
        {
            battleView.DisplayTextInfo(LocalisationManager.Get("boss_wave_info_topline"), LocalisationManager.Get("boss_wave_info_bottomline"));
        }
        else
        {
            battleView.DisplayTextInfo(LocalisationManager.Format("wave_advance_info_topline", encounter.order, Mission.EncounterCount), LocalisationManager.Get("wave_advance_info_bottomline"));;
        }
        if (showTimer)
        {
            battleView.SetTextTime(encounter.time);
        }
    }

    /// <summary>
    /// Called from outside once per frame. Only the countdown depends on it; all turn logic runs
    /// through tween and event callbacks.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (!IsActiveState)
        {
            return;
        }
        if (showTimer)
        {
            UpdateTime(deltaTime);
        }
    }

    /// <summary>
    /// Example with totalTime 30. The first frame with time 0.5 passes the check because
    /// lastUpdatedTime is -1, and shows 30 - ceil(0.5) = 29. The next redraw comes once time
    /// exceeds 1.5, for example at 1.52, showing 28. At time 30 or later timeOut is set and the
    /// counting stops.
    /// </summary>
    private void UpdateTime(float deltaTime)
    {
        if (!timeOut)
        {
            time += deltaTime;
            if (time - lastUpdatedTime > 1.0f)
            {
                lastUpdatedTime = time;
                int remainingTime = totalTime - Mathf.CeilToInt(time);
                if (remainingTime < 0)
                {
                    remainingTime = 0;
                }
                battleView.SetTextTime(remainingTime);
            }
            if (time >= totalTime)
            {
                timeOut = true;
            }
        }
    }

    /// <summary>
    /// Highlights the currently selected enemy in the view after a tap changes the selection.
    /// </summary>
    private void UpdateSelectedEnemyOutlawView()
    {
        battleView.UpdateSelectedEnemyOutlawView(EnemyOutlawGroup.SelectedOutlawIndex);
    }

    /// <summary>
    /// Detonates every bomb queued so far. Each bomb clears its 3x3 area, with cells outside the
    /// grid skipped. Bombs caught in the blast are queued for the next round instead of being
    /// cleared. When nothing was queued, a pass that had matches goes on to the fall, and a pass
    /// without matches goes to the combo stage.
    /// </summary>
    private void ProcessBombs(bool previousMatches)
    {
        // Takes a local copy and gives the field a fresh list, so bombs reached by this blast are
        // collected separately and exploded in a later round.
        List<Bomb> bombsToDetonate = new List<Bomb>();
        bombsToDetonate.AddRange(this.bombsToDetonate);
        this.bombsToDetonate = new List<Bomb>();

        if (bombsToDetonate.Count > 0) 
        {
            GoTweenChain tweenChain = new GoTweenChain();
            foreach (Bomb bomb in bombsToDetonate) 
            {
                combo++;
                GoTweenFlow tweenFlow = new GoTweenFlow();
                Dictionary<string, object> customData = new Dictionary<string, object>();
                tweenFlow.customData = customData;
                tweenFlow.setOnBeginHandler(OnCurrentMatchBegin);
                // From the second combo step on, the flow carries its combo count, colour and
                // position so OnCurrentMatchComplete can update the combo display.
                if (combo >= 2)
                {
                    customData["itemData"] = new object[]
                        {
                            combo,
                            ColorUtils.GetGridItemColor(bomb.Item),
                            (Vector3)bomb.Position
                        };
                    tweenFlow.setOnCompleteHandler(OnCurrentMatchComplete);
                }
                Vector2 position = bomb.Position;
                int bombColumn = (int)position.x;
                int bombRow = (int)position.y;
                for (int column = bombColumn - 1; column <= bombColumn + 1; column++)
                {
                    for (int row = bombRow - 1; row <= bombRow + 1; row++)
                    {
                        if (!grid.CheckCoordsInside(column, row))
                        {
                            continue;
                        }
                        GridItem item = grid.GetItem(column, row);
                        if (item._Type == GridItemType.EMPTY)
                        {
                            continue;
                        }
                        // Other bombs in the blast keep their view and their cell; only the bomb
                        // being detonated and the non-bomb items are removed.
                        if (item._Type != GridItemType.BOMB || (column == bombColumn && row == bombRow))
                        {
                            GoTweenChain itemRemoveTweenChain = gridView.RemoveItem(column, row);
                            if (itemRemoveTweenChain != null)
                            {
                                tweenFlow.insert(0, itemRemoveTweenChain);
                            }
                        }
                        if (item._Type == GridItemType.HEAL)
                        {
                            // A heal tile caught in a blast gives a quarter of the squad's total
                            // recovery. For example, a recovery of 42 adds ceil(10.5) = 11.
                            float recovery = OutlawGroup.TotalRecovery * 0.25f;
                            totalHealedHP += Mathf.Max(Mathf.CeilToInt(recovery), 0);
                            
                            if (customData.ContainsKey("healData") == false)
                            {
                                customData["healData"] = 0;
                            }
                            // Holds the action's running heal total at this point, not just this
                            // blast's share. OnCurrentMatchBegin shows that number.
                            customData["healData"] = (int)customData["healData"] + totalHealedHP;
                            grid.SetItem(column, row, GridItem.EMPTY);
                        }
                        else if (item._Type == GridItemType.ELEMENT || (item._Type == GridItemType.BOMB && column == bombColumn && row == bombRow))
                        {
                            SMElement element = item._Type == GridItemType.ELEMENT ? (item as GridElementItem).Element  : (item as GridBombItem).Element ;
                            List<int> outlawIndexes = OutlawGroup.GetOutlawIndexes(element);
                            if (outlawIndexes.Count > 0)
                            {
                                foreach (int outlawIndex in outlawIndexes)
                                {
                                    BattleOutlaw battleOutlaw = OutlawGroup.GetOutlaw(outlawIndex);
                                    float attack = battleOutlaw._Outlaw.Attack;
                                    if (item._Type == GridItemType.BOMB)
                                    {
                                        if (customData.ContainsKey("isBomb") == false)
                                        {
                                            customData["isBomb"] = true;
                                        }
                                        // The detonated bomb hits at half the normal multiplier
                                        // and element tiles in the blast at a quarter. Example:
                                        // attack 40 and attackMultiplier 1.5 give ceil(30) = 30
                                        // for the bomb and ceil(15) = 15 per element tile, each
                                        // raised to minDamage if lower.
                                        attack *= adminModel.attackMultiplier * 0.5f;
                                    }
                                    else
                                    {
                                        attack *= adminModel.attackMultiplier * 0.25f;
                                    }
                                    int damage = Mathf.Max(Mathf.CeilToInt(attack), adminModel.minDamage);
                                    // Tracks which element dealt the most damage this action. New
                                    // bomb drops use that element.
                                    elementDamage[element._id] += damage;
                                    if (elementDamage[element._id] > currentMaxDamage)
                                    {
                                        currentMaxDamageElement = element._id;
                                        currentMaxDamage = elementDamage[element._id];
                                    }
                                    BattleOutlawAttack battleOutlawAttack = new BattleOutlawAttack(BattleOutlawAttackType.SIMPLE, damage);
                                    battleOutlaw.AddAttack(battleOutlawAttack);
                                    if (customData.ContainsKey("attackOutlawData") == false)
                                    {
                                        customData["attackOutlawData"] = new List<int[]>();
                                    }
                                    (customData["attackOutlawData"] as List<int[]>).Add(new int[] { outlawIndex, battleOutlaw.AttackDamage });
                                    if (!customData.ContainsKey("matchOrigin")) 
                                    {
                                        customData.Add ("matchOrigin", new List<Vector3>());
                                    }
                                    (customData ["matchOrigin"] as List<Vector3>).Add (gridView.GetItemPositionFromGridCoords (bombColumn, bombRow));
                                }
                            }
                            grid.SetItem(column, row, GridItem.EMPTY);
                        }
                        if (item._Type == GridItemType.BOMB)
                        {
                            // A neighbouring bomb is queued only once, matched by column and row,
                            // so two blasts reaching it in the same round do not detonate it
                            // twice.
                            if (column != bombColumn || row != bombRow)
                            {
                                bool addedBomb = false;
                                for (int i = 0; i < this.bombsToDetonate.Count; i++)
                                {
                                    Bomb previousBomb = this.bombsToDetonate[i];
                                    if ((int)previousBomb.Position.x == column && (int)previousBomb.Position.y == row)
                                    {
                                        addedBomb = true;
                                    }
                                }
                                if (!addedBomb)
                                {
                                    this.bombsToDetonate.Add(new Bomb(item, column, row));
                                }
                            }
                        }
                    }
                }
                // Flows with no animation are dropped. Each kept flow is followed by a 0.15 s
                // pause before the next bomb plays.
                if (tweenFlow.duration > 0)
                {
                    tweenChain.append(tweenFlow);
                    tweenChain.appendDelay(0.15f);
                }
                else
                {
                    tweenFlow.destroy();
                }
                // On missions with bombs, every fifth combo step (5, 10, 15...) queues a bomb of
                // the element with the most damage so far.
                if (Mission._Mission.bombs && combo%5 == 0)
                {
                    bombsToDrop.Add(currentMaxDamageElement);
                }
            }
            // After the animation, OnProcessBombsComplete either runs another round for chained
            // bombs or moves on to the fall. With nothing to animate, it goes straight to the
            // fall.
            if (tweenChain.duration > 0)
            {
                tweenChain.appendDelay(0.1f);
                tweenChain.setOnCompleteHandler(OnProcessBombsComplete);
                tweenChain.play();
            }
            else
            {
                tweenChain.destroy();
                ProcessFall();
            }
        }
        else if (!previousMatches)
        {
            ProcessCombos();
        }
        else
        {
            ProcessFall();
        }
    }

    /// <summary>
    /// Resolves every match the grid reports in one pass. Each match adds a combo step, removes its
    /// non-bomb items, and either heals or queues one attack per squad outlaw of the match's
    /// element. Bombs inside a match stay in place and are queued together with same-element bombs
    /// next to them; ProcessBombs then explodes them.
    /// </summary>
    private void ProcessMatches()
    {
        // Both lists are reset for every pass of a cascade. The bomb drops of the previous pass
        // have already been used by FillGrid by the time the next pass starts.
        bombsToDetonate = new List<Bomb>();
        bombsToDrop = new List<string>();
        battleView.battleAudioPlayer.ResetPitchCounter();
        List<Match> matches = grid.GetMatches();
        turnMatches.AddRange (matches);
        if (matches.Count > 0)
        {
            GoTweenChain tweenChain = new GoTweenChain();
            foreach (Match match in matches)
            {
                combo++;
                GoTweenFlow tweenFlow = new GoTweenFlow();
                Dictionary<string, object> customData = new Dictionary<string, object> { { "match", match } };
                tweenFlow.customData = customData;
                tweenFlow.setOnBeginHandler(OnCurrentMatchBegin);
                tweenFlow.setOnCompleteHandler(OnCurrentMatchComplete);
                if (combo >= 2)
                {
                    customData["itemData"] = new object[]
                        {
                            combo,
                            ColorUtils.GetGridItemColor(match.Items[0]),
                            gridView.GetItem((int)match.Positions[0].x, (int)match.Positions[0].y).transform.position
                        };
                }
                // The energy effect starts at the middle item. Integer division picks the index,
                // so a 3-item match uses index 1 and a 4-item match uses index 2.
                Vector2 middleItemPosition = match.Positions[Mathf.CeilToInt(match.Positions.Count / 2)];
                Vector3 middlePosition = gridView.GetItem((int)middleItemPosition.x, (int)middleItemPosition.y).transform.position;
                int itemsCount = match.Items.Count;
                for (int itemIndex = 0; itemIndex < itemsCount; itemIndex++)
                {
                    Vector2 position = match.Positions[itemIndex];
                    int column = (int)position.x;
                    int row = (int)position.y;
                    GridItem item = grid.GetItem(column, row);
                    if (!(item is GridBombItem))
                    {
                        GoTweenChain itemRemoveTweenChain = gridView.RemoveItem(column, row);
                        if (itemRemoveTweenChain != null)
                        {
                            tweenFlow.insert(0, itemRemoveTweenChain);
                        }
                    }
                    if (item._Type == GridItemType.HEAL)
                    {
                        // Healing and damage are worked out once per match, on its last item, so
                        // longer matches scale the amount rather than repeating it.
                        if (itemIndex == itemsCount - 1)
                        {
                            float recovery = OutlawGroup.TotalRecovery;
                            // Each item beyond three adds linkedTileActionMultiplier. Example:
                            // recovery 40, a 5-item match and a multiplier of 0.25 give 40 x 1.5 =
                            // 60.
                            recovery *= (1.0f + ((itemsCount - 3) * adminModel.linkedTileActionMultiplier));
                            totalHealedHP += Mathf.Max(Mathf.CeilToInt(recovery), 0);
                            if (customData.ContainsKey("healData") == false)
                            {
                                customData["healData"] = 0;
                            }
                            customData["healData"] = (int)customData["healData"] + totalHealedHP;
                        }
                    }
                    else if ((item._Type == GridItemType.ELEMENT || item._Type == GridItemType.BOMB))
                    {
                        if (itemIndex == itemsCount - 1)
                        {
                            // Matches at or above multiAttackMinMatchSize produce MULTIPLE
                            // attacks, which hit every living enemy. Shorter ones produce SIMPLE
                            // attacks against the selected target.
                            bool multipleAttack = itemsCount >= adminModel.multiAttackMinMatchSize;
                            SMElement element = null;
                            if (item is GridBombItem)
                            {
                                element = (item as GridBombItem).Element;
                            }
                            else
                            {
                                element = (item as GridElementItem).Element;
                            }
                            List<int> outlawIndexes = OutlawGroup.GetOutlawIndexes(element);
                            if (outlawIndexes.Count > 0)
                            {
                                foreach (int outlawIndex in outlawIndexes)
                                {
                                    BattleOutlaw battleOutlaw = OutlawGroup.GetOutlaw(outlawIndex);
                                    float attack = battleOutlaw._Outlaw.Attack;
                                    // Example: attack 40, a 4-item match,
                                    // linkedTileActionMultiplier 0.25 and attackMultiplier 1.2
                                    // give 40 x 1.25 x 1.2 = 60, raised to minDamage if lower.
                                    attack *= (1.0f + ((itemsCount - 3) * adminModel.linkedTileActionMultiplier));
                                    attack *= adminModel.attackMultiplier;
                                    int damage = Mathf.Max(Mathf.CeilToInt(attack), adminModel.minDamage);
                                    elementDamage[element._id] += damage;
                                    if (elementDamage[element._id] > currentMaxDamage)
                                    {
                                        currentMaxDamageElement = element._id;
                                        currentMaxDamage = elementDamage[element._id];
                                    }
                                    BattleOutlawAttack battleOutlawAttack = new BattleOutlawAttack(multipleAttack ? BattleOutlawAttackType.MULTIPLE : BattleOutlawAttackType.SIMPLE, damage);
                                    battleOutlaw.AddAttack(battleOutlawAttack);
                                    if (customData.ContainsKey("attackOutlawData") == false)
                                    {
                                        customData["attackOutlawData"] = new List<int[]>();
                                    }
                                    (customData["attackOutlawData"] as List<int[]>).Add(new int[] { outlawIndex, battleOutlaw.AttackDamage });
                                    if (customData.ContainsKey("matchOrigin") == false)
                                    {
                                        customData.Add("matchOrigin", new List<Vector3>());
                                    }
                                    (customData["matchOrigin"] as List<Vector3>).Add(middlePosition);
                                }
                            }
                        }
                        // A matched bomb shows its activation effect and is queued together with
                        // any same-element bombs directly next to it. Its view and cell are left
                        // for ProcessBombs.
                        if ((item is GridBombItem))
                        {
                            GridItemView gridItemView = gridView.GetItem(column, row);
                            gridItemView.SetParticleSystem("Battle/BattleGridItemEffectBombActivated", "BattleGridItemEffectBombActivated");
                            bombsToDetonate.Add(new Bomb(item, column, row));
                            List<Bomb> bombs = DetonateBombsAround(column, row, (item as GridBombItem).Element.Id);
                            bombsToDetonate.AddRange(bombs);
                        }
                    }
                    if (!(item is GridBombItem))
                    {
                        grid.SetItem(column, row, GridItem.EMPTY);
                    }
                }
                if (tweenFlow.duration > 0)
                {
                    tweenChain.append(tweenFlow);
                    tweenChain.appendDelay(0.15f);
                }
                else
                {
                    tweenFlow.destroy();
                }
                // Same rule as in ProcessBombs: every fifth combo step on a bomb mission queues a
                // bomb drop of the element with the most damage so far.
                if (Mission._Mission.bombs && combo%5 == 0)
                {
                    bombsToDrop.Add(currentMaxDamageElement);
                }
            }
            // When the pass has animation, OnProcessMatchComplete continues with
            // ProcessBombs(true) after an extra 0.1 s. If nothing matched, ProcessBombs(false) can
            // still detonate leftovers or end the action.
            if (tweenChain.duration > 0)
            {
                tweenChain.appendDelay(0.1f);
                tweenChain.setOnCompleteHandler(OnProcessMatchComplete);
                tweenChain.play();
            }
            else
            {
                tweenChain.destroy();
                ProcessBombs(true);
            }
        }
        else
        {
            ProcessBombs(false);
        }
    }

    /// <summary>
    /// Collects bombs of the same element in the four orthogonal neighbour cells (row-1, column+1,
    /// row+1, column-1). Diagonal bombs are not chained here.
    /// </summary>
    private List<Bomb> DetonateBombsAround(int column, int row, string elementId)
    {
        List<Bomb> bombs = new List<Bomb>();
        DetonateBombsAt(bombs, column, row - 1, elementId);
        DetonateBombsAt(bombs, column + 1, row, elementId);
        DetonateBombsAt(bombs, column, row + 1, elementId);
        DetonateBombsAt(bombs, column - 1, row, elementId);
        return bombs;
    }

    /// <summary>
    /// Adds a bomb only when the cell is inside the grid, holds a bomb, and that bomb's element id
    /// equals the given id.
    /// </summary>
    private void DetonateBombsAt(List<Bomb> bombs, int column, int row, string elementId)
    {
        if (grid.CheckCoordsInside(column, row))
        {
            GridItem item = grid.GetItem(column, row);
            if (item._Type == GridItemType.BOMB && (item as GridBombItem).Element.Id.Equals(elementId))
            {
                bombs.Add(new Bomb(item, column, row));
            }
        }
    }

    /// <summary>
    /// Runs as each match or blast animation starts: plays the match sound and applies its
    /// customData. During the first action of a user who has not finished the tutorial, time slows
    /// to matchTimeScale for element matches. This applies to any element when
    /// _timeScaleMatchElements is null, otherwise only to the listed ones.
    /// </summary>
    private void OnCurrentMatchBegin(AbstractGoTween tween)
    {
        battleView.battleAudioPlayer.PlayMatch();
        Dictionary<string, object> customData = tween.customData as Dictionary<string, object>;
        if (user.TutorialComplete == false && totalActions == 0)
        {
            float timeScale = Mission._Mission.matchTimeScale;
            if (timeScale < 1.0f)
            {
                Match match = customData["match"] as Match;
                if (match != null)
                {
                    SMElement[] allowedMatchElements = Mission._Mission._timeScaleMatchElements;
                    if (allowedMatchElements == null || (match.IsElementType && allowedMatchElements.Contains(match.Element)))
                    {
                        App.Instance.SetTimeScale(timeScale);
                    }
                }
            }
        }
        if (customData.ContainsKey("isBomb"))
        {
            battleView.battleAudioPlayer.PlayBomb();
        }
        if (customData.ContainsKey("healData"))
        {
            battleView.SetTextHealedHP((int)customData["healData"]);
            battleView.SetEnabledHealthParticleSystem(true);
        }
        if (customData.ContainsKey("attackOutlawData"))
        {
            // attackOutlawData and matchOrigin are appended together, so entry i of each belongs
            // to the same hit. Each hit starts an energy-gather tween from the match to the
            // outlaw's card.
            List<int[]> attackOutlawData = customData["attackOutlawData"] as List<int[]>;
            List<Vector3> matchOrigins = customData["matchOrigin"] as List<Vector3>;
            for (int i =0; i < attackOutlawData.Count; i++) { 
                int[] outlawData = attackOutlawData[i];
                int outlawIndex = outlawData[0];
                int damage = outlawData[1];
                Vector3 matchOrigin = matchOrigins [i];
                BattleOutlawCardView battleOutlawCardView = battleView.GetOutlawCardView(outlawIndex);
                BattleOutlaw battleOutlaw = OutlawGroup.GetOutlaw (outlawIndex);
                GoTween energyGatherTween = battleView.AddEnergyGather (matchOrigin, battleOutlawCardView.transform.position, battleOutlaw._Outlaw._Outlaw._element);
                energyGatherTween.setOnCompleteHandler (OnEnergyGatherAnimationComplete);
                // The card keeps the outlaw's running damage. ProcessCombos later reads
                // currentAttack to show the combo-scaled figure.
                battleOutlawCardView.currentAttack = damage;
                Dictionary<string, object> energyGatherTweenCustomData = energyGatherTween.customData as Dictionary<string, object>;
                energyGatherTweenCustomData.Add ("outlawCardView", battleOutlawCardView);
                energyGatherTweenCustomData.Add ("attackDamage", damage);
            }
        }
    }

    /// <summary>
    /// Runs when the energy reaches a card. It restores normal time if the tutorial slowed it,
    /// shows the damage number with a bounce, and stops the particle object stored under "source"
    /// in the tween's custom data.
    /// </summary>
    private void OnEnergyGatherAnimationComplete(AbstractGoTween tween) {
        if (Time.timeScale < 1.0f) {
            App.Instance.SetTimeScale (1.0f);
        }
        Dictionary<string, object> tweenCustomData = tween.customData as Dictionary<string, object>;
        BattleOutlawCardView battleOutlawCardView = tweenCustomData ["outlawCardView"] as BattleOutlawCardView;
        int damage = (int)tweenCustomData ["attackDamage"];
        battleOutlawCardView.SetTextAttack (damage);
        battleOutlawCardView.SetBounce ();
        GameObject source = tweenCustomData ["source"] as GameObject;
        source.GetComponent<PooledParticleSystem>().Stop ();
        tween.destroy ();
    }

    /// <summary>
    /// Only flows from the second combo step on carry itemData, so the combo display first appears
    /// at combo 2.
    /// </summary>
    private void OnCurrentMatchComplete(AbstractGoTween tween)
    {
        Dictionary<string, object> customData = tween.customData as Dictionary<string, object>;
        if (customData.ContainsKey("itemData"))
        {
            object[] itemData = customData["itemData"] as object[];
            int combo = (int)itemData[0];
            battleView.SetComboMultiplier(combo);
            battleView.SetComboMultiplierPercent(adminModel.comboActionMultiplier);
        }
    }

    /// <summary>
    /// Match animations are done; the bombs queued during the pass come next. The true flag makes
    /// ProcessBombs go on to the fall when no bombs are queued.
    /// </summary>
    private void OnProcessMatchComplete(AbstractGoTween tween)
    {
        tween.destroy();
        ProcessBombs(true);
    }

    /// <summary>
    /// Loops back into ProcessBombs while the last blasts queued more bombs. Otherwise the cleared
    /// cells are filled by the fall.
    /// </summary>
    private void OnProcessBombsComplete(AbstractGoTween tween)
    {
        tween.destroy();
        if (bombsToDetonate.Count > 0)
        {
            ProcessBombs(false);
        }
        else
        {
            ProcessFall();
        }
    }

    /// <summary>
    /// Lets the remaining items drop into empty cells. When something moves, the grid view animates
    /// it and raises GridViewEvent.FALL_PROCESSING_COMPLETE, which leads to FillGrid. With nothing
    /// to move, FillGrid runs at once.
    /// </summary>
    private void ProcessFall()
    {
        List<GridItemFall> falls = grid.Fall();
        if (falls.Count > 0)
        {
            gridView.ProcessFalls(falls);
        }
        else
        {
            FillGrid();
        }
    }

    private void OnBattleViewFallComplete(object source, Dictionary<string, object> data)
    {
        FillGrid();
    }

    /// <summary>
    /// Chooses the element that grid.Fill is given. Random.Range with int bounds leaves out the
    /// upper bound, so the draw is 0 to Count. Slot 0 is the external leader if there is one,
    /// otherwise outlaw 0. Example: three outlaws and no external leader, so draws 0 to 3; outlaw 0
    /// gets draws 0 and 1, a 2 in 4 chance. This uses UnityEngine.Random, not the seeded
    /// RandomUtils.
    /// </summary>
    private string GetRandomOutlawElement()
    {
        int outlawCount = OutlawGroup.Outlaws.Count;
        int outlawCountIncludingExternalLeader = outlawCount + 1;
        int selectedOutlawIndex = UnityEngine.Random.Range(0, outlawCountIncludingExternalLeader);
        if (selectedOutlawIndex == 0)
        {
            if (externalLeader != null)
            {
                return externalLeader._UserOutlaw.Outlaw._element._id;
            }
            else
            {
                return OutlawGroup.Outlaws[0]._Outlaw._Outlaw._element._id;
            }
        }
        else
        {
            return OutlawGroup.Outlaws[selectedOutlawIndex - 1]._Outlaw._Outlaw._element._id;
        }
    }

    /// <summary>
    /// Fills the model's empty cells, then creates an animated view for every cell that has no
    /// view. A new view starts a DROP_DELAY later for each row it sits below the highest empty row
    /// seen so far. When views were added, OnFillGridComplete checks for cascade matches; otherwise
    /// the action moves to ProcessCombos.
    /// </summary>
    private void FillGrid()
    {
        bool hasEmpty = false;
        GoTweenFlow tweenFlow = new GoTweenFlow();
        grid.Fill(bombsToDrop, GetRandomOutlawElement());
        int maxRowCreated = 0;
        // Scans six columns by five rows from the last cell backwards. maxRowCreated is not reset
        // per column. Example: empty rows 4 and 3 in column 5 get delays 0 and 1 step, and a lone
        // empty row 2 in column 4 then gets 2 steps.
        for (int column = 6; column > 0; column--)
        {
            for (int row = 5; row > 0; row--)
            {
                GridItemView itemView = gridView.GetItem(column - 1, row - 1);
                if (itemView == null)
                {
                    if (row - 1 > maxRowCreated)
                    {
                        maxRowCreated = row - 1;
                    }
                    hasEmpty = true;
                    float delay = (maxRowCreated - (row - 1)) * GridView.DROP_DELAY;
                    tweenFlow.insert(delay, gridView.AddItem(column - 1, row - 1, grid.GetItem(column - 1, row - 1), true));
                }
            }
        }
        if (hasEmpty)
        {
            tweenFlow.setOnCompleteHandler(OnFillGridComplete);
            tweenFlow.play();
        }
        else
        {
            tweenFlow.destroy();
            ProcessCombos();
        }
    }

    /// <summary>
    /// New items may form matches, so a fresh ProcessMatches pass starts. This is the cascade loop
    /// of one action.
    /// </summary>
    private void OnFillGridComplete(AbstractGoTween tween)
    {
        tween.destroy();
        ProcessMatches();
    }

    /// <summary>
    /// Ends the resolving phase and locks the grid. With a combo above 1, healing and each card's
    /// damage are scaled by 1 + combo x comboActionMultiplier. Example: combo 3 and multiplier 0.1
    /// give 1.3, so 50 healing shows 65 and a card with 60 shows 78. Healing and attacks run when
    /// the tweens finish, or at once if nothing animates.
    /// </summary>
    private void ProcessCombos()
    {
        gridView.ShowDisabledPanel();
        if (combo > 1)
        {
            OutlawGroup.ApplyCombo(combo);
            GoTweenFlow tweenFlow = new GoTweenFlow();
            float comboMultiplier = combo * adminModel.comboActionMultiplier;
            if (totalHealedHP > 0)
            {
                float healedHP = (1.0f + comboMultiplier) * totalHealedHP;
                tweenFlow.insert(0, battleView.SetTextHealedHP(Mathf.CeilToInt(healedHP)));
                // The shown heal is rounded up but the stored one is rounded down. For example,
                // 45.5 shows 46 while 45 is applied.
                totalHealedHP = Mathf.FloorToInt(healedHP);
            }
            foreach (int outlawIndex in OutlawGroup.Outlaws.Keys)
            {
                BattleOutlawCardView battleOutlawCardView = battleView.GetOutlawCardView(outlawIndex);
                if (battleOutlawCardView.currentAttack > 0)
                {
                    float damage = battleOutlawCardView.currentAttack;
                    damage *= (1.0f + comboMultiplier);
                    tweenFlow.insert(0, battleOutlawCardView.SetComboTextAttack(Mathf.CeilToInt(damage), combo));
                    tweenFlow.insert(0, battleView.DrainComboMultiplierPercent(combo));
                }
            }
            if (tweenFlow.duration > 0)
            {
                tweenFlow.setOnCompleteHandler(OnProcessComboComplete);
                tweenFlow.play();
            }
            else
            {
                tweenFlow.destroy();
                ProcessHealing();
                ProcessAttacks();
            }
        }
        else
        {
            ProcessHealing();
            ProcessAttacks();
        }
        // Runs right away, not after the combo tweens, so the next action's match sounds start
        // again from the base pitch.
        battleView.battleAudioPlayer.ResetPitchCounter();
    }

    private void OnComboInit(AbstractGoTween tween)
    {
        battleView.battleAudioPlayer.PlayCombo();
    }

    private void OnProcessComboComplete(AbstractGoTween tween)
    {
        tween.destroy();

        ProcessHealing();
        ProcessAttacks();
    }

    /// <summary>
    /// Adds the action's healing, combo-scaled when a combo applied, to the squad and refreshes the
    /// HP bar.
    /// </summary>
    private void ProcessHealing()
    {
        OutlawGroup.IncreaseHP(totalHealedHP);
        battleView.SetHP(OutlawGroup.TotalHP, OutlawGroup.HPFill);
    }

    /// <summary>
    /// Runs the attacks in a coroutine so the cards get 0.25 s after the combo stage before the
    /// attacks begin.
    /// </summary>
    private void ProcessAttacks() {
        CoroutineManager.Instance.StartCoroutine (ProcessAttacksAfterDelay ());
    }

    private IEnumerator ProcessAttacksAfterDelay() {
        yield return new WaitForSeconds (0.25f);
        battleView.ClearMultiplier ();
        
		GoTweenFlow tweenFlow = new GoTweenFlow();
        float startTimeOffset = 0;
        // Each outlaw with attacks starts 0.25 s after the previous one. The offset grows even if
        // that outlaw's attacks produced no animation.
        foreach (int index in OutlawGroup.Outlaws.Keys)
        {
            BattleOutlaw battleOutlaw = OutlawGroup.GetOutlaw(index);
            if (battleOutlaw.Attacks.Count > 0)
            {
                GoTweenFlow attackTweenFlow = GetBattleOutlawAttackTweenFlow(battleOutlaw);
                if (attackTweenFlow != null && attackTweenFlow.duration > 0)
                {
                    tweenFlow.insert(startTimeOffset, attackTweenFlow);
                }
                startTimeOffset += 0.25f;
            }
        }
        // When everything is animated, OnAttackComplete clears the card texts before finishing.
        // Otherwise the action is finished right away.
        if (tweenFlow.duration > 0)
        {
            tweenFlow.setOnCompleteHandler(OnAttackComplete);
            tweenFlow.play();
        }
        else 
        {
            tweenFlow.destroy();
            ProcessAttackComplete();
        }
    }

    /// <summary>
    /// Combines all of an outlaw's queued attacks into one flow that starts together. Enemy HP is
    /// reduced while the tweens are built, so the model is up to date before anything plays. The
    /// attack list is always cleared and counted, even when no animation is produced, in which case
    /// null is returned.
    /// </summary>
    private GoTweenFlow GetBattleOutlawAttackTweenFlow(BattleOutlaw battleOutlaw)
    {
        GoTweenFlow tweenFlow = new GoTweenFlow();
        foreach (BattleOutlawAttack attack in battleOutlaw.Attacks)
        {
            GoTweenChain attackTweenChain = null;
            if (attack._Type == BattleOutlawAttackType.SIMPLE)
            {
                attackTweenChain = GetBattleOutlawAttackSimpleTweenChain(attack, battleOutlaw);
            }
            else
            {
                attackTweenChain = GetBattleOutlawAttackMultipleTweenChain(attack, battleOutlaw);
            }
            if (attackTweenChain != null && attackTweenChain.duration > 0)
            {
                tweenFlow.insert(0, attackTweenChain);
            }
        }
        actionAttacks += battleOutlaw.Attacks.Count;
        totalAttacks += battleOutlaw.Attacks.Count;
        battleOutlaw.ResetAttacks();
        if (tweenFlow.duration > 0)
        {
            return tweenFlow;
        }
        else
        {
            tweenFlow.destroy();
            return null;
        }
    }

    /// <summary>
    /// Targets the selected enemy, or the last selected one if nothing is selected now. Without
    /// either (-1), no damage is dealt and null is returned. When the target dies, a random living
    /// enemy becomes the new selection for the following attacks.
    /// </summary>
    private GoTweenChain GetBattleOutlawAttackSimpleTweenChain(BattleOutlawAttack attack, BattleOutlaw battleOutlaw)
    {
        int targetOutlawIndex = EnemyOutlawGroup.SelectedOutlawIndex != -1 ? EnemyOutlawGroup.SelectedOutlawIndex : EnemyOutlawGroup.LastSelectedOutlawIndex;
        if (targetOutlawIndex != -1)
        {
            BattleOutlawCardView battleOutlawCardView = battleView.GetOutlawCardView(battleOutlaw.Index);
            BattleEnemyOutlawView battleEnemyOutlawView = battleView.GetEnemyOutlawView(targetOutlawIndex);
            BattleEnemyOutlaw battleEnemyOutlaw = EnemyOutlawGroup.GetOutlaw(targetOutlawIndex);
            int damage = CalculateDamage(attack, battleOutlaw, battleEnemyOutlaw);
            battleEnemyOutlaw.HP -= damage;
            if (!battleEnemyOutlaw.IsAlive)
            {
                EnemyOutlawGroup.SelectedOutlawIndex = EnemyOutlawGroup.GetRandomAliveOutlawIndex();
            }
            GoTweenChain tweenChain = new GoTweenChain();
            GoTweenFlow tweenFlow = new GoTweenFlow();
            // The card's lunge and the projectile play together, and the damage tween on the enemy
            // follows them in the chain.
            tweenFlow.insert(0, battleOutlawCardView.GetAttackTween(battleEnemyOutlawView.transform.position));
            tweenFlow.insert(0, battleView.AddAttack(battleOutlawCardView.transform.position, battleEnemyOutlawView.transform.position, battleOutlaw._Outlaw._Outlaw._element));
            tweenChain.append(tweenFlow);
            tweenChain.append(battleEnemyOutlawView.GetDamageTween(battleEnemyOutlaw.HPFill, damage, battleOutlaw._Outlaw._Outlaw._element));
            return tweenChain;
        }
        else 
        {
            return null;
        }
    }

    /// <summary>
    /// Hits every living enemy at once, each with its own damage and HP bar tween. If none are
    /// alive, the last selected index is added only as the target of the card's lunge; the damage
    /// loop is bounded by the original zero count, so no damage is dealt.
    /// </summary>
    private GoTweenChain GetBattleOutlawAttackMultipleTweenChain(BattleOutlawAttack attack, BattleOutlaw battleOutlaw)
    {
        List<int> aliveOutlawIndexes = EnemyOutlawGroup.GetAliveOutlawIndexes();
        int amountOfAliveEnemyOutlaws = aliveOutlawIndexes.Count;
        if (amountOfAliveEnemyOutlaws == 0)
        {
            aliveOutlawIndexes.Add(EnemyOutlawGroup.LastSelectedOutlawIndex);
        }
        if (aliveOutlawIndexes.Count > 0)
        {
            BattleOutlawCardView battleOutlawCardView = battleView.GetOutlawCardView(battleOutlaw.Index);
            GoTweenChain tweenChain = new GoTweenChain();
            GoTweenFlow tweenFlow = new GoTweenFlow();
            tweenChain.append(battleOutlawCardView.GetAttackTween(battleView.GetEnemyOutlawView(aliveOutlawIndexes[0]).transform.position));
            tweenFlow.insert(0, battleView.AddMultipleAttack(battleOutlaw._Outlaw._Outlaw._element));
            for (int index = 0; index < amountOfAliveEnemyOutlaws; index++)
            {
                int enemyOutlawIndex = aliveOutlawIndexes[index];
                BattleEnemyOutlaw battleEnemyOutlaw = EnemyOutlawGroup.GetOutlaw(enemyOutlawIndex);
                int damage = CalculateDamage(attack, battleOutlaw, battleEnemyOutlaw);
                battleEnemyOutlaw.HP -= damage;
                if (!battleEnemyOutlaw.IsAlive)
                {
                    EnemyOutlawGroup.SelectedOutlawIndex = EnemyOutlawGroup.GetRandomAliveOutlawIndex();
                }
                BattleEnemyOutlawView battleEnemyOutlawView = battleView.GetEnemyOutlawView(enemyOutlawIndex);
                tweenFlow.insert(0, battleEnemyOutlawView.GetDamageTween(battleEnemyOutlaw.HPFill, damage, battleOutlaw._Outlaw._Outlaw._element));
            }
            tweenChain.append(tweenFlow);
            return tweenChain;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Damage = max(minDamage, ceil((1 - defense/maxDefense) x (base x attack bonus x guild bonus -
    /// armor) x defense bonus)). Example: base 60, attack bonus 1.5, guild bonus 1.1, armor 9 gives
    /// 90. Defense 20 of 100 with a defense bonus of 1 gives ceil(0.8 x 90) = 72. Each result is
    /// also added to totalDamage.
    /// </summary>
    private int CalculateDamage(BattleOutlawAttack attack, BattleOutlaw battleOutlaw, BattleEnemyOutlaw battleEnemyOutlaw)
    {
        TokenAdminModel adminModel = AppModel.Instance.AdminModel;
        float attackBonusFactor = 1.0f;
        // The elemental advantage applies only when the attacker's element lists the enemy's
        // element as its _attackBonusAgainst. The defensive one works the same way from the
        // enemy's side.
        if (battleOutlaw._Outlaw._Outlaw._element._attackBonusAgainst == battleEnemyOutlaw._Outlaw._Outlaw._element)
        {
            attackBonusFactor = battleOutlaw._Outlaw._Outlaw._element.attackBonusFactor;
        }
        float defenseBonusFactor = 1.0f;
        if (battleEnemyOutlaw._Outlaw._Outlaw._element._defenseBonusAgainst == battleOutlaw._Outlaw._Outlaw._element)
        {
            defenseBonusFactor = battleEnemyOutlaw._Outlaw._Outlaw._element.defenseBonusFactor;
        }
        float defense = (float)battleEnemyOutlaw._Outlaw.Defense / adminModel.maxDefense;
        // The defence ratio is clamped at zero only, so a negative defence value cannot raise the
        // damage.
        defense = Mathf.Max(defense, 0.0f);
        float multiplierElementBonus = 1.0f;
        if (guildElements != null)
        {
            SMElement element = battleOutlaw._Outlaw._Outlaw._element;
            int index = 0;
            foreach (SMElement guildElement in guildElements)
            {
                // Every guild entry equal to the attacker's element multiplies its bonus in, so
                // the factor stays 1 when there is no guild or no match.
                if (guildElement == element)
                {
                    multiplierElementBonus *= guildElementBonus[index];
                }
                index++;
            }
        }
        float attackDamageRaw = attack.Damage * attackBonusFactor * multiplierElementBonus - battleEnemyOutlaw.Armor;
        int damage = Mathf.CeilToInt((1.0f - defense) * attackDamageRaw * defenseBonusFactor);
        damage = Mathf.Max(damage, adminModel.minDamage);
        totalDamage += damage;
        return damage;
    }

    /// <summary>
    /// Clears the attack numbers on all cards once every attack animation has finished, then
    /// completes the action.
    /// </summary>
    private void OnAttackComplete(AbstractGoTween tween)
    {
        tween.destroy();
        foreach (int outlawIndex in OutlawGroup.Outlaws.Keys)
        {
            BattleOutlawCardView battleOutlawCardView = battleView.GetOutlawCardView(outlawIndex);
            battleOutlawCardView.ClearTextAttack();
        }
        ProcessAttackComplete();
    }

    /// <summary>
    /// Always reports ACTION_COMPLETE. A normal action records its statistics, resets the
    /// per-action counters, and then, if the enemies are not all dead and time has not run out,
    /// runs passive abilities, advances squad turns and hands over to the enemy. An active ability
    /// keeps the player's turn: nothing is reset and control returns to WaitForAction unless the
    /// battle ended.
    /// </summary>
    private void ProcessAttackComplete()
    {
        EventManager.DispatchEvent(this, "BattleEvent.ACTION_COMPLETE", new Dictionary<string, object>
            {
                { "actionAttacks", actionAttacks }
            });
        if (State != BattleState.PERFORMING_ACTIVE_ABILITY)
        {
            totalActions++;
            totalMatches += turnMatches.Count;
            totalCombos += combo;
            actionAttacks = 0;
            highestCombo = Math.Max(highestCombo, combo);
            combo = 0;
            totalHealedHP = 0;
            battleView.ClearTextHealedHP();
            battleView.SetEnabledHealthParticleSystem(false);

            if (!CheckVictoryAndTimeout())
            {
                ProcessPassiveAbilities();
                OutlawGroup.NextTurn();
                UpdateOutlawAbilites();
                ProcessEnemyTurn();
            }
            // Cleared after ProcessPassiveAbilities has read it, and also when the action ended
            // the battle.
            turnMatches.Clear();
        }
        else
        {
            if (CheckVictoryAndTimeout())
            {
                return;
            }
            WaitForAction();
        }
    }

    /// <summary>
    /// Victory is checked first, so killing the last enemy wins the encounter even if the timer ran
    /// out during that action.
    /// </summary>
    private bool CheckVictoryAndTimeout()
    {
        List<int> aliveOutlawIndexes = EnemyOutlawGroup.GetAliveOutlawIndexes();
        if (aliveOutlawIndexes.Count == 0)
        {
            ProcessVictory();
            return true;
        }
        if (timeOut)
        {
            ProcessDefeat();
            return true;
        }
        return false;
    }

    /// <summary>
    /// For each leader whose passive is not yet applied and not permanent, the passive fires when
    /// all of its triggers hold. These are: a combo at least comboTrigger (if above 0), a match of
    /// every element in _matchTrigger (if any), and a heal match when matchHealTrigger is set. An
    /// empty trigger set fires right away.
    /// </summary>
    private void ProcessPassiveAbilities()
    {
        foreach (BattleOutlaw battleOutlaw in OutlawGroup.Outlaws.Values)
        {
            if (battleOutlaw.IsLeader && battleOutlaw.IsPassiveAbilityApplied == false)
            {
                List<SMElement> elements = new List<SMElement>();
                bool healed = false;
                // Builds the distinct elements matched this action and notes whether any heal
                // match happened.
                foreach (Match match in turnMatches) 
                {
                    if (match.IsElementType && !elements.Contains (match.Element)) {
                        elements.Add (match.Element);
                    } else if (match.IsHealType) {
                        healed = true;
                    }
                }
                SMPassiveAbility passiveAbility = battleOutlaw._Outlaw._Outlaw._passiveAbility;
                if (passiveAbility != null && !passiveAbility.permanent) 
                {
                    bool comboMatches = true;
                    if (passiveAbility.comboTrigger > 0)
                    {
                        comboMatches = combo >= passiveAbility.comboTrigger;
                    }
                    bool elementMatches = true;
                    SMElement[] matchTrigger = passiveAbility._matchTrigger;
                    if (matchTrigger != null && matchTrigger.Length > 0)
                    {
                        foreach (SMElement matchElement in matchTrigger)
                        {
                            if (!elements.Contains(matchElement))
                            {
                                elementMatches = false;
                                break;
                            }
                        }
                    }
                    if (elementMatches && passiveAbility.matchHealTrigger && !healed) 
                    {
                        elementMatches = false;
                    }
                    if (comboMatches && elementMatches)
                    {
                        ApplyPassiveAbility(battleOutlaw);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits the given number of seconds before the enemy acts. Used when an encounter starts with
    /// the enemy's turn.
    /// </summary>
    private IEnumerator DelayedProcessEnemyTurn(float delay) {
        yield return new WaitForSeconds (delay);
        ProcessEnemyTurn ();
    }

    /// <summary>
    /// Each living enemy counts down a turn. Those that are ready reset their countdown and strike:
    /// damage is taken from the squad at once, while the animation replays it. All build-ups play
    /// together first, then the hits follow one after another, each offset by
    /// enemyAttackStartTimeOffset. Every living enemy then advances its ability turn.
    /// </summary>
    private void ProcessEnemyTurn()
    {
        State = BattleState.PERFORMING_ENEMY_ACTION;
        GoTweenChain tweenChain = new GoTweenChain();
        GoTweenFlow tween1 = new GoTweenFlow();
        GoTweenFlow tween2 = new GoTweenFlow();
        List<int> aliveOutlawIndexes = EnemyOutlawGroup.GetAliveOutlawIndexes();
        int enemiesReadyToAttack = 0;
        foreach (int outlawIndex in aliveOutlawIndexes)
        {
            BattleEnemyOutlaw battleEnemyOutlaw = EnemyOutlawGroup.GetOutlaw(outlawIndex);
            BattleEnemyOutlawView battleEnemyOutlawView = battleView.GetEnemyOutlawView(outlawIndex);
            battleEnemyOutlaw.NextTurn();
            if (battleEnemyOutlaw.IsReadyToAttack)
            {
                battleEnemyOutlaw.ResetAttackTurns();
                battleEnemyOutlaw.GetActiveAbilityOrNull ();
                int damage = GetEnemyOutlawDamage(battleEnemyOutlaw);
                totalEnemyDamage += damage;
                // Once the squad's HP is gone, later ready enemies still count toward
                // totalEnemyDamage but deal no damage and get no animation.
                if (OutlawGroup.IsAlive)
                {
                    OutlawGroup.DecreaseHP(damage);
                    GoTween attackBuildUpTween = battleEnemyOutlawView.GetAttackBuildUpTween(battleView.barTransform.position);
                    tween1.insert(battleView.enemyAttackStartTimeOffset, attackBuildUpTween);
                    GoTween attackInTween = battleEnemyOutlawView.GetAttackInTween(battleView.barTransform.position);
                    GoTween attackOutTween = battleEnemyOutlawView.GetAttackOutTween(battleView.barTransform.position);
                    GoTween damageTween = battleView.GetDamageTween();
                    damageTween.setOnBeginHandler(OnEnemyAttackDamageBegin);
                    // Each hit takes a snapshot of the squad's HP right after its own damage, so
                    // the HP bar steps down once per hit as the animations play.
                    damageTween.customData = new HPInfo(OutlawGroup.TotalHP, OutlawGroup.HPFill);
                    GoTweenFlow attackTweenFlow = new GoTweenFlow();
                    attackTweenFlow.insert(0, attackInTween);
                    attackTweenFlow.insert(attackInTween.duration, damageTween);
                    attackTweenFlow.insert(attackInTween.duration, attackOutTween);
                    tween2.insert(enemiesReadyToAttack * battleView.enemyAttackStartTimeOffset, attackTweenFlow);
                    enemiesReadyToAttack++;
                }
            }
            battleEnemyOutlaw.HandleAbilityTurn();
        }
        tweenChain.append(tween1);
        tweenChain.append(tween2);
        if (tweenChain.duration > 0)
        {
            tweenChain.setOnCompleteHandler(OnEnemyTurnComplete);
            tweenChain.play();
        }
        else
        {
            tweenChain.destroy();
            ProcessEnemyTurnComplete();
        }
    }

    /// <summary>
    /// Damage = max(minDamage, ceil((1 - average squad defence / maxDefense) x enemy attack)).
    /// Example: average defence 30, maxDefense 100 and attack 50 give ceil(0.7 x 50) = 35.
    /// </summary>
    private int GetEnemyOutlawDamage(BattleEnemyOutlaw battleEnemyOutlaw)
    {
        float defense = OutlawGroup.AverageDefense / adminModel.maxDefense;
        defense = Mathf.Max(defense, 0.0f);
        int damage = Mathf.CeilToInt((1.0f - defense) * battleEnemyOutlaw._Outlaw.Attack);
        damage = Mathf.Max(damage, adminModel.minDamage);
        return damage;
    }

    /// <summary>
    /// True when one hit would take the squad's whole current HP.
    /// </summary>
    private bool SquadDiesOnAttack(int attackDamage)
    {
        return attackDamage >= OutlawGroup.TotalHP;
    }

    /// <summary>
    /// Marks enemies whose next hit would take the squad's whole current HP with the death icon,
    /// then sets up the attack icon in every case.
    /// </summary>
    private void SetAttackIconType(BattleEnemyOutlaw battleEnemyOutlaw, BattleEnemyOutlawView battleEnemyOutlawView)
    {
        if (SquadDiesOnAttack(GetEnemyOutlawDamage(battleEnemyOutlaw)))
        {
            battleEnemyOutlawView.SetAttackDeathIcon();
        }
        battleEnemyOutlawView.SetUpAttackIcon();
    }

    /// <summary>
    /// Applies the HP snapshot taken when the hit was queued, then plays the hit effect and a
    /// random enemy attack sound.
    /// </summary>
    private void OnEnemyAttackDamageBegin(AbstractGoTween tween)
    {
        HPInfo hpInfo = tween.customData as HPInfo;
        battleView.SetHP(hpInfo.hp, hpInfo.fill);
        battleView.ShowHitEffect();
        AudioManager.Instance.Execute(new PlayRandomFromList(AudioChannel.Effects, battleView.battleAudioPlayer.sfxEnemyAttacks, false));
    }

    private void OnEnemyTurnComplete(AbstractGoTween tween)
    {
        tween.destroy();
        ProcessEnemyTurnComplete();
    }

    /// <summary>
    /// Counts the enemy action, refreshes each living enemy's turn counter and the ability
    /// displays, then either ends the encounter in defeat (time out or zero HP) or returns control
    /// to the player.
    /// </summary>
    private void ProcessEnemyTurnComplete()
    {
        totalEnemyActions++;
        EventManager.DispatchEvent(this, "BattleEvent.ENEMY_ACTION_COMPLETE", null);
        List<int> aliveOutlawIndexes = EnemyOutlawGroup.GetAliveOutlawIndexes();
        foreach (int outlawIndex in aliveOutlawIndexes)
        {
            BattleEnemyOutlawView battleEnemyOutlawView = battleView.GetEnemyOutlawView(outlawIndex);
            BattleEnemyOutlaw battleEnemyOutlaw = EnemyOutlawGroup.GetOutlaw(outlawIndex);
            battleEnemyOutlawView.SetTextTurn (battleEnemyOutlaw.PendingAttackTurns);
        }
        UpdateOutlawAbilites();
        if (timeOut || OutlawGroup.TotalHP == 0)
        {
            ProcessDefeat();
        }
        else
        {
            WaitForAction();
        }
    }

    /// <summary>
    /// Applies a passive ability's attributes as permanent, zero-duration changes. The attribute,
    /// value and operation arrays must have the same, non-zero length, or nothing happens.
    /// Abilities that list _elements change every squad outlaw of those elements; others change
    /// only their owner.
    /// </summary>
    private void ApplyPassiveAbility(BattleOutlaw battleOutlaw)
    {
        SMPassiveAbility passiveAbility = battleOutlaw._Outlaw._Outlaw._passiveAbility;
        if (passiveAbility.attributes != null) 
        {
            int attributesCount = passiveAbility.attributes.Length;
            if (attributesCount > 0 && passiveAbility.attributeValues != null && passiveAbility.attributeValues.Length == attributesCount && passiveAbility.attributeOperation != null && passiveAbility.attributeOperation.Length == attributesCount) 
            {
                for (int i = 0; i < attributesCount; i++)
                {
                    SpecialAbilityAttribute attribute = new SpecialAbilityAttribute(passiveAbility.attributes[i], passiveAbility.attributeValues[i], passiveAbility.attributeOperation[i], 0, true, battleOutlaw._Outlaw);
                    if (passiveAbility._elements != null && passiveAbility._elements.Length > 0)
                    {
                        OutlawGroup.ApplySpecialAbilityAttribute(attribute, passiveAbility._elements.ToList());
                    }
                    else
                    {
                        battleOutlaw.ApplySpecialAbilityAttribute(attribute);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs an active ability outside the normal drag flow. It resets the ability's charge, locks
    /// the grid, converts tiles, applies squad and enemy attributes, and then runs any attacks it
    /// queued through the usual attack pipeline. State is set to PERFORMING_ACTIVE_ABILITY first,
    /// so ProcessAttackComplete returns control to the player instead of starting an enemy turn.
    /// </summary>
    private void RunActiveAbility(BattleOutlaw battleOutlaw)
    {
        GoTweenFlow tweenFlow = new GoTweenFlow();
        SMActiveAbility activeAbility = battleOutlaw._Outlaw._Outlaw._activeAbility;
        battleOutlaw.ResetActiveAbilityTurns();
        State = BattleState.PERFORMING_ACTIVE_ABILITY;
        gridView.DisableDrag();
        gridView.ShowDisabledPanel();
        List<GridItemConversion> conversions = null;
        // Conversion rules, checked in this order. Into heal from _convertFrom. From heal into
        // _convertTo. From heal into the owner's element. From _convertFrom into _convertTo.
        // Otherwise from _convertFrom into the owner's element. Each converted cell's view is then
        // redrawn from the model.
        if (activeAbility.convertFromHeal || (activeAbility._convertFrom != null && activeAbility._convertFrom.Length > 0))
        {
            if (activeAbility.convertToHeal)
            {
                conversions = grid.ConvertToHeal(activeAbility._convertFrom.ToList());
            }
            else if (activeAbility.convertFromHeal && activeAbility._convertTo != null && activeAbility._convertTo.Length > 0)
            {
                conversions = grid.ConvertFromHeal(activeAbility._convertTo.ToList());
            }
            else if (activeAbility.convertFromHeal)
            {
                conversions = grid.ConvertFromHeal(battleOutlaw._Outlaw._Outlaw._element);
            }
            else if (activeAbility._convertTo != null && activeAbility._convertTo.Length > 0)
            {
                conversions = grid.ConvertToElement(activeAbility._convertFrom.ToList(), activeAbility._convertTo.ToList());
            }
            else
            {
                conversions = grid.ConvertToElement(activeAbility._convertFrom.ToList(), battleOutlaw._Outlaw._Outlaw._element);
            }
            if (conversions != null)
            {
                foreach (GridItemConversion conversion in conversions)
                {
                    gridView.ConvertItem(conversion.Column, conversion.Row, grid.GetItem(conversion.Column, conversion.Row));
                }
            }
        }
        if (activeAbility.attributes != null)
        {
            int attributesCount = activeAbility.attributes.Length;
            // All four arrays must have the same, non-zero length. HP attributes always act on the
            // whole squad and refresh the HP bar. Others act on the squad members of
            // _multipleTargetElements (or the whole squad when that is null) for multi-target
            // abilities, and on the owner alone otherwise.
            if (attributesCount > 0 && activeAbility.attributeValues != null && activeAbility.attributeValues.Length == attributesCount 
                && activeAbility.attributeOperation != null && activeAbility.attributeOperation.Length == attributesCount 
                && activeAbility.attributeDuration != null && activeAbility.attributeDuration.Length == attributesCount) 
            {
                for (int i = 0; i < attributesCount; i++)
                {
                    SpecialAbilityAttribute attribute = new SpecialAbilityAttribute(activeAbility.attributes[i], activeAbility.attributeValues[i], activeAbility.attributeOperation[i], activeAbility.attributeDuration[i], false, battleOutlaw._Outlaw);
                    if (attribute._Type == "HP")
                    {
                        OutlawGroup.ApplySpecialAbilityAttribute(attribute, null);
                        battleView.SetHP(OutlawGroup.TotalHP, OutlawGroup.HPFill);
                    }
                    else if (activeAbility.multipleTarget)
                    {
                        OutlawGroup.ApplySpecialAbilityAttribute(attribute, activeAbility._multipleTargetElements != null ? activeAbility._multipleTargetElements.ToList() : null);
                    }
                    else
                    {
                        battleOutlaw.ApplySpecialAbilityAttribute(attribute);
                    }
                }
            }
        }
        if (activeAbility.enemyAttributes != null)
        {
            int attributesCount = activeAbility.enemyAttributes.Length;
            if (attributesCount > 0 && activeAbility.enemyAttributeValues != null && activeAbility.enemyAttributeValues.Length == attributesCount 
                && activeAbility.enemyAttributeOperation != null && activeAbility.enemyAttributeOperation.Length == attributesCount 
                && activeAbility.enemyAttributeDuration != null && activeAbility.enemyAttributeDuration.Length == attributesCount) 
            {
                for (int i = 0; i < attributesCount; i++)
                {
                    SpecialAbilityAttribute attribute = new SpecialAbilityAttribute(activeAbility.enemyAttributes[i], activeAbility.enemyAttributeValues[i], activeAbility.enemyAttributeOperation[i], activeAbility.enemyAttributeDuration[i], false, battleOutlaw._Outlaw);
                    // Non-HP enemy attributes change the targeted group or only the selected
                    // enemy. An HP attribute is turned into an attack of size |value|, so a value
                    // of -120 queues a 120-damage attack from this outlaw.
                    if (attribute._Type != "HP")
                    {
                        if (activeAbility.multipleTarget)
                        {
                            EnemyOutlawGroup.ApplySpecialAbilityAttribute(attribute, activeAbility._multipleTargetElements != null ? activeAbility._multipleTargetElements.ToList() : null);
                        }
                        else if (EnemyOutlawGroup.SelectedOutlaw != null)
                        {
                            EnemyOutlawGroup.SelectedOutlaw.ApplySpecialAbilityAttribute(attribute);
                        }
                    }
                    else
                    {
                        if (activeAbility._multipleTargetElements == null) 
                        {
                            battleOutlaw.AddAttack(new BattleOutlawAttack(activeAbility.multipleTarget ? BattleOutlawAttackType.MULTIPLE : BattleOutlawAttackType.SIMPLE, (int)Mathf.Abs(attribute.Value)));
                        }
                        else 
                        {
                            // With target elements set, the attack is queued only if at least one
                            // living enemy has one of those elements.
                            bool addEnemyOutlaw = false;
                            foreach (BattleEnemyOutlaw enemyOutlaw in EnemyOutlawGroup.Outlaws) 
                            {
                                if (enemyOutlaw.IsAlive && activeAbility._multipleTargetElements.Contains (enemyOutlaw._Outlaw._Outlaw._element)) 
                                {
                                    addEnemyOutlaw = true;
                                    break;
                                }
                            }
                            if (addEnemyOutlaw) 
                            {
                                battleOutlaw.AddAttack(new BattleOutlawAttack(activeAbility.multipleTarget ? BattleOutlawAttackType.MULTIPLE : BattleOutlawAttackType.SIMPLE, (int)Mathf.Abs(attribute.Value)));
                            }
                        }
                    }
                }
            }
        }
        AudioManager.Instance.PlayEffect(battleView.battleAudioPlayer.sfxAbility, false);
        if (tweenFlow.duration > 0)
        {
            tweenFlow.setOnCompleteHandler(OnRunActiveAbilityComplete);
            tweenFlow.play();
        }
        else
        {
            tweenFlow.destroy();
            ProcessActiveAbilityComplete();
        }

        LogAnalyticEvent("BATTLE", "ACTIVE_ABILITY");

    }

    private void OnRunActiveAbilityComplete(AbstractGoTween tween)
    {
        if (tween != null)
        {
            tween.destroy();
        }
        ProcessActiveAbilityComplete();
    }

    /// <summary>
    /// Refreshes the ability displays and runs any attacks the ability queued. When
    /// ProcessAttackComplete is reached, it sees the ability state and keeps the player's turn.
    /// </summary>
    private void ProcessActiveAbilityComplete()
    {
        UpdateOutlawAbilites();
        ProcessAttacks();
    }

    /// <summary>
    /// Ends the encounter in defeat: notifies listeners, stops tile flashing and shows the defeat
    /// panel, whose buttons lead to the continue or game-over paths.
    /// </summary>
    private void ProcessDefeat()
    {
        State = BattleState.DEFEAT;
        EventManager.DispatchEvent(this, "BattleEvent.DEFEAT", null);
        gridView.StopAllItemFlashAnimation();
        battleView.ShowDefeatPanel();
    }

    /// <summary>
    /// Victory handling runs as a coroutine so it can wait for the battle view's animations to
    /// finish first.
    /// </summary>
    private void ProcessVictory()
    {
        CoroutineManager.Instance.StartCoroutine(CheckAllAnimationCompleteForProcessVictory());
    }

    private IEnumerator CheckAllAnimationCompleteForProcessVictory()
    {
        // A battle destroyed before the coroutine starts does nothing. The check runs only once,
        // before the waiting loop.
        if (State == BattleState.DESTROYED) 
        {
            yield break;
        }
        while (battleView.IsAnimating)
        {
            yield return new WaitForEndOfFrame();
        }
        // The last encounter reports the win to the server, with the grid's random-item statistics
        // and the borrowed leader's tokens. Any earlier encounter moves to the next one in
        // INTER_ENCOUNTER state, which pauses the timer and input.
        if (Mission.IsMissionComplete)
        {
            State = BattleState.VICTORY;
            PlatformSocialManager.UpdateAchievement("ComboCount1", highestCombo);
            PlatformSocialManager.UpdateAchievement("ComboCount2", highestCombo);
            PlatformSocialManager.UpdateAchievement("ComboCount3", highestCombo);
            ServiceManager.CallBattleMissionCompleteService(OnCallBattleMissionCompleteServiceResponse, true, externalLeader != null ? externalLeader.Tokens : 0, grid.RandomItemCount, grid.RandomItemValuesSum, Mission.CurrentEncounterIndex);
        }
        else
        {
            State = BattleState.INTER_ENCOUNTER;
            NextEncounter();
        }
    }

    /// <summary>
    /// Refreshes the ability state shown on every squad card and on each living enemy.
    /// </summary>
    private void UpdateOutlawAbilites()
    {
        foreach ( var outlawIndex  in OutlawGroup.Outlaws.Keys)
        {
            BattleOutlaw battleOutlaw = OutlawGroup.Outlaws[outlawIndex];
            BattleOutlawCardView battleOutlawCardView = battleView.GetOutlawCardView(outlawIndex);
            battleOutlawCardView.UpdateAbilityAttributes(battleOutlaw);
        }
        List<int> aliveOutlawIndexes = EnemyOutlawGroup.GetAliveOutlawIndexes();
        foreach ( var outlawIndex  in aliveOutlawIndexes)
        {
            BattleEnemyOutlaw battleEnemyOutlaw = EnemyOutlawGroup.Outlaws[outlawIndex];
            BattleEnemyOutlawView battleEnemyOutlawView = battleView.GetEnemyOutlawView(outlawIndex);
            battleEnemyOutlawView.UpdateAbilityAttributes(battleEnemyOutlaw);
        }
    }

    /// <summary>
    /// Pauses input behind the exit pop-up and remembers whether dragging was on. The lose-items
    /// warning appears only when outlaws have already dropped in this mission.
    /// </summary>
    public void ShowExitPopup()
    {
        wasDragEnabled = GridView.IsDragEnabled;
        gridView.DisableDrag();
        GameObject exitPopUpGameObject = GameObjectUtils.InstantiatePrefab("Battle/BattleExitPopUp", "BattleExitPopUp", App.RootCanvas.background);
        bool showWarning = Mission.DropCount > 0;
        exitPopUpGameObject.GetComponent<BattleExitPopUpView>().Init(
            LocalisationManager.Get("yes"),
            LocalisationManager.Get("no"),
            LocalisationManager.Get("exit_mission"),
            LocalisationManager.Get("confirmation_prompt"),
            showWarning ? LocalisationManager.Get("exit_mission_lose_items") : string.Empty,
            Mission);
    }

    /// <summary>
    /// Script action: shows a pointer over the given cells and restricts dragging to them. Entry i
    /// of columns pairs with entry i of rows. Values arrive as objects and are converted with
    /// Convert.ToInt32, so the lists must be the same length and hold numbers.
    /// </summary>
    public void ShowDragPointerAndRestrict(List<object> columns, List<object> rows)
    {
        List<Vector3> itemPositions = new List<Vector3>();
        List<int> intColumns = columns.Select(s => Convert.ToInt32(s)).ToList();
        List<int> intRows = rows.Select(s => Convert.ToInt32(s)).ToList();
        for (int index = 0; index < intColumns.Count; index++)
        {
            GridItemView item = gridView.GetItem(intColumns[index], intRows[index]);
            itemPositions.Add(item.transform.position);
        }
        gridView.RestrictDrag(intColumns, intRows);
        battleView.ShowDragPointer(itemPositions);
    }

    /// <summary>
    /// Script action that undoes ShowDragPointerAndRestrict: removes the drag restriction and hides
    /// the pointer.
    /// </summary>
    public void HideDragPointerAndUnrestrict()
    {
        gridView.UnrestrictDrag();
        battleView.HideDragPointer();
    }

    private void Disable()
    {

    }

    private void Enable()
    {

    }

    /// <summary>
    /// Logs the quit and switches to the menu music; this handler does not leave the scene itself.
    /// </summary>
    private void OnBattleViewExitPopUpAccept(object source, Dictionary<string, object> data)
    {
        LogAnalyticEvent("BATTLE", "BATTLE_QUIT");
        SwitchToMenuMusic();
    }

    private void SwitchToMenuMusic () {
        AudioManager.Instance.Execute(new CrossFade(AudioChannel.Music, "menu_loop_155bpm", 0, 0.4f, 0.4f));
    }

    /// <summary>
    /// Turns dragging back on after 0.25 s only if it was on when the pop-up opened.
    /// </summary>
    private void OnBattleViewExitPopUpCancel(object source, Dictionary<string, object> data)
    {
        if (wasDragEnabled)
        {
            CoroutineManager.Instance.StartCoroutine(gridView.DelayedEnableDrag(0.25f));
        }
    }

    /// <summary>
    /// Taps on a squad card count only while waiting for the player. The ability pop-up shows
    /// whether the ability is charged and how many turns remain, and dragging stays off until it
    /// closes.
    /// </summary>
    private void OnBattleViewOutlawTap(object source, Dictionary<string, object> data)
    {
        if (State == BattleState.WAITING_FOR_ACTION)
        {
            BattleOutlawCardView battleOutlawCardView = source as BattleOutlawCardView;
            int index = battleOutlawCardView.Index;
            BattleOutlaw battleOutlaw = OutlawGroup.GetOutlaw(index);
            if (battleOutlaw.HasActiveAbility)
            {
                SMActiveAbility activeAbility = battleOutlaw._Outlaw._Outlaw._activeAbility;
                gridView.DisableDrag();
                battleView.ShowActiveAbilityPopUp(index, battleOutlaw.IsActiveAbilityCharged, LocalisationManager.Get(activeAbility._nameKey.Id), LocalisationManager.Get(activeAbility._descKey.Id), battleOutlaw.PendingActiveAbilityTurns);
            }
        }
    }

    /// <summary>
    /// A tap on a living enemy makes it the target of the next simple attacks; taps on dead enemies
    /// are ignored.
    /// </summary>
    private void OnBattleViewEnemyOutlawTap(object source, Dictionary<string, object> data)
    {
        if (IsActiveState)
        {
            BattleEnemyOutlawView battleEnemyOutlawView = source as BattleEnemyOutlawView;
            BattleEnemyOutlaw battleEnemyOutlaw = EnemyOutlawGroup.GetOutlaw(battleEnemyOutlawView.Index);
            if (battleEnemyOutlaw.IsAlive)
            {
                EnemyOutlawGroup.SelectedOutlawIndex = battleEnemyOutlawView.Index;
                UpdateSelectedEnemyOutlawView();
            }
        }
    }

    /// <summary>
    /// Runs the chosen outlaw's active ability straight from the pop-up's index, without checking
    /// IsActiveAbilityCharged again here.
    /// </summary>
    private void OnBattleActiveAbilityPopUpAccept(object source, Dictionary<string, object> data)
    {
        int outlawIndex = (source as BattleActiveAbilityPopUpView).Index;
        BattleOutlaw battleOutlaw = OutlawGroup.GetOutlaw(outlawIndex);
        RunActiveAbility(battleOutlaw);
    }

    /// <summary>
    /// Turns dragging back on only if the battle is still waiting for the player, since accepting
    /// the ability changes the state first.
    /// </summary>
    private void OnBattleActiveAbilityPopUpClose(object source, Dictionary<string, object> data)
    {
        if (State == BattleState.WAITING_FOR_ACTION)
        {
            gridView.EnableDrag();
        }
    }

    /// <summary>
    /// Direct trigger from a card: the ability runs only when it is charged.
    /// </summary>
    private void OnRunActiveAbility(object source, Dictionary<string, object> data)
    {
        BattleOutlawCardView battleOutlawCardView = source as BattleOutlawCardView;
        BattleOutlaw battleOutlaw = OutlawGroup.GetOutlaw(battleOutlawCardView.Index);
        if (battleOutlaw.IsActiveAbilityCharged)
        {
            RunActiveAbility(battleOutlaw);
        }
    }
    
    /// <summary>
    /// A valid move starts the action. It resets the per-action matches and element damage, then
    /// enters the match cascade.
    /// </summary>
    private void OnBattleViewDragComplete(object source, Dictionary<string, object> data)
    {
        if (!IsActiveState)
        {
            return;
        }
        State = BattleState.PERFORMING_ACTION;
        turnMatches.Clear();
        List<string> keys = elementDamage.Keys.ToList();
        foreach (string key in keys)
        {
            elementDamage[key] = 0;
        }
        currentMaxDamage = 0;
        currentMaxDamageElement = string.Empty;
        ProcessMatches();
    }

    /// <summary>
    /// An invalid move restores the grid to the WaitForAction snapshot and redraws only the cell
    /// views whose item no longer matches the model.
    /// </summary>
    private void OnBattleViewDragFailed(object source, Dictionary<string, object> data)
    {
        grid.Restore();

        for(int column=0;column<Grid.COLUMNS;column++)
        {
            for (int row = 0; row < Grid.ROWS; row++)
            {
                GridItemView itemView = gridView.GetItem(column, row);
                GridItem item = grid.GetItem(column, row);
                if (itemView.item != item)
                {
                    itemView.Convert(item);
                }
            }
        }

        WaitForAction();
    }

    /// <summary>
    /// Loot for a dead enemy, checked per index. It can drop an outlaw coffin, oil and cobalt
    /// independently, so one enemy can give all three. Oil and cobalt count only when the pool
    /// entry's amount is above zero.
    /// </summary>
    private void OnBattleViewEnemyOutlawDead(object source, Dictionary<string, object> data)
    {
        AudioManager.Instance.Execute(new PlayRandomFromList(AudioChannel.Effects, battleView.battleAudioPlayer.sfxEnemyOutlawDead, false));
        BattleEnemyOutlawView handlerBattleEnemyOutlawView = source as BattleEnemyOutlawView;
        int outlawIndex = handlerBattleEnemyOutlawView.Index;
        if (Mission.GetOutlawDropIndexes(encounter.Id).Contains(outlawIndex))
        {
            handlerBattleEnemyOutlawView.ShowCoffin();
            Mission.AddDroppedOutlaw(encounter.Id, outlawIndex);
            Mission.IncreaseDropCount();
            EventManager.DispatchEvent(this, "BattleEvent.OUTLAW_DROP", null);
        }
        if (Mission.GetOilDropIndex(encounter.Id) == outlawIndex && Mission.GetDropPoolOutlaws(encounter.Id)[outlawIndex].dropOil > 0)
        {
            Mission.IncreaseOil(Mission.GetDropPoolOutlaws(encounter.Id)[outlawIndex].dropOil);
            battleView.SetTextOil(Mission.Oil);
            handlerBattleEnemyOutlawView.showOilAnimationOnDeath = true;
            EventManager.DispatchEvent(this, "BattleEvent.OIL_DROP", null);
        }
        if (Mission.GetCobaltDropIndex(encounter.Id) == outlawIndex && Mission.GetDropPoolOutlaws(encounter.Id)[outlawIndex].dropCobalt > 0)
        {
            Mission.IncreaseCobalt(Mission.GetDropPoolOutlaws(encounter.Id)[outlawIndex].dropCobalt);
            battleView.SetTextCobalt(Mission.Cobalt);
            handlerBattleEnemyOutlawView.showCobaltAnimationOnDeath = true;
            EventManager.DispatchEvent(this, "BattleEvent.COBALT_DROP", null);
        }
    }

    /// <summary>
    /// Offers a continue. With enough cobalt the player is asked to confirm; otherwise the shop is
    /// offered when that scene is enabled, or a notice is shown. The prompt listeners are added
    /// here and removed by whichever prompt handler runs.
    /// </summary>
    private void OnBattleViewDefeatPanelAccept(object source, Dictionary<string, object> data)
    {
        EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
        EventManager.AddListener("AppViewEvent.PROMPT_CANCEL", OnPromptPopUpCancel);
        if (user.Cobalt >= adminModel.battleContinueCobaltCost)
        {
            ViewUtils.ShowPromptPopUp(CONTINUE_FOR_COBALT_CONFIRMATION_PROMPT_POP_UP_ID, false, LocalisationManager.Get("confirmation_prompt"), LocalisationManager.Get("yes"), LocalisationManager.Get("no"), true);
        }
        else if (SceneManager.IsSceneEnabled(Scene.SHOP))
        {
            ViewUtils.ShowPromptPopUp(GO_TO_SHOP_PROMPT_POP_UP_ID, false, LocalisationManager.Get("not_enough_cobalt_buy_prompt"), LocalisationManager.Get("yes"), LocalisationManager.Get("no"), true);
        }
        else
        {
            ViewUtils.ShowPromptPopUp(NOT_ENOUGH_COBALT_PROMPT_POP_UP_ID, false, LocalisationManager.Get("not_enough_cobalt_prompt"), LocalisationManager.Get("ok"), true);
        }
    }

    private void OnBattleViewDefeatPanelCancel(object source, Dictionary<string, object> data)
    {
        OnGameOver();
    }

    /// <summary>
    /// Handles the prompt chosen on the defeat panel. Confirm calls the continue service; the shop
    /// option waits for the shop to close; the not-enough-cobalt notice ends the game.
    /// </summary>
    private void OnPromptPopUpAccept(object source, Dictionary<string, object> data)
    {
        EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
        EventManager.RemoveListener("AppViewEvent.PROMPT_CANCEL", OnPromptPopUpCancel);
        PromptPopUpView popup = source as PromptPopUpView;
        switch (popup.Id)
        {
            case CONTINUE_FOR_COBALT_CONFIRMATION_PROMPT_POP_UP_ID:
                ServiceManager.CallBattleMissionContinueService(OnCallBattleMissionContinueServiceResponse);
                break;
            case GO_TO_SHOP_PROMPT_POP_UP_ID :
                EventManager.AddListener("ShopEvent.PANEL_CLOSE", OnShopPanelClose);
                ViewUtils.ShowShopPanel();
                break;
            case NOT_ENOUGH_COBALT_PROMPT_POP_UP_ID :
                OnGameOver();
                break;
        }
    }

    /// <summary>
    /// After the shop closes, the defeat panel returns so the player can try to continue again,
    /// except in tutorial missions.
    /// </summary>
    private void OnShopPanelClose(object source, Dictionary<string, object> data)
    {
        EventManager.RemoveListener("ShopEvent.PANEL_CLOSE", OnShopPanelClose);
        if (!Mission._Mission.tutorial)
        {
            battleView.ShowDefeatPanel();
        }
    }

    /// <summary>
    /// Declining the continue or the shop ends the game.
    /// </summary>
    private void OnPromptPopUpCancel(object source, Dictionary<string, object> data)
    {
        EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
        EventManager.RemoveListener("AppViewEvent.PROMPT_CANCEL", OnPromptPopUpCancel);
        PromptPopUpView popup = source as PromptPopUpView;
        switch (popup.Id)
        {
            case CONTINUE_FOR_COBALT_CONFIRMATION_PROMPT_POP_UP_ID:
            case GO_TO_SHOP_PROMPT_POP_UP_ID:
                OnGameOver();
                break;
        }
    }

    /// <summary>
    /// Shows the game-over screen. When its tips close, CompleteMission reports the loss.
    /// </summary>
    private void OnGameOver()
    {
        battleView.HideMenuButton();
        EventManager.AddListener("BattleEvent.ON_TIPS_CLOSE", CompleteMission);
        battleView.ShowGameOver();
    }

    /// <summary>
    /// Removes its own listener, switches music and reports the mission as not won, with no tokens.
    /// </summary>
    private void CompleteMission(object source, Dictionary<string, object> data)
    {
        EventManager.RemoveListener("BattleEvent.ON_TIPS_CLOSE", CompleteMission);
        SwitchToMenuMusic();
        ServiceManager.CallBattleMissionCompleteService(OnCallBattleMissionCompleteServiceResponse, false, 0, grid.RandomItemCount, grid.RandomItemValuesSum, Mission.CurrentEncounterIndex);
    }

    /// <summary>
    /// Forces a win without playing: sets VICTORY, submits highestCombo 30 to the three combo
    /// achievements and reports completion like a normal final victory.
    /// </summary>
    public void AdminCompleteMission()
    {
        State = BattleState.VICTORY;
        highestCombo = 30;
        PlatformSocialManager.UpdateAchievement("ComboCount1", highestCombo);
        PlatformSocialManager.UpdateAchievement("ComboCount2", highestCombo);
        PlatformSocialManager.UpdateAchievement("ComboCount3", highestCombo);
        ServiceManager.CallBattleMissionCompleteService(OnCallBattleMissionCompleteServiceResponse, true, externalLeader != null ? externalLeader.Tokens : 0, grid.RandomItemCount, grid.RandomItemValuesSum, Mission.CurrentEncounterIndex);
    }

    private void ExitMission()
    {
        EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST", null);
    }

    /// <summary>
    /// Runs after the continue service call: takes the continue cost from the local cobalt balance,
    /// then resumes the encounter with full HP.
    /// </summary>
    private void OnCallBattleMissionContinueServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
    {
        AppModel.Instance._User.ConsumeCobalt(AppModel.Instance.AdminModel.battleContinueCobaltCost);
        ContinueEncounter();
    }

    /// <summary>
    /// A response without a data dictionary is ignored. On victory, the user's level, XP and owned
    /// outlaw ids are captured before user.Parse so BattleVictory can show what changed. On defeat,
    /// a mission that collected no outlaws and no oil just exits; otherwise a BattleLoss is passed
    /// to the area scene.
    /// </summary>
    private void OnCallBattleMissionCompleteServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
    {
        Dictionary<string, object> data = responseData as Dictionary<string, object>;
        if (data != null)
        {
            if (State == BattleState.VICTORY)
            {
                int previousUserLevel = user.Level;
                int previousUserXP = user.XP;
                List<string> previousUserOutlawIds = PersistentModelManager.persistentModel.GetOwnedOutlawIdClone();
                user.Parse(data["user"] as Dictionary<string, object>);
                if (user.HasGuild) 
                {
                    if (data.ContainsKey("warfare")) 
                    {
                        user.Guild.Warfare.Parse (data["warfare"] as Dictionary<string, object>);
                    }
                    if (data.ContainsKey("participation")) 
                    {
                        Participation participation = new Participation ();
                        participation.Parse(data["participation"] as Dictionary<string, object>);
                        AppModel.Instance._User.Guild.SetParticipation(participation);
                    }
                }
                battleVictory = new BattleVictory(Mission, previousUserLevel, previousUserXP, previousUserOutlawIds, previousUserInfamy);

                EventManager.DispatchEvent(this, "BattleEvent.VICTORY", null);
                LogAnalyticEvent("BATTLE", "BATTLE_VICTORY");
                RoosterManager.IncrementRooster(RoosterCategory.AREA, 1);
                battleView.HideMenuButton();
                battleView.ShowVictory();
                EventManager.AddListener("BattleEvent.ON_TIPS_CLOSE", ReturnToAreaScene);
            }
            else
            {
                SwitchToMenuMusic();
                user.IncrementConsecutiveLoses();
                if (Mission.DropCount == 0 && Mission.Oil == 0)
                {
                    ExitMission();
                }
                else
                {
                    List<string> previousUserOutlawIds = PersistentModelManager.persistentModel.GetOwnedOutlawIdClone();
                    BattleLoss battleLoss = new BattleLoss(Mission, previousUserOutlawIds);
                    // The loss result uses the same "battleVictory" key as a win, so the area
                    // scene reads both from one entry.
                    App.Instance.TryLoadSceneRequestDispatch(Scene.AREA, new Dictionary<string, object>() { { "battleVictory", battleLoss } });
                }
                LogAnalyticEvent("BATTLE", "BATTLE_DEFEAT");
            }
        }
    }

    private void ReturnToAreaScene(object source, Dictionary<string, object> data)
    {
        EventManager.RemoveListener("BattleEvent.ON_TIPS_CLOSE", ReturnToAreaScene);
        SwitchToMenuMusic();
        App.Instance.TryLoadSceneRequestDispatch(Scene.AREA, new Dictionary<string, object>() { { "battleVictory", battleVictory } });
    }

    /// <summary>
    /// Only failures of the continue and complete services are handled: the scene is left and a
    /// non-fatal error pop-up is shown.
    /// </summary>
    private void OnServiceError(object source, Dictionary<string, object> data)
    {
        ServiceError error = data["error"] as ServiceError;
        switch (error.ServiceName)
        {
            case "battle/mission/continue":
            case "battle/mission/complete":
                ExitMission();
                ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("non_fatal_error"));
                break;
        }
    }
    
    private void UnregisterDLSAliases()
    {
        DLSManager.Unregister("Battle:ShowDragPointerAndRestrict");
        DLSManager.Unregister("Battle:HideDragPointerAndUnrestrict");
        DLSManager.Unregister("BattleView:ShowOutlawCardViews");
        DLSManager.Unregister("BattleView:HideOutlawCardViews");
    }

    /// <summary>
    /// State becomes DESTROYED first, so a victory coroutine that has not started yet returns at
    /// once. Every listener this class may add is removed, including ones added only on some paths.
    /// The grid and item view pool are cleared and references are set to null. Instance keeps
    /// pointing at this object.
    /// </summary>
    public void Destroy()
    {
        State = BattleState.DESTROYED;

        EventManager.RemoveListener("BattleViewEvent.EXIT_POP_UP_ACCEPT", OnBattleViewExitPopUpAccept);
        EventManager.RemoveListener("BattleViewEvent.EXIT_POP_UP_CANCEL", OnBattleViewExitPopUpCancel);
        EventManager.RemoveListener("BattleViewEvent.WORLD_MOVEMENT_COMPLETE", OnBattleViewWorldMovementComplete);
        EventManager.RemoveListener("BattleViewEvent.OUTLAW_TAP", OnBattleViewOutlawTap);
        EventManager.RemoveListener("BattleViewEvent.ACTIVE_ABILITY_POP_UP_ACCEPT", OnBattleActiveAbilityPopUpAccept);
        EventManager.RemoveListener("BattleViewEvent.ACTIVE_ABILITY_POP_UP_CLOSE", OnBattleActiveAbilityPopUpClose);
        EventManager.RemoveListener("BattleViewEvent.ENEMY_OUTLAW_TAP", OnBattleViewEnemyOutlawTap);
        EventManager.RemoveListener("GridViewEvent.DRAG_COMPLETE", OnBattleViewDragComplete);
        EventManager.RemoveListener("GridViewEvent.DRAG_FAILED", OnBattleViewDragFailed);
        EventManager.RemoveListener("GridViewEvent.FALL_PROCESSING_COMPLETE", OnBattleViewFallComplete);
        EventManager.RemoveListener("BattleViewEvent.ENEMY_OUTLAW_DEAD", OnBattleViewEnemyOutlawDead);
        EventManager.RemoveListener("BattleViewEvent.DEFEAT_PANEL_ACCEPT", OnBattleViewDefeatPanelAccept);
        EventManager.RemoveListener("BattleViewEvent.DEFEAT_PANEL_CANCEL", OnBattleViewDefeatPanelCancel);
        EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
        EventManager.RemoveListener("AppViewEvent.PROMPT_CANCEL", OnPromptPopUpCancel);
        EventManager.RemoveListener("AppEvent.SERVICE_ERROR", OnServiceError);
        EventManager.RemoveListener("ShopEvent.PANEL_CLOSE", OnShopPanelClose);
        EventManager.RemoveListener("BattleViewEvent.RUN_ACTIVE_ABILITY", OnRunActiveAbility);

        UnregisterDLSAliases();

        grid.Destroy();
        GridItemViewPool.Reset();

        if (OutlawGroup != null)
        {
            OutlawGroup.Destroy();
            OutlawGroup = null;
        }

		battleView = null;
        battle3DView = null;
		gridView = null;

        grid = null;

        adminModel = null;
        user = null;

        EnemyOutlawGroup = null;

        Mission = null;

        externalLeader = null;

        encounter = null;

        turnMatches = null;
    }

    /// <summary>
    /// Sends the same per-battle statistics to two analytics trackers. Averages are per player
    /// action, or per enemy action for enemy damage, and are 0 when the count is 0. Times are
    /// measured from battle start and encounter start. It reads Mission and encounter, so it must
    /// run before Destroy.
    /// </summary>
    private void LogAnalyticEvent(string category, string action)
    {
        float avgMatches = totalActions > 0 ? (float)totalMatches / totalActions : 0f;
        float avgCombos = totalActions > 0 ? (float)totalCombos / totalActions : 0f;
        float avgAttacks = totalActions > 0 ? (float)totalAttacks / totalActions : 0f;
        float avgDamage = totalActions > 0 ? (float)totalDamage / totalActions : 0f;
        float avgEnemyDamage = totalEnemyActions > 0 ? (float)totalEnemyDamage / totalEnemyActions : 0f;

        EventHitBuilder eventHitBuilder = AnalyticManager.GetPopulatedEventHitBuilder(category, action);
        eventHitBuilder.SetCustomDimension(19, Mission.Id);
        eventHitBuilder.SetCustomDimension(20, encounter.Id);
        eventHitBuilder.SetCustomMetric(11, (Time.time - battleStartTime).ToString());
        eventHitBuilder.SetCustomMetric(12, (Time.time - encounterStartTime).ToString());
        eventHitBuilder.SetCustomMetric(13, avgMatches.ToString());
        eventHitBuilder.SetCustomMetric(14, avgCombos.ToString());
        eventHitBuilder.SetCustomMetric(15, avgAttacks.ToString());
        eventHitBuilder.SetCustomMetric(16, avgDamage.ToString());
        eventHitBuilder.SetCustomMetric(17, avgEnemyDamage.ToString());
        AnalyticManager.LogEventWithEventHitBuilder(eventHitBuilder);

        Dictionary<string, string> eventData = new Dictionary<string, string>();
        eventData["b_mission"] = Mission.Id;
        eventData["b_mission_index"] = Mission._Mission.index.ToString();
        eventData["b_encounter"] = encounter.Id;
        eventData["b_time"] = (Time.time - battleStartTime).ToString();
        eventData["b_encounter_time"] = (Time.time - encounterStartTime).ToString();
        eventData["b_avg_matches"] = avgMatches.ToString();
        eventData["b_avg_combo"] = avgCombos.ToString();
        eventData["b_avg_attacks"] = avgAttacks.ToString();
        eventData["b_avg_damage"] = avgDamage.ToString();
        eventData["b_avg_enemy_damage"] = avgEnemyDamage.ToString();
        OmniataManager.TrackCustomEvent(category, action, eventData);
    }

    /// <summary>
    /// Snapshot of squad HP and bar fill taken when an enemy hit is queued, carried in the damage
    /// tween's customData for OnEnemyAttackDamageBegin.
    /// </summary>
    private class HPInfo
    {
        public int hp;
        public float fill;

        public HPInfo(int hp, float fill)
        {
            this.hp = hp;
            this.fill = fill;
        }
    }

}
