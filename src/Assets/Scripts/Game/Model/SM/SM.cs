/*
 * Defines static model record classes that satisfy IStaticModel by exposing their public _id field
 * through a read-only Id property. SMUtils supplies one typed dictionary factory per model type.
 * Underscore-prefixed fields other than _id hold references to other static model objects or
 * arrays of them. The remaining fields hold plain numbers, strings, flags or arrays of those.
 * Guild parsing resolves underscore-prefixed keys by id through AppModel, which matches this
 * naming.
 */
using System.Collections.Generic;

/// <summary>
/// Holds separate iOS and Android achievement ids with an int total and an incremental flag; Id has
/// no setter, so only assigning _id changes it.
/// </summary>
public class SMAchievement : IStaticModel {
	public string _id;
	public string iOSID;
	public string androidID;
	public int total;
	public bool incremental;
	/// <summary>
	/// Id is a plain read of _id with no caching or check, so a null _id gives a null Id; every
	/// record class here repeats this same getter.
	/// </summary>
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Each factory returns a new, empty Dictionary keyed by string, matching the string Id these
/// models expose; repeated calls never share an instance.
/// </summary>
public class SMUtils {
	public static Dictionary<string, SMAchievement> CreateSMAchievementDictionary() {return new Dictionary<string, SMAchievement>();}
	public static Dictionary<string, SMActiveAbility> CreateSMActiveAbilityDictionary() {return new Dictionary<string, SMActiveAbility>();}
	public static Dictionary<string, SMAdReward> CreateSMAdRewardDictionary() {return new Dictionary<string, SMAdReward>();}
	public static Dictionary<string, SMAsset> CreateSMAssetDictionary() {return new Dictionary<string, SMAsset>();}
	public static Dictionary<string, SMBoast> CreateSMBoastDictionary() {return new Dictionary<string, SMBoast>();}
	public static Dictionary<string, SMBundle> CreateSMBundleDictionary() {return new Dictionary<string, SMBundle>();}
	public static Dictionary<string, SMConfig> CreateSMConfigDictionary() {return new Dictionary<string, SMConfig>();}
	public static Dictionary<string, SMDLS> CreateSMDLSDictionary() {return new Dictionary<string, SMDLS>();}
	public static Dictionary<string, SMDailyReward> CreateSMDailyRewardDictionary() {return new Dictionary<string, SMDailyReward>();}
	public static Dictionary<string, SMDropPool> CreateSMDropPoolDictionary() {return new Dictionary<string, SMDropPool>();}
	public static Dictionary<string, SMDropPoolOutlaw> CreateSMDropPoolOutlawDictionary() {return new Dictionary<string, SMDropPoolOutlaw>();}
	public static Dictionary<string, SMDynamicAssetOverride> CreateSMDynamicAssetOverrideDictionary() {return new Dictionary<string, SMDynamicAssetOverride>();}
	public static Dictionary<string, SMElement> CreateSMElementDictionary() {return new Dictionary<string, SMElement>();}
	public static Dictionary<string, SMEncounter> CreateSMEncounterDictionary() {return new Dictionary<string, SMEncounter>();}
	public static Dictionary<string, SMEnvironment> CreateSMEnvironmentDictionary() {return new Dictionary<string, SMEnvironment>();}
	public static Dictionary<string, SMEnvironmentCategory> CreateSMEnvironmentCategoryDictionary() {return new Dictionary<string, SMEnvironmentCategory>();}
	public static Dictionary<string, SMEnvironmentProp> CreateSMEnvironmentPropDictionary() {return new Dictionary<string, SMEnvironmentProp>();}
	public static Dictionary<string, SMFlagBackground> CreateSMFlagBackgroundDictionary() {return new Dictionary<string, SMFlagBackground>();}
	public static Dictionary<string, SMFlagColor> CreateSMFlagColorDictionary() {return new Dictionary<string, SMFlagColor>();}
	public static Dictionary<string, SMFlagForeground> CreateSMFlagForegroundDictionary() {return new Dictionary<string, SMFlagForeground>();}
	public static Dictionary<string, SMGang> CreateSMGangDictionary() {return new Dictionary<string, SMGang>();}
	public static Dictionary<string, SMGiftItem> CreateSMGiftItemDictionary() {return new Dictionary<string, SMGiftItem>();}
	public static Dictionary<string, SMGroup> CreateSMGroupDictionary() {return new Dictionary<string, SMGroup>();}
	public static Dictionary<string, SMGuildLevel> CreateSMGuildLevelDictionary() {return new Dictionary<string, SMGuildLevel>();}
	public static Dictionary<string, SMGuildTier> CreateSMGuildTierDictionary() {return new Dictionary<string, SMGuildTier>();}
	public static Dictionary<string, SMIAPContent> CreateSMIAPContentDictionary() {return new Dictionary<string, SMIAPContent>();}
	public static Dictionary<string, SMIAPItem> CreateSMIAPItemDictionary() {return new Dictionary<string, SMIAPItem>();}
	public static Dictionary<string, SMLanguage> CreateSMLanguageDictionary() {return new Dictionary<string, SMLanguage>();}
	public static Dictionary<string, SMLocale> CreateSMLocaleDictionary() {return new Dictionary<string, SMLocale>();}
	public static Dictionary<string, SMMachineDrop> CreateSMMachineDropDictionary() {return new Dictionary<string, SMMachineDrop>();}
	public static Dictionary<string, SMMessage> CreateSMMessageDictionary() {return new Dictionary<string, SMMessage>();}
	public static Dictionary<string, SMMission> CreateSMMissionDictionary() {return new Dictionary<string, SMMission>();}
	public static Dictionary<string, SMMissionArea> CreateSMMissionAreaDictionary() {return new Dictionary<string, SMMissionArea>();}
	public static Dictionary<string, SMOffer> CreateSMOfferDictionary() {return new Dictionary<string, SMOffer>();}
	public static Dictionary<string, SMOutlaw> CreateSMOutlawDictionary() {return new Dictionary<string, SMOutlaw>();}
	public static Dictionary<string, SMOutlawSlot> CreateSMOutlawSlotDictionary() {return new Dictionary<string, SMOutlawSlot>();}
	public static Dictionary<string, SMOverride> CreateSMOverrideDictionary() {return new Dictionary<string, SMOverride>();}
	public static Dictionary<string, SMPassiveAbility> CreateSMPassiveAbilityDictionary() {return new Dictionary<string, SMPassiveAbility>();}
	public static Dictionary<string, SMPlatform> CreateSMPlatformDictionary() {return new Dictionary<string, SMPlatform>();}
	public static Dictionary<string, SMQuest> CreateSMQuestDictionary() {return new Dictionary<string, SMQuest>();}
	public static Dictionary<string, SMReward> CreateSMRewardDictionary() {return new Dictionary<string, SMReward>();}
	public static Dictionary<string, SMScene> CreateSMSceneDictionary() {return new Dictionary<string, SMScene>();}
	public static Dictionary<string, SMStarterOutlaw> CreateSMStarterOutlawDictionary() {return new Dictionary<string, SMStarterOutlaw>();}
	public static Dictionary<string, SMStaticAssetOverride> CreateSMStaticAssetOverrideDictionary() {return new Dictionary<string, SMStaticAssetOverride>();}
	public static Dictionary<string, SMTip> CreateSMTipDictionary() {return new Dictionary<string, SMTip>();}
	public static Dictionary<string, SMTournament> CreateSMTournamentDictionary() {return new Dictionary<string, SMTournament>();}
	public static Dictionary<string, SMTournamentOutlaw> CreateSMTournamentOutlawDictionary() {return new Dictionary<string, SMTournamentOutlaw>();}
	public static Dictionary<string, SMTournamentReward> CreateSMTournamentRewardDictionary() {return new Dictionary<string, SMTournamentReward>();}
	public static Dictionary<string, SMUserLevel> CreateSMUserLevelDictionary() {return new Dictionary<string, SMUserLevel>();}
	public static Dictionary<string, SMVersion> CreateSMVersionDictionary() {return new Dictionary<string, SMVersion>();}
	public static Dictionary<string, SMWar> CreateSMWarDictionary() {return new Dictionary<string, SMWar>();}
	public static Dictionary<string, SMWarOutlaw> CreateSMWarOutlawDictionary() {return new Dictionary<string, SMWarOutlaw>();}
	public static Dictionary<string, SMWarReward> CreateSMWarRewardDictionary() {return new Dictionary<string, SMWarReward>();}
	public static Dictionary<string, SMXPItem> CreateSMXPItemDictionary() {return new Dictionary<string, SMXPItem>();}}
/// <summary>
/// References an icon and name and description locales, with element arrays to convert from and to,
/// each beside its own heal flag, plus baseTurns and minTurns counts.
/// </summary>
public class SMActiveAbility : IStaticModel {
	public string _id;
	public SMAsset _iconImage;
	public SMLocale _nameKey;
	public SMLocale _descKey;
	public int baseTurns;
	public int minTurns;
	public SMElement[] _convertFrom;
	public bool convertFromHeal;
	public SMElement[] _convertTo;
	public bool convertToHeal;
	/// <summary>
	/// attributes, attributeValues, attributeOperation and attributeDuration are four independent
	/// arrays; this class does not make their lengths agree, so pairing them by index relies on the
	/// data.
	/// </summary>
	public string[] attributes;
	public float[] attributeValues;
	public string[] attributeOperation;
	public int[] attributeDuration;
	/// <summary>
	/// The enemy arrays mirror the four attribute arrays above with the same element types.
	/// </summary>
	public string[] enemyAttributes;
	public float[] enemyAttributeValues;
	public string[] enemyAttributeOperation;
	public int[] enemyAttributeDuration;
	/// <summary>
	/// The multipleTarget flag and the _multipleTargetElements array are set independently of each
	/// other.
	/// </summary>
	public bool multipleTarget;
	public SMElement[] _multipleTargetElements;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Holds a base and a max for each of five reward amounts, an int weight and an array of gift
/// items.
/// </summary>
public class SMAdReward : IStaticModel {
	public string _id;
	public SMAsset _image;
	public SMLocale _nameKey;
	public SMLocale _descKey;
	public int weight;
	public SMGiftItem[] _gifts;
	public int xPBase;
	public int xPMax;
	/// <summary>
	/// Energy is the only base and max pair typed float; the XP, guild token, oil and cobalt pairs
	/// are int.
	/// </summary>
	public float energyBase;
	public float energyMax;
	public int guildTokenBase;
	public int guildTokenMax;
	public int oilBase;
	public int oilMax;
	public int cobaltBase;
	public int cobaltMax;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Carries only its id and the SMBundle object it references.
/// </summary>
public class SMAsset : IStaticModel {
	public string _id;
	public SMBundle _bundle;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// rewardAmount and rewardDeduction are ints, while currencyType and eventTrigger are free strings,
/// so their values are not checked at compile time.
/// </summary>
public class SMBoast : IStaticModel {
	public string _id;
	public SMLocale _nameKey;
	public SMLocale _descriptionKey;
	public string eventTrigger;
	public int rewardAmount;
	public int rewardDeduction;
	public string currencyType;
	public int rarityWeight;
	public SMMessage _message;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Keeps a hash string per platform next to a checkHash flag, a priority, an int version and
/// active, development and overrides flags.
/// </summary>
public class SMBundle : IStaticModel {
	public string _id;
	public int priority;
	public string hashIOS;
	public string hashAndroid;
	public bool checkHash;
	public int version;
	public SMScene _scene;
	public bool multipleDefinitions;
	/// <summary>
	/// The minimum and maximum game versions are held as SMVersion references rather than raw
	/// numbers or strings.
	/// </summary>
	public SMVersion _minGameVersion;
	public SMVersion _maxGameVersion;
	public bool overrides;
	public bool active;
	public bool development;
	public SMLanguage[] _languages;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Stores both type and value as strings, so a numeric or boolean setting arrives as text and must
/// be converted by whoever reads it.
/// </summary>
public class SMConfig : IStaticModel {
	public string _id;
	public string type;
	public string value;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Holds a path with active and optional flags, an int version and an SMGroup reference.
/// </summary>
public class SMDLS : IStaticModel {
	public string _id;
	public string path;
	public bool active;
	public bool optional;
	public int version;
	public SMGroup _group;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// A reward can combine gift items, a currency named by string with its amount, outlaws and XP;
/// index is a plain int with no uniqueness enforced here.
/// </summary>
public class SMDailyReward : IStaticModel {
	public string _id;
	public int index;
	public SMGiftItem[] _gifts;
	public string currency;
	public int currencyAmount;
	public SMOutlaw[] _outlaws;
	public int xP;
	public SMAsset _image;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Holds only an id and an allowDuplicates flag; each SMDropPoolOutlaw points back to its pool
/// through its own _dropPool field, and the pool does not list its entries.
/// </summary>
public class SMDropPool : IStaticModel {
	public string _id;
	public bool allowDuplicates;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Carries the outlaw, its level and int attack, defense, armor and hP values for one pool entry,
/// plus what it drops and optional war and tournament links.
/// </summary>
public class SMDropPoolOutlaw : IStaticModel {
	public string _id;
	public SMDropPool _dropPool;
	public SMOutlaw _outlaw;
	public int level;
	public int[] attackTurns;
	public int attack;
	public int defense;
	public int armor;
	/// <summary>
	/// _activeAbility and activeAbilityWeights are separate arrays; this class does not tie the
	/// number of weights to the number of abilities.
	/// </summary>
	public SMActiveAbility[] _activeAbility;
	public float[] activeAbilityWeights;
	public int hP;
	/// <summary>
	/// rarityWeight is an int, unlike the float ability weights above.
	/// </summary>
	public int rarityWeight;
	/// <summary>
	/// _dropOutlaw, with its own dropOutlawLevel, is a second outlaw reference distinct from
	/// _outlaw.
	/// </summary>
	public SMOutlaw _dropOutlaw;
	public int dropOutlawLevel;
	public int dropOil;
	public int dropCobalt;
	public float scale;
	public string deadDissolveEffect;
	public float deadDissolveEffectDuration;
	public string deadExplosionEffect;
	public SMWarOutlaw _warOutlaw;
	public SMTournamentOutlaw _tournamentOutlaw;
	public string Id {
		get {
			return _id;
		}
		
	}
}
public class SMDynamicAssetOverride : IStaticModel {
	public string _id;
	public SMAsset _asset;
	public SMBundle _bundle;
	public SMGroup _group;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// _attackBonusAgainst and _defenseBonusAgainst point to other SMElement records, each paired with
/// a float factor, so elements link to one another; the colour is three separate float channels
/// rather than a Color value.
/// </summary>
public class SMElement : IStaticModel {
	public string _id;
	public SMAsset _iconImage;
	public SMAsset _largeImage;
	public SMAsset _gameBoardImage;
	public SMAsset _gameBoardBombImage;
	public SMAsset _minicardBackgroundImage;
	public SMAsset _minicardForegroundImage;
	public SMAsset _hPFillImage;
	public SMLocale _nameKey;
	public SMLocale _descKey;
	public SMElement _attackBonusAgainst;
	public float attackBonusFactor;
	public SMElement _defenseBonusAgainst;
	public float defenseBonusFactor;
	public float colorR;
	public float colorG;
	public float colorB;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Three float drop ratios for oil, cobalt and outlaws sit beside dropDecay and an int maxDrops;
/// boss and enemyStarts are independent flags.
/// </summary>
public class SMEncounter : IStaticModel {
	public string _id;
	public SMLocale _nameKey;
	public SMLocale _descKey;
	public SMAsset _image;
	public int order;
	public SMDropPool _dropPool;
	public float oilDropRatio;
	public float cobaltDropRatio;
	public float outlawDropRatio;
	public float dropDecay;
	public int maxDrops;
	public int space;
	public bool abilityEnabled;
	public int time;
	public bool boss;
	public bool enemyStarts;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Geometry is held as flat float arrays with no length fixed here; the light and fog colours are
/// strings, and the prop Z and fog ranges are stored as min and max float pairs.
/// </summary>
public class SMEnvironment : IStaticModel {
	public string _id;
	public SMAsset _missionAreaImage;
	public SMAsset _image;
	public SMAsset _normalImage;
	public SMAsset _backgroundImage;
	public SMAsset _sideAssetImage;
	public float movementDuration;
	public float pathSpeed;
	public float terrainSpeed;
	public float[] backgroundCoords;
	public float[] pathCoords;
	public float[] leftTerrainCoords;
	public float[] rightTerrainCoords;
	public float[] pathUVCoords;
	public float[] terrainUVCoords;
	/// <summary>
	/// Links to category records, and each category in turn holds its own array of props.
	/// </summary>
	public SMEnvironmentCategory[] _environmentCategories;
	public float propMinZ;
	public float propMaxZ;
	public float[] propLightRotation;
	public string propLightColour;
	public float propLightIntensity;
	public bool hasSunFlare;
	public string fogColour;
	public float fogMinDistance;
	public float fogMaxDistance;
	public SMAsset _particles;
	public SMAsset _backgroundParticles;
	public SMAsset _highEndParticles;
	public SMAsset _areaType;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// spawnRate and distanceBetweenSpawns are floats, and isOnPath is a flag; the props are held
/// directly as an array of SMEnvironmentProp objects.
/// </summary>
public class SMEnvironmentCategory : IStaticModel {
	public string _id;
	public float spawnRate;
	public float distanceBetweenSpawns;
	public bool isOnPath;
	public SMEnvironmentProp[] _environmentProps;
	public string Id {
		get {
			return _id;
		}
		
	}
}
/// <summary>
/// Position and rotation offsets are min and max float pairs with a single scale; material is a
/// name string, not a material object.
/// </summary>
public class SMEnvironmentProp : IStaticModel {
	public string _id;
	public SMAsset _asset;
	public float minOffset;
	public float maxOffset;
	public float minRotationOffset;
	public float maxRotationOffset;
	public float scale;
	public string material;
	public string Id {
		get {
			return _id;
		}
		
	}
}
