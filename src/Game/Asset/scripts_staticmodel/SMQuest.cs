/// <summary>
/// Reward for answering all pop questions: reward units of the currency named in currency.
/// </summary>
public class SMQuest : IStaticModel
{
    public string _id;          // (from IStaticModel interface)
    public string currency;     // The type of currency that is received when answering all pop questions (a valid CurrencyType)
    public int reward;          // The quantity of currency that is received when answering all pop questions
    
    public SMQuest()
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
