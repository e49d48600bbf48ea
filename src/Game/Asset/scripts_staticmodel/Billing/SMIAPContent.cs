/// <summary>
/// One content pack of an IAP package or gift item. Each item type pairs with its own quantity
/// field, and a pack holds only one currency type.
/// </summary>
public class SMIAPContent : IStaticModel
{
    public string _id;                  // (from IStaticModel interface)
    public SMOutlaw _outlaw;            // The outlaw contents of this IAP package
    public int outlawQuantity;          // The number of outlaws in this IAP package
    public SMXPItem _xPItem;            // The XP Item contents of this IAP package
    public int xPItemQuantity;          // The number of XP Items in this IAP package
    public string currency;             // The currency contents of this IAP package (just one type of currency)
    public int currencyQuantity;        // The amount of currency in this IAP package
    public bool energyRefill;           // Whether this package allows the user to refill their energy
    
    public SMIAPContent()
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
