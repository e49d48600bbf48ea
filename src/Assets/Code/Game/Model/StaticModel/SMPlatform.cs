/// <summary>
/// Static model for a platform; it carries only its id.
/// </summary>
public class SMPlatform : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    
    public SMPlatform()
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
