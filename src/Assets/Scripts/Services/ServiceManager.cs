/*
 * Wraps the game server's endpoints as static calls that build BestHTTP requests and route each
 * outcome back to the caller. The Call… methods pack their arguments into a dictionary and pass
 * them to ServiceCall, which JSON-encodes each value as a form field, stores a
 * BestHTTPServiceCallCallback on the request's Tag and sends it. OnServiceCallResponse then drops,
 * retries, prompts or hands off to HandleResponse, depending on the request state and the service
 * name. HandleResponse turns status codes into the caller's callback, a SERVICE_ERROR event, a ban
 * popup or a static model refresh; while a refresh runs, the shared refreshing flag blocks new
 * calls, and the triggering call is held and resent afterwards. Init must run before any call,
 * because it sets the server URI, the retry settings, the main thread reference and the popup
 * listeners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using BestHTTP;
using BestHTTP.Forms;
using MiniJSON;

public class ServiceManager
{
#region Constants

	/// <summary>
	/// Id of the prompt popup used to offer a manual retry. The popup listeners compare view.Id
	/// against it, so prompts with any other id are ignored here.
	/// </summary>
	public const string SERVICE_RETRY_PROMPT_POP_UP_ID = "ServiceRetryPromptPopUp";

	/// <summary>
	/// Endpoint paths, appended directly to serverURI by ServiceCall. They are also used as switch
	/// labels for the loading panel, retry and drop rules, so renaming a value changes that
	/// behaviour too.
	/// </summary>
	public const string SERVICE_NAME_ADMIN_USER_IAP_BUY = "admin/user/iap/buy";
	public const string SERVICE_NAME_ADMIN_USER_OIL_SET = "admin/user/oil/set";
	public const string SERVICE_NAME_ADMIN_USER_COBALT_SET = "admin/user/cobalt/set";
	public const string SERVICE_NAME_ADMIN_USER_GUILD_TOKEN_SET = "admin/user/token/set";
	public const string SERVICE_NAME_ADMIN_USER_ADD_OUTLAW = "admin/user/outlaws/add";
	public const string SERVICE_NAME_ADMIN_USER_SKIP_TUTORIAL = "admin/user/skiptutorial";

	public const string SERVICE_NAME_TIME = "time";
	public const string SERVICE_NAME_INIT = "init";
	public const string SERVICE_NAME_SNS = "sns";
	public const string SERVICE_NAME_QUIT = "quit";
	public const string SERVICE_NAME_DEVICE_MIGRATION_TOKEN = "device/migration/token";
	public const string SERVICE_NAME_CRASH_REPORT = "crash/report";

	public const string SERVICE_NAME_TUTORIAL_USER_NAME = "tutorial/username";
	public const string SERVICE_NAME_TUTORIAL_STARTER = "tutorial/starter";
	public const string SERVICE_NAME_TUTORIAL_COMPLETE = "tutorial/complete";

	public const string SERVICE_NAME_UPDATE = "update";

	public const string SERVICE_NAME_BATTLE_ENERGY_REFILL = "battle/energy/refill";
	public const string SERVICE_NAME_BATTLE_LEADERS = "battle/leaders";
	public const string SERVICE_NAME_BATTLE_MISSION_START = "battle/mission/start";
	public const string SERVICE_NAME_BATTLE_MISSION_LEAVE = "battle/mission/leave";
	public const string SERVICE_NAME_BATTLE_MISSION_CONTINUE = "battle/mission/continue";
	public const string SERVICE_NAME_BATTLE_MISSION_COMPLETE = "battle/mission/complete";

	public const string SERVICE_NAME_SHOP_IAP_BUY = "shop/iap/buy";

	public const string SERVICE_NAME_LOTTERY_MACHINE_BASIC = "lottery/machine/basic";
	public const string SERVICE_NAME_LOTTERY_MACHINE_PREMIUM = "lottery/machine/premium";

	public const string SERVICE_NAME_MANAGEMENT_SLOT_BUY = "management/slot/buy";
	public const string SERVICE_NAME_MANAGEMENT_OUTLAW_SELL = "management/outlaw/sell";

	public const string SERVICE_NAME_SQUAD_SET = "squad/set";

	public const string SERVICE_NAME_FORGE_OUTLAW_BUILD = "forge/outlaw/build";
	public const string SERVICE_NAME_EVOLUTION_OUTLAW_EVOLVE = "evolution/outlaw/evolve";

	public const string SERVICE_NAME_GUILD = "guild";
	public const string SERVICE_NAME_GUILD_RECOMMENDED = "guild/recommended";
	public const string SERVICE_NAME_GUILD_DATA = "guild/data";
	public const string SERVICE_NAME_GUILD_CREATE = "guild/create";
	public const string SERVICE_NAME_GUILD_EDIT = "guild/edit";
	public const string SERVICE_NAME_GUILD_ELEMENT_EDIT = "guild/element/edit";
	public const string SERVICE_NAME_GUILD_TRANSFER = "guild/transfer";
	public const string SERVICE_NAME_GUILD_JOIN = "guild/join";
	public const string SERVICE_NAME_GUILD_LEAVE = "guild/leave";
	public const string SERVICE_NAME_GUILD_JOIN_REQUEST = "guild/join/request";
	public const string SERVICE_NAME_GUILD_JOIN_REQUEST_SOLVE = "guild/join/request/solve";
	public const string SERVICE_NAME_GUILD_USER_EDIT = "guild/user/edit";
	public const string SERVICE_NAME_GUILD_USER_BOOT = "guild/user/boot";
	public const string SERVICE_NAME_GUILD_TOKEN_DONATE = "guild/token/donate";
	public const string SERVICE_NAME_GUILD_LEVEL_UPGRADE = "guild/level/upgrade";
	public const string SERVICE_NAME_GUILD_GIFT_LIST = "guild/gift/list";
	public const string SERVICE_NAME_GUILD_GIFT_REDEEM = "guild/gift/redeem";
	public const string SERVICE_NAME_GUILD_CHAT_TOPIC_UPDATE = "guild/chat/topic/update";
	
	public const string SERVICE_NAME_LEADERBOARD_PLAYER_RANK = "leaderboard/playerrank";

	public const string SERVICE_NAME_WAR_DECLARE = "war/declare";


	public const string SERVICE_NAME_TOURNAMENT_REGISTER = "tournament/register";

	public const string SERVICE_NAME_CHAT_MESSAGE = "chat/message";
	public const string SERVICE_NAME_CHAT_POLL = "chat/poll";

	public const string SERVICE_NAME_SOCIAL_FB_ID_SET = "social/fb/id/set";
	public const string SERVICE_NAME_SOCIAL_FB_GROUP_SET = "social/fb/group/set";
	public const string SERVICE_NAME_SOCIAL_QUEST_COMPLETE = "social/quest/complete";
	public const string SERVICE_NAME_VIDEO_ADS_PLAY ="ads/play";

	/// <summary>
	/// HTTP status codes that HandleResponse branches on. Codes 200 and 304 both deliver the body
	/// to the caller, and codes it does not list fall through to a SERVICE_ERROR event.
	/// </summary>
	public const int STATUS_CODE_OK = 200;
	public const int STATUS_CODE_NOT_MODIFIED = 304;
	public const int STATUS_CODE_BAD_REQUEST = 400;
	public const int STATUS_CODE_UNAUTHORIZED = 401;
	public const int STATUS_CODE_FORBIDDEN = 403;
    public const int STATUS_CODE_TEAPOT = 418;
	/// <summary>
	/// Non-standard status the server returns when the client's static model version differs from
	/// its own. The response body then carries the server's version as a plain integer, which
	/// starts a refresh and a resend of the call.
	/// </summary>
	public const int STATUS_CODE_OBSOLETE_STATIC_MODEL_VERSION = 420;
	public const int STATUS_CODE_INTERNAL_SERVER_ERROR = 500;
	public const int STATUS_CODE_WRONG_STATIC_MODEL_VERSION = 600;

#endregion

#region Fields

	/// <summary>
	/// Scheme plus base URL, set by Init. It stays null until Init runs, which would make every
	/// request URI just the service name.
	/// </summary>
	public static string serverURI = null;

#endregion

#region Static fields

	/// <summary>
	/// Number of automatic retries allowed for the time and mission-complete services before the
	/// retry popup is shown instead.
	/// </summary>
	private static int maxRetryCount;
	/// <summary>
	/// Seconds the Retry coroutine waits before resending an automatically retried request.
	/// </summary>
	private static float requestRetryDelay;
	/// <summary>
	/// Minimum seconds between user-triggered retries when the legacy popup retry path is used
	/// (onDemandServiceRetryRandomDelay is 0).
	/// </summary>
	private static float onDemandRequestRetryDelay;
	/// <summary>
	/// Thread that ran Init. ServiceCall only touches the soft loading panel when it runs on this
	/// thread, because some calls are made from a Dispatcher thread.
	/// </summary>
	private static Thread mainThread;

	// Used in case the static model version needs to be refreshed
	// First we need to store the service callback, which will be used later to retry syncing when we have the right static model version
	private static IServiceCallCallback refreshServiceCallCallback = null;
	/// <summary>
	/// True from the moment a 420 response starts a static model refresh until the refresh
	/// completes or fails. While it is set, ServiceCall drops new calls without any callback or
	/// error event.
	/// </summary>
	private static bool refreshing = false;

#endregion

#region Methods

	/// <summary>
	/// Reads the admin model to configure the manager and must precede any service call. A second
	/// call would register the DLS action and the three prompt listeners again.
	/// </summary>
	public static void Init()
	{
		// Recorded here so ServiceCall can tell main-thread calls from Dispatcher-thread calls.
		mainThread = Thread.CurrentThread;

		TokenAdminModel tokenAdminModel = AppModel.Instance.AdminModel;

		// HTTPS is used if either flag is set, so a prod build is always HTTPS even when useHTTPS
		// is false. No separator is added, so serviceBaseURL has to supply any path separators
		// itself.
		if(tokenAdminModel.useHTTPS || tokenAdminModel.isProdBuild)
			serverURI = string.Format("https://{0}", tokenAdminModel.serviceBaseURL);
		else
			serverURI = string.Format("http://{0}", tokenAdminModel.serviceBaseURL);
		
		maxRetryCount = tokenAdminModel.maxServiceRetryCount;
		requestRetryDelay = tokenAdminModel.serviceRetryDelay;
		onDemandRequestRetryDelay = tokenAdminModel.onDemandServiceRetryDelay;

		// Exposes the tutorial-complete call under a string key, so that DLS logic can trigger it
		// without a callback of its own.
		DLSManager.RegisterAction("ServiceManager:CallTutorialCompleteService", CallTutorialCompleteService);

		// These listeners receive every prompt popup event; each handler only acts on
		// SERVICE_RETRY_PROMPT_POP_UP_ID.
		EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
		EventManager.AddListener("AppViewEvent.PROMPT_CANCEL", OnPromptPopUpCancel);
		EventManager.AddListener("AppViewEvent.PROMPT_CLOSE", OnPromptPopUpClose);
	}

	// Admin service call templates

	public static void CallAdminUserIAPBuyService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string iAPItemId)
	{
		// Each admin template sends a single named field. Passing a dictionary makes ServiceCall
		// use POST.
		ServiceCall(SERVICE_NAME_ADMIN_USER_IAP_BUY, callback, new Dictionary<string, object>{{"iAPItemId", iAPItemId}});
	}

	public static void CallAdminUserOilSetService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, int oil)
	{
		ServiceCall(SERVICE_NAME_ADMIN_USER_OIL_SET, callback, new Dictionary<string, object>{{"oil", oil}});
	}

	public static void CallAdminUserCobaltSetService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, int cobalt)
	{
		ServiceCall(SERVICE_NAME_ADMIN_USER_COBALT_SET, callback, new Dictionary<string, object>{{"cobalt", cobalt}});
	}

	public static void CallAdminUserGuildTokensSetService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, int guildTokens)
	{
		ServiceCall(SERVICE_NAME_ADMIN_USER_GUILD_TOKEN_SET, callback, new Dictionary<string, object>{{"guildTokens", guildTokens}});
	}

	public static void CallAdminUserAddOutlawService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string outlawId)
	{
		ServiceCall(SERVICE_NAME_ADMIN_USER_ADD_OUTLAW, callback, new Dictionary<string, object>{{"outlaw", outlawId}});
	}

	public static void CallAdminSkipTutorial(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string firstOutlaw)
	{
		// An empty dictionary is still non-null, so this call is always sent as a POST, even
		// without an outlaw.
		Dictionary<string, object> data = new Dictionary<string, object>();

		// The outlaw field is sent only when firstOutlaw is non-empty; otherwise the server
		// receives no fields at all.
		if (!string.IsNullOrEmpty(firstOutlaw))
			data.Add("outlaw", firstOutlaw);

		ServiceCall(SERVICE_NAME_ADMIN_USER_SKIP_TUTORIAL, callback, data);
	}

	// 8.2. /time 

	public static void CallTimeService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		// No data dictionary is passed, so ServiceCall sends this request as a GET with no fields.
		ServiceCall(SERVICE_NAME_TIME, callback);
	}

	// 8.3. /init 

    public static void CallInitService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string privateId, string deviceId, string platform, int versionNumber, int staticModelVersion, string migrationToken = "")
    {
        // Each value is later JSON-encoded on its own by ServiceCall, so the two ints become bare
        // digits and the strings become quoted JSON strings.
        Dictionary<string,object> parms = new Dictionary<string, object>{
            {"privateId", privateId},
            {"deviceId", deviceId},
            {"platform", platform},
            {"versionNumber", versionNumber},
            {"staticModelVersion", staticModelVersion}
        };

        // The migration token is optional: it is omitted for null or empty values, so the default
        // "" never reaches the server.
        if ( !string.IsNullOrEmpty( migrationToken ) )
        {
            parms.Add( "migrationToken", migrationToken );
        }

		ServiceCall(SERVICE_NAME_INIT, callback,parms);
	}

	// 8.5. /sns 

	public static void CallSNSService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string sNSToken, string sNSEndpointARN)
	{
		ServiceCall(SERVICE_NAME_SNS, callback, new Dictionary<string, object>{{"sNSToken", sNSToken}, {"sNSEndpointARN", sNSEndpointARN}});
	}

	// 8.6. /quit 

	public static void CallQuitService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_QUIT, callback);
	}

	// 8.7 /device/migration/token 

	public static void CallDeviceMigrationTokenService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_DEVICE_MIGRATION_TOKEN, callback);
	}

	// 8.8. /crash/report 

	public static void CallCrashReportService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string text, long crashDateUnixTime)
	{
		// Forces URL-encoded form data instead of letting the library choose; the shop purchase
		// and forge calls do the same.
		ServiceCall(SERVICE_NAME_CRASH_REPORT, callback, new Dictionary<string, object>{{"text", text}, {"crashDateUnixTime", crashDateUnixTime}}
		,FormUsage.UrlEncoded);
	}

	// 8.9.	/tutorial/username 

	public static void CallTutorialUserNameService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string userName)
	{
		ServiceCall(SERVICE_NAME_TUTORIAL_USER_NAME, callback, new Dictionary<string, object>{{"userName", userName}});
	}

	// 8.10.	/tutorial/starter 
	
	public static void CallTutorialStarterService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, int starterIndex)
	{
		ServiceCall(SERVICE_NAME_TUTORIAL_STARTER, callback, new Dictionary<string, object>{{"starterIndex", starterIndex}});
	}

	// 8.11.	/tutorial/complete 
	
	public static void CallTutorialCompleteService()
	{
		// Takes no callback from outside, so it can be registered with DLSManager. Its response is
		// handled by the private handler below.
		ServiceCall(SERVICE_NAME_TUTORIAL_COMPLETE, OnCallTutorialCompleteServiceResponse);
	}
	
	/// <summary>
	/// Replaces the local user model with the "user" object from the response. A response that does
	/// not deserialize to a dictionary is ignored.
	/// </summary>
	private static void OnCallTutorialCompleteServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
        Dictionary<string,object> data = responseData as Dictionary<string,object>;

        if( data != null ){
           AppModel.Instance._User.Parse( data["user"] as Dictionary<string,object> );
        }
	}
	// 8.12. /update 

	public static void CallUpdateService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_UPDATE, callback);
	}

	// 8.13.	/battle/energy/refill 
	
	public static void CallBattleEnergyRefillService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_BATTLE_ENERGY_REFILL, callback);
	}

	// 8.14.	/battle/leaders 
	
	public static void CallBattleLeaderService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_BATTLE_LEADERS, callback);
	}

	// 8.15.	/battle/mission/start 
	
	public static void CallBattleMissionStartService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string missionId)
	{
		ServiceCall(SERVICE_NAME_BATTLE_MISSION_START, callback, new Dictionary<string, object>{{"missionId", missionId}});
	}
	
	// 8.16.	/battle/mission/leave 

	public static void CallBattleMissionLeaveService(System.Action<IServiceRequest, IServiceResponse, object, object> callback = null)
	{
		// The callback defaults to null for callers that do not need the result. The null is
		// passed through to ServiceCall and the callback object unchanged.
		ServiceCall(SERVICE_NAME_BATTLE_MISSION_LEAVE, callback);
	}
	
	public static void CallBattleMissionContinueService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_BATTLE_MISSION_CONTINUE, callback);
	}
	
	// 8.17.	/battle/mission/complete 
	
	public static void CallBattleMissionCompleteService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, bool victory, int tokens, int randomItemCount, double randomItemValuesSum, int topCompleteEncounterIndex)
	{
		// Besides victory, tokens and topCompleteEncounterIndex, randomItemCount is sent under the
		// key "timespan" and randomItemValuesSum under the key held by SERVICE_NAME_TIME. The
		// server reads the two values by these keys.
		ServiceCall(SERVICE_NAME_BATTLE_MISSION_COMPLETE, callback, new Dictionary<string, object>{{"victory", victory}, 
																								 {"tokens", tokens},
																								 {"timespan", randomItemCount},
																								 {SERVICE_NAME_TIME, randomItemValuesSum},
																								 {"topCompleteEncounterIndex", topCompleteEncounterIndex}});
	}
	
	// 8.18.	/shop/iap/buy 

	public static void CallShopIAPBuyService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string iAPItemId, string receipt)
	{
		ServiceCall(SERVICE_NAME_SHOP_IAP_BUY, callback, new Dictionary<string, object>{{"iAPItemId", iAPItemId}, {"receipt", receipt}}
		,FormUsage.UrlEncoded);
	}
	
	// 8.19.	/lottery/machine/basic 
	
	public static void CallLotteryMachineBasicService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, int spins)
	{
		ServiceCall(SERVICE_NAME_LOTTERY_MACHINE_BASIC, callback, new Dictionary<string, object>{{"spins", spins}});
	}
	
	// 8.20.	/lottery/machine/premium 
	
	public static void CallLotteryMachinePremiumService(System.Action<IServiceRequest, IServiceResponse, object, object> callback = null)
	{
		ServiceCall(SERVICE_NAME_LOTTERY_MACHINE_PREMIUM, callback);
	}
	
	// 8.21.	/management/slot/buy 
	
	public static void CallManagementSlotBuyService(System.Action<IServiceRequest, IServiceResponse, object, object> callback = null)
	{
		ServiceCall(SERVICE_NAME_MANAGEMENT_SLOT_BUY, callback);
	}
	
	// 8.22.	/management/outlaw/sell 
	
	public static void CallManagementOutlawSellService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string userOutlawId)
	{
		ServiceCall(SERVICE_NAME_MANAGEMENT_OUTLAW_SELL, callback, new Dictionary<string, object>{{"userOutlawId", userOutlawId}});
	}
	
	// 8.23.	/squad/set 
	
	public static void CallSquadSetService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string[] squadUserOutlawIds)
	{
		// The array is JSON-encoded into a single field, so the server receives one JSON array
		// string rather than repeated fields.
		ServiceCall(SERVICE_NAME_SQUAD_SET, callback, new Dictionary<string, object>{{"squadUserOutlawIds", squadUserOutlawIds}});
	}
	
	// 8.24.	/forge/outlaw/build 
	
	public static void CallForgeOutlawBuildService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string userOutlawId, List<string> xPItems, List<string> spentUserOutlawIds)
	{
		// Both lists become JSON array strings in their own fields, sent URL-encoded. An empty
		// list is sent as an empty JSON array.
		ServiceCall(SERVICE_NAME_FORGE_OUTLAW_BUILD, callback, new Dictionary<string, object>{{"userOutlawId", userOutlawId}, {"xPItems", xPItems}, {"spentUserOutlawIds", spentUserOutlawIds}}
		,FormUsage.UrlEncoded);
	}
	
	// 8.25.	/evolution/outlaw/evolve 
	
	public static void CallEvolutionOutlawEvolveService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string userOutlawId, List<string> srcUserOutlawIds)
	{
		ServiceCall(SERVICE_NAME_EVOLUTION_OUTLAW_EVOLVE, callback, new Dictionary<string, object>{{"userOutlawId", userOutlawId}, {"srcUserOutlawIds", srcUserOutlawIds}});
	}
	
	// 8.26.	/guild 
	
	public static void CallGuildService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string search, int page)
	{
		ServiceCall(SERVICE_NAME_GUILD, callback, new Dictionary<string, object>{{"search", search}, {"page", page}});
	}
	
	// 8.27.	/guild/recommended 
	
	public static void CallGuildRecommendedService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, List<string> fBFriendIds)
	{
		ServiceCall(SERVICE_NAME_GUILD_RECOMMENDED, callback, new Dictionary<string, object>{{"fBFriendIds", fBFriendIds}});
	}
	
	// 8.28.	/guild/data 
	
	public static void CallGuildDataService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string guildId, object customData = null)
	{
		// As with skip tutorial, the dictionary is always non-null, so the request is a POST even
		// when guildId is empty and no field is sent.
		Dictionary<string, object> data = new Dictionary<string, object>();

		if (!string.IsNullOrEmpty(guildId))
			data.Add("guildId", guildId);

		// customData is passed through to the callback object so the caller gets back its own
		// context with the result.
		ServiceCall(SERVICE_NAME_GUILD_DATA, callback, data, FormUsage.Automatic, customData);
	}
	
	// 8.29.	/guild/create 
	
	public static void CallGuildCreateService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string name, string description, string web, int minRank, bool open, string flagForegroundId, string flagBackgroundId, string flagForegroundColorId, string flagBackgroundColorId)
	{
		// All nine arguments are sent as separate JSON-encoded fields; minRank and open arrive as
		// a JSON number and boolean.
		ServiceCall(SERVICE_NAME_GUILD_CREATE, callback, new Dictionary<string, object>{{"name", name}, {"description", description}, {"web", web}, {"minRank", minRank}, {"open", open}, {"flagForegroundId", flagForegroundId}, {"flagBackgroundId", flagBackgroundId}, {"flagForegroundColorId", flagForegroundColorId}, {"flagBackgroundColorId", flagBackgroundColorId}});
	}
	
	// 8.30.	/guild/edit 
	
	public static void CallGuildEditService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string description, string web, int minRank, bool open, string flagForegroundId, string flagBackgroundId, string flagForegroundColorId, string flagBackgroundColorId)
	{
		// Same field set as guild creation except for the name.
		ServiceCall(SERVICE_NAME_GUILD_EDIT, callback, new Dictionary<string, object>{{"description", description}, {"web", web}, {"minRank", minRank}, {"open", open}, {"flagForegroundId", flagForegroundId}, {"flagBackgroundId", flagBackgroundId}, {"flagForegroundColorId", flagForegroundColorId}, {"flagBackgroundColorId", flagBackgroundColorId}});
	}
	
	public static void CallGuildElementEditService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, int level, string elementId)
	{
		ServiceCall(SERVICE_NAME_GUILD_ELEMENT_EDIT, callback, new Dictionary<string, object>{{"level", level}, {"elementId", elementId}});
	}
	
	// 8.31.	/guild/transfer
	
	public static void CallGuildTransferService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string newOwnerUserId)
	{
		ServiceCall(SERVICE_NAME_GUILD_TRANSFER, callback, new Dictionary<string, object>{{"newOwnerUserId", newOwnerUserId}});
	}
	
	// 8.32.	/guild/join 
	
	public static void CallGuildJoinService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string guildId)
	{
		ServiceCall(SERVICE_NAME_GUILD_JOIN, callback, new Dictionary<string, object>{{"guildId", guildId}});
	}
	
	// 8.33.	/guild/leave 
	
	public static void CallGuildLeaveService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_GUILD_LEAVE, callback);
	}
	
	// 8.34.	/guild/join/request 
	
	public static void CallGuildJoinRequestService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string guildId)
	{
		ServiceCall(SERVICE_NAME_GUILD_JOIN_REQUEST, callback, new Dictionary<string, object>{{"guildId", guildId}});
	}
	
	// 8.35.	/guild/join/request/solve 
	
	public static void CallGuildJoinRequestSolveService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string requestUserId, bool accept)
	{
		// accept is sent as a JSON true or false in the "accept" field.
		ServiceCall(SERVICE_NAME_GUILD_JOIN_REQUEST_SOLVE, callback, new Dictionary<string, object>{{"requestUserId", requestUserId}, {"accept", accept}});
	}
	
	// 8.36.	/guild/user/edit 
	
	public static void CallGuildUserEditService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string editedUserId, string action)
	{
		ServiceCall(SERVICE_NAME_GUILD_USER_EDIT, callback, new Dictionary<string, object>{{"editedUserId", editedUserId}, {"action", action}});
	}
	
	// 8.37.	/guild/user/boot 
	
	public static void CallGuildUserBootService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string bootedUserId)
	{
		ServiceCall(SERVICE_NAME_GUILD_USER_BOOT, callback, new Dictionary<string, object>{{"bootedUserId", bootedUserId}});
	}
	
	// 8.39.	/guild/token/donate 
	
	public static void CallGuildTokenDonateService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, int guildTokens)
	{
		ServiceCall(SERVICE_NAME_GUILD_TOKEN_DONATE, callback, new Dictionary<string, object>{{"guildTokens", guildTokens}});
	}
	
	// 8.40.	/guild/level/upgrade 
	
	public static void CallGuildLevelUpgradeService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_GUILD_LEVEL_UPGRADE, callback);
	}
	
	// 8.41.	/guild/gift/list 
	
	public static void CallGuildGiftListService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_GUILD_GIFT_LIST, callback);
	}
	
	// 8.42.	/guild/gift/redeem 
	
	public static void CallGuildGiftRedeemService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string giftId)
	{
		ServiceCall(SERVICE_NAME_GUILD_GIFT_REDEEM, callback, new Dictionary<string, object>{{"giftId", giftId}});
	}
	
	public static void CallGuildChatTopicUpdateService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string chatTopic)
	{
		ServiceCall(SERVICE_NAME_GUILD_CHAT_TOPIC_UPDATE, callback, new Dictionary<string, object>{{"chatTopic",chatTopic}});
	}	

	// ===================================================================================
	// 8.	Leaderboards
	// ===================================================================================

	// 8.1.	/leaderboard/playerrank 

	public static void CallLeaderboardPlayerRankService(System.Action<IServiceRequest, IServiceResponse, object, object> callback,int pageIndex)
	{
		// The argument pageIndex is sent under the field name "page".
		ServiceCall(SERVICE_NAME_LEADERBOARD_PLAYER_RANK, callback, new Dictionary<string, object>{{"page",pageIndex}});
	}
	
	// ===================================================================================
	// 9.	War
	// ===================================================================================
	
	// 9.1.	/war/declare 
	
	public static void CallWarDeclareService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_WAR_DECLARE, callback);
	}
	
	// ===================================================================================
	// 10.	Tournament
	// ===================================================================================
	
	// 10.1	/tournament/register 
	
	public static void CallTournamentRegisterService(System.Action<IServiceRequest, IServiceResponse, object, object> callback)
	{
		ServiceCall(SERVICE_NAME_TOURNAMENT_REGISTER, callback);
	}

	// ===================================================================================
	// 11.	Chat
	// ===================================================================================
	
	// 11.1.	/chat/message 
	
	public static void CallChatMessageService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string message)
	{
		ServiceCall(SERVICE_NAME_CHAT_MESSAGE, callback, new Dictionary<string, object>{{"message", message}});
	}
	
	// 11.2.	/chat/poll 
	
	public static void CallChatPollService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, long date)
	{
		// The timestamp is sent as a JSON number in the "date" field.
		ServiceCall(SERVICE_NAME_CHAT_POLL, callback, new Dictionary<string, object>{{"date", date}});
	}

	// ===================================================================================
	// 12.	social
	// ===================================================================================

	// 12.1.	/social/id/set
	public static void CallSocialFBIdSetService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string id)
	{
		ServiceCall(SERVICE_NAME_SOCIAL_FB_ID_SET, callback,new Dictionary<string,object>{{ "id",id}});
	}

	// 12.2.	/social/group/set
	public static void CallSocialFBGroupSetService(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string id)
	{
		ServiceCall(SERVICE_NAME_SOCIAL_FB_GROUP_SET, callback,new Dictionary<string,object>{{ "id",id}});
	}
	
	//12.3 /social/quest/complete 
	public static void CallSocialQuestComplete(System.Action<IServiceRequest, IServiceResponse, object, object> callback, string questId)
	{
		// Logs each quest completion call in magenta under the general category before sending.
		LogUtils.Log("ServiceManager.CallSocialQuestComplete", Color.magenta, LogUtils.Categories.GENERAL);
		ServiceCall(SERVICE_NAME_SOCIAL_QUEST_COMPLETE, callback,new Dictionary<string,object>{{ "questId",questId}});
	}
	
	public static void CallVideoAdsPlay(System.Action<IServiceRequest, IServiceResponse, object, object> callback) {
		ServiceCall(SERVICE_NAME_VIDEO_ADS_PLAY,callback);
    }

	/// <summary>
	/// Decides whether a call blocks the UI with the soft loading panel. The listed services are
	/// background or frequent calls that run without it; all other services show it. The result is
	/// checked both when sending and when the response arrives, so the panel is shown and hidden
	/// consistently.
	/// </summary>
	private static bool ShouldShowSoftLoadingPanel(string serviceName)
	{
		switch(serviceName)
		{
			case SERVICE_NAME_ADMIN_USER_OIL_SET:
			case SERVICE_NAME_ADMIN_USER_COBALT_SET:
			case SERVICE_NAME_ADMIN_USER_GUILD_TOKEN_SET:
			case SERVICE_NAME_ADMIN_USER_ADD_OUTLAW:
			case SERVICE_NAME_ADMIN_USER_SKIP_TUTORIAL:
			case SERVICE_NAME_INIT:
			case SERVICE_NAME_SNS:
			case SERVICE_NAME_TIME:
			case SERVICE_NAME_QUIT:
			case SERVICE_NAME_CRASH_REPORT:
			case SERVICE_NAME_UPDATE:
			case SERVICE_NAME_BATTLE_MISSION_LEAVE:
			case SERVICE_NAME_LOTTERY_MACHINE_BASIC:
			case SERVICE_NAME_LOTTERY_MACHINE_PREMIUM:
			case SERVICE_NAME_SQUAD_SET:
			case SERVICE_NAME_CHAT_MESSAGE:
			case SERVICE_NAME_CHAT_POLL:
				return false;
			default:
				return true;
		}
	}
	
	/// <summary>
	/// Shared path for all Call… methods. It builds the URI, picks GET or POST, encodes the fields,
	/// attaches the callback object to the request and sends. Nothing is sent, and the caller gets
	/// no callback, while a static model refresh is in progress.
	/// </summary>
	private static void ServiceCall(string serviceName, System.Action<IServiceRequest, IServiceResponse, object, object> callback, Dictionary<string, object> data = null, FormUsage formUsage = FormUsage.Automatic, object customData=null)
	{
		if(refreshing)
			return;

		// Plain concatenation: the base URL from Init directly followed by the service path, with
		// no separator added.
		string uri = string.Format("{0}{1}", serverURI, serviceName);

		LogUtils.Log("ServiceCall: " + serviceName + " : " + uri, LogUtils.Categories.SERVICE);

		// Check because some service calls are handled from the main thread, some are handled from Dispatcher thread (instance of Dispatcher class)
		if(ShouldShowSoftLoadingPanel(serviceName) && Thread.CurrentThread == mainThread)
			ViewUtils.ShowSoftLoadingPanel();

		// POST is chosen only by whether a dictionary was given, not by its contents. An empty
		// dictionary still gives a POST.
		HTTPMethods method = data != null ? HTTPMethods.Post : HTTPMethods.Get;
		HTTPRequest request = new HTTPRequest(new System.Uri(uri), method, OnServiceCallResponse);

        // Caching is disabled so repeated calls to the same endpoint always reach the server.
        request.DisableCache = true ;

		// Maps the private FormUsage enum onto the library's setting; only the two values it
		// defines can appear.
		request.FormUsage = formUsage == FormUsage.Automatic ? HTTPFormUsage.Automatic : HTTPFormUsage.UrlEncoded;

		if(data != null)
		{
			// Every value is JSON-serialized on its own. A string value therefore goes out wrapped
			// in quotes, a number as its digits, and a list as a JSON array.
			foreach(string key in data.Keys)
				request.AddField(key, Json.Serialize(data[key]));
		}

		// The callback object keeps the request, service name, caller callback and customData
		// together. It is stored in Tag so that OnServiceCallResponse can get it back from the
		// request.
		IServiceCallCallback serviceCallCallback = new BestHTTPServiceCallCallback(callback, request, serviceName, customData);
		request.Tag = serviceCallCallback;

		// The send goes through the callback object, so retries can reuse the same request object
		// later.
		serviceCallCallback.Send();
	}
	
	/// <summary>
	/// Completion handler for every request. It hides the loading panel, then acts on failures by
	/// service name or hands finished responses to HandleResponse.
	/// </summary>
	private static void OnServiceCallResponse(HTTPRequest request, HTTPResponse response)
	{
		BestHTTPServiceCallCallback serviceCallCallback = request.Tag as BestHTTPServiceCallCallback;

		LogUtils.Log("ServiceManager.OnServiceCallResponse :: Request state: " + request.State + ", service name: " + serviceCallCallback.ServiceName, LogUtils.Categories.SERVICE);

		// The panel is left up on a 420 because a refresh may follow, and HandleResponse hides it
		// if no refresh starts. A null response, as after a connection failure, always hides it.
		if(ShouldShowSoftLoadingPanel(serviceCallCallback.ServiceName))
		{
			if(response == null || response.StatusCode != STATUS_CODE_OBSOLETE_STATIC_MODEL_VERSION)
				ViewUtils.HideSoftLoadingPanel();
		}
		
		switch(request.State)
		{
			// All four failure states are treated alike; which action follows depends only on the
			// service name.
			case HTTPRequestStates.Error:
			case HTTPRequestStates.Aborted:
			case HTTPRequestStates.ConnectionTimedOut:
			case HTTPRequestStates.TimedOut:
				
				switch(serviceCallCallback.ServiceName)
				{
					// Failures of these services are dropped: no retry, no popup and no error
					// event, so the caller's callback never runs.
					case SERVICE_NAME_UPDATE:
					case SERVICE_NAME_BATTLE_MISSION_LEAVE:
					case SERVICE_NAME_SQUAD_SET:
					case SERVICE_NAME_CRASH_REPORT:
						//Do nothing;
						break;
					case SERVICE_NAME_TIME:
					case SERVICE_NAME_BATTLE_MISSION_COMPLETE:
						// Sequential services need to be tried infinitely because missing them might cause that user cannot continue his playthrough
						// Time service might miss the initial /init service which is required by Analytics SDK and other special actions
						if(serviceCallCallback.RetryCount < maxRetryCount)
						{
							serviceCallCallback.IncrementRetryCount();
							CoroutineManager.Instance.ExternalStartCoroutine(Retry(serviceCallCallback));
						}
						else
						{
							serviceCallCallback.ResetRetryCount();
							ViewUtils.ShowServiceRetryPopUp(serviceCallCallback);
						}
						break;
					default:
						// Any other service asks the user at once whether to retry, through the
						// prompt handled by OnPromptPopUpAccept, Cancel and Close.
						ViewUtils.ShowServiceRetryPopUp(serviceCallCallback);
						break;
				}
				break;
			
			// Only finished requests with a response reach HandleResponse; other states not listed
			// above fall through and do nothing.
			case HTTPRequestStates.Finished:
				if(response != null)
					HandleResponse(serviceCallCallback, response.StatusCode, response.DataAsText);
				break;
		}
	}
	
	/// <summary>
	/// Maps a status code to its outcome: the caller's callback, a SERVICE_ERROR event, a static
	/// model refresh, or the ban popup and pause.
	/// </summary>
	private static void HandleResponse(IServiceCallCallback serviceCallCallback, int statusCode, string data)
	{
		LogUtils.Log(serviceCallCallback.ServiceName + " :: " + statusCode, LogUtils.Categories.SERVICE);

		switch(statusCode)
		{
			case STATUS_CODE_OK:
			case STATUS_CODE_NOT_MODIFIED:
				// A body that is exactly the text false is treated as an error, even with status
				// 200 or 304. Any other body is deserialized with MiniJSON and passed to the
				// caller.
				if(data != "false")
				{
					LogUtils.Log(data, LogUtils.Categories.SERVICE);
					object responseData = Json.Deserialize(data);
					// The request and response objects handed to the caller are new, empty
					// instances, not the BestHTTP ones; the payload is only in responseData.
					serviceCallCallback.DoCallback(new ServiceRequest(), new ServiceResponse(), responseData);
				}
				else
				{
					EventManager.DispatchEvent(Thread.CurrentThread, "AppEvent.SERVICE_ERROR", new Dictionary<string,object>{{"error", new ServiceError(new ServiceRequest(), serviceCallCallback.ServiceName, statusCode)}});
				}
				break;
				
			case STATUS_CODE_OBSOLETE_STATIC_MODEL_VERSION:
                // The local version comes from the config; the server's version is the whole
                // response body, which must be a plain integer for the conversion to succeed.
                int localVersion = System.Convert.ToInt32(AppModel.Instance.GetConfigObject( "staticModelVersion" ));
				int serverVersion = System.Convert.ToInt32(data);

				// A refresh starts only if none is running and the versions differ. Otherwise this
				// branch hides the panel that OnServiceCallResponse kept up and raises a
				// SERVICE_ERROR.
				if(!refreshing && serverVersion != localVersion)
				{
					refreshing = true;
					// Only this one call is kept for resending; calls made during the refresh are
					// dropped by ServiceCall.
					refreshServiceCallCallback = serviceCallCallback;

					UpdateManager.Pause();

					LogUtils.Log("ServiceManager.OnServiceCallResponse :: Refreshing, static model was: " + localVersion + ", will be: " + serverVersion, LogUtils.Categories.SERVICE);
					
					// The listeners are added here and removed by whichever of the two handlers
					// runs first, so each refresh gets exactly one completion handling.
					EventManager.AddListener("AppEvent.REFRESH_COMPLETE", OnRefreshComplete);
					EventManager.AddListener("AppEvent.REFRESH_ERROR", OnRefreshError);
					RefreshManager.Refresh(serverVersion);
				}
				else
				{
					if(ShouldShowSoftLoadingPanel(serviceCallCallback.ServiceName))
						ViewUtils.HideSoftLoadingPanel();

					EventManager.DispatchEvent(Thread.CurrentThread, "AppEvent.SERVICE_ERROR", new Dictionary<string,object>{{"error", new ServiceError(new ServiceRequest(), serviceCallCallback.ServiceName, statusCode)}});
				}
				break;
				
			case STATUS_CODE_FORBIDDEN:
				// A 403 is treated as a ban: the loading panel is switched off and updates are
				// paused before the popup is shown.
				ViewUtils.ShowLoadingPanel(false, false);
				UpdateManager.Pause();

				object deserializedData = Json.Deserialize(data);
				System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				// The body is expected to be a JSON integer of milliseconds since the Unix epoch
				// in UTC, which MiniJSON returns as a long, so the cast works. For example, 1000
				// gives one second past the epoch.
				System.DateTime banDate = epoch.AddMilliseconds((long)deserializedData);

				string userBannedTextFormat = LocalisationManager.Get("user_banned_message");
				// %D in the localized text is replaced by the ban's short date and %T by its short
				// time.
				string bannedText = userBannedTextFormat.Replace("%D", banDate.ToShortDateString());
				bannedText = bannedText.Replace("%T", banDate.ToShortTimeString());

				ViewUtils.ShowFatalErrorPopUp(string.Empty, bannedText);
				break;
						
			default:
				EventManager.DispatchEvent(Thread.CurrentThread, "AppEvent.SERVICE_ERROR", new Dictionary<string,object>{{"error", new ServiceError(new ServiceRequest(), serviceCallCallback.ServiceName, statusCode)}});
				break;
		}
	}

	/// <summary>
	/// Coroutine for automatic retries. It shows the soft panel again, because
	/// OnServiceCallResponse hid it, waits requestRetryDelay, then resends the same request object.
	/// </summary>
	private static IEnumerator Retry(IServiceCallCallback callback)
	{
		if(ShouldShowSoftLoadingPanel(callback.ServiceName))
			ViewUtils.ShowSoftLoadingPanel();

		yield return new WaitForSeconds(requestRetryDelay);
		callback.Send();
	}

	/// <summary>
	/// Resends at once without a delay; used after a static model refresh.
	/// </summary>
	private static void RetrySync(IServiceCallCallback callback)
	{
		LogUtils.Log("ServiceManager.RetrySync", LogUtils.Categories.SERVICE);
		callback.Send();
	}
	
	/// <summary>
	/// Raises SERVICE_ERROR with status -1, which marks a failure the user dismissed rather than a
	/// server status.
	/// </summary>
	private static void DispatchServiceErrorFromServiceCallCallback(IServiceCallCallback serviceCallCallback)
	{
		ServiceError serviceError = new ServiceError(new ServiceRequest(), serviceCallCallback.ServiceName, -1);
		EventManager.DispatchEvent(Thread.CurrentThread, "AppEvent.SERVICE_ERROR", new Dictionary<string,object>{{"error", serviceError}});
	}
	
	/// <summary>
	/// Waits the given number of seconds, then resends; used by both popup retry modes.
	/// </summary>
	private static IEnumerator DelayedRequestRetry(IServiceCallCallback serviceCallCallback, float delay)
	{
		yield return new WaitForSeconds(delay);
		serviceCallCallback.Send();
	}
	
	/// <summary>
	/// Handles the Retry button of the service retry popup. The popup's CustomData holds the
	/// callback object, and the resend is timed by one of two modes.
	/// </summary>
	private static void OnPromptPopUpAccept(object source, Dictionary<string, object> data)
	{
		PromptPopUpView view = source as PromptPopUpView;
		IServiceCallCallback serviceCallCallback = view.CustomData as IServiceCallCallback;

		switch(view.Id)
		{
			case SERVICE_RETRY_PROMPT_POP_UP_ID:
				if(ShouldShowSoftLoadingPanel(serviceCallCallback.ServiceName))
					ViewUtils.ShowSoftLoadingPanel();

				// When this admin value is 0 the legacy minimum-interval rule applies; any other
				// value picks a random delay up to it.
				float randomDelay = AppModel.Instance.AdminModel.onDemandServiceRetryRandomDelay;

				if(randomDelay == 0.0f)
				{
					// Legacy approach
					float currentTime = Time.time;
					// Example with onDemandRequestRetryDelay 5: a last retry at 10s and now 12s
					// gives a difference of 2, so the resend waits 3s; at 16s or later it is sent
					// at once.
					float timeDifference = currentTime - serviceCallCallback.LastRetryTime;
					
					if(timeDifference >= onDemandRequestRetryDelay)
						serviceCallCallback.Send();
					else
						CoroutineManager.Instance.StartCoroutine(DelayedRequestRetry(serviceCallCallback, Mathf.Max(onDemandRequestRetryDelay - timeDifference, 0.0f)));
					
					// The time is stamped as soon as the retry is scheduled, so the next interval
					// counts from this press rather than from the actual send.
					serviceCallCallback.LastRetryTime = Time.time;
				}
				else
				{
					// More flexible approach which has the main benefit of not blocking for a long time in case the request was made a long time ago
					// Retries are distributed equally in the range (0, randomDelay) using Unity's random uniform distribution function
					float randomDelayTime = Random.value * randomDelay;
					// Example: randomDelay 4 and Random.value 0.25 give a 1 second wait, so
					// retries from many clients spread across the range.
					CoroutineManager.Instance.StartCoroutine(DelayedRequestRetry(serviceCallCallback, randomDelayTime));
				}
				break;
		}
	}
	
	/// <summary>
	/// Cancelling the retry prompt gives up on the call and reports it as a SERVICE_ERROR with
	/// status -1.
	/// </summary>
	private static void OnPromptPopUpCancel(object source, Dictionary<string, object> data)
	{
		PromptPopUpView view = source as PromptPopUpView;
		IServiceCallCallback serviceCallCallback = view.CustomData as IServiceCallCallback;

		switch(view.Id)
		{
			case SERVICE_RETRY_PROMPT_POP_UP_ID:
				DispatchServiceErrorFromServiceCallCallback(serviceCallCallback);
				break;
		}
	}
	
	/// <summary>
	/// Closing the retry prompt is treated the same as cancelling it.
	/// </summary>
	private static void OnPromptPopUpClose(object source, Dictionary<string, object> data)
	{
		PromptPopUpView view = source as PromptPopUpView;
		IServiceCallCallback serviceCallCallback = view.CustomData as IServiceCallCallback;

		switch(view.Id)
		{
			case SERVICE_RETRY_PROMPT_POP_UP_ID:
				DispatchServiceErrorFromServiceCallCallback(serviceCallCallback);
				break;
		}
	}

	/// <summary>
	/// Ends a static model refresh: it unsubscribes both listeners, clears the flag, resumes
	/// updates and resends the held call with the new version header.
	/// </summary>
	private static void OnRefreshComplete(object source, Dictionary<string, object> data)
	{
		LogUtils.Log("ServiceManager.OnRefreshComplete", LogUtils.Categories.SERVICE);
		EventManager.RemoveListener("AppEvent.REFRESH_COMPLETE", OnRefreshComplete);
		EventManager.RemoveListener("AppEvent.REFRESH_ERROR", OnRefreshError);

		if(refreshing)
		{
			// The flag is cleared before the resend so that ServiceCall and later calls are no
			// longer blocked.
			refreshing = false;
			UpdateManager.Resume();

			if (refreshServiceCallCallback != null)
			{
				int staticModelVersion = AppModel.Instance.AdminModel.staticModelVersion;

				// The old header is removed before the new one is added, so the request carries
				// only the refreshed version, taken from the admin model and JSON-encoded.
				refreshServiceCallCallback.RemoveHeader("staticModelVersion");
				refreshServiceCallCallback.AddHeader("staticModelVersion", Json.Serialize(staticModelVersion));
				
				// The held call is resent on the same request. Its response goes through
				// OnServiceCallResponse again, which hides the soft panel still shown since the
				// 420.
				RetrySync(refreshServiceCallCallback);
				refreshServiceCallCallback = null;
			}
		}
	}

	/// <summary>
	/// A failed refresh clears the flag, unsubscribes both handlers, hides the panel kept up since
	/// the 420 and raises FATAL_ERROR.
	/// </summary>
	private static void OnRefreshError(object source, Dictionary<string, object> data)
	{
		LogUtils.Log("ServiceManager.OnRefreshError", LogUtils.Categories.SERVICE);

		refreshing = false;
		EventManager.RemoveListener("AppEvent.REFRESH_COMPLETE", OnRefreshComplete);
		EventManager.RemoveListener("AppEvent.REFRESH_ERROR", OnRefreshError);
		ViewUtils.HideSoftLoadingPanel();
		EventManager.DispatchEvent(null, "AppEvent.FATAL_ERROR", null);
	}

#endregion

#region Enums
	
	/// <summary>
	/// Private choice of form encoding for ServiceCall: Automatic leaves it to BestHTTP, and
	/// UrlEncoded forces URL-encoded fields.
	/// </summary>
	enum FormUsage
	{
		Automatic = 0,
		UrlEncoded
	}
	
#endregion
}
