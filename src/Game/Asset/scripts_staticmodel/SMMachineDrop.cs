/// <summary>
/// One possible drop from a machine. The three weights give the chance of this drop for each squad
/// type: basic, premium or starter.
/// </summary>
public class SMMachineDrop : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public string type;             // Type of thing to droip
    public string subtype;          // Used to break down certain types into even more specific things
    public int quality;             // Used by types that have a level of 'quality' (i.e. outlaw star power)
    public int quantity;            // How much of this to drop
    public int basicWeight;         // How likely a sqaud of outlaws is to win this
    public int premWeight;          // How likely a sqaud of Prem outlaws is to win this
    public int tutorialWeight;      // How likely a sqaud of starter outlaws is to win this
    
    public SMMachineDrop()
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
