/// <summary>
/// Replaces one property of one sheet entry with value, which is held as a string whatever the
/// property's type. active and _group set its scope.
/// </summary>
public class SMOverride : IStaticModel
{
    public string _id;          // (from IStaticModel interface)
    public bool active;         // Whether the override is active
    public string sheet;        // The spreadsheet the property can be found
    public string item;         // The sheet entry that you want to override
    public string property;     // The property entry that you want to override
    public string value;        // The value that you want to override
    public SMGroup _group;      // The group this override belongs to
    
    public SMOverride()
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
