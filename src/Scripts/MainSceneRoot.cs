/*
 * Drives the main scene's start-up. On a first launch it waits for InitManager's app-init event
 * and then logs in, or migrates from another device, through the init service. After that it
 * builds the user, starts the analytics, push and social managers, loads scene bundles, validates
 * pending purchases and finally enables the UI through PostInit. Each step adds a one-shot
 * EventManager listener that its handler removes, so the order of the events is the order of the
 * calls. When the app is already initialized, Init skips all of this and runs PostInit at once.
 * The migrating and appInitComplete flags keep login from calling the init service while the
 * migration panel is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Pellabex.Social.Facebook;
using Pellabex.Social.Facebook.Services;

using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;

/// <summary>
/// Main scene root.
/// </summary>
public class MainSceneRoot : MonoBehaviour
{
	/// <summary>
	/// Result codes read from the "code" entry of the init service response. 0 is a successful
	/// login, and HandleInitError maps 1, 2 and 128 to fatal popups. The generic and network codes
	/// are also passed locally, for app-init, service and bundle-load failures.
	/// </summary>
	private const int INIT_CODE_SUCCESS             = 0;
	private const int INIT_CODE_VERSION_ERROR       = 1;
	private const int INIT_CODE_NETWORK_ERROR       = 2;
	private const int INIT_CODE_GENERIC_ERROR       = 128;

	public Canvas canvas;
	public Button migrateButton;
	public Text textMigrate;
    public LogoView logoView;
	public GameObject coreAudio;
    public GameObject fuseSDK;
    public MainView mainView;

	/// <summary>
	/// Time.time when first-launch init began; OnInitComplete subtracts it to log the init
	/// duration.
	/// </summary>
	private float initStartTime;
	/// <summary>
	/// Set once InitManager reports completion. Closing the migration panel only logs in when this
	/// is true, because otherwise SetupUI will log in later.
	/// </summary>
	private bool appInitComplete;
	/// <summary>
	/// True from the moment the migration panel opens until the init response arrives or the panel
	/// is cancelled. It stops SetupUI from logging in and makes a successful init response log a
	/// MIGRATION analytics event.
	/// </summary>
	private bool migrating;

	////////////////////
	// INIT METHODS
	////////////////////

	private void Start ()
	{
		this.Init();
	}

	private void Init ()
	{
		// These four listeners are added on every entry to the scene, whichever branch runs below,
		// and are removed in OnDestroy.
		EventManager.AddListener("AppViewEvent.PROMPT_ACCEPT", this.OnPromptPopUpAccept);
        EventManager.AddListener("AppEvent.SWITCH_GUILD_PANEL_REQUEST", this.OnSwitchGuildRequest);
        EventManager.AddListener("AppEvent.LOAD_GUILD_PANEL_REQUEST", this.OnLoadGuildPanelRequest);
        EventManager.AddListener("AppEvent.CLOSE_GUILD_PANEL_COMPLETE", this.OnGuildPanelCloseComplete);

		// First launch only. The user bar stays disabled until OnInitComplete enables it, and the
		// audio object is kept alive across scene loads.
		if (App.Instance.initialized == false) {
			this.initStartTime = Time.time;
			UserBarView.Instance.Hide();
			this.Disable();
			DontDestroyOnLoad(this.coreAudio);

		        // Service errors are only watched during first-launch init; an error from the
		        // "init" service ends in the generic fatal popup.
		        EventManager.AddListener("AppEvent.SERVICE_ERROR", this.OnServiceError);
			EventManager.AddListener("AppEvent.APP_INIT_COMPLETE", this.OnInitManagerAppInitComplete);
			EventManager.AddListener("AppEvent.APP_INIT_ERROR", this.OnInitManagerAppInitError);
			// Started after the listeners above are added, so completion or error events raised
			// during this call reach this object.
			InitManager.Init();

			// Exposes the Facebook button toggles by name through DLSManager; the button starts
			// hidden.
			DLSManager.RegisterAction("MainSceneRoot::HideFacebookLoginButton", HideFacebookLoginButton);
			DLSManager.RegisterAction("MainSceneRoot::ShowFacebookLoginButton", ShowFacebookLoginButton);
			// Installed before any login attempt, so the first successful Facebook login stores
			// the user's Facebook id and friend list.
			this.SetFacebookLoginInitialCallback();
			this.HideFacebookLoginButton();

			// Show ad video
			if (AppModel.Instance.AdminModel.videoAdsLowEndEnabled && !PlatformUtils.IsHighEndDevice() || 
				AppModel.Instance.AdminModel.videoAdsHighEndEnabled && PlatformUtils.IsHighEndDevice ()) {
				// Ads are enabled per device class: the low-end flag applies to devices
				// PlatformUtils does not rate high-end, and the high-end flag to the rest. Both
				// SDK events are forwarded as app events with a null source.
				GameObjectUtils.InstantiatePrefab(this.fuseSDK, "FuseSDK(Clone)");
				FuseSDK.AdFailedToDisplay += zoneId => EventManager.DispatchEvent(null, "AppEvent.VIDEO_AD_ERROR");
				FuseSDK.AdWillClose += () => EventManager.DispatchEvent(null, "AppEvent.VIDEO_AD_CLOSED");
			}
	
		}
		else {
			// since not coming back from a social migration. remove related UIs.
			this.TryDestroyMigrateButton();
			// Already initialized: login and loading are skipped and the end-of-init steps run
			// directly.
			this.PostInit();
			ViewUtils.HideLoadingPanel();
		}
	}

	private void OnInitManagerAppInitComplete (object source, Dictionary<string,object> data)
	{
		// Recorded before SetupUI, so a migration panel closed later can start the login itself.
		this.appInitComplete = true;

		// Both init listeners are removed whichever event fires, so the outcome is handled once.
		EventManager.RemoveListener("AppEvent.APP_INIT_COMPLETE", this.OnInitManagerAppInitComplete);
		EventManager.RemoveListener("AppEvent.APP_INIT_ERROR", this.OnInitManagerAppInitError);
		this.SetupUI();
	}

	private void OnInitManagerAppInitError (object source, Dictionary<string,object> data)
	{
		EventManager.RemoveListener("AppEvent.APP_INIT_COMPLETE", this.OnInitManagerAppInitComplete);
		EventManager.RemoveListener("AppEvent.APP_INIT_ERROR", this.OnInitManagerAppInitError);
		// An app-init failure always ends in the generic fatal popup.
		this.HandleInitError(INIT_CODE_GENERIC_ERROR);
	}

	private void SetupUI ()
	{
		// Scheduled local notifications are cancelled once app init completes, before the user
		// logs in.
		NativeOSUtils.CancelLocalNotifications();

        this.logoView.SetupUI();
		// The migrate button is removed once init completes; after that, migration can only
		// continue through a panel that is already open.
		this.TryDestroyMigrateButton();
	
		// While the migration panel is open, login is deferred to OnMigrateDeviceClose, or
		// replaced by Migrate if the user submits the panel.
		if (this.migrating == false)
		{
			this.Login();
		}
	}

    private void SetFacebookLoginInitialCallback()
    {
        // One-shot callback: it clears itself after the first successful login, so later logins do
        // not repeat the id update and friend fetch.
        FacebookAdapter.onLoginSuccessCallback = delegate() {
            SetUserFacebookId();
            GetUserFriendList();
            FacebookAdapter.onLoginSuccessCallback = null;
        };
    }

    private static void GetUserFriendList()
    {
        // On success the friend ids replace the user's FacebookFriendIds; on failure the list is
        // left as it was.
        FBGetFriendsWithAppInstalledService getFriendsWithAppRequest = FacebookAPI
            .GetFriendsWithAppInstalled(delegate(bool success, object data)
            {
                if (success)
                {
                    List<string> friendIds;
                    FacebookUtils.ProcessFriendIds(data, out friendIds);

                    AppModel.Instance._User.FacebookFriendIds = friendIds;
                }
            });

        // Call friend request without the need of logging in first
        getFriendsWithAppRequest.CallWithoutLogin();
    }

    private static void SetUserFacebookId()
    {
        User user = AppModel.Instance._User;
        // The id is written and sent to the server only when none is stored yet or it differs from
        // the current access token's user id. The service reply is ignored.
        if (String.IsNullOrEmpty(user.FacebookUserId) ||
            user.FacebookUserId != AccessToken.CurrentAccessToken.UserId)
        {
            user.SetFacebookId(AccessToken.CurrentAccessToken.UserId);

            ServiceManager.CallSocialFBIdSetService(delegate(IServiceRequest request, IServiceResponse response, object responseData, object customData)
            {
            }, AccessToken.CurrentAccessToken.UserId);
        }
    }

	////////////////////
	// MIGRATION METHODS
	////////////////////

	private void ShowDeviceMigrationPanel ()
	{
		// Set first so that SetupUI does not log in while the panel is open.
		this.migrating = true;
		this.TryDestroyMigrateButton();
		ViewUtils.HideMessages(false);

		// One of these two events ends the panel, and each handler removes both listeners.
		EventManager.AddListener("MainViewEvent.MIGRATE_DEVICE_CLOSE", this.OnMigrateDeviceClose);
		EventManager.AddListener("MainViewEvent.MIGRATE_DEVICE_REQUEST", this.OnMigrateDeviceRequest);
		GameObjectUtils.InstantiatePrefab("Main/MainDeviceMigrationPanel", "MainDeviceMigrationPanel", App.RootCanvas.foreground);
	}

	private void OnMigrateDeviceClose (object source, Dictionary<string,object> data)
	{
		// Cancelling migration falls back to a normal login, but only if app init has already
		// finished; otherwise SetupUI logs in when it does.
		this.migrating = false;
		this.TryDestroyMigrateButton();

		EventManager.RemoveListener("MainViewEvent.MIGRATE_DEVICE_CLOSE", this.OnMigrateDeviceClose);
		EventManager.RemoveListener("MainViewEvent.MIGRATE_DEVICE_REQUEST", this.OnMigrateDeviceRequest);

		if (this.appInitComplete)
		{
			this.Login();
		}
	}

	private void OnMigrateDeviceRequest (object source, Dictionary<string,object> data)
	{
		EventManager.RemoveListener("MainViewEvent.MIGRATE_DEVICE_CLOSE", this.OnMigrateDeviceClose);
		EventManager.RemoveListener("MainViewEvent.MIGRATE_DEVICE_REQUEST", this.OnMigrateDeviceRequest);

		// The submitting panel is the event source; its two input fields are read before it is
		// destroyed.
		DeviceMigrationPanelView deviceMigrationPanelView = source as DeviceMigrationPanelView;
		string privateId = deviceMigrationPanelView.privateIdInputField.text;
		string migrationToken = deviceMigrationPanelView.migrationTokenInputField.text;

		GameObject.Destroy(deviceMigrationPanelView.gameObject);

		// migrating is still true here, so a successful response logs the MIGRATION event.
		this.Migrate(privateId, migrationToken);
	}

	////////////////////
	// SERVICE METHODS
	////////////////////

	private void Login ()
	{
		// A plain login clears the migration flag, so its response is not logged as a migration.
		this.migrating = false;

		// The private id saved by the last successful init response; on a first install the
		// default is an empty string.
		string privateId = PlayerPrefs.GetString("privateId", String.Empty);
		string deviceId = SystemInfo.deviceUniqueIdentifier;
		string platformType = PlatformUtils.GetPlatformString();
		// The client's static-model version and export version are sent with the init call by both
		// Login and Migrate.
		int staticModelDataVersion = AppModel.Instance.GetStaticModelObject<SMVersion>(AppModel.Instance.AdminModel.version).number;
		int exportVersion = Convert.ToInt32(AppModel.Instance.GetConfigObject("staticModelVersion"));
		string migrationToken = string.Empty; // in this login call we do not want to send a migration token.

		ServiceManager.CallInitService(this.OnCallInitServiceResponse, privateId, deviceId, platformType, staticModelDataVersion, exportVersion, migrationToken);
	}

	private void Migrate (string privateId, string migrationToken)
	{
		// Same request as Login, except that the private id and migration token come from the
		// migration panel rather than PlayerPrefs and an empty string.
		string deviceId = SystemInfo.deviceUniqueIdentifier;
		string platformType = PlatformUtils.GetPlatformString();
		int staticModelDataVersion = AppModel.Instance.GetStaticModelObject<SMVersion>(AppModel.Instance.AdminModel.version).number;
		int exportVersion = Convert.ToInt32(AppModel.Instance.GetConfigObject("staticModelVersion"));

		ServiceManager.CallInitService(this.OnCallInitServiceResponse, privateId, deviceId, platformType, staticModelDataVersion, exportVersion, migrationToken);
	}

	////////////////////
	// HANDLE INIT RESPONSE METHODS
	////////////////////

	private void OnCallInitServiceResponse (IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		// A response that is not a dictionary is ignored, apart from clearing the migrating flag
		// below.
		Dictionary<string, object> data = responseData as Dictionary<string,object>;

		if (data != null)
		{
            int code = Convert.ToInt32(data["code"]);

			if (code == MainSceneRoot.INIT_CODE_SUCCESS)
			{
				// HandleOnLogin sets the new User on AppModel first, so the lines below read that
				// user.
				this.HandleOnLogin(data);

				User user = AppModel.Instance._User;

				if (data.ContainsKey("dailyRewardId")) {
					user.SetDailyRewardId(data["dailyRewardId"] as string);
				}

				// Saving the private id returned in the response makes the next Login send it,
				// together with the user's name.
				PlayerPrefs.SetString("privateId", user.PrivateId);
				PlayerPrefs.SetString("userName", user.Name);

				if (this.migrating == true) {
					AnalyticManager.LogEvent("MAIN", "MIGRATION");
				}
			}
			else
			{
				// Any non-zero code goes to HandleInitError; codes it has no case for show
				// nothing.
				this.HandleInitError(code);
			}
		}

		// Cleared on every response, including a null one or an error code.
		this.migrating = false;
	}

	private void HandleInitError (int initCode)
	{
        string message = string.Empty;

		// Only codes 1, 2 and 128 show a fatal popup and log an analytics error; a code of 3, for
		// example, leaves the screen as it is. The version error uses its own text. The other two
		// share the app_init_error text, with a built-in English fallback when that text is null
		// or empty.
		switch (initCode) {
			case MainSceneRoot.INIT_CODE_VERSION_ERROR:
                message = LocalisationManager.Get("new_version_available");
                ViewUtils.ShowFatalErrorPopUp("InitVersionErrorFatalErrorPopUp", message);
                AnalyticManager.LogError("ERROR_INIT:" + initCode, true);

				break;

			case MainSceneRoot.INIT_CODE_GENERIC_ERROR:
                message = LocalisationManager.Get("app_init_error");
                if (string.IsNullOrEmpty(message))
                {
                    message = "Oops - there was a problem. Check your connection and try again";
                }
                ViewUtils.ShowFatalErrorPopUp("InitVersionErrorFatalErrorPopUp", message);
                AnalyticManager.LogError("ERROR_INIT:" + initCode, true);

				break;

			case MainSceneRoot.INIT_CODE_NETWORK_ERROR:
                message = LocalisationManager.Get("app_init_error");
                if (string.IsNullOrEmpty(message))
                {
                    message = "Oops - there was a problem. Check your connection and try again";
                }
                ViewUtils.ShowFatalErrorPopUp("InitVersionErrorFatalErrorPopUp", message);
                AnalyticManager.LogError("ERROR_INIT:" + initCode, true);

				break;
		}
	}

	////////////////////
	// HANDLE POST INIT METHODS
	////////////////////

	private void HandleOnLogin (Dictionary<string,object> data)
	{
		// The soft loading panel is reset and shown again to cover bundle loading and purchase
		// validation; OnInitComplete hides it.
		ViewUtils.HideSoftLoadingPanel();
	   ViewUtils.ShowSoftLoadingPanel(string.Empty, false ,true, true);
		// A fresh User is built from the response and set on AppModel before the guild data is
		// parsed into it.
		User user = new User();
		user.Parse(data["user"] as Dictionary<string,object>);
		AppModel.Instance.SetUser(user);

		// Guild data is optional; warfare and participation are passed as null when their keys are
		// absent.
		if (data.ContainsKey("guild")) {
			user.Guild.Parse(
				data["guild"] as Dictionary<string,object>,
				data.ContainsKey("warfare") ? data["warfare"] as Dictionary<string,object> : null,
				data.ContainsKey("participation") ? data["participation"] as Dictionary<string,object> : null
			);
		}

		// the order in which the AnalyticsManager and PushManager are initilised is relevent - do not change
		InitManager.InitAnalyticManager(); // analytics must be first as all other files above depend on it
		InitManager.InitAdjustManager();
		InitManager.InitOmniataManager();
		 // Because the push manager defaults to instaling device we have to check the user can recieve pushes before instaling.
		if(user.TutorialComplete && user.Level >= Convert.ToInt32(AppModel.Instance.GetConfigObject("minLevelForPushNotifications")))
		{
			// For example, with minLevelForPushNotifications at 5, a level 4 user who has finished
			// the tutorial gets no push setup on this launch.
			InitManager.InitPushManager();
		}
		InitManager.InitPlatformSocialManager();
		CrashReportManager.ReportCrashes();

		// Quick HACK to see when the client is initiated
		if (PlayerPrefs.GetInt("firstGameInit", 0) == 0) {
			// Saved at once, so FIRST_INIT is logged only on the first launch that reaches a
			// successful login.
			PlayerPrefs.SetInt("firstGameInit", 1);
			PlayerPrefs.Save();
			AnalyticManager.LogEvent("TUTORIAL", "FIRST_INIT");
		}

        // The listeners are added before the bundle load starts. Whichever of the two events
        // fires, its handler removes both.
        EventManager.AddListener("AppEvent.SCENE_BUNDLE_LOADED", this.OnSceneBundleLoaded);
        EventManager.AddListener("AppEvent.SCENE_BUNDLE_LOAD_ERROR", this.OnSceneBundleLoadError);
        TokenAssetManager.LoadSceneBundles(new List<Scene> { Scene.UNDEFINED, Scene.MAIN });
	}

    private void OnSceneBundleLoaded (object source, Dictionary<string,object> data)
    {
        EventManager.RemoveListener("AppEvent.SCENE_BUNDLE_LOADED", this.OnSceneBundleLoaded);
        EventManager.RemoveListener("AppEvent.SCENE_BUNDLE_LOAD_ERROR", this.OnSceneBundleLoadError);

        // Once the bundles are loaded, pending store purchases are validated next, and init
        // completes only after that.
        this.ValidatePendingIAPPurchases();
    }

    private void OnSceneBundleLoadError (object source, Dictionary<string,object> data)
    {
        EventManager.RemoveListener("AppEvent.SCENE_BUNDLE_LOADED", this.OnSceneBundleLoaded);
        EventManager.RemoveListener("AppEvent.SCENE_BUNDLE_LOAD_ERROR", this.OnSceneBundleLoadError);

        // A bundle load failure is shown with the network-error text.
        this.HandleInitError(MainSceneRoot.INIT_CODE_NETWORK_ERROR);
    }

    private void ValidatePendingIAPPurchases ()
    {
        // The handler removes this listener and then finishes init.
        EventManager.AddListener("IAPEvent.VALITE_PENDING_PURCHASE_COMPLETE", OnValidatePendingPurchaseComplete);
        IAPManager.ValidatePendingIAPPurchases();
    }

    private void OnValidatePendingPurchaseComplete (object source, Dictionary<string,object> data)
    {
        EventManager.RemoveListener("IAPEvent.VALITE_PENDING_PURCHASE_COMPLETE", this.OnValidatePendingPurchaseComplete);
        this.OnInitComplete();
    }

    private void OnSwitchGuildRequest (object source, Dictionary<string,object> data)
    {
        HideFacebookLoginButton();
        // Opening a guild panel hides the Facebook button and the main view effects;
        // OnGuildPanelCloseComplete restores them.
        mainView.HideEffects();
    }

    private void OnLoadGuildPanelRequest (object source, Dictionary<string,object> data)
    {
        HideFacebookLoginButton();
        mainView.HideEffects();
    }

    private void OnGuildPanelCloseComplete (object source, Dictionary<string,object> data)
    {
        // The button only reappears if Facebook is not logged in, and the user bar is re-enabled
        // as well.
        ShowFacebookLoginButton();
        mainView.ShowEffects();
		UserBarView.Instance.Enable();
    }

	private void PostInit ()
	{
		// must be determined prior to InitTokenAssetManager req complete (it modifies the User object)
		bool showHome = AppModel.Instance._User.TutorialComplete;

		HideFacebookLoginButton();
		UserBarView.Instance.Refresh();
		EventManager.DispatchEvent(this, "AppEvent.MAIN_SCENE_READY");
		AnalyticManager.LogScene(Scene.MAIN);

		// A user who has finished the tutorial is sent straight to the AREA scene; otherwise the
		// main scene stays.
		if (showHome == true)
		{
            EventManager.DispatchEvent(
                this,
                "AppEvent.LOAD_SCENE_REQUEST",
                new Dictionary<string, object> {
                    { "scene", Scene.AREA }
                }
            );
		}

		// Determine if there is a sale running on any of the iaps
		Dictionary<string, SMIAPItem> allIaps = AppModel.Instance.GetStaticModel<SMIAPItem>();
		// A null static model counts as no sales; otherwise a single IAP with sale set is enough
		// to turn the MISC rooster on.
		bool hasSales = allIaps != null && allIaps.Values.ToList().Exists(iap => iap.sale);
		RoosterManager.SetRooster(RoosterCategory.MISC, hasSales);
	}

	private void OnInitComplete ()
	{
		AudioManager.Instance.PlayMusic("menu_loop_155bpm");
		ViewUtils.HideSoftLoadingPanel();

		// Seconds since Init ran on first launch, truncated by the cast: 12.8 becomes 12.
		float initElapsed = Time.time - this.initStartTime;
		AnalyticManager.LogEvent("MAIN", "INIT_TIME", (long)initElapsed);

		// These managers start only after login, bundle loading and purchase validation are done.
		InitManager.InitUpdateManager();
		InitManager.InitMessageManager();
		InitManager.InitIAPManager();

		// This is the same end-of-init step the already-initialized branch of Init runs; Enable
		// then re-enables the user bar disabled in Init.
		this.PostInit();
		this.Enable();
	}

	private void Disable ()
	{
		UserBarView.Instance.Disable();
	}

	private void Enable ()
	{
		UserBarView.Instance.Enable();
	}

	private void OnDestroy ()
	{
		// Every listener this class may add is removed here, whichever start-up or migration path
		// ran.
		EventManager.RemoveListener("AppEvent.SERVICE_ERROR", this.OnServiceError);
		EventManager.RemoveListener("AppViewEvent.PROMPT_ACCEPT", this.OnPromptPopUpAccept);
		EventManager.RemoveListener("AppEvent.APP_INIT_COMPLETE", this.OnInitManagerAppInitComplete);
		EventManager.RemoveListener("AppEvent.APP_INIT_ERROR", this.OnInitManagerAppInitError);
		EventManager.RemoveListener("MainViewEvent.MIGRATE_DEVICE_CLOSE", this.OnMigrateDeviceClose);
		EventManager.RemoveListener("MainViewEvent.MIGRATE_DEVICE_REQUEST", this.OnMigrateDeviceRequest);
		EventManager.RemoveListener("AppEvent.SCENE_BUNDLE_LOADED", this.OnSceneBundleLoaded);
		EventManager.RemoveListener("AppEvent.SCENE_BUNDLE_LOAD_ERROR", this.OnSceneBundleLoadError);

		EventManager.RemoveListener("AppEvent.SWITCH_GUILD_PANEL_REQUEST", this.OnSwitchGuildRequest);
		EventManager.RemoveListener("AppEvent.LOAD_GUILD_PANEL_REQUEST", this.OnLoadGuildPanelRequest);
		EventManager.RemoveListener("AppEvent.CLOSE_GUILD_PANEL_COMPLETE", this.OnGuildPanelCloseComplete);
	}

	public void OnMigrateButtonClick ()
	{
		this.ShowDeviceMigrationPanel();
	}

	public void OnFacebookLoginClick ()
	{
        // Hides the button on success; on failure an error popup is shown and the button stays.
        FacebookAdapter.AttemptLogin(delegate(bool success, object data)
        {
			if (success)
			{
				this.HideFacebookLoginButton();
			}
			else
			{
				ViewUtils.ShowErrorPopUp(string.Empty, LocalisationManager.Get("facebook_login_fail"));
			}
		});
	}

	private void OnServiceError (object source, Dictionary<string,object> data)
	{
		// Only errors from the "init" service are handled; others are ignored here.
		ServiceError serviceError = data["error"] as ServiceError;

		switch (serviceError.ServiceName)
		{
			case "init":
				this.HandleInitError(MainSceneRoot.INIT_CODE_GENERIC_ERROR);
				break;
		}
	}

	private void OnPromptPopUpAccept (object source, Dictionary<string,object> data)
	{
		PromptPopUpView promptPopUpView = source as PromptPopUpView;

		// Accepting the SceneDisabledPromptPopUp re-enables the user bar; other prompts are
		// ignored.
		switch (promptPopUpView.Id)
		{
			case "SceneDisabledPromptPopUp":
				this.Enable();
				break;
		}
	}

	private void ShowFacebookLoginButton ()
	{
        if (FB.IsLoggedIn == false)
        {
            mainView.ShowFacebookLoginButton();
        }
	}

	private void HideFacebookLoginButton ()
	{
        mainView.HideFacebookLoginButton();
	}

	private void TryDestroyMigrateButton ()
	{
		// Clearing the field makes later calls do nothing, since Init, SetupUI,
		// ShowDeviceMigrationPanel and OnMigrateDeviceClose may all call this.
		if (this.migrateButton != null) {
			GameObject.Destroy(this.migrateButton.gameObject);
			this.migrateButton = null;
		}
	}
}
