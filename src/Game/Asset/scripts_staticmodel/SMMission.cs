/// <summary>
/// Static model for one mission node. _lock names the mission that unlocks it, so the _lock
/// references form the unlock order.
/// </summary>
public class SMMission : IStaticModel
{
    public string _id;                          // (from IStaticModel interface)
    public int index;                           // The unique index of this mission
    public int order;                           // The order of this mission (optional), for if two missions share the same index in different missionAreas.  If null, order will be determined by groupindex
    public SMMission _lock;                     // Which mission this mission is unlocked by
    public SMAsset _image;                      // The image to associate with this mission node in the mission map screen
    public SMAsset _backgroundImage;            // The image to associate with this mission node when it is the current mission (shown in the combat screen)
    public SMEnvironment _environment;          // The environment (musical theme?) associated with this mission
    public SMLocale _nameKey;                   // The name
    public SMLocale _descKey;                   // The description
    public int xPEarned;                        // The amount of XP that is earned for completing this mission
    public int level;                           // The amount of experience you will receive on winning
    /// <summary>
    /// difficulty, warDifficulty and energy are separate values; changing one does not change the
    /// others.
    /// </summary>
    public int difficulty;                      // The main difficulty factor of this mission (directly proportional to XP and outlaw levels we present/grant
    public int warDifficulty;                   // The war difficulty of the mission (used for war kills)
    public int energy;                          // The amount of energy it takes to play this mission
    public bool replayable;                     // Whether this mission can be played more than once (replayed according to rules of subclass)
    public SMEncounter[] _encounters;           // The potential encounters for this mission
    public bool externalLeader;                 // The squad needs a leader from a different gang to play this mission
    public SMOutlaw[] _outlaws;                 // The choices of outlaws to provide as friendlies (if applicable)
    /// <summary>
    /// outlawLevels and outlawSkillLevels both describe the bot squad, so keep their entries
    /// aligned with each other.
    /// </summary>
    public int[] outlawLevels;                  // The outlaw levels of the squad combat bots
    public int[] outlawSkillLevels;             // The outlaw skill levels of the squad combat bots
    public int seed;                            // The battle grid randomization seed (if -1, use random seed from the system time)
    public string battleGridTemplate;           // The name of the battle grid template used for this mission
    public SMElement[] _elements;               // The list of available elements for this mission's battle grid gem spawn
    public float healItemProbability;           // The chance that a Reserve Canister drops on a match-5
    public bool tutorial;                       // Whether this mission is a tutorial
    /// <summary>
    /// These three minimums take effect only when set and then override the machine drops for that
    /// resource.
    /// </summary>
    public int minOutlawDrops;                  // If set, the minimum amount of Outlaw drops (overrides machine drops)
    public int minOilDrops;                     // If set, the minimum amount of Oil drops (overrides machine drops)
    public int minCobaltDrops;                  // If set, the minimum amount of Cobalt drops (overrides machine drops)
    public bool bombs;                          // Whether this mission puts bombs in the battle grid (only matchable through combos)
    /// <summary>
    /// _timeScaleMatchElements limits which element matches this scale applies to.
    /// </summary>
    public float matchTimeScale;                // The multiplier to the chip incremental value that allows the player to have more time to act in between matches
    public SMElement[] _timeScaleMatchElements; // The Outlaw Elements that can be matched (or not) for matchTimeScale. If nothing is set, the scale applies to all.
    public bool showElementIcon;                // Whether we show the element icon in the Mission Node itself (applicable only for non _timeScaleMatchElements)

    public SMMission()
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
