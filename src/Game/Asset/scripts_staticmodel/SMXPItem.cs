/// <summary>
/// Static model for an XP item. xPAmount is its xPWorth, and price and currency cover buying it in
/// the shop.
/// </summary>
public class SMXPItem : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public bool onSale;             // Whether the IAP package that contains this XP Item is on sale
    public SMAsset _image;          // The image to use for the button for this XP Item
    public SMLocale _nameKey;       // The name for this XP Item
    public SMLocale _descKey;       // The description for this XP Item
    public int rarity;              // The rarity of this XP Item (BASIC or PREM)
    public string[] machines;       // The machines where this XP Item can drop
    public int xPAmount;            // The xPWorth amount associated with this XP Item
    public int xPOilRatio;          // The ratio of xP to Oil to consume
    public int price;               // The cost to purchase this XP Item outside of the tutorial
    public string currency;         // The currency type to purchase this XP Item
    public string shopCategory;     // The shop category in which this XP Item should appear in
    public int shopOrder;           // The suggested order on which this XP Item is sold in the shop
    
    public SMXPItem()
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
