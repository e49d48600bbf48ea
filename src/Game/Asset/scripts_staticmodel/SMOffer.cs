/// <summary>
/// Time-limited offer. group is a plain string, not an SMGroup reference; offers with the same
/// group compete, and only one is chosen for the user.
/// </summary>
public class SMOffer : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public string startDate;        // Start date (inclusive) when this offer takes effect (YYYY-mm-dd)
    public string startTime;        // Start time (inclusive) when this offer takes effect (hh:mm:ss)
    public string endDate;          // End date (inclusive) when this offer takes effect (YYYY-mm-dd)
    public string endTime;          // End time (inclusive) when this offer takes effect (hh:mm:ss)
    public string group;            // Reference to the Group this offer belongs to. Only one of the offers in a group will be selected for the user
    public SMIAPItem _item;         // The item that will be offered as part of this offer (if no item is linked, this offer will be always present)
    
    public SMOffer()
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
