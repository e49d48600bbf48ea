/// <summary>
/// Replaces the asset named by assetID with the file at path. _scene and _group can limit where and
/// for whom it applies, and _bundle sets which bundle it is packed into.
/// </summary>
public class SMStaticAssetOverride : IStaticModel
{
    public string _id;              // (from IStaticModel interface)
    public string assetID;          // The asset to be overridden
    public SMScene _scene;          // Which scene this override should apply to (if null, this override applies everywhere); if empty, the override applies to all scenes.
    public string path;             // The path of the file to be loaded, overrides the existing asset data
    public string type;             // The file type
    public SMBundle _bundle;        // The bundle this asset override should get bundled with during bundling
    public SMGroup _group;          // The group this override belongs to

    public SMStaticAssetOverride()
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
