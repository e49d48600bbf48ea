/// <summary>
/// War definition. Warfare ends a war duration minutes after its creation date. It uses
/// missionAreaCount to size the window of mission areas searched for war outlaws and
/// redistributionKills to cap how many it lists.
/// </summary>
public class SMWar : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public SMLocale _nameKey;
    public SMLocale _descKey;
    public string startDate;                    // Start date (inclusive) when this war takes effect (YYYY-mm-dd)
    public string startTime;                    // Start time (inclusive) when this war takes effect (hh:mm:ss)
    public string endDate;                      // End date (inclusive) when this war takes effect (YYYY-mm-dd)
    public string endTime;                      // End time (inclusive) when this war takes effect (hh:mm:ss)
    public int duration;                        // The duration (in minutes) of the war
    public int guildCount;
    public int minGuildCountForMatchMaking;     // The minimum amount of guilds to start match making
    public int missionAreaCount;
    public SMDropPool[] _dropPools;
    /// <summary>
    /// minDifficulties and maxDifficulties are parallel to _dropPools, one entry per pool.
    /// </summary>
    public int[] minDifficulties;               // The list of minimum mission difficulties allowed for drop pools
    public int[] maxDifficulties;               // The list of minimum mission difficulties allowed for drop pools
    public int distributionExpireTime;          // The time (in seconds) it will take for the current distribution to expire if it hasn't been fought
    public int redistributionKills;             // The amount of kills to be required to trigger a redistribution
    public int redistributionCount;             // The amount of times to allow redistribution.

    public SMWar()
    {
    }

    /// <summary>
    /// Get the id from the static model
    /// </summary>
    /// <value>The identifier.</value>
    public string Id
    {
        get
        {
            return _id;
        }
    }
}
