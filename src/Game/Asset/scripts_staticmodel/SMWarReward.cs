/// <summary>
/// Rewards for one guild tier across the listed wars. MVP and participants get separate gift lists.
/// </summary>
public class SMWarReward : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public SMWar[] _wars;
    public SMGuildTier _tier;
    public SMGiftItem[] _participantReward;     // The reward to distribute to participant war reward

    public SMGiftItem[] _mVPReward;             // The reward to distribute to MVP war reward
    
    public SMWarReward()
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
