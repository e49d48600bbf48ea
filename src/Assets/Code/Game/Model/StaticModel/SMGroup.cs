/// <summary>
/// Static model that scopes other models to a set of users: a percent share, an inclusive start and
/// end window, a game version range and a list of platforms. Dates and times are kept as separate
/// strings in the formats noted below.
/// </summary>
public class SMGroup : IStaticModel
{
    public string _id;                      // (from IStaticModel interface)
    public int percent;                     // Whether this Static Model applies to *percent%* of the users. Only one Static Model with a given ID can be applied, the first one in server.json order.
    public string startDate;                // Start date (inclusive) when this Group takes effect (YYYY-mm-dd)
    public string startTime;                // Start time (inclusive) when this Group takes effect (hh:mm:ss)
    public string endDate;                  // End date (inclusive) when this Group takes effect (YYYY-mm-dd)
    public string endTime;                  // End time (inclusive) when this Group takes effect (hh:mm:ss)
    public SMVersion _minGameVersion;       // Minimum game version needed for this Group to apply
    public SMVersion _maxGameVersion;       // Maximum game version needed for this Group to apply
    public SMPlatform[] _platforms;         // Platforms for which this group applies
    
    public SMGroup()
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
