using System.Collections.Generic;
using System.Reflection;

using MiniJSON;

/// <summary>
/// The admin settings: server addresses, switches, costs and tuning values, read from the settings file
/// (Resources "AdminModel", a JSON object of these fields). Public fields, so that the debug console can
/// set them by name.
/// </summary>
public class TokenAdminModel
{
	////////////////////
	// SERVER
	////////////////////

	public string serviceBaseURL;                   // Host, port and path of the game server, no scheme, ending in '/' (service names are appended)
	public bool useHTTPS;                           // Services and static files over https
	public bool isProdBuild;                        // Production build: https, quiet analytics logs
	public string chatURL;                          // Full WebSocket address of the guild chat
	public string assetPath;                        // Folder of the asset bundles under bundles/<platform>/ on the static server
	public string messagePath;                      // Folder of the message files (Message.json, images) on the static server
	public int maxServiceRetryCount;                // Automatic retries of the time and mission complete services
	public float serviceRetryDelay;                 // Seconds between automatic retries
	public float onDemandServiceRetryDelay;         // Minimum seconds between retries the player asks for
	public float onDemandServiceRetryRandomDelay;   // When not 0, a player retry waits a random time up to this many seconds
	public float bundleLoadNoProgressMaxTime;       // Seconds a bundle download may show no progress before it fails (0: no limit)
	public float updatePollingFrequency;            // Seconds between update service calls
	public float messagePollingFrequency;           // Seconds between message file loads

	////////////////////
	// VERSIONS
	////////////////////

	public string version;                          // Id of the SMVersion of this build
	public int staticModelVersion;                  // Export version of the loaded static model (its config "staticModelVersion")

	////////////////////
	// SWITCHES
	////////////////////

	public bool guildEnabled;
	public bool guildBonusEnabled;
	public bool videoAdsLowEndEnabled;
	public bool videoAdsHighEndEnabled;
	public bool showAllMissions;                    // Every mission is shown and playable
	public bool prepopulateGridItemEffects;         // Battle grid particles are created before the battle starts
	public bool omniataEnabled;
	public LogUtils.Categories[] logCategories;     // The categories LogUtils prints

	////////////////////
	// COSTS AND LEVELS
	////////////////////

	public int premiumMachineCobaltCost;
	public int basicMachineGuildTokenCost;
	public int battleContinueCobaltCost;
	public int refillEnergyCobaltCost;
	public int guildElementChangeCobaltCost;
	public int guildUnlockLevel;                    // User level that opens guilds (and video ads)
	public int missionLevelThreshold;               // Missions up to this many levels above the user are playable
	public int outlawSlotIncrement;                 // Outlaw slots gained per slot purchase
	public int userLevelCap;
	public int adRecoveryRate;                      // Milliseconds for one video ad view to come back

	////////////////////
	// BATTLE AND OUTLAWS
	////////////////////

	public float attackMultiplier;
	public float linkedTileActionMultiplier;        // Extra attack or recovery per gem above three in a match
	public float comboActionMultiplier;             // Extra per combo step
	public int minDamage;
	public int multiAttackMinMatchSize;             // Gems in a match that make the attack hit every enemy
	public float maxDefense;                        // Defense that blocks all damage
	public float dragTime;                          // Seconds a gem may be dragged
	public int outlawLevelCap;
	public float outlawBaseLevel;                   // Least XP per outlaw level
	public float outlawLevelCurveFactor;            // Exponent of the outlaw XP curve
	public float maxXPTierMultiplierFactor;         // XP of the last outlaw level per SMOutlaw.maxXPTier

	////////////////////
	// MESSAGES, ADS AND ANALYTICS
	////////////////////

	public float minTimeForMessageDismissal;        // Seconds before a message panel can be dismissed
	public string fuseVideoZone;
	public float fuseTimeoutDelay;                  // Seconds
	public string omniataApiKey;
	public string omniataOrg;

	////////////////////
	// LOAD METHODS
	////////////////////

	/// <summary>
	/// Reads the settings from a JSON object of field names and values.
	/// </summary>
	public static TokenAdminModel Load(string json)
	{
		TokenAdminModel adminModel = new TokenAdminModel();
		Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;

		foreach (KeyValuePair<string, object> entry in data)
		{
			FieldInfo field = typeof(TokenAdminModel).GetField(entry.Key);

			if (field != null && entry.Value != null)
			{
				field.SetValue(adminModel, StaticModelLoader.ConvertValue(entry.Value, field.FieldType));
			}
		}

		return adminModel;
	}

	////////////////////
	// URL METHODS
	////////////////////

	/// <summary>
	/// Base URL of the static files (asset bundles, message files, instruction images), ending in '/':
	/// the "static/" folder of the game server. The scheme is https when secure is true and the build
	/// uses https (useHTTPS or isProdBuild, as for the services); message files ask with secure false,
	/// so they are always fetched over http.
	/// </summary>
	public string GetStaticBaseURL(bool secure = true)
	{
		string scheme = secure && (this.useHTTPS || this.isProdBuild) ? "https" : "http";

		return string.Format("{0}://{1}static/", scheme, this.serviceBaseURL);
	}
}
