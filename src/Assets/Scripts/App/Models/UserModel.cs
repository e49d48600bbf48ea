/*
 * Holds the signed-in user's profile, currencies, owned outlaws, squad, beaten missions and guild
 * link. Parse merges a server dictionary: scalar fields change only when their key is present,
 * while Outlaws, Squad, Missions and XPItemIds are rebuilt on every call. Parsing also has side
 * effects. It updates RoosterManager counts, records owned outlaw ids in the persistent model and
 * saves it, and flags outlaws that are new since the previous parse. The mutators change a single
 * field, clamp consumed amounts at zero, and most of them end by calling the empty
 * ProcessUserUpdated hook.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class User
{
    public const int MAX_SQUAD_SIZE = 5;

    public string Id { get; private set; }
    public string PrivateId { get; private set; }
    public string PublicId { get; private set; }
    public string Name { get; private set; }
    public string AuthToken { get; private set; }
    public int XP { get; private set; }
    public int Level { get; private set; }
    public int Energy { get; private set; }
    public int Oil { get; private set; }
    public int Cobalt { get; private set; }
    public int Respect { get; private set; }
    public int Slots { get; private set; }
    public int GuildTokens { get; private set; }
    public int ConsecutiveLoses { get; private set; }
    public string FacebookUserId { get; private set; }
    public bool NameSelected { get; private set; }
    public bool StarterSelected { get; private set; }
    public bool TutorialComplete { get; private set; }
    public bool FirstSquadSet { get; private set; }
    public bool FirstOutlawBuilt { get; private set; }
    public string CustomDataString { get; private set; }
    public int CustomDataInt { get; private set; }
    public Guild Guild { get; private set; }
    public GuildUserType GuildRole { get; private set; }
    public DateTime GuildDate { get; private set; }
    public Dictionary<String, UserOutlaw> Outlaws { get; private set; }
    public List<UserOutlaw> Squad { get; private set; }
    public Dictionary<String, SMMission> Missions { get; private set; }
    public List<String> XPItemIds { get; private set; }
    public int MaxOutlawSpaceCost { get; private set; }
    public int AdTime { get; private set; }
    public float UpdateAdTime { get; private set; }
    public int AdViewsLeft { get; private set; }
    /// <summary>
    /// Public field, also replaced through SetFacebookFriendIds.
    /// </summary>
    public List<String> FacebookFriendIds;
    public string DailyRewardId { get; set; }

    /// <summary>
    /// True only while the guild is in a warfare that is neither complete nor resolved. Parse feeds
    /// it into the WAR rooster.
    /// </summary>
    public bool IsInActiveWarfare
    {
        get
        {
            return HasGuild && Guild.IsInWarfare && !Guild.Warfare.HasComplete && !Guild.Warfare.Resolved;
        }
    }

    public bool IsInActiveParticipation
    {
        get
        {
            return HasGuild && Guild.IsInTournament && !Guild.Participation.HasComplete && Guild.Participation.Active;
        }
    }

    /// <summary>
    /// Reads this user's own contribution, found by Id, and gives 0 without a guild, without
    /// warfare data or without an entry for this user.
    /// </summary>
    public int Infamy
    {
        get
        {
            if(HasGuild && Guild.Warfare != null && Guild.Warfare.Contributions != null && Guild.Warfare.Contributions.ContainsKey(Id)) {
                return Guild.Warfare.Contributions[Id].Infamy;
            }

            return 0;
        }
    }

    public bool HasGuild
    {
        get
        {
            return Guild != null;
        }
    }

    public int MaxEnergy
    {
        get
        {
            return StaticModelUtils.GetUserLevelByLevel(Level).energyTotal;
        }
    }

    /// <summary>
    /// The highest index among the user's missions, or -1 when there are none. Missions is created
    /// by Parse, so Parse must run before this is read.
    /// </summary>
    public int TopMissionIndex
    {
        get
        {
            int topIndex = -1;
            foreach(SMMission mission in Missions.Values) {
                if(mission.index > topIndex) {
                    topIndex = mission.index;
                }
            }

            return topIndex;
        }
    }

    /// <summary>
    /// Searches every static mission area for the one containing the top mission. It returns null
    /// when the user has no missions or when no area holds that index.
    /// </summary>
    public SMMissionArea TopMissionArea
    {
        get
        {
            int topIndex = TopMissionIndex;
            System.Collections.Generic.Dictionary<string, SMMissionArea> missionAreas = AppModel.Instance.GetStaticModel<SMMissionArea>();
            foreach(SMMissionArea missionArea in missionAreas.Values) {
                foreach(SMMission mission in missionArea._missions) {
                    if(mission.index == topIndex) {
                        return missionArea;
                    }
                }
            }

            return null;
        }
    }

    public int TopMissionAreaIndex
    {
        get
        {
            SMMissionArea missionArea = TopMissionArea;
            return missionArea != null ? missionArea.index : -1;
        }
    }

    /// <summary>
    /// For example, with 3 outlaws, 2 in the squad and no first squad set, the result is true. It
    /// becomes false once the squad reaches MAX_SQUAD_SIZE.
    /// </summary>
    public bool ShowSquadTutorial
    {
        get
        {
            return !FirstSquadSet && Outlaws.Values.Count > Squad.Count && Squad.Count < MAX_SQUAD_SIZE;
        }
    }

    /// <summary>
    /// Suggested only before the first build, when Oil covers the configured oilCostPerSpentOutlaw
    /// and some outlaw is outside the squad.
    /// </summary>
    public bool ShowForgeTutorial
    {
        get
        {
            if(FirstOutlawBuilt) {
                return false;
            }

            int oilRequired = Convert.ToInt32(AppModel.Instance.GetConfigObject("oilCostPerSpentOutlaw"));
            if(Oil < oilRequired) {
                return false;
            }

            return Outlaws.Values.Count > Squad.Count;
        }
    }

    /// <summary>
    /// Comma-joined static outlaw ids of the squad, rebuilt whenever Squad is set.
    /// </summary>
    public String ConcatenatedSquadOutlawIds { get; private set; }

    /// <summary>
    /// Call with the full user payload. Missing scalar keys keep their old values, but the
    /// collections are always replaced.
    /// </summary>
    public void Parse(Dictionary<string, object> data)
    {
        if(data.ContainsKey("_id")) {
            Id = data["_id"] as string;
        }

        if(data.ContainsKey("privateId")) {
            PrivateId = data["privateId"] as string;
        }

        if(data.ContainsKey("publicId")) {
            PublicId = data["publicId"] as string;
        }

        if(data.ContainsKey("name")) {
            Name = data["name"] as string;
        }

        if(data.ContainsKey("authToken")) {
            AuthToken = data["authToken"] as string;
        }

        if(data.ContainsKey("xp")) {
            XP = Convert.ToInt32(data["xp"]);
        }       

        // Finds the matching level entry by scanning. If no entry matches, MaxOutlawSpaceCost
        // keeps its old value.
        if(data.ContainsKey("level")) {
            Level = Convert.ToInt32(data["level"]);
            Dictionary<string, SMUserLevel> userLevels = AppModel.Instance.GetStaticModel<SMUserLevel>();
            foreach(string userLevelId in userLevels.Keys) {
                SMUserLevel userLevel = userLevels[userLevelId];
                if(userLevel.level == Level) {
                    MaxOutlawSpaceCost = userLevel.maxOutlawSpaceCost;
                    break;
                }
            }
        }

        if(data.ContainsKey("energy")) {
            Energy = Convert.ToInt32(data["energy"]);
        }

        if(data.ContainsKey("oil")) {
            Oil = Convert.ToInt32(data["oil"]);
        }

        if(data.ContainsKey("cobalt")) {
            Cobalt = Convert.ToInt32(data["cobalt"]);
            // Integer division gives the number of premium pulls Cobalt can buy, for example 250
            // cobalt at a cost of 100 gives 2.
            int rooster = Cobalt / AppModel.Instance.AdminModel.premiumMachineCobaltCost;
            RoosterManager.SetRooster(RoosterCategory.LOTTERY_PREMIUM, rooster);
        }

        if(data.ContainsKey("respect")) {
            Respect = Convert.ToInt32(data["respect"]);
        }

        if(data.ContainsKey("slots")) {
            Slots = Convert.ToInt32(data["slots"]);
        }

        if(data.ContainsKey("guildTokens")) {
            GuildTokens = Convert.ToInt32(data["guildTokens"]);
            // Same counting for basic pulls, for example 7 tokens at a cost of 3 gives 2.
            int rooster = GuildTokens / AppModel.Instance.AdminModel.basicMachineGuildTokenCost;
            RoosterManager.SetRooster(RoosterCategory.LOTTERY_BASIC, rooster);
        }

        if(data.ContainsKey("consecutiveLoses")) {
            ConsecutiveLoses = Convert.ToInt32(data["consecutiveLoses"]);
        }

        if(data.ContainsKey("fbId")) {
            FacebookUserId = data["fbId"] as string;
        }

        if(data.ContainsKey("nameSelected")) {
            // A direct cast, so the value must be a bool or the cast throws.
            NameSelected = (bool)data["nameSelected"];
        }

        if(data.ContainsKey("starterSelected")) {
            StarterSelected = (bool)data["starterSelected"];
        }

        if(data.ContainsKey("tutorialComplete")) {
            TutorialComplete = (bool)data["tutorialComplete"];
        }

        if(data.ContainsKey("firstSquadSet")) {
            FirstSquadSet = (bool)data["firstSquadSet"];
        }

        if(data.ContainsKey("firstOutlawBuilt")) {
            FirstOutlawBuilt = (bool)data["firstOutlawBuilt"];
        }

        if(data.ContainsKey("customDataString")) {
            CustomDataString = data["customDataString"] as string;
        }

        if(data.ContainsKey("customDataInt")) {
            CustomDataInt = Convert.ToInt32(data["customDataInt"]);
        }

        if(data.ContainsKey("adTime")) {
            AdTime = Convert.ToInt32(data["adTime"]);
            // Stamps when AdTime arrived, using Time.realtimeSinceStartup.
            UpdateAdTime = Time.realtimeSinceStartup;
        }

        if(data.ContainsKey("adViewsLeft")) {
            AdViewsLeft = Convert.ToInt32(data["adViewsLeft"]);
        }

        if(data.ContainsKey("_guild")) {
            string guildId = data["_guild"] as string;
            // Keeps the existing Guild object while the id is unchanged, so whatever it has loaded
            // stays. If "_guild" is absent, Guild is left as it was.
            if(Guild == null || Guild.Id != guildId) {
                Guild = new Guild(guildId);
            }

            if(data.ContainsKey("guildRole")) {
                GuildRole = (GuildUserType)Convert.ToInt32(data["guildRole"]);
            }

            if(data.ContainsKey("guildDate")) {
                // Parses the server timestamp in the given pattern, then shifts it by the app's
                // TimeOffset. SetGuildDate does the same.
                GuildDate = TimeUtils.ParseTime(data["guildDate"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                GuildDate = GuildDate.Add(AppModel.Instance.TimeOffset);
            }
        }

        AppModel appModel = AppModel.Instance;

        // Snapshot of outlaw ids taken before the rebuild. On the first parse Outlaws is still
        // null, so nothing is flagged as new and the initial load does not mark every outlaw.
        List<string> preOwnedOutlawKeys = new List<string>();
        bool shouldDismissRooster = false;
        if(Outlaws != null) {
            preOwnedOutlawKeys.AddRange(Outlaws.Keys);
        }
        else {
            shouldDismissRooster = true;
        }

        // Both collections are replaced. If either "_outlaws" or "_squad" is missing from the
        // payload, both end up empty.
        Outlaws = new Dictionary<string, UserOutlaw>();
        Squad = new List<UserOutlaw>();
        if(data.ContainsKey("_outlaws") && data.ContainsKey("_squad")) {
            List<object> outlaws = data["_outlaws"] as List<object>;
            foreach(object outlawObj in outlaws) {
                UserOutlaw outlaw = new UserOutlaw();
                outlaw.Parse(outlawObj as Dictionary<string, object>);
                Outlaws[outlaw.Id] = outlaw;

                // Every parsed outlaw's static id is recorded in the persistent model, which is
                // saved once after the loop.
                if(!PersistentModelManager.persistentModel.IsOwnedOutlawId(outlaw.Outlaw.Id)) {
                    PersistentModelManager.persistentModel.AddOwnedOutlawId(outlaw.Outlaw.Id);
                }

                // An outlaw not present before this parse raises the MANAGEMENT rooster by one and
                // is registered with NewOutlawManager.
                if(!shouldDismissRooster && !preOwnedOutlawKeys.Contains(outlaw.Id)) {
                    RoosterManager.IncrementRooster(RoosterCategory.MANAGEMENT, 1);
                    NewOutlawManager.AddOutlaw(outlaw.Id);
                }
            }

            PersistentModelManager.Save();

            // Consolidate the squad list.
            List<object> squad = data["_squad"] as List<object>;
            // Each squad id must be one of the parsed outlaws, or the dictionary lookup throws.
            // List order is kept, and position 0 is the leader.
            foreach(object outlawId in squad) {
                Squad.Add(Outlaws[outlawId as string]);
            }

            UpdateConcatenatedSquadOutlawIds();
        }

        Missions = new Dictionary<String, SMMission>();
        if(data.ContainsKey("_missions")) {
            List<object> missions = data["_missions"] as List<object>;
            for(int i = 0, missionCount = missions.Count; i < missionCount; i++) {
                string id = missions[i] as string;
                // Stores the static mission object for each id, keyed by that id.
                Missions[id] = appModel.GetStaticModelObject<SMMission>(id);
            }
        }

        XPItemIds = new List<String>();
        if(data.ContainsKey("_xPItems")) {
            List<object> items = data["_xPItems"] as List<object>;
            for(int i = 0, n = items.Count; i < n; i++) {
                XPItemIds.Add(items[i] as string);
            }
        }

        PlatformSocialManager.TryReportUserLevel();

        // These run after the guild fields are updated, so the flags reflect this payload.
        RoosterManager.SetRooster(RoosterCategory.WAR, IsInActiveWarfare);
        RoosterManager.SetRooster(RoosterCategory.TOURNAMENT, IsInActiveParticipation);

        ProcessUserUpdated();
    }

    public void SetFirstSquadSet(bool firstSquadSet)
    {
        FirstSquadSet = firstSquadSet;

        ProcessUserUpdated();
    }

    public void SetName(string name)
    {
        Name = name;

        ProcessUserUpdated();
    }

    /// <summary>
    /// Unlike SetVideoData, this does not refresh UpdateAdTime, and it does not call
    /// ProcessUserUpdated.
    /// </summary>
    public void SetAdInformation(int adsLeft, int adTime)
    {
        AdViewsLeft = adsLeft;
        AdTime = adTime;
    }

    public void SetVideoData(Dictionary<string, object> data)
    {
        if(data.ContainsKey("adTime")) {
            AdTime = Convert.ToInt32(data["adTime"]);
            UpdateAdTime = Time.realtimeSinceStartup;
        }

        if(data.ContainsKey("adViewsLeft")) {
            AdViewsLeft = Convert.ToInt32(data["adViewsLeft"]);
        }
    }

    public void SetEnergy(int energy)
    {
        Energy = energy;

        ProcessUserUpdated();
    }

    /// <summary>
    /// Clamps at zero, so 3 energy minus 5 leaves 0.
    /// </summary>
    public void ConsumeEnergy(int consumedEnergy)
    {
        Energy -= consumedEnergy;

        if(Energy < 0) {
            Energy = 0;
        }

        ProcessUserUpdated();
    }

    /// <summary>
    /// Does the same as FillEnergy, setting Energy to the cap for the current Level.
    /// </summary>
    public void RefillEnergy()
    {
        Energy = MaxEnergy;

        ProcessUserUpdated();
    }

    public void ConsumeOil(int consumedOil)
    {
        Oil -= consumedOil;

        if(Oil < 0) {
            Oil = 0;
        }

        ProcessUserUpdated();
    }

    public void AddOil(int addedOil)
    {
        Oil += addedOil;

        ProcessUserUpdated();
    }

    public void ConsumeCobalt(int consumedCobalt)
    {
        Cobalt -= consumedCobalt;

        if(Cobalt < 0) {
            Cobalt = 0;
        }

        ProcessUserUpdated();
    }

    public void AddCobalt(int addedCobalt)
    {
        Cobalt += addedCobalt;

        ProcessUserUpdated();
    }

    public void FillEnergy()
    {
        Energy = MaxEnergy;

        ProcessUserUpdated();
    }

    /// <summary>
    /// Adds the admin-configured increment rather than 1.
    /// </summary>
    public void IncrementSlots()
    {
        Slots += AppModel.Instance.AdminModel.outlawSlotIncrement;
        ProcessUserUpdated();
    }

    public void AddGuildTokens(int addedGuildTokens)
    {
        GuildTokens += addedGuildTokens;
        ProcessUserUpdated();
    }

    public void ConsumeGuildTokens(int consumedGuildTokens)
    {
        GuildTokens -= consumedGuildTokens;

        if(GuildTokens < 0) {
            GuildTokens = 0;
        }

        ProcessUserUpdated();
    }

    /// <summary>
    /// Compares by user outlaw Id, not by reference.
    /// </summary>
    public bool IsUserOutlawSquad(UserOutlaw userOutaw)
    {
        foreach(UserOutlaw squadOutlaw in Squad) {
            if(squadOutlaw.Id == userOutaw.Id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The leader is the squad entry at index 0, and an empty squad has no leader.
    /// </summary>
    public bool IsUserOutlawSquadLeader(UserOutlaw userOutaw)
    {
        if(Squad.Count > 0 && Squad[0].Id == userOutaw.Id) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Matches by reference to the static outlaw, so it returns every copy the user owns of that
    /// outlaw.
    /// </summary>
    public List<UserOutlaw> GetOutlawWithSMOutlaw(SMOutlaw outlaw)
    {
        List<UserOutlaw> userOutlaws = new List<UserOutlaw>();
        foreach(UserOutlaw userOutlaw in Outlaws.Values) {
            if(userOutlaw.Outlaw == outlaw) {
                userOutlaws.Add(userOutlaw);
            }
        }
        return userOutlaws;
    }

    /// <summary>
    /// Keeps the caller's list itself, so later changes to that list change Squad.
    /// </summary>
    public void SetSquad(List<UserOutlaw> squad)
    {
        Squad = squad;
        UpdateConcatenatedSquadOutlawIds();
        ProcessUserUpdated();
    }

    /// <summary>
    /// For example, squad entries with static ids a, b and c give "a,b,c". An empty squad gives an
    /// empty string.
    /// </summary>
    private void UpdateConcatenatedSquadOutlawIds()
    {
        ConcatenatedSquadOutlawIds = string.Empty;
        for(int i = 0; i < Squad.Count; i++) {
            ConcatenatedSquadOutlawIds += Squad[i].Outlaw.Id;
            if(i < Squad.Count - 1) {
                ConcatenatedSquadOutlawIds += ",";
            }
        }
    }

    public void ClearGuild()
    {
        Guild = null;
        ProcessUserUpdated();
    }

    public void SetGuild(Guild guild)
    {
        Guild = guild;
        ProcessUserUpdated();
    }

    public void SetGuildRole(GuildUserType guildRole)
    {
        GuildRole = guildRole;
        ProcessUserUpdated();
    }

    /// <summary>
    /// Removes duplicates by static outlaw reference and keeps the order in which each outlaw first
    /// appears.
    /// </summary>
    public List<SMOutlaw> GetUniqueOutlawList()
    {
        List<SMOutlaw> outlaws = new List<SMOutlaw>();
        foreach(UserOutlaw userOutlaw in Outlaws.Values) {
            if(!outlaws.Contains(userOutlaw.Outlaw)) {
                outlaws.Add(userOutlaw.Outlaw);
            }
        }

        return outlaws;
    }

    public void SetFacebookFriendIds(List<string> source)
    {
        FacebookFriendIds = source;

        ProcessUserUpdated();
    }

    public void SetFacebookId(string userId)
    {
        FacebookUserId = userId;

        ProcessUserUpdated();
    }

    public void IncrementConsecutiveLoses()
    {
        ConsecutiveLoses++;

        ProcessUserUpdated();
    }

    /// <summary>
    /// Empty hook called at the end of most mutators.
    /// </summary>
    private void ProcessUserUpdated()
    {
    }

    public void SetGuildDate(string date) {
        GuildDate = TimeUtils.ParseTime(date, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
        GuildDate = GuildDate.Add(AppModel.Instance.TimeOffset);
    }

    public void SetDailyRewardId(string id) {
        DailyRewardId = id;
    }

    public void ClearDailyRewardId() {
        DailyRewardId = null;
    }
}
