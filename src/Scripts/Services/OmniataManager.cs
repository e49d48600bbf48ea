/*
 * Sends analytics events to the Omniata SDK and adds to each one a shared parameter dictionary
 * describing the device, attribution and the user's current state. Init must run first: it sets
 * the enabled flag that every Simple* sender checks, fills the fixed device and attribution
 * entries once, starts the SDK and sends a load event. Each Track* method refreshes the user
 * entries, adds its own temporary keys, sends the event, then removes those keys so the next event
 * does not carry them. When tracking is disabled, calls still update the dictionary but nothing is
 * sent.
 */
using UnityEngine;
using System.Collections.Generic;
using OmniataSDK;

public class OmniataManager 
{
	/// <summary>
	/// Shared across all events: keys set by InitParameters persist, and UpdateParameters
	/// overwrites its own keys on every call.
	/// </summary>
	static Dictionary<string,string> parameters = new Dictionary<string,string>();

	public static bool IsInitialised { get; private set; }

	public OmniataManager()
	{
	}

	/// <summary>
	/// Stays false until Init reads the admin flag, so events sent before Init are dropped.
	/// </summary>
	static bool enabled;

	public static void Init()
	{
		TokenAdminModel adminModel = AppModel.Instance.AdminModel;
		enabled = adminModel.omniataEnabled;
		if (enabled)
		{
			// Verbose logging is used except in production builds, which log only asserts.
			Omniata.LogLevel logLevel = Omniata.LogLevel.Verbose;
			if (adminModel.isProdBuild)
			{
				logLevel = Omniata.LogLevel.Assert;
			}
			InitParameters();
			// The user's id is passed as the SDK user identifier, so the user must be loaded
			// before Init runs.
			Omniata.Instance.appDidLaunch(adminModel.omniataApiKey, AppModel.Instance._User.Id, adminModel.omniataOrg, logLevel);
			TrackLoadEvent();

			IsInitialised = true;
		}
	}

	static void InitParameters()
	{
		User user = AppModel.Instance._User;
		parameters["user_id"] = user.Id;
		parameters["device_os"] = SystemInfo.operatingSystem;
		parameters["device_id"] = SystemInfo.deviceUniqueIdentifier;
		parameters["device_type"] = SystemInfo.deviceType.ToString();
		parameters["device_name"] = SystemInfo.deviceName;
		parameters["device_model"] = SystemInfo.deviceModel;
		parameters["device_gyro"] = SystemInfo.supportsGyroscope.ToString();
		// Attribution keys are added only when non-empty, so events may lack some of them.
		if (!string.IsNullOrEmpty(AdjustManager.TrackerToken)) parameters["adjust_tracker_token"] = AdjustManager.TrackerToken;
		if (!string.IsNullOrEmpty(AdjustManager.TrackerName)) parameters["adjust_tracker_name"] = AdjustManager.TrackerName;
		if (!string.IsNullOrEmpty(AdjustManager.Network)) parameters["adjust_network"] = AdjustManager.Network;
		if (!string.IsNullOrEmpty(AdjustManager.Campaign)) parameters["adjust_campaign"] = AdjustManager.Campaign;
		if (!string.IsNullOrEmpty(AdjustManager.AdGroup)) parameters["adjust_ad_group"] = AdjustManager.AdGroup;
		if (!string.IsNullOrEmpty(AdjustManager.Creative)) parameters["adjust_creative"] = AdjustManager.Creative;
	}

	static void UpdateParameters()
	{
		AppModel model = AppModel.Instance;
		User user = model._User;
		string testGroupString = model.GetTestGroupString();
		string squadString = user.ConcatenatedSquadOutlawIds;
		// An empty test group or squad string is sent as NONE, and the guild role is NONE when the
		// user has no guild.
		parameters["test_group"] = string.IsNullOrEmpty(testGroupString) ? "NONE" : testGroupString;
		parameters["language"] = LocalisationManager.CurrentLanguageId;
		parameters["tutorial_complete"] = user.TutorialComplete.ToString();
		parameters["squad"] = string.IsNullOrEmpty(squadString) ? "NONE" : squadString;
		parameters["guild_role"] = user.HasGuild ? user.GuildRole.ToString() : "NONE";
		parameters["xp"] = user.XP.ToString();
		parameters["level"] = user.Level.ToString();
		parameters["energy"] = user.Energy.ToString();
		parameters["oil"] = user.Oil.ToString();
		parameters["cobalt"] = user.Cobalt.ToString();
		parameters["infamy"] = user.Infamy.ToString();
		parameters["respect"] = user.Respect.ToString();
		parameters["slots"] = user.Slots.ToString();
		parameters["guild_tokens"] = user.GuildTokens.ToString();
		parameters["outlaw_count"] = user.Outlaws.Count.ToString();
	}

