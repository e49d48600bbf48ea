/*
 * Data holders for the map screen. They hold the parameters the map opens with, the display state
 * of each mission and the display state of each mission region. Apart from ShowWarOutlawIcon, all
 * values are fixed at construction, and the flags derived from them are computed on each read.
 */
using System.Collections.Generic;

public class MapInitData
{
    public string MissionAreaId { get; private set; }
    public string MissionId { get; private set; }

    /// <summary>
    /// "missionAreaId" must be present, or the indexer throws. "missionId" is optional and becomes
    /// null when absent. The `as string` casts give null for values that are not strings.
    /// </summary>
    public MapInitData(Dictionary<string, object> data)
    {
        MissionAreaId = data["missionAreaId"] as string;
        MissionId = data.ContainsKey("missionId") ? data["missionId"] as string : null;
    }
}

public class MissionData
{
    public SMMission Mission { get; private set; }
    public SMOutlaw BossOutlaw { get; private set; }
    public List<SMElement> Elements { get; private set; }
    public bool Beaten { get; private set; }
    public bool IsNew { get; private set; }
    public bool LastMissionInArea { get; private set; }
    public bool InLockedArea { get; private set; }
    public bool Unlocked { get; private set; }
    public bool OutlawVisible { get; private set; }
    public bool Interactable { get; private set; }
    /// <summary>
    /// True for a mission that can be played but has not yet been beaten, in an area that is not
    /// locked.
    /// </summary>
    public bool IsLatestMission
    {
        get
        {
            return Unlocked && !InLockedArea && !Beaten;
        }
    }

    public MissionData(SMMission mission, bool beaten, SMOutlaw bossOutlaw, List<SMElement> elements, bool isNew, bool lastMissionInArea, bool inLockedArea, bool unlocked, bool outlawVisible, bool interactable)
    {
        Mission = mission;
        Beaten = beaten;
        BossOutlaw = bossOutlaw;
        Elements = elements;
        IsNew = isNew;
        LastMissionInArea = lastMissionInArea;
        InLockedArea = inLockedArea;
        Unlocked = unlocked;
        OutlawVisible = outlawVisible;
        Interactable = interactable;
    }
}

public class MissionRegionData
{
    public SMMissionArea MissionArea { get; private set; }
    public int MissionCount { get; private set; }
    public bool Hidden { get; private set; }
    public bool IsComplete { get; private set; }
    public bool IsNew { get; private set; }
    /// <summary>
    /// The only property with a public setter, so it can be switched after the region is built.
    /// </summary>
    public bool ShowWarOutlawIcon { get; set; }
    public int Side { get; private set; }
    public string Variant { get; private set; }
    /// <summary>
    /// A region counts as current while it is visible and not yet complete.
    /// </summary>
    public bool IsCurrentMissionArea
    {
        get
        {
            return !IsComplete && !Hidden;
        }
    }
    /// <summary>
    /// Falls back to an empty string when there is no mission area.
    /// </summary>
    public string MissionNameKey
    {
        get
        {
            return MissionArea != null ? MissionArea._nameKey.Id : string.Empty;
        }
    }

    public MissionRegionData(SMMissionArea missionArea, int missionCount, int side, bool hidden, bool isComplete, bool isNew, bool showWarOutlawIcon, string variant)
    {
        MissionArea = missionArea;
        MissionCount = missionCount;
        Hidden = hidden;
        IsComplete = isComplete;
        IsNew = isNew;
        ShowWarOutlawIcon = showWarOutlawIcon;
        Side = side;
        Variant = variant;
    }

    /// <summary>
    /// Gives false instead of throwing when there is no mission area.
    /// </summary>
    public bool MissionAreaIdMatches(string id)
    {
        return MissionArea != null && MissionArea.Id == id;
    }
}
