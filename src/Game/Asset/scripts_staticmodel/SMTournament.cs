/// <summary>
/// Tournament definition. Registration lasts registrationDuration minutes, then the tournament runs
/// for duration minutes. Participation sets its end as creation date plus duration.
/// </summary>
public class SMTournament : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public SMLocale _nameKey;                   // The name of the tournament
    public SMLocale _descKey;                   // The description of the tournament
    public SMLocale _currencyKey;               // The name of the tournament
    public SMAsset _currencyImage;              // The image of the tournament
    public SMAsset _image;                      // The image of the tournament
    public string startDate;                    // Start date (inclusive) when this tournament takes effect (YYYY-mm-dd)
    public string startTime;                    // Start time (inclusive) when this tournament takes effect (hh:mm:ss)
    public int registrationDuration;            // The waiting time (in minutes) before the tournament starts to allow players to register
    public int duration;                        // The duration (in minutes) of the tournament
    /// <summary>
    /// minDifficulties and maxDifficulties are parallel to _dropPools: entry i bounds the mission
    /// difficulty for pool i.
    /// </summary>
    public SMDropPool[] _dropPools;             // The ordered list of drop pools of the tournament
    public int[] minDifficulties;               // The list of minimum mission difficulties allowed for drop pools
    public int[] maxDifficulties;               // The list of minimum mission difficulties allowed for drop pools
    
    public SMTournament()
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
