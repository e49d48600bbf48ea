/// <summary>
/// Static model for one scene, found by its numeric scene index.
/// </summary>
public class SMScene : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public int index;               // The scene number (index) of this scene
    public bool disable;            // Whether this scene is enabled (true) or disabled (false)

    public SMScene()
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
