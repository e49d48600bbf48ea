/*
 * Drives the mission map scene. On start it builds map regions and mission flags from the static
 * mission-area and mission models, filtered by the user's progress, and stores the furthest
 * reached area and mission in PlayerPrefs. It then plays unlock animations, scrolls to an area, or
 * shows a battle result panel, depending on the scene data it arrived with. Taps and popup answers
 * arrive as string-named events that Init registers and OnDestroy removes. Starting a mission
 * passes through slot, energy and external leader checks; each can branch into a prompt or a
 * service call whose response resumes the flow, with Disable and Enable around the pending steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Opencoding.Console;

public class AreaSceneRoot : MonoBehaviour
{
    /// <summary>
    /// Prompt ids sent with each popup; OnPromptPopUpAccept and OnPromptPopUpCancel switch on the
    /// returned view's Id to know which question was answered, so a new prompt needs its own id and
    /// a matching case.
    /// </summary>
    private const string OUTLAW_SLOT_OVERFLOW_PROMPT_POP_UP_ID = "OutlawSlotOverflowPromptPopUp";
    private const string NOT_ENERGY_ENOUGH_PROMPT_POP_UP_ID = "NotEnergyEnoughPromptPopUp";
    private const string GO_TO_SHOP_PROMPT_POP_UP_ID = "GoToShopPromptPopUp";
    private const string NOT_ENOUGH_COBALT_PROMPT_POP_UP_ID = "NotEnoughCobaltPromptPopUp";
    /// <summary>
    /// Seconds, measured against Time.time, before the cached external leader list is fetched
    /// again; e.g. fetched at 30, the list is reused up to 150 (a difference of 120 is not greater)
    /// and reloaded from 150.1 on.
    /// </summary>
    private const float RELOAD_EXTERNAL_LEADER_TIME = 120f;

    /// <summary>
    /// PlayerPrefs keys that carry map progress between visits; the furthest keys are read before
    /// being overwritten so the earlier value can be compared with the new one.
    /// </summary>
    const string LastPlayedMissionPlayerPrefKey = "last_played_mission";
    const string FurthestMissionAreaPlayerPrefKey = "furthest_mission_area";
    const string FurthestMissionPlayerPrefKey = "furthest_mission";


    /// <summary>
    /// Static, so the fetched leader list and its timestamp outlive this scene object and are
    /// reused on the next visit until DispatchMissionRequest clears them or they expire.
    /// </summary>
    private static List<ExternalOutlaw> externalOutlaws = null;
    /// <summary>
    /// Time.time of the last non-empty leader fetch; reset to 0 whenever a battle is dispatched.
    /// </summary>
    private static float lastExternalLeaderTime;

    public AreaView areaView;

    /// <summary>
    /// Set by Disable and cleared by Enable; inside this class only OnMissionTap checks it.
    /// </summary>
    bool disabled;

    /// <summary>
    /// Cached in Init; the handlers below read these and so rely on Init having run.
    /// </summary>
    AppModel appModel;
    User user;
    TokenAdminModel adminModel;

    /// <summary>
    /// Mission chosen in TryPlayMission; the energy refill response, the confirmation panel and the
    /// battle dispatch all read it later, so it must be set before any of them run.
    /// </summary>
    SMMission currentMission;
    /// <summary>
    /// Reset to null on each play attempt and set only when a leader is tapped, so null here means
    /// the mission starts without an external leader.
    /// </summary>
    ExternalOutlaw selectedExternalLeader;

    /// <summary>
    /// Energy before a refill, kept only to be logged with the refill analytics event.
    /// </summary>
    int preRefillEnergy;

    string targetMissionArea;

    /// <summary>
    /// Ids of areas that are opened but not fully completed, in map order, filled by
    /// InitMissionAreas; its first entry becomes the furthest area.
    /// </summary>
    List<string> newMissionAreas;

    /// <summary>
    /// Computed during Init by InitMissionAreas and InitMissionsForRegion; the previous pair holds
    /// what PlayerPrefs stored before this load, and a difference between the pairs is what signals
    /// an unlock.
    /// </summary>
    string furthestMissionAreaId;
    bool hasUnlockedNewMissionArea;
    string furthestMissionId;

    string previousFurthestMissionId;
    string previousFurthestMissionAreaId;

    /// <summary>
    /// Set when the area walk reaches a non-tutorial area with no lock, which also stops the walk;
    /// with a PlayerPrefs flag it gates the one-time last mission popup after a victory.
    /// </summary>
    bool isLastAvailableMission;

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Removes every listener that Init added, with the same names and handlers, so later events do
    /// not reach a destroyed object; the DLS aliases are unregistered for the same reason.
    /// </summary>
    private void OnDestroy()
    {
        RoosterManager.ClearRooster(RoosterCategory.AREA);

        EventManager.RemoveListener("AreaViewEvent.ACCEPT_MISSION", OnAcceptMission);
        EventManager.RemoveListener("AreaViewEvent.MISSION_TAP", OnMissionTap);
        EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
        EventManager.RemoveListener("AppViewEvent.PROMPT_CANCEL", OnPromptPopUpCancel);
        EventManager.RemoveListener("AreaViewEvent.LEADER_TAP", OnLeaderTap);
        EventManager.RemoveListener("AreaViewEvent.EXTERNAL_LEADER_SELECTOR_CLOSE", OnExternalLeaderSelectorClose);
        EventManager.RemoveListener("AreaViewEvent.MISSION_CONFIRMATION_PANEL_ACCEPT", OnMissionConfirmationPanelAccept);
        EventManager.RemoveListener("AreaViewEvent.MISSION_CONFIRMATION_PANEL_CANCEL", OnMissionConfirmationPanelCancel);
        EventManager.RemoveListener("AppEvent.SERVICE_ERROR", OnServiceError);
        EventManager.RemoveListener("AppViewEvent.OUTLAW_CARD_HOLD", OnOutlawCardHold);
        EventManager.RemoveListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
        EventManager.RemoveListener("AppEvent.WAR_STARTED", OnWarStarted);
        EventManager.RemoveListener("AppEvent.WAR_FINISHED", OnWarFinished);
        EventManager.RemoveListener("AreaViewEvent.VICTORY_PANEL_CLOSED", OnVictoryPanelClosed);
        EventManager.RemoveListener("AppEvent.SWITCH_GUILD_PANEL_REQUEST", OnGuildPanelOpen);
        EventManager.RemoveListener("AppEvent.LOAD_GUILD_PANEL_REQUEST", OnGuildPanelOpen);
        EventManager.RemoveListener("AppEvent.CLOSE_GUILD_PANEL_COMPLETE", OnGuildPanelClose);

        UnregisterDLSAliases();
    }

    void Init()
    {
        UserBarView.Instance.Show();

        appModel = AppModel.Instance;
        user = AppModel.Instance._User;
        adminModel = appModel.AdminModel;

        // Registered first, so DLS calls can reach GoToMissionArea, Disable, Enable and the video
        // ads handler from here on.
        RegisterDLSAliases();

        // Must run before the scene data branch and UpdateMap: it fills newMissionAreas, the
        // furthest area and mission ids with their previous values, and isLastAvailableMission,
        // all of which those read.
        InitMissionAreas();

        areaView.GenerateMapTiles();

        // Before the tutorial is finished the cloud is pinned to region index 1 instead of
        // following progress.
        if (user.TutorialComplete)
        {
            areaView.UpdateCloudPosition();
        }
        else
        {
            areaView.SetCloudToRegionIndex(1);
        }

        EventManager.DispatchEvent(
            this,
            "AppEvent.AREA_SCENE_READY",
            null
        );

        AnalyticManager.LogScene(Scene.AREA);

        EventManager.AddListener("AreaViewEvent.ACCEPT_MISSION", OnAcceptMission);
        EventManager.AddListener("AreaViewEvent.MISSION_TAP", OnMissionTap);
        EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
        EventManager.AddListener("AppViewEvent.PROMPT_CANCEL", OnPromptPopUpCancel);
        EventManager.AddListener("AreaViewEvent.LEADER_TAP", OnLeaderTap);
        EventManager.AddListener("AreaViewEvent.EXTERNAL_LEADER_SELECTOR_CLOSE", OnExternalLeaderSelectorClose);
        EventManager.AddListener("AreaViewEvent.MISSION_CONFIRMATION_PANEL_ACCEPT", OnMissionConfirmationPanelAccept);
        EventManager.AddListener("AreaViewEvent.MISSION_CONFIRMATION_PANEL_CANCEL", OnMissionConfirmationPanelCancel);
        EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
        EventManager.AddListener("AppViewEvent.OUTLAW_CARD_HOLD", OnOutlawCardHold);
        EventManager.AddListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", OnDeviceBackButtonClick);
        EventManager.AddListener("AppEvent.WAR_STARTED", OnWarStarted);
        EventManager.AddListener("AppEvent.WAR_FINISHED", OnWarFinished);
        EventManager.AddListener("AreaViewEvent.VICTORY_PANEL_CLOSED", OnVictoryPanelClosed);
        EventManager.AddListener("AppEvent.SWITCH_GUILD_PANEL_REQUEST", OnGuildPanelOpen);
        EventManager.AddListener("AppEvent.LOAD_GUILD_PANEL_REQUEST", OnGuildPanelOpen);
        EventManager.AddListener("AppEvent.CLOSE_GUILD_PANEL_COMPLETE", OnGuildPanelClose);

        ViewUtils.HideLoadingPanel();

        // Scene data left by the previous scene picks the entry path: a battle result, an explicit
        // area and mission to show, or nothing, in which case the map is updated normally and the
        // daily reward is offered.
        var sceneData = AppModel.Instance.SceneData;

        if (sceneData != null)
        {
            if (sceneData is BattleVictory)
            {
                // After a win that left an opened area, the map jumps to the furthest area;
                // otherwise, when the walk hit the last available area, the one-time popup is
                // shown unless its PlayerPrefs flag already exists.
                if (newMissionAreas.Count > 0)
                {
                    GoToMissionArea(
                        furthestMissionAreaId
                    );
                }
                else if (isLastAvailableMission && !PlayerPrefs.HasKey("shownLastMissionPopup"))
                {
                    ShowLastMissionPopup();
                }

                if (user.StarterSelected)
                {
                    // This branch is reached only when the scene data is both a BattleVictory and
                    // a BattleLoss; every other victory prepares the unlock and shows the victory
                    // panel, whose close event later runs UpdateMap.
                    if (sceneData is BattleLoss)
                    {
                        ShowLossPanelAndForceUpdateManagerCall(
                            sceneData as BattleLoss
                        );
                    }
                    else
                    {
                        PrepareMapForUnlock();

                        ShowVictoryPanelAndForceUpdateManagerCall(
                            sceneData as BattleVictory
                        );
                    }
                }
            }
            else if (sceneData is MapInitData)
            {
                MapInitData mapInitData = sceneData as MapInitData;

                GoToMissionArea(
                    mapInitData.MissionAreaId,
                    mapInitData.MissionId
                );
            }
        }
        else
        {
            UpdateMap();
            ShowDailyRewardsPanel();
        }

        UserBarView.Instance.Refresh();
    }

    /// <summary>
    /// Shows the panel only when the user holds a pending reward id, then clears the id so the same
    /// reward opens the panel once.
    /// </summary>
    void ShowDailyRewardsPanel()
    {
        if (String.IsNullOrEmpty(user.DailyRewardId)) return;

        DailyRewardPanelView dailyRewardPanelView =
            GameObjectUtils
            .InstantiatePrefab<DailyRewardPanelView>(
                "Shared/DailyRewardPanel",
                "DailyRewardPanel",
                areaView.GetComponent<Canvas>().transform
            );
        dailyRewardPanelView.Init(user.DailyRewardId);

        user.ClearDailyRewardId();
    }

    /// <summary>
    /// Undoes OnGuildPanelOpen, which both the switch and the load requests trigger.
    /// </summary>
    void OnGuildPanelClose(System.Object source, Dictionary<string, System.Object> data)
    {
        areaView.EnableScrolling();
        areaView.ShowOffScreenMarkers();
    }

    void OnGuildPanelOpen(System.Object source, Dictionary<string, System.Object> data)
    {
        areaView.DisableScrolling();
        areaView.HideOffScreenMarkers();
    }

    /// <summary>
    /// The victory path only prepares the unlock; closing the panel runs UpdateMap, which plays the
    /// unlock animation or scrolls to an area.
    /// </summary>
    void OnVictoryPanelClosed(System.Object source, Dictionary<string, System.Object> data)
    {
        areaView.HideVictoryPanelCameras();
        UpdateMap();
    }

    /// <summary>
    /// Makes the same decision as UpdateMap, but starts the view's prepare coroutines instead of
    /// the animation and stores the furthest mission as last played. The previous and furthest
    /// fields are not touched between this call and the later UpdateMap, so both reach the same
    /// unlock choice.
    /// </summary>
    void PrepareMapForUnlock()
    {
        string lastPlayedMissionId,
            previousSelectedMissionAreaId;
        bool newAreaUnlocked,
            newMissionUnlocked;
        
        GetMissionStates(
            out lastPlayedMissionId,
            out previousSelectedMissionAreaId,
            out newAreaUnlocked,
            out newMissionUnlocked
        );

        // A new area takes precedence over a new mission; area unlocks are staged only after the
        // tutorial, mission unlocks at any time.
        if (newAreaUnlocked && user.TutorialComplete)
        {
            CoroutineManager.Instance.StartCoroutine(
                areaView.PrepareToUnlockNewArea(
                    previousFurthestMissionAreaId,
                    furthestMissionAreaId,
                    previousFurthestMissionId,
                    furthestMissionId
                )
            );

            SaveUserLastSelectedMission(furthestMissionId);
        }
        else if (newMissionUnlocked)
        {
            CoroutineManager.Instance.StartCoroutine(
                areaView.PrepareToUnlockNewMission(
                    furthestMissionAreaId,
                    previousFurthestMissionId,
                    furthestMissionId
                )
            );

            SaveUserLastSelectedMission(furthestMissionId);
        }
    }

    /// <summary>
    /// Derives four facts from stored ids and fields set during Init. The area is found by scanning
    /// every area's missions for the last played id; with no match FirstOrDefault yields a default
    /// pair whose Key is null. An unlock is reported only when a previous id was stored and differs
    /// from the current one, so a first visit, with empty PlayerPrefs strings, reports none.
    /// Example: previous area A and furthest area B give newAreaUnlocked true.
    /// </summary>
    private void GetMissionStates(out string lastPlayedMissionId, out string previousSelectedMissionAreaId, out bool newAreaUnlocked, out bool newMissionUnlocked)
    {
        string missionId = PlayerPrefs.GetString(LastPlayedMissionPlayerPrefKey);

        lastPlayedMissionId = missionId;

        var areas = appModel.GetStaticModel<SMMissionArea>();

        previousSelectedMissionAreaId = areas.FirstOrDefault(kvp => {
            for (int i = 0, iLen = kvp.Value._missions.Length; i < iLen; ++i)
            {
                if (kvp.Value._missions[i].Id == missionId)
                {
                    return true;
                }
            }

            return false;
        }).Key;

        newAreaUnlocked =
            !String.IsNullOrEmpty(previousFurthestMissionAreaId)
            && previousFurthestMissionAreaId != furthestMissionAreaId;

        newMissionUnlocked =
            !String.IsNullOrEmpty(previousFurthestMissionId)
            && previousFurthestMissionId != furthestMissionId;
    }

    /// <summary>
    /// Each unlock branch adds a one-shot listener that removes itself and re-enables scrolling
    /// when the view's animation ends; otherwise the map scrolls to the area holding the last
    /// played mission, or to the furthest area when no stored mission matches.
    /// </summary>
    void UpdateMap()
    {
        string lastPlayedMissionId,
            previousSelectedMissionAreaId;
        bool newAreaUnlocked,
            newMissionUnlocked;
        
        GetMissionStates(
            out lastPlayedMissionId,
            out previousSelectedMissionAreaId,
            out newAreaUnlocked,
            out newMissionUnlocked
        );

        if (newAreaUnlocked && user.TutorialComplete)
        {
            areaView.UnlockNewArea(
                previousFurthestMissionAreaId,
                furthestMissionAreaId,
                previousFurthestMissionId,
                furthestMissionId
            );

            EventManager.AddListener(
                "AreaViewEvent.NEW_AREA_UNLOCK_ANIMATION_COMPLETE",
                OnNewMissionAreaUnlockAnimationComplete
            );
        }
        else if (newMissionUnlocked)
        {
            areaView.UnlockNewMission(
                furthestMissionAreaId,
                previousFurthestMissionId,
                furthestMissionId
            );

            EventManager.AddListener(
                "AreaViewEvent.NEW_MISSION_UNLOCK_ANIMATION_COMPLETE",
                OnNewMissionUnlockAnimationComplete
            );
        }
        else
        {
            GoToMissionArea(
                (
                    string.IsNullOrEmpty(previousSelectedMissionAreaId)
                    ? furthestMissionAreaId
                    : previousSelectedMissionAreaId
                )
            );
        }
    }

    /// <summary>
    /// Removes itself so it fires once per unlock, then gives scrolling back.
    /// </summary>
    void OnNewMissionUnlockAnimationComplete(System.Object source, Dictionary<string, System.Object> data)
    {
        EventManager.RemoveListener(
            "AreaViewEvent.NEW_MISSION_UNLOCK_ANIMATION_COMPLETE",
            OnNewMissionUnlockAnimationComplete
        );

        areaView.EnableScrolling();
    }

    /// <summary>
    /// Same one-shot pattern as the mission unlock handler, for the area unlock animation.
    /// </summary>
    void OnNewMissionAreaUnlockAnimationComplete(System.Object source, Dictionary<string, System.Object> data)
    {
        EventManager.RemoveListener(
            "AreaViewEvent.NEW_AREA_UNLOCK_ANIMATION_COMPLETE",
            OnNewMissionAreaUnlockAnimationComplete
        );

        areaView.EnableScrolling();
    }

    /// <summary>
    /// The accept event carries the MissionData as its source; its mission goes through the same
    /// checks as any play attempt.
    /// </summary>
    void OnAcceptMission(System.Object source, Dictionary<string, System.Object> data)
    {
        MissionData missionData = source as MissionData;

        TryPlayMission(missionData.Mission);
    }

    /// <summary>
    /// Each alias here must also be removed in UnregisterDLSAliases, which OnDestroy calls.
    /// </summary>
    void RegisterDLSAliases()
    {
        DLSManager.RegisterAction<string>(
            "AreaSceneRoot:GoToMissionArea",
            GoToMissionArea
        );

        DLSManager.RegisterAction(
            "AreaSceneRoot:Disable",
            Disable
        );

        DLSManager.RegisterAction(
            "AreaSceneRoot:Enable",
            Enable
        );

        DLSManager.RegisterAction(
            "AreaSceneRoot:ViewVideoAds",
            OnVideoAdsButtonClick
        );
    }

    /// <summary>
    /// After the tutorial a forced update service call follows the result panel; during the
    /// tutorial only the panel is shown.
    /// </summary>
    private void ShowVictoryPanelAndForceUpdateManagerCall(BattleVictory battleVictory)
    {
        areaView.ShowVictoryPanel(battleVictory);

        if (user.TutorialComplete)
        {
            UpdateManager.CallUpdateService(true);
        }
    }

    private void ShowLossPanelAndForceUpdateManagerCall(BattleLoss battleLoss)
    {
        areaView.ShowLossPanel(battleLoss);

        if (user.TutorialComplete)
        {
            UpdateManager.CallUpdateService(true);
        }
    }

    /// <summary>
    /// Complete means every mission id of the area is in the user's mission record, so an area with
    /// no missions counts as complete; the admin show-all setting makes every area complete.
    /// </summary>
    bool IsMissionAreaComplete(SMMissionArea missionArea)
    {
        if (appModel.AdminModel.showAllMissions)
        {
            return true;
        }

        foreach(SMMission mission in missionArea._missions)
        {
            if(!user.Missions.ContainsKey(mission.Id))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when the area referenced by this area's lock has all its missions recorded; an area
    /// without a lock returns false unless the admin setting is on.
    /// </summary>
    bool IsMissionAreaLockComplete(SMMissionArea missionArea)
    {
        if (appModel.AdminModel.showAllMissions)
        {
            return true;
        }

        SMMissionArea lockedMissionArea = missionArea._lock;

        if(lockedMissionArea != null)
        {
            foreach (SMMission mission in lockedMissionArea._missions)
            {
                if (!user.Missions.ContainsKey(mission.Id))
                {
                    return false;
                }
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// During active warfare only areas at or above TopMissionAreaIndex minus the war's area count
    /// are checked: with index 10 and a count of 3, areas indexed 7 and up qualify. A qualifying
    /// area is a war area when a mission indexed below TopMissionIndex has an encounter whose id is
    /// a key of the distributions. Outside warfare the result is false.
    /// </summary>
    bool IsWarMissionArea(SMMissionArea missionArea)
    {
        int topMissionAreaIndex = user.TopMissionAreaIndex;

        if (user.IsInActiveWarfare)
        {
            Warfare warfare = user.Guild.Warfare;

            int warMissionAreaIndex = topMissionAreaIndex - warfare.War.missionAreaCount;

            if (missionArea.index < warMissionAreaIndex)
            {
                return false;
            }

            foreach (SMMission mission in missionArea._missions)
            {
                if (mission.index < user.TopMissionIndex)
                {
                    foreach (SMEncounter encounter in mission._encounters)
                    {
                        if (warfare.Distributions.ContainsKey(encounter.Id))
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Sorting by descending order and then walking the list backwards visits areas in ascending
    /// order: orders 1, 2, 3 sort to 3, 2, 1 and are read as 1, 2, 3. Regions are added to the view
    /// in that order.
    /// </summary>
    void InitMissionAreas()
    {
        Dictionary<string, SMMissionArea> staticMissionAreaModel = appModel.GetStaticModel<SMMissionArea>();

        List<SMMissionArea> missionAreaList = staticMissionAreaModel.Values.ToList();
        missionAreaList.Sort(
            (SMMissionArea ma1, SMMissionArea ma2) => 
            {
                return ma2.order - ma1.order;
            }
        );

        newMissionAreas = new List<string>();

        // Set by the first area with no available missions; that area is added with the flag
        // argument true and war forced off, and later areas without available missions are left
        // off the map.
        bool ignoreCompleteStatus = false;
        SMMissionArea missionArea;
        SMMissionArea lastMissionArea = null;
        byte regionIndex = 0;
        for (int i = missionAreaList.Count - 1; i >= 0; i--)
        {
            missionArea = missionAreaList[i];

            // Tutorial areas are dropped once the tutorial is done.
            if (missionArea.tutorial && user.TutorialComplete)
            {
                continue;
            }
            // A non-tutorial area with no lock ends the walk, so it and every area after it stay
            // off the map.
            if (!missionArea.tutorial && missionArea._lock == null)
            {
                isLastAvailableMission = true;

                break;
            }

            List<SMMission> missionList = missionArea._missions.ToList();

            bool missionAreaComplete = IsMissionAreaComplete(missionArea);
            bool missionAreaLockComplete = IsMissionAreaLockComplete(missionArea);
            bool missionAreaWar = IsWarMissionArea(missionArea);

            // New means opened, by being a tutorial area or by having its lock area finished, yet
            // not complete.
            bool isNewMissionArea = (missionArea.tutorial || missionAreaLockComplete) && !missionAreaComplete;
            if (isNewMissionArea)
            {
                newMissionAreas.Add(missionArea.Id);
            }

            List<SMMission> availableMissions = GetAvailableMissionsForArea(missionList);

            MapMissionRegion mapMissionRegion = null;
            // Parity of the position in the sorted list alternates between two region indexes; the
            // last value is reused for the closing region below.
            regionIndex = (byte)(i % 2);
            if (availableMissions.Count > 0)
            {
                // Areas with available missions are added with the flag argument false and their
                // war status.
                MissionRegionData missionRegionData = new MissionRegionData(
                                        missionArea, missionList.Count, regionIndex, false, missionAreaComplete, isNewMissionArea, missionAreaWar, "1"
                                    );
                mapMissionRegion = areaView.AddMapMissionRegion(missionRegionData);
            }
            else if (!ignoreCompleteStatus)
            {
                ignoreCompleteStatus = true;

                MissionRegionData missionRegionData = new MissionRegionData(
                                        missionArea, missionList.Count, regionIndex, true, missionAreaComplete, isNewMissionArea, false, "1"
                                    );
                mapMissionRegion = areaView.AddMapMissionRegion(missionRegionData);
            }

            if(mapMissionRegion != null)
            {
                InitMissionsForRegion(mapMissionRegion);
            }

            lastMissionArea = missionArea;

        }

        // The furthest area is the first new area met in map order, or the last walked area when
        // none is new.
        furthestMissionAreaId =
            newMissionAreas.Count > 0
            ? newMissionAreas[0]
            : lastMissionArea.Id;

        // Saved only after the walk, while previousFurthestMissionAreaId still receives the value
        // from the last visit.
        SaveFurthestMissionAreaId();

        areaView.SetFurthestRegion(furthestMissionAreaId);

        // When no walked area lacked available missions, a closing region with no area, a count of
        // 5 and the opposite parity of the last region is appended (0 becomes 1, 1 becomes 0).
        if (!ignoreCompleteStatus)
        {
            MissionRegionData missionRegionData = new MissionRegionData(null, 5, (byte)(regionIndex ^ 1), true, false, false, false, "1");
            areaView.AddMapMissionRegion(missionRegionData);
        }
    }

    void SaveFurthestMissionAreaId()
    {
        previousFurthestMissionAreaId = PlayerPrefs.GetString(FurthestMissionAreaPlayerPrefKey);

        PlayerPrefs.SetString(FurthestMissionAreaPlayerPrefKey, furthestMissionAreaId);
    }

    /// <summary>
    /// Builds one flag per mission of the region's area, in the area's own mission order.
    /// Availability comes from GetAvailableMissionsForArea and completion from the user's mission
    /// record or the admin setting. Elements and the boss come from every drop pool outlaw whose
    /// pool matches one of the mission's encounters, so the work grows with missions times
    /// encounters times drop pool entries.
    /// </summary>
    void InitMissionsForRegion(MapMissionRegion missionRegion)
    {
        bool adminShowAllMissions = appModel.AdminModel.showAllMissions;

        SMMissionArea missionArea = missionRegion.MissionRegionData.MissionArea;
        List<SMMission> missionList = missionArea._missions.ToList();
        List<SMMission> availableMissions = GetAvailableMissionsForArea(missionList);

        Dictionary<string, SMDropPoolOutlaw> staticDropPoolOutlawModel = appModel.GetStaticModel<SMDropPoolOutlaw>();

        List<SMDropPoolOutlaw> dropPoolOutlaws = staticDropPoolOutlawModel.Values.ToList();

        int missionCount = missionList.Count;

        for (int i = 0; i < missionCount; i++)
        {
            SMMission mission = missionList[i];

            bool missionAvailable = availableMissions.Contains(mission);
            bool missionComplete = user.Missions.ContainsKey(mission.Id) || adminShowAllMissions;

            SMOutlaw bossOutlaw = null;

            List<SMElement> missionElements = new List<SMElement>();
            // Elements are collected without duplicates; the boss is the first outlaw found for a
            // boss encounter whose order equals the encounter count, e.g. order 3 in a mission
            // with three encounters.
            foreach (SMEncounter encounter in mission._encounters)
            {
                SMDropPool dropPool = encounter._dropPool;

                foreach(SMDropPoolOutlaw dropPoolOutlaw in dropPoolOutlaws)
                {
                    if(dropPoolOutlaw._dropPool == dropPool)
                    {
                        SMElement element = dropPoolOutlaw._outlaw._element;

                        if(!missionElements.Contains(element))
                        {
                            missionElements.Add(element);
                        }

                        if (
                            encounter.boss
                            && (encounter.order == mission._encounters.Length)
                            && (bossOutlaw == null)
                        )
                        {
                            bossOutlaw = dropPoolOutlaw._outlaw;
                        }
                    }
                }
            }

            // Only the mission at index 1 of an area can get map points, and only while it is not
            // complete.
            bool showMapPointsForThisAndPastMissions = i == 1
                    && !missionComplete;

            bool lastMissionInArea = i == (missionCount - 1);

            MissionData missionData;

            // After the tutorial, available missions all take the first form whether complete or
            // not, and unavailable ones follow the region's Hidden value; during the tutorial a
            // completed mission takes the second form even when available.
            if (user.TutorialComplete) {
                if (missionAvailable) {
                    missionData = new MissionData(mission, missionComplete, bossOutlaw, missionElements, showMapPointsForThisAndPastMissions, lastMissionInArea, false, true, true, true);
                }
                else
                {
                    missionData = new MissionData(mission, false, bossOutlaw, missionElements, false, lastMissionInArea, missionRegion.MissionRegionData.Hidden, false, false, !missionRegion.MissionRegionData.Hidden);
                }

                // Each unbeaten available mission overwrites the field, so the last such mission
                // in map order ends as the furthest; SaveFurthestMissionId reads the stored id
                // before writing the new one.
                if (!missionData.Beaten && missionAvailable)
                {
                    furthestMissionId = missionData.Mission.Id;

                    SaveFurthestMissionId();
                }
            } else {
                if (missionAvailable && !missionComplete) {
                    missionData = new MissionData(mission, missionComplete, bossOutlaw, missionElements, showMapPointsForThisAndPastMissions, lastMissionInArea, false, true, true, true);
                } else {
                    missionData = new MissionData(mission, missionComplete, bossOutlaw, missionElements, false, lastMissionInArea, missionRegion.MissionRegionData.Hidden, false, missionComplete, false);
                }
            }

            Transform scrollTargetTransform, frustumTestTransform;

            missionRegion.AddMissionFlag(missionData, out scrollTargetTransform, out frustumTestTransform);

            // Only the mission the MissionData marks as latest gets an off-screen marker pointing
            // back at its flag.
            if(missionData.IsLatestMission)
            {
                areaView.AddOffScreenMapMarkerEntry(
                    new MissionMapOffScreenMarkerEntry(scrollTargetTransform, frustumTestTransform)
                );
            }
        }
    }

    void SaveFurthestMissionId()
    {
        previousFurthestMissionId = PlayerPrefs.GetString(FurthestMissionPlayerPrefKey);

        PlayerPrefs.SetString(FurthestMissionPlayerPrefKey, furthestMissionId);
    }

    /// <summary>
    /// Scans the whole static mission model and keeps entries of the given list that pass three
    /// checks in turn. The level check allows missions up to the admin threshold above the user
    /// level: level 10 with threshold 2 allows level 12 but not 13. The admin show-all setting
    /// passes each check.
    /// </summary>
    List<SMMission> GetAvailableMissionsForArea(List<SMMission> missionAreaMissionList)
    {
        bool adminShowAllMissions = appModel.AdminModel.showAllMissions;

        Dictionary<string, SMMission> missionStaticModel = appModel.GetStaticModel<SMMission>();

        List<SMMission> availableMissionsForArea = new List<SMMission>();

        foreach (string id in missionStaticModel.Keys)
        {
            SMMission mission = missionStaticModel[id];

            if (missionAreaMissionList.Contains(mission))
            {
                // Ensure the locking mission has already been completed (if there is one),
                // or the admin setting is on
                if (mission._lock == null || user.Missions.ContainsKey(mission._lock.Id) || adminShowAllMissions)
                {
                    // Ensure mission is replayable or hasn't been completed before,
                    // or the admin setting is on
                    if (mission.replayable || !user.Missions.ContainsKey(mission.Id) || adminShowAllMissions)
                    {
                        // Ensure the user has a high enough level,
                        // or the admin setting is on
                        if (user.Level + adminModel.missionLevelThreshold >= mission.level || adminShowAllMissions)
                        {
                            availableMissionsForArea.Add(mission);
                        }
                    }
                }
            }
        }

        // Sort from latest available to earliest
        availableMissionsForArea.Sort(
            (SMMission m1, SMMission m2) =>
            {
                return m2.order - m1.order;
            }
        );

        return availableMissionsForArea;
    }

    /// <summary>
    /// The flag is set and saved before the prompt shows, so later victories skip the popup even if
    /// the app closes first.
    /// </summary>
    void ShowLastMissionPopup()
    {
        PlayerPrefs.SetInt("shownLastMissionPopup", 1);

        PlayerPrefs.Save();

        ViewUtils.ShowPromptPopUp(
            false,
            LocalisationManager.Format("last_contract_popup")
            , LocalisationManager.Get("ok")
            , true
        );
    }

    /// <summary>
    /// Runs on war start over the regions already on the map and, unlike IsWarMissionArea, does not
    /// limit missions by TopMissionIndex. Regions below the war index are skipped with continue, so
    /// their icon is neither shown nor hidden; the others show the icon and add a war marker when
    /// an encounter is in the distributions, or hide the icon and the war markers otherwise.
    /// </summary>
    void UpdateMissionAreaViewsForWar()
    {
        Dictionary<string, SMMissionArea> missionAreaStaticModel = appModel.GetStaticModel<SMMissionArea>();

        List<MapMissionRegion> missionAreaList = areaView.MissionAreas;

        int topMissionAreaIndex = user.TopMissionAreaIndex;

        foreach (MapMissionRegion missionRegion in missionAreaList)
        {
            bool warChapterFound = false;

            if (user.IsInActiveWarfare)
            {
                Warfare warfare = user.Guild.Warfare;

                SMMissionArea missionArea = missionAreaStaticModel[missionRegion.MissionRegionData.MissionArea.Id];

                int warMissionAreaIndex = topMissionAreaIndex - warfare.War.missionAreaCount;

                if (missionArea.index < warMissionAreaIndex)
                {
                    continue;
                }

                foreach (SMMission mission in missionArea._missions)
                {
                    foreach (SMEncounter encounter in mission._encounters)
                    {
                        if (warfare.Distributions.ContainsKey(encounter.Id))
                        {
                            warChapterFound = true;

                            break;
                        }
                    }

                    if (warChapterFound)
                    {
                        break;
                    }
                }
            }

            if (warChapterFound)
            {
                missionRegion.ShowWarOutlawIcon();

                areaView.AddOffScreenMapMarkerEntry(
                    new WarMapOffScreenMarkerEntry(missionRegion.transform, missionRegion.BoxCollider)
                );
            }
            else
            {
                missionRegion.HideWarOutlawIcon();
                areaView.HideWarOffScreenMarkers();
            }
        }
    }

    /// <summary>
    /// Scrolls only when the view reports the id as available, so unknown ids are ignored; this
    /// overload is the one exposed as a DLS action.
    /// </summary>
    void GoToMissionArea(string missionAreaId)
    {
        if (areaView.IsMissionIdAvailable(missionAreaId))
        {
            areaView.GoToMissionArea(
                missionAreaId,
                null
            );
        }
    }

    /// <summary>
    /// Same check, also passing a mission for the view to focus; used for MapInitData.
    /// </summary>
    void GoToMissionArea(string missionAreaId, string missionId)
    {
        if (areaView.IsMissionIdAvailable(missionAreaId))
        {
            areaView.GoToMissionArea(
                missionAreaId,
                missionId
            );
        }
    }

    /// <summary>
    /// Checks run in order: more outlaws than slots opens the overflow prompt and ends the attempt
    /// (31 outlaws with 30 slots prompts, 30 with 30 passes); a null mission does nothing; too
    /// little energy opens the refill prompt with the cobalt cost; otherwise input is blocked, the
    /// mission saved as last played, the leader reset and the leader step started.
    /// </summary>
    void TryPlayMission(SMMission mission)
    {
        if (user.Outlaws.Count > user.Slots)
        {
            ViewUtils.ShowPromptPopUp(
                OUTLAW_SLOT_OVERFLOW_PROMPT_POP_UP_ID,
                true,
                LocalisationManager.Get("outlaw_overflow"),
                LocalisationManager.Get("outlaw_overflow_but_slot_acccept_btn"),
                LocalisationManager.Get("outlaw_overflow_acccept_btn"),
                true
            );
        }
        else if (mission != null)
        {
            // Stored before the energy check so the refill response can resume this same mission.
            currentMission = mission;

            if (mission.energy > user.Energy)
            {
                string notEnoughEnergyBody = LocalisationManager.Format(
                    "not_enough_energy_prompt",
                    adminModel.refillEnergyCobaltCost
                );

                ViewUtils.ShowPromptPopUp(
                    NOT_ENERGY_ENOUGH_PROMPT_POP_UP_ID,
                    true,
                    notEnoughEnergyBody,
                    LocalisationManager.Get("refill_energy"),
                    LocalisationManager.Get("cancel"),
                    false
                );
            }
            else
            {
                Disable();

                SaveUserLastSelectedMission(mission);

                selectedExternalLeader = null;

                PlayMissionLoadLeaderOrGetFromCache();
            }
        }
    }

    void SaveUserLastSelectedMission(SMMission mission)
    {
        SaveUserLastSelectedMission(mission.Id);
    }

    void SaveUserLastSelectedMission(string missionId)
    {
        PlayerPrefs.SetString(LastPlayedMissionPlayerPrefKey, missionId);
    }

    /// <summary>
    /// Missions without an external leader go straight to the battle scene. Otherwise the cached
    /// list is reused unless it is missing, empty or older than RELOAD_EXTERNAL_LEADER_TIME, in
    /// which case the service is called and its response shows the selector.
    /// </summary>
    void PlayMissionLoadLeaderOrGetFromCache()
    {
        if (currentMission.externalLeader)
        {
            if (externalOutlaws == null
                || externalOutlaws.Count == 0
                || Time.time - lastExternalLeaderTime > RELOAD_EXTERNAL_LEADER_TIME)
            {
                ServiceManager.CallBattleLeaderService(OnCallBattleLeaderServiceResponse);
            }
            else
            {
                areaView.ShowExternalLeaderSelectorPopUp(
                    externalOutlaws
                );
            }
        }
        else
        {
            DispatchMissionRequest();
        }
    }

    /// <summary>
    /// Fills the static cache and stamps the time only when leaderData is a non-empty list; an
    /// empty or non-list value skips the selector and shows the confirmation panel with no external
    /// leader.
    /// </summary>
    void OnCallBattleLeaderServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
    {
        Dictionary<string, object> responseObject = responseData as Dictionary<string, object>;

        if (responseObject != null)
        {
            if (responseObject["leaderData"] is List<System.Object>)
            {
                List<System.Object> battleLeaders = responseObject["leaderData"] as List<System.Object>;

                if (battleLeaders.Count > 0)
                {
                    lastExternalLeaderTime = Time.time;

                    externalOutlaws = new List<ExternalOutlaw>();

                    foreach (System.Object battleLeaderObject in battleLeaders)
                    {
                        var externalOutlaw = new ExternalOutlaw();

                        externalOutlaw.Parse(
                            battleLeaderObject as Dictionary<string, System.Object>
                        );

                        externalOutlaws.Add(externalOutlaw);
                    }

                    areaView.ShowExternalLeaderSelectorPopUp(
                        externalOutlaws
                    );
                }
                else
                {
                    ShowMissionConfirmationPanelPopUp();
                }
            }
            else
            {
                ShowMissionConfirmationPanelPopUp();
            }
        }
    }

    /// <summary>
    /// Shows the mission's localised name, energy cost, squad and the chosen leader, which may be
    /// null; accepting dispatches the battle, cancelling re-enables input.
    /// </summary>
    void ShowMissionConfirmationPanelPopUp()
    {
        areaView.ShowMissionConfirmationPanelPopUp(
            LocalisationManager.Get(currentMission._nameKey.Id),
            currentMission.energy,
            user.Squad,
            selectedExternalLeader
        );
    }

    /// <summary>
    /// Requests the battle scene with the mission id and leader, then clears the leader cache so
    /// the next mission fetches a fresh list.
    /// </summary>
    void DispatchMissionRequest()
    {
        App.Instance.TryLoadSceneRequestDispatch(
            Scene.BATTLE,
            new Dictionary<string, System.Object> { { "missionId", currentMission.Id }, { "externalLeader", selectedExternalLeader } }
        );

        externalOutlaws = null;
        lastExternalLeaderTime = 0f;
    }

    /// <summary>
    /// Blocks the user bar, the map view and mission taps while a request or panel is pending;
    /// paths that stay in this scene call Enable when they finish.
    /// </summary>
    void Disable()
    {
        disabled = true;
        UserBarView.Instance.Disable();
        areaView.Disable();
    }

    void Enable()
    {
        disabled = false;
        UserBarView.Instance.Enable();
        areaView.Enable();
    }

    /// <summary>
    /// Input stays blocked until the slot purchase response arrives.
    /// </summary>
    private void BuySlot()
    {
        Disable();

        ServiceManager.CallManagementSlotBuyService(OnCallManagementSlotBuyServiceResponse);
    }

    /// <summary>
    /// Applies the oil and cobalt costs the response reports, adds a slot and re-enables input; no
    /// mission is started here.
    /// </summary>
    void OnCallManagementSlotBuyServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, System.Object responseData, System.Object customData)
    {
        Dictionary<string, object> responseObject = responseData as Dictionary<string, object>;

        if (responseObject != null)
        {
            int oilCost = Convert.ToInt32(responseObject["oilCost"]);
            int cobaltCost = Convert.ToInt32(responseObject["cobaltCost"]);

            User user = AppModel.Instance._User;

            user.ConsumeOil(oilCost);
            user.ConsumeCobalt(cobaltCost);
            user.IncrementSlots();

            UserBarView.Instance.Refresh();

            Enable();

            AnalyticManager.LogEvent("MANAGEMENT", "BUY_SLOT");
        }
    }


    /// <summary>
    /// Must list the same names as RegisterDLSAliases.
    /// </summary>
    void UnregisterDLSAliases()
    {
        DLSManager.Unregister(
            "AreaSceneRoot:GoToMissionArea"
        );

        DLSManager.Unregister(
            "AreaSceneRoot:Disable"
        );

        DLSManager.Unregister(
            "AreaSceneRoot:Enable"
        );

        DLSManager.Unregister(
            "AreaSceneRoot:ViewVideoAds"
        );
    }

    /// <summary>
    /// Ignored while disabled; otherwise shows the info panel and locks scrolling until
    /// OnInfoPanelCloseClick.
    /// </summary>
    void OnMissionTap(System.Object source, Dictionary<string, System.Object> data)
    {
        if (!disabled)
        {
            MissionData missionData = source as MissionData;

            areaView.ShowMissionInfoPanel(missionData);

            areaView.DisableScrolling();
        }
    }

    /// <summary>
    /// For slot overflow, a slot is bought when StaticModelUtils allows it, else the shop is
    /// offered when that scene is enabled or a plain notice shown. For energy, a refill runs when
    /// cobalt covers the admin cost, recording energy first for analytics, with the same shop
    /// fallback. The shop prompt loads the shop; the scene disabled prompt re-enables input.
    /// </summary>
    private void OnPromptPopUpAccept(System.Object source, Dictionary<string, System.Object> data)
    {
        PromptPopUpView promptPopUpView = source as PromptPopUpView;

        switch (promptPopUpView.Id)
        {
            case OUTLAW_SLOT_OVERFLOW_PROMPT_POP_UP_ID:
                if (StaticModelUtils.CanBuySlot())
                {
                    BuySlot();
                }
                else
                {
                    if (SceneManager.IsSceneEnabled(Scene.SHOP))
                    {
                        ViewUtils.ShowPromptPopUp(
                            GO_TO_SHOP_PROMPT_POP_UP_ID,
                            false,
                            LocalisationManager.Get("not_enough_cobalt_buy_prompt"),
                            LocalisationManager.Get("yes"),
                            LocalisationManager.Get("no"),
                            true
                        );
                    }
                    else
                    {
                        ViewUtils.ShowPromptPopUp(
                            NOT_ENOUGH_COBALT_PROMPT_POP_UP_ID,
                            false,
                            LocalisationManager.Get("not_enough_cobalt_prompt"),
                            LocalisationManager.Get("ok"),
                            true
                        );
                    }
                }
                break;
            case NOT_ENERGY_ENOUGH_PROMPT_POP_UP_ID:
                if (user.Cobalt >= adminModel.refillEnergyCobaltCost)
                {
                    Disable();

                    preRefillEnergy = user.Energy;

                    ServiceManager.CallBattleEnergyRefillService(OnCallBattleEnergyRefillServiceResponse);
                }
                else
                {
                    if (SceneManager.IsSceneEnabled(Scene.SHOP))
                    {
                        ViewUtils.ShowPromptPopUp(
                            GO_TO_SHOP_PROMPT_POP_UP_ID,
                            false,
                            LocalisationManager.Get("not_enough_cobalt_buy_prompt"),
                            LocalisationManager.Get("yes"),
                            LocalisationManager.Get("no"),
                            true
                        );
                    }
                    else
                    {
                        ViewUtils.ShowPromptPopUp(
                            NOT_ENOUGH_COBALT_PROMPT_POP_UP_ID,
                            false,
                            LocalisationManager.Get("not_enough_cobalt_prompt"),
                            LocalisationManager.Get("ok"),
                            true
                        );
                    }
                }
                break;
            case "SceneDisabledPromptPopUp":
                Enable();
                break;
            case GO_TO_SHOP_PROMPT_POP_UP_ID:
                App.Instance.TryLoadSceneRequestDispatch(Scene.SHOP);
                break;
            case NOT_ENOUGH_COBALT_PROMPT_POP_UP_ID:
                break;
        }
    }

    /// <summary>
    /// Declining the overflow prompt loads the outlaw scene; other prompts need nothing on cancel.
    /// </summary>
    private void OnPromptPopUpCancel(System.Object source, Dictionary<string, System.Object> data)
    {
        PromptPopUpView promptPopUpView = source as PromptPopUpView;

        switch (promptPopUpView.Id)
        {
            case OUTLAW_SLOT_OVERFLOW_PROMPT_POP_UP_ID:
                App.Instance.TryLoadSceneRequestDispatch(Scene.OUTLAW);
                break;
        }
    }

    /// <summary>
    /// Deducts the refill cost locally and refills before comparing; with enough energy the same
    /// mission continues to the leader step, otherwise input is re-enabled. The logged value is the
    /// energy before the refill.
    /// </summary>
    void OnCallBattleEnergyRefillServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
    {
        user.ConsumeCobalt(adminModel.refillEnergyCobaltCost);

        user.RefillEnergy();

        UserBarView.Instance.Refresh();

        if (user.Energy >= currentMission.energy)
        {
            PlayMissionLoadLeaderOrGetFromCache();
        }
        else
        {
            Enable();
        }

        AnalyticManager.LogEvent("AREA", "REFILL_ENERGY", preRefillEnergy);
    }

    /// <summary>
    /// Input stays blocked until the confirmation panel is answered. A leader whose id is in the
    /// user's friend id list gets the token amount from the fBFriendLeaderTokens config entry.
    /// </summary>
    void OnLeaderTap(System.Object source, Dictionary<string, System.Object> data)
    {
        Disable();

        ExternalLeaderView externalLeaderView = source as ExternalLeaderView;

        selectedExternalLeader = externalLeaderView.Outlaw;

        if (user.FacebookFriendIds != null && user.FacebookFriendIds.Contains(selectedExternalLeader.FacebookUserId))
        {
            selectedExternalLeader.SetTokens(
                Convert.ToInt32(
                    AppModel.Instance.GetConfigObject("fBFriendLeaderTokens")
                )
            );
        }

        ShowMissionConfirmationPanelPopUp();
    }

    void OnExternalLeaderSelectorClose(System.Object source, Dictionary<string, System.Object> data)
    {
        Enable();
    }

    void OnMissionConfirmationPanelAccept(System.Object source, Dictionary<string, System.Object> data)
    {
        DispatchMissionRequest();
    }

    void OnMissionConfirmationPanelCancel(System.Object source, Dictionary<string, System.Object> data)
    {
        Enable();
    }

    /// <summary>
    /// Only failures of the leader, refill and mission start services are handled here, with a
    /// non-fatal popup and re-enabled input; errors from other services are ignored by this
    /// handler.
    /// </summary>
    void OnServiceError(System.Object source, Dictionary<string, System.Object> data)
    {
        ServiceError err = data["error"] as ServiceError;

        switch (err.ServiceName)
        {
            case "battle/leaders":
            case "battle/energy/refill":
            case "battle/mission/start":
                ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("non_fatal_error"));

                Enable();
                break;
        }
    }

    /// <summary>
    /// Only after the tutorial; the card's custom data may be a static or a user outlaw, and any
    /// other type is ignored.
    /// </summary>
    void OnOutlawCardHold(System.Object source, Dictionary<string, System.Object> data)
    {
        if (user.TutorialComplete)
        {
            // Get outlaw or userOutlaw
            OutlawCardView outlawCardView = source as OutlawCardView;

            if (outlawCardView.CustomData is SMOutlaw)
            {
                App.Instance.ShowOutlawInfoPanel(outlawCardView.CustomData as SMOutlaw, false);
            }
            else if (outlawCardView.CustomData is UserOutlaw)
            {
                App.Instance.ShowOutlawInfoPanel(outlawCardView.CustomData as UserOutlaw, false);
            }
        }
    }

    void OnDeviceBackButtonClick(System.Object source, Dictionary<string, System.Object> data)
    {
    }

    /// <summary>
    /// War start refreshes region icons and markers; war end only hides the icons.
    /// </summary>
    void OnWarStarted(System.Object source, Dictionary<string, System.Object> data)
    {
        UpdateMissionAreaViewsForWar();
    }

    void OnWarFinished(System.Object source, Dictionary<string, System.Object> data)
    {
        areaView.HideWarOutlawIcons();
    }

    #region UI Event Handlers

    public void OnBackButtonClick()
    {
    }

    /// <summary>
    /// Reverses OnMissionTap by closing the panel and giving scrolling back.
    /// </summary>
    public void OnInfoPanelCloseClick()
    {
        areaView.CloseInfoPanel();
        areaView.EnableScrolling();
    }

    /// <summary>
    /// Also reachable through the ViewVideoAds DLS alias; it logs the panel opening from the map
    /// before showing it.
    /// </summary>
    public void OnVideoAdsButtonClick()
    {
        AnalyticManager.LogEvent(
            "VIDEO_ADS",
            "PANEL_OPENED",
            "Map"
        );

        ViewUtils.ShowVideoAdsPanel();
    }

    #endregion  // UI Event Handlers
}
