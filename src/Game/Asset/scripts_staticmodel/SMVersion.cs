/// <summary>
/// Game version used as the min and max bounds in SMGroup. number is even for basic and odd for
/// prem.
/// </summary>
public class SMVersion : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public int number;              // Numerical representation of this version where defined as even or odd for basic or prem respectively
    
    public SMVersion()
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
