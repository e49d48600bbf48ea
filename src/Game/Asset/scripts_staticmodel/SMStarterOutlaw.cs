/// <summary>
/// Starter outlaw choice on the outlaw slot screen: an SMOutlaw with its background image and the
/// side it is aligned to.
/// </summary>
public class SMStarterOutlaw : IStaticModel
{
    public string _id;                      // (from IStaticModel interface)
    public SMOutlaw _outlaw;                // The outlaw that this starter outlaw uses
    public SMAsset _backgroundImage;        // The background image to display on the outlaw slot screen for this starter outlaw
    public bool isLeftAligned;              // Whether this outlaw is aligned to the left (true) or right (false)

    public SMStarterOutlaw()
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
