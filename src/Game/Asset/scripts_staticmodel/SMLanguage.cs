public class SMLanguage : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public bool active;                         // Whether this language is active (enabled)
    /// <summary>
    /// sourceFontNames, targetFontNames and fontSwitchScaleFactor are parallel: entry i swaps
    /// source font i for target font i at scale i.
    /// </summary>
    public string[] sourceFontNames;            // The list of fonts that this locale will switch from
    public string[] targetFontNames;            // The list of fonts that this locale will switch to
    public float[] fontSwitchScaleFactor;       // The factor by which you want to scale the font size when switching
    
    public SMLanguage()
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
