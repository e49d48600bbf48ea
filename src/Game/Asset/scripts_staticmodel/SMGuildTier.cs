/// <summary>
/// Power band for one guild tier. Both bounds are inclusive, so neighbouring tiers should not share
/// a boundary value.
/// </summary>
public class SMGuildTier : IStaticModel
{
    public string _id;          // (from IStaticModel interface)
    public int minPower;        // The minimum power threshold (inclusive)
    public int maxPower;        // The maximum power threshold (inclusive)
    
    public SMGuildTier()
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
