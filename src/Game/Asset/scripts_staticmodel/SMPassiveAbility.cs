/// <summary>
/// Static model for a passive ability and the conditions that trigger it.
/// </summary>
public class SMPassiveAbility : IStaticModel
{
    public string _id;                      // (from IStaticModel interface)
    public SMAsset _iconImage;              // The image/icon to use for this tile
    public SMLocale _nameKey;               // The name/short description for the passive ability
    public SMLocale _descKey;               // The long description for the passive ability
    public bool permanent;                  // Whether this ability persists for the entire match or if it has a 'cooldown' (i.e. does not have to trigger every turn)
    /// <summary>
    /// comboTrigger 0 means no combo tier is needed before the ability activates.
    /// </summary>
    public int comboTrigger;                // How many tiers of combo this PA must get before activating (should be zero or greater)
    public SMElement[] _matchTrigger;       // Which element gems this PA must match in order to activate
    public bool matchHealTrigger;           // Whether matching same element gem count will activate PA
    public SMElement[] _elements;           // The elements in the battle grid this PA effects (only applicable to non-permanent PA's)
    /// <summary>
    /// attributes, attributeValues and attributeOperation are parallel arrays: entry i applies
    /// operation i with value i to attribute i. Example: MULTIPLY with 1.5 raises the attribute by
    /// half.
    /// </summary>
    public string[] attributes;             // The attribute Dev name for various attributes (see the CB) that should be tampered with by this PA
    public float[] attributeValues;         // The value of the explicit attribute modifier/setter
    public string[] attributeOperation;     // Possible operations are: ADD/SUBTRACT/MULTIPLY/DIVIDE

    public SMPassiveAbility()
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
