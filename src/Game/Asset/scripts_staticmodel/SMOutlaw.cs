/// <summary>
/// Static model for one outlaw type: rarity, stats, abilities, element, gang and evolution links.
/// </summary>
public class SMOutlaw : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public int rarity;                          // The rarity of this outlaw (BASIC, PREM, GUILD, WAR, TOURNAMENT, or NULL)
    public int number;                          // The number representation of this outlaw by its rarity and order of release
    public bool hidden;                         // If true, this outlaw is not visible in Inventory (even if the player owns it) -- used for Caliber Shade which is defeated during the tutorial, so as to not confuse the player.
    public SMAsset _image;                      // The image to use for this outlaw button in the outlaw inventory screens
    public SMLocale _nameKey;                   // The name for this outlaw
    public int pieces;                          // The number of pieces needed to make this outlaw
    public string[] machines;                   // The machines that this outlaw can drop from
    public SMGang _gang;                        // The gang that this outlaw belongs to
    public int levelBase;                       // The initial level for this outlaw in the squad screen
    public int levelCap;                        // The level cap for this outlaw (to be used in future levelup behavior)
    /// <summary>
    /// Example: with maxXPTier 0.5 and three capped outlaws of the same element, the factor is 3 *
    /// 0.5 = 1.5.
    /// </summary>
    public float maxXPTier;                     // Outlaws already at cap -> less XP per shell (count of outlaws of same element at cap * tier)
    public int oilValueBase;                    // Selling an outlaw of level 1 yields this much oil
    public int xPWorthBase;                     // The amount of XP Item xPWorth that this outlaw represents
    /// <summary>
    /// Evolution: having every outlaw in _evolveReq allows producing _evolveProd.
    /// </summary>
    public SMOutlaw[] _evolveReq;               // The inventory outlaws that a player is required to have in their inventory in order to capture/fuse this outlaw
    public SMOutlaw _evolveProd;                // The outlaw that results from selling these inventory outlaws
    /// <summary>
    /// Each stat pairs a Base value at the starting level with a Max value at the top level.
    /// </summary>
    public int hPBase;                          // The initial HP for this outlaw
    public int hPMax;                           // The maximum level HP for this outlaw
    public int attBase;                         // The initial attack for this outlaw
    public int attMax;                          // The maximum level attack for this outlaw
    public int defBase;                         // The initial defense for this outlaw
    public int defMax;                          // The maximum level defense for this outlaw
    public int rcvBase;                         // The initial receive power for this outlaw
    public int rcvMax;                          // The maximum level receive power for this outlaw
    public SMActiveAbility _activeAbility;      // The active ability this outlaw has
    public SMPassiveAbility _passiveAbility;    // The passive ability this outlaw has
    public SMElement _element;                  // The element this gem type is using for its element effectiveness
    public int spaceCost;                       // The amount of collection space this outlaw costs (how much space gained if sold)
    public int poolCost;                        // The amount of outlaw pool that is filled by using this outlaw as a squad member
    public float portraitZoom;                  // The portrait zoom factor (to focus on the face)
    /// <summary>
    /// portraitReg and imageReg are read as [x, y] pairs. Example: on a screen 1080 pixels wide,
    /// imageReg[0] = 54 gives 54 * 2 / 1080 = 0.1.
    /// </summary>
    public int[] portraitReg;                   // The normalized center point for the portrait in the prepacked portrait asset
    public int[] imageReg;                      // The number of image registration points (in pixels) around the normalized center point see: (RectTransform ImageRT.position = centeringCanvas.TransformPoint(new Vector3(imageReg[0] *2/Screen.width)) OR (imageReg[0] *2/Screen.width, imageReg[1] *2/Screen.height)
    public bool firstSquad;                     // Whether this Outlaw is part of the very first squad that the player starts with (also used to tag starter squad members)
    
    public SMOutlaw()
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
