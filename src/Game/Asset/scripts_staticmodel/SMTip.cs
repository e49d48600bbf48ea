/// <summary>
/// A tip message whose text comes from the referenced SMLocale.
/// </summary>
public class SMTip : IStaticModel
{
    public string _id;          // (from IStaticModel interface)
    public SMLocale _locale;    // The SMLocale tips message

    public SMTip()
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
