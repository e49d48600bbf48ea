using System.Collections.Generic;

using com.adjust.sdk;

/// <summary>
/// Attribution tracking through the Adjust SDK: events and revenue, and the install's attribution.
/// </summary>
public static class AdjustManager
{
	private static bool started;

	////////////////////
	// ATTRIBUTION
	////////////////////

	// The install's attribution, as the SDK reports it; empty until it does.
	public static string TrackerToken { get; private set; }
	public static string TrackerName { get; private set; }
	public static string Network { get; private set; }
	public static string Campaign { get; private set; }
	public static string AdGroup { get; private set; }
	public static string Creative { get; private set; }

	////////////////////
	// INIT METHODS
	////////////////////

	/// <summary>
	/// Starts tracking; events tracked before are not sent.
	/// </summary>
	public static void Init()
	{
		AdjustManager.started = true;
		LogUtils.Log("AdjustManager.Init", LogUtils.Categories.ANALYTICS);
	}

	////////////////////
	// TRACK METHODS
	////////////////////

	public static void TrackEvent(string token, Dictionary<string, string> parameters)
	{
		if (!AdjustManager.started)
		{
			return;
		}

		AdjustEvent adjustEvent = new AdjustEvent(token);
		AdjustManager.AddParameters(adjustEvent, parameters);
		Adjust.trackEvent(adjustEvent);
		LogUtils.Log(string.Format("AdjustManager.TrackEvent :: {0}", token), LogUtils.Categories.ANALYTICS);
	}

	/// <summary>
	/// Tracks revenue under the event token; the currency is the "currency" parameter when given.
	/// </summary>
	public static void TrackRevenue(double amount, string token, Dictionary<string, string> parameters)
	{
		if (!AdjustManager.started)
		{
			return;
		}

		string currency = parameters != null && parameters.ContainsKey("currency") ? parameters["currency"] : string.Empty;

		AdjustEvent adjustEvent = new AdjustEvent(token);
		adjustEvent.setRevenue(amount, currency);
		AdjustManager.AddParameters(adjustEvent, parameters);
		Adjust.trackEvent(adjustEvent);
		LogUtils.Log(string.Format("AdjustManager.TrackRevenue :: {0} {1} {2}", token, amount, currency), LogUtils.Categories.ANALYTICS);
	}

	private static void AddParameters(AdjustEvent adjustEvent, Dictionary<string, string> parameters)
	{
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> parameter in parameters)
			{
				adjustEvent.addCallbackParameter(parameter.Key, parameter.Value);
			}
		}
	}
}
