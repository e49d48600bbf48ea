/// <summary>
/// Static model for one flag color, held as a HEX string rather than a color struct.
/// </summary>
public class SMFlagColor : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public string color;            // The HEX color of this flag color
    
    public SMFlagColor()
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
