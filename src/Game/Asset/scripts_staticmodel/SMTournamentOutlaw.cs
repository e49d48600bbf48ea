/// <summary>
/// Tournament currency granted for defeating this outlaw.
/// </summary>
public class SMTournamentOutlaw : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public int rewardedCurrency;                // The amount of tournament currency rewarded for defeating the outlaw

    public SMTournamentOutlaw()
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
