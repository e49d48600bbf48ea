/// <summary>
/// Static model for a gift, used by IAP guild gifts, tournament reward tiers and war rewards.
/// </summary>
public class SMGiftItem : IStaticModel
{
    public string _id;                  // (from IStaticModel interface)
    public SMLocale _nameKey;           // The name of the gift item
    public SMLocale _descKey;           // The description of the gift item
    public SMAsset _image;              // The image for the gift item
    public SMIAPContent[] _contentPacks; // The contents of this gift item (if any)
    
    public SMGiftItem()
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
