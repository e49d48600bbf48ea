/// <summary>
/// Static model grouping missions into an area. dropRate, oilMultiplier and energyMultiplier
/// replace the normal values for the area's missions. Warfare reads index and _missions to work out
/// which war outlaws a user can reach.
/// </summary>
public class SMMissionArea : IStaticModel
{
    public string _id;                      // (from IStaticModel interface)
    public int index;                       // The unique index of this mission
    public int order;                       // The order of this mission (optional), for if two missions share the same index in different missionAreas.  If null, order will be determined by groupindex
    public int tournamentDifficulty;        // The difficulty level of a mission area, used for tournament rewards.
    public SMMissionArea _lock;             // Which mission this mission area is unlocked by
    public SMEnvironment _environment;      // The environment (musical theme?) associated with this mission
    public SMLocale _nameKey;               // The name
    public SMMission[] _missions;           // The missions available in this missionArea
    public string category;                 // The category this mission area belongs to, to determine special bonuses, such as and id of *Tutorial*
    public float dropRate;                  // Used to override the xp Item Drop Rate
    public float oilMultiplier;             // Used to override oil multiplier
    public float energyMultiplier;          // Used to override the energy multiplier
    public bool tutorial;                   // Whether this mission area is a tutorial
    
    public SMMissionArea()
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
