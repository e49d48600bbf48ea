/// <summary>
/// Caps and reward for one user level. Reaching xPRequired grants reward units of currency and sets
/// the energy, outlaw space and leader limits.
/// </summary>
public class SMUserLevel : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public int level;                           // What level is associated with this static model
    public int xPRequired;                      // How much xP is required to reach this level
    public int maxOutlawSpaceCost;              // The maximum outlaw space allowed to hold at this level
    public int maxLeaders;                      // How many leaders are allowed to be created at this level
    public int shownLeaders;                    // How many leaders should be shown on the leaders screens at this level
    public int energyTotal;                     // The amount of energy the user has at this level
    public int reward;                          // The currency reward for dhis dserLevel
    public string currency;                     // The currency of the reward a user receives for leveling up

    public SMUserLevel()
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
