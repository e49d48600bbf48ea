using System.Collections.Generic;
using System.Text;

/// <summary>
/// Analytics (Google Analytics hits: screens, events, errors). There is no analytics service here,
/// so every hit is written to the log under the ANALYTICS category, with the user it belongs to.
/// </summary>
public static class AnalyticManager
{
	private static string userId = string.Empty;

	////////////////////
	// INIT METHODS
	////////////////////

	/// <summary>
	/// Starts tagging the hits with the signed-in user.
	/// </summary>
	public static void Init(string userId)
	{
		AnalyticManager.userId = userId;
		LogUtils.Log(string.Format("AnalyticManager.Init :: User: {0}", userId), LogUtils.Categories.ANALYTICS);
	}

	////////////////////
	// HIT METHODS
	////////////////////

	public static void LogScene(Scene scene)
	{
		AnalyticManager.Send("screen", scene.ToString());
	}

	public static void LogEvent(string category, string action)
	{
		AnalyticManager.LogEventWithEventHitBuilder(AnalyticManager.GetPopulatedEventHitBuilder(category, action));
	}

	public static void LogEvent(string category, string action, string label)
	{
		AnalyticManager.LogEventWithEventHitBuilder(AnalyticManager.GetPopulatedEventHitBuilder(category, action).SetEventLabel(label));
	}

	public static void LogEvent(string category, string action, long value)
	{
		AnalyticManager.LogEventWithEventHitBuilder(AnalyticManager.GetPopulatedEventHitBuilder(category, action).SetEventValue(value));
	}

	public static void LogEvent(string category, string action, string label, long value)
	{
		AnalyticManager.LogEventWithEventHitBuilder(AnalyticManager.GetPopulatedEventHitBuilder(category, action).SetEventLabel(label).SetEventValue(value));
	}

	public static void LogError(string message, bool fatal)
	{
		AnalyticManager.Send("exception", string.Format("{0} fatal={1}", message, fatal));
	}

	/// <summary>
	/// A new event hit with its category and action set, for callers that add custom dimensions and metrics.
	/// </summary>
	public static EventHitBuilder GetPopulatedEventHitBuilder(string category, string action)
	{
		return new EventHitBuilder().SetEventCategory(category).SetEventAction(action);
	}

	public static void LogEventWithEventHitBuilder(EventHitBuilder eventHitBuilder)
	{
		StringBuilder hit = new StringBuilder();
		hit.AppendFormat("category={0} action={1}", eventHitBuilder.GetEventCategory(), eventHitBuilder.GetEventAction());

		if (!string.IsNullOrEmpty(eventHitBuilder.GetEventLabel()))
		{
			hit.AppendFormat(" label={0}", eventHitBuilder.GetEventLabel());
		}

		hit.AppendFormat(" value={0}", eventHitBuilder.GetEventValue());

		foreach (KeyValuePair<int, string> dimension in eventHitBuilder.GetCustomDimensions())
		{
			hit.AppendFormat(" cd{0}={1}", dimension.Key, dimension.Value);
		}

		foreach (KeyValuePair<int, string> metric in eventHitBuilder.GetCustomMetrics())
		{
			hit.AppendFormat(" cm{0}={1}", metric.Key, metric.Value);
		}

		AnalyticManager.Send("event", hit.ToString());
	}

	private static void Send(string hitType, string content)
	{
		LogUtils.Log(string.Format("AnalyticManager :: {0} hit, user: {1} :: {2}", hitType, AnalyticManager.userId, content), LogUtils.Categories.ANALYTICS);
	}
}
