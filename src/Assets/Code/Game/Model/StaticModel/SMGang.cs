/// <summary>
/// Static model for a gang. _gangImageOverlay is the colorizable layer that goes with
/// _gangImageLarge.
/// </summary>
public class SMGang : IStaticModel
{
    public string _id;                  // (from IStaticModel interface)
    public SMAsset _gangImageLarge;     // The gang image (clear version)
    public SMAsset _gangImageOverlay;   // The colorizable overlay for the _gangImageLarge image
    public SMLocale _nameKey;           // The name of the gang
    public SMLocale _descKey;           // The description about the gang
    public SMReward _completionReward;  // The reward for completing the gang

    public SMGang()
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
