/// <summary>
/// Static model for one guild level: the xP needed to reach it and the member, elite and squad
/// element limits that come with it.
/// </summary>
public class SMGuildLevel : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public int level;               // What level is associated with this static model
    public int xPRequired;          // How much xP is required to reach this level
    
    public int members;             // How many members a guild can have at this level
    public int elites;              // How many elite members a guild can have at this level

    public int elementTotal;        // How much elemental power is allowed in a squad
    public float[] elementBonus;    // The bonus for each element used in a guild squad
    
    public SMGuildLevel()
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
