/// <summary>
/// One inventory slot. cost is counted in the currency named by currency and applies only when
/// purchasable is true.
/// </summary>
public class SMOutlawSlot : IStaticModel
{
    public string _id;          // (from IStaticModel interface)
    public int slotNumber;      // The slot number for this inventory unit
    public bool purchasable;    // Whether this inventory unit can be purchased or not
    public int cost;            // The cost to purchase this inventory unit
    public string currency;     // The type of currency used to purchase this inventory unit
    
    public SMOutlawSlot()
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