	public static void TrackLoadEvent()
	{
		UpdateParameters();
		// The shared dictionary itself is passed rather than a copy.
		SimpleTrackLoadEvent(parameters);
	}

	public static void TrackRevenueEvent(double total, string currencyCode)
	{
		UpdateParameters();
		SimpleTrackRevenueEvent(total, currencyCode, parameters);
	}

	public static void TrackCustomEvent(string category, string action, Dictionary<string,string> extraParameters = null)
	{
		UpdateParameters();
		parameters["category"] = category;
		// With extra parameters, every shared entry is copied into the caller's dictionary,
		// overriding any matching keys, and that dictionary is sent; this changes the caller's
		// dictionary.
		if (extraParameters != null)
		{
			foreach (string key in parameters.Keys)
			{
				extraParameters[key] = parameters[key];
			}
			SimpleTrackCustomEvent(action, extraParameters);
		}
		else
		{
			SimpleTrackCustomEvent(action, parameters);
		}
		// Removed so the category does not carry over into later events.
		parameters.Remove("category");
	}

	public static void TrackScene(Scene scene)
	{
		UpdateParameters();
		parameters["scene"] = scene.ToString();
		SimpleTrackCustomEvent("scene_hit", parameters);
		parameters.Remove("scene");
	}

	public static void TrackError(string code, bool isFatal)
	{
		UpdateParameters();
		parameters["error_code"] = code;
		parameters["error_is_fatal"] = isFatal.ToString();
		SimpleTrackCustomEvent("error_hit", parameters);
		// Both error keys are removed after sending, in the same way TrackScene removes its scene
		// key.
		parameters.Remove("error_code");
		parameters.Remove("error_is_fatal");
	}

	public static void SimpleTrackLoadEvent(Dictionary<string,string> parameters = null)
	{
		if (enabled)
		{
			// A null dictionary uses the SDK overload that takes no parameters.
			if (parameters == null)
			{
				Omniata.Instance.TrackOmLoad();
				LogUtils.Log("OmniataManager.TrackOmLoad", Color.cyan, LogUtils.Categories.ANALYTICS);
			}
			else
			{
				Omniata.Instance.TrackOmLoad(parameters);
				LogUtils.Log(string.Format("OmniataManager.TrackOmLoad :: Parameters: {0}", TokenStringUtils.GetStringDictionaryString(parameters)), Color.cyan, LogUtils.Categories.ANALYTICS);
			}
		}
	}

	public static void SimpleTrackRevenueEvent(double total, string currencyCode, Dictionary<string,string> parameters = null)
	{
		if (enabled)
		{
			if (parameters == null)
			{
				Omniata.Instance.TrackOmRevenue(total, currencyCode);
				LogUtils.Log(string.Format("OmniataManager.SimpleTrackRevenueEvent :: Total: {0}, Currency code: {1}", total, currencyCode), Color.cyan, LogUtils.Categories.ANALYTICS);
			}
			else
			{
				Omniata.Instance.TrackOmRevenue(total, currencyCode, parameters);
				LogUtils.Log(string.Format("OmniataManager.SimpleTrackRevenueEvent :: Total: {0}, Currency code: {1}, Parameters: {2}", total, currencyCode, TokenStringUtils.GetStringDictionaryString(parameters)), Color.cyan, LogUtils.Categories.ANALYTICS);
			}
		}
	}

	public static void SimpleTrackCustomEvent(string eventType, Dictionary<string,string> parameters = null)
	{
		if (enabled) 
		{
			// Unlike the other senders, this passes null parameters straight to the SDK call.
			Omniata.Instance.TrackOm(eventType, parameters);
			LogUtils.Log(string.Format("OmniataManager.SimpleTrackCustomEvent :: Event type: {0}, Parameters: {1}", eventType, TokenStringUtils.GetStringDictionaryString(parameters)), Color.cyan, LogUtils.Categories.ANALYTICS);
		}
	}
}
