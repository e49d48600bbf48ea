/// <summary>
/// Static model for a flag foreground image; a locked foreground is not available to choose.
/// </summary>
public class SMFlagForeground : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public SMAsset _image;          // The SMAsset image that is used as this flag foreground
    public bool locked;             // Whether this flag is currently locked or not
    
    public SMFlagForeground()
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
