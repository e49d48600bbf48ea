using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The start of the app before and after login. Init ends with AppEvent.APP_INIT_COMPLETE, or AppEvent.APP_INIT_ERROR
/// when a step fails; the Init* steps start the managers that need the signed-in user.
/// </summary>
public static class InitManager
{
	private const string LANGUAGE_PREF_KEY = "languageId";

	////////////////////
	// INIT METHODS
	////////////////////

	/// <summary>
	/// Log categories from the admin settings, persistent model, events, services, then the static model;
	/// once it is loaded: assets, localisation (the saved language, else English), DLS scripts.
	/// </summary>
	public static void Init()
	{
		try
		{
			LogUtils.categories = new List<LogUtils.Categories>(AppModel.Instance.AdminModel.logCategories ?? new LogUtils.Categories[0]);

			PersistentModelManager.Init();
			EventManager.Init();
			ServiceManager.Init();
		}
		catch (Exception exception)
		{
			InitManager.Fail(exception);
			return;
		}

		EventManager.AddListener(AppEvent.STATIC_MODEL_INIT_COMPLETE, InitManager.OnStaticModelInitComplete);
		EventManager.AddListener(AppEvent.STATIC_MODEL_LOAD_ERROR, InitManager.OnStaticModelLoadError);
		AppModel.Instance.LoadStaticModel(-1);
	}

	private static void OnStaticModelInitComplete(object source, Dictionary<string, object> data)
	{
		EventManager.RemoveListener(AppEvent.STATIC_MODEL_INIT_COMPLETE, InitManager.OnStaticModelInitComplete);
		EventManager.RemoveListener(AppEvent.STATIC_MODEL_LOAD_ERROR, InitManager.OnStaticModelLoadError);

		try
		{
			TokenAssetManager.Init();
			LocalisationManager.Init(PlayerPrefs.GetString(LANGUAGE_PREF_KEY, LocalisationManager.LAN_EN_US));
		}
		catch (Exception exception)
		{
			InitManager.Fail(exception);
			return;
		}

		EventManager.AddListener(AppEvent.DLS_INIT_COMPLETE, InitManager.OnDLSInitComplete);
		EventManager.AddListener(AppEvent.DLS_INIT_ERROR, InitManager.OnDLSInitError);
		DLSManager.Refresh();
	}

	private static void OnStaticModelLoadError(object source, Dictionary<string, object> data)
	{
		EventManager.RemoveListener(AppEvent.STATIC_MODEL_INIT_COMPLETE, InitManager.OnStaticModelInitComplete);
		EventManager.RemoveListener(AppEvent.STATIC_MODEL_LOAD_ERROR, InitManager.OnStaticModelLoadError);
		InitManager.Fail(null);
	}

	private static void OnDLSInitComplete(object source, Dictionary<string, object> data)
	{
		EventManager.RemoveListener(AppEvent.DLS_INIT_COMPLETE, InitManager.OnDLSInitComplete);
		EventManager.RemoveListener(AppEvent.DLS_INIT_ERROR, InitManager.OnDLSInitError);

		LogUtils.Log("InitManager :: App init complete", LogUtils.Categories.GENERAL);
		EventManager.DispatchEvent(null, AppEvent.APP_INIT_COMPLETE);
	}

	private static void OnDLSInitError(object source, Dictionary<string, object> data)
	{
		EventManager.RemoveListener(AppEvent.DLS_INIT_COMPLETE, InitManager.OnDLSInitComplete);
		EventManager.RemoveListener(AppEvent.DLS_INIT_ERROR, InitManager.OnDLSInitError);
		InitManager.Fail(null);
	}

	private static void Fail(Exception exception)
	{
		if (exception != null)
		{
			LogUtils.LogException(exception, LogUtils.Categories.GENERAL);
		}

		LogUtils.LogError("InitManager :: App init error", LogUtils.Categories.GENERAL);
		EventManager.DispatchEvent(null, AppEvent.APP_INIT_ERROR);
	}

	////////////////////
	// POST LOGIN METHODS
	////////////////////

	/// <summary>
	/// Analytics for the signed-in user, and the server's time, which the app's dates are offset by.
	/// </summary>
	public static void InitAnalyticManager()
	{
		AnalyticManager.Init(AppModel.Instance._User.Id);
		ServiceManager.CallTimeService(InitManager.OnCallTimeServiceResponse);
	}

	private static void OnCallTimeServiceResponse(IServiceRequest request, IServiceResponse response, object responseData, object customData)
	{
		Dictionary<string, object> data = responseData as Dictionary<string, object>;

		if (data != null && data.ContainsKey("time"))
		{
			DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			User user = AppModel.Instance._User;
			DateTime guildDate = user.GuildDate - AppModel.Instance.TimeOffset;
			AppModel.Instance.SetServerTime(epoch.AddMilliseconds(Convert.ToInt64(data["time"])).ToLocalTime());

			// The login's guild date was offset before the server's time was known: it is offset anew, as later dates are
			if (user.HasGuild)
			{
				user.SetGuildDate(guildDate.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"));
			}
		}
	}

	public static void InitAdjustManager()
	{
		AdjustManager.Init();
	}

	public static void InitOmniataManager()
	{
		OmniataManager.Init();
	}

	public static void InitPushManager()
	{
		PushManager.Init();
	}

	public static void InitPlatformSocialManager()
	{
		PlatformSocialManager.Authenticate();
	}

	/// <summary>
	/// The update service polling, and the paired watch's view of the user it keeps current.
	/// </summary>
	public static void InitUpdateManager()
	{
		UpdateManager.Init();
		WatchManager.Init();
	}

	public static void InitMessageManager()
	{
		MessageManager.Init();
	}

	public static void InitIAPManager()
	{
		IAPManager.Init();
	}
}
