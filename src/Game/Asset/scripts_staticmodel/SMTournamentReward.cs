/// <summary>
/// One reward tier of a tournament: reaching score grants every gift in _reward.
/// </summary>
public class SMTournamentReward : IStaticModel
{
    public string _id;                  // (from IStaticModel interface)
    public int tier;                    // The tournament reward tier
    public SMTournament _tournament;    // The tournament for this reward tier
    public int score;                   // The score required to receive this reward

    public SMGiftItem[] _reward;        // The list of rewards that a player receives for achieving this tier
    
    public SMTournamentReward()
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
