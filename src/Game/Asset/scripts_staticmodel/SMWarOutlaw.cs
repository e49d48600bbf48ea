/// <summary>
/// War outlaw settings: whether it is a boss and the infamy it grants.
/// </summary>
public class SMWarOutlaw : IStaticModel
{
    public string _id;                  // (from IStaticModel interface)
    public bool boss;
    public int rewardedInfamy;
    public float rewardedInfamyDecay;

    public SMWarOutlaw()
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
