using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Push notifications: registers the device's push token with the server (SNS), which answers with the
/// device's endpoint, kept for the next registration. The platform's notification service saves the token
/// under "pushToken"; without one the device is not registered.
/// </summary>
public static class PushManager
{
	private const string TOKEN_PREF_KEY = "pushToken";
	private const string ENDPOINT_ARN_PREF_KEY = "sNSEndpointARN";

	public static void Init()
	{
		string token = PlayerPrefs.GetString(TOKEN_PREF_KEY, string.Empty);

		if (string.IsNullOrEmpty(token))
		{
			LogUtils.Log("PushManager.Init :: No push token, device not registered", LogUtils.Categories.GENERAL);
			return;
		}

		ServiceManager.CallSNSService(PushManager.OnCallSNSServiceResponse, token, PlayerPrefs.GetString(ENDPOINT_ARN_PREF_KEY, string.Empty));
	}

	private static void OnCallSNSServiceResponse(IServiceRequest request, IServiceResponse response, object responseData, object customData)
	{
		Dictionary<string, object> data = responseData as Dictionary<string, object>;

		if (data != null && data.ContainsKey(ENDPOINT_ARN_PREF_KEY))
		{
			PlayerPrefs.SetString(ENDPOINT_ARN_PREF_KEY, data[ENDPOINT_ARN_PREF_KEY] as string);
			PlayerPrefs.Save();
		}
	}
}
