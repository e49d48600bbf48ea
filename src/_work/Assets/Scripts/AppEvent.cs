/// <summary>
/// Holds application-wide event names as string constants that callers pass to
/// EventManager.DispatchEvent, AddListener and RemoveListener, where each string is a key in the
/// handler map. Every value is the field name prefixed with "AppEvent.", so a constant here never
/// equals a same-named constant in another event class. Two constants with equal strings would
/// share one listener list. A listener must be registered before the dispatch, because EventManager
/// keeps no record of past events.
/// </summary>
public class AppEvent {
	public const string FATAL_ERROR = "AppEvent.FATAL_ERROR";
	public const string SERVICE_ERROR = "AppEvent.SERVICE_ERROR";
	public const string APP_INIT_COMPLETE = "AppEvent.APP_INIT_COMPLETE";
	public const string APP_INIT_ERROR = "AppEvent.APP_INIT_ERROR";
	public const string APP_CLOSE = "AppEvent.APP_CLOSE";
	public const string UPDATE = "AppEvent.UPDATE";
	public const string REFRESH_COMPLETE = "AppEvent.REFRESH_COMPLETE";
	public const string REFRESH_ERROR = "AppEvent.REFRESH_ERROR";
	public const string STATIC_MODEL_INIT_COMPLETE = "AppEvent.STATIC_MODEL_INIT_COMPLETE";
	public const string STATIC_MODEL_LOAD_ERROR = "AppEvent.STATIC_MODEL_LOAD_ERROR";
	public const string DLS_INIT_COMPLETE = "AppEvent.DLS_INIT_COMPLETE";
	public const string DLS_INIT_ERROR = "AppEvent.DLS_INIT_ERROR";
	public const string MESSAGE_LOAD_COMPLETE = "AppEvent.MESSAGE_LOAD_COMPLETE";
	public const string MESSAGE_LOAD_ERROR = "AppEvent.MESSAGE_LOAD_ERROR";
	public const string IAP_INIT_COMPLETE = "AppEvent.IAP_INIT_COMPLETE";
	public const string IAP_INIT_ERROR = "AppEvent.IAP_INIT_ERROR";
	public const string SCENE_BUNDLE_LOADED = "AppEvent.SCENE_BUNDLE_LOADED";
	public const string SCENE_BUNDLE_LOAD_ERROR = "AppEvent.SCENE_BUNDLE_LOAD_ERROR";
	public const string LOAD_SCENE_REQUEST = "AppEvent.LOAD_SCENE_REQUEST";
	public const string EXIT_SCENE_REQUEST = "AppEvent.EXIT_SCENE_REQUEST";
	public const string LANGUAGE_SWITCH = "AppEvent.LANGUAGE_SWITCH";
	/// <summary>
	/// The scene-ready names below differ only in their middle word, so each listener hears only
	/// the scene whose constant it registered with.
	/// </summary>
	public const string MAIN_SCENE_READY = "AppEvent.MAIN_SCENE_READY";
	public const string SETTING_SCENE_READY = "AppEvent.SETTING_SCENE_READY";
	public const string AREA_SCENE_READY = "AppEvent.AREA_SCENE_READY";
	public const string BATTLE_SCENE_READY = "AppEvent.BATTLE_SCENE_READY";
	public const string SHOP_SCENE_READY = "AppEvent.SHOP_SCENE_READY";
	public const string LOTTERY_SCENE_READY = "AppEvent.LOTTERY_SCENE_READY";
	public const string MACHINE_SCENE_READY = "AppEvent.MACHINE_SCENE_READY";
	public const string MANAGEMENT_SCENE_READY = "AppEvent.MANAGEMENT_SCENE_READY";
	public const string SQUAD_SCENE_READY = "AppEvent.SQUAD_SCENE_READY";
	public const string OUTLAW_SCENE_READY = "AppEvent.OUTLAW_SCENE_READY";
	public const string FORGE_SCENE_READY = "AppEvent.FORGE_SCENE_READY";
	public const string EVOLUTION_SCENE_READY = "AppEvent.EVOLUTION_SCENE_READY";
	public const string MISC_SCENE_READY = "AppEvent.MISC_SCENE_READY";
	public const string SWITCH_GUILD_PANEL_REQUEST = "AppEvent.SWITCH_GUILD_PANEL_REQUEST";
	public const string LOAD_GUILD_PANEL_REQUEST = "AppEvent.LOAD_GUILD_PANEL_REQUEST";
	public const string CLOSE_GUILD_PANEL_COMPLETE = "AppEvent.CLOSE_GUILD_PANEL_COMPLETE";
	public const string USER_GIFTED_CURRENCY = "AppEvent.USER_GIFTED_CURRENCY";

	/// <summary>
	/// The war, social and ad names are plain keys like the rest; no payload shape is fixed here,
	/// and handlers receive whatever dictionary, possibly null, the dispatcher passes.
	/// </summary>
	public const string WAR_STARTED = "AppEvent.WAR_STARTED";
	public const string WAR_FINISHED = "AppEvent.WAR_FINISHED";
	public const string WAR_INFO_UPDATED = "AppEvent.WAR_INFO_UPDATED";

	/// <summary>
	/// AppViewEvent also declares OUTLAW_CARD_HOLD; the different prefix makes the two separate
	/// keys, so a listener on one is not called when the other is dispatched.
	/// </summary>
	public const string OUTLAW_CARD_HOLD = "AppEvent.OUTLAW_CARD_HOLD";
	public const string OUTLAW_SORTING_CHANGED = "AppEvent.OUTLAW_SORTING_CHANGED";
	public const string USER_NAME_SELECTED = "AppEvent.USER_NAME_SELECTED";
	public const string STARTER_SELECTED = "AppEvent.STARTER_SELECTED";

	public const string SOCIAL_USER_AUTHENTICATED = "AppEvent.SOCIAL_USER_AUTHENTICATED";
	public const string SOCIAL_USER_AUTHENTICATION_ERROR = "AppEvent.SOCIAL_USER_AUTHENTICATION_ERROR";

	public const string VIDEO_AD_ERROR = "AppEvent.VIDEO_AD_ERROR";
	public const string VIDEO_AD_CLOSED = "AppEvent.VIDEO_AD_CLOSED";
}
