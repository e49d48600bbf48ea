/// <summary>
/// Static model for a purchasable IAP package. inStore decides whether the store fields (_nameKey,
/// _descKey, _storeImage) or the offer fields (_offerNameKey, _offerDescKey, _offerImage) apply.
/// Each copy grants every pack in _contentPacks.
/// </summary>
public class SMIAPItem : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public SMLocale _nameKey;                   // The name of the IAP item
    public SMLocale _descKey;                   // The description of the IAP item
    public SMLocale _offerNameKey;              // The name of the offer the IAP item provides has (if not in the 'inStore' catalogue)
    public SMLocale _offerDescKey;              // The description of the offer the IAP item provides (if not in the 'inStore' catalogue)
    public SMAsset _storeImage;                   // The image for the IAP item in the store screen
    public SMAsset _offerImage;                   // The image for the IAP item in the offers screen
    public bool inStore;                        // Whether this IAP item is available in the store (IAP) catalogue; if false, we will show this IAP item in the offer screen
    public int order;                           // The order in which this product is shown, within its price grouping
    public int limit;                           // The total cumulative number of times this IAP item may be purchased or offered (if 0, there is no such limit)
    public float uSD;                           // The price in USD for this IAP package
    public int iOSTier;                         // The iOS price tier for this IAP package (this will be found in iTunes Connect and must align with our listed prices for our IAP packages)
    public string iOSIdentifier;                // The iOS product identifier for this IAP package
    public string googlePlayIdentifier;         // The Google Play product identifier for this IAP package
    public SMIAPContent[] _contentPacks;        // The contents of each copy of this IAP package
    public SMGiftItem[] _guildGifts;            // The gift items given to the purchaser's guild for purchasing this IAP package
    /// <summary>
    /// Parallel to _guildGifts: entry i is the chance for gift i, so both arrays need the same
    /// length.
    /// </summary>
    public float[] guildGiftProbability;        // The probability that each gift item will be given
    public bool sale;                           // Whether the products has been put to sale (true) or should belong to rare to buy (false)

    public SMIAPItem()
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
