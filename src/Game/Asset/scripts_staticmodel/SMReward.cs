public class SMReward : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public SMAsset _image;          // The image for the reward
    public SMLocale _nameKey;       // The name of the reward
    public SMLocale _descKey;       // The description of the reward
    /// <summary>
    /// currencyType and currencyAmnt are parallel: entry i grants currencyAmnt[i] of
    /// currencyType[i].
    /// </summary>
    public string[] currencyType;   // The currenct type for a reward (if applicable)
    public int[] currencyAmnt;      // The currency value for a reward (if applicable)
    
    public SMReward()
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
