// Stand-in for Prime31's EtceteraAndroid: review prompts are accepted; local notifications are kept in memory by request code.
using System.Collections.Generic;

public static class EtceteraAndroid
{
	private static readonly List<int> scheduledNotifications = new List<int>();
	private static int lastRequestCode;

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
	{
	}

	// Returns the request code given, or a new one when it is negative.
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
	{
		if (requestCode < 0)
		{
			requestCode = ++lastRequestCode;
		}
		else if (requestCode > lastRequestCode)
		{
			lastRequestCode = requestCode;
		}
		scheduledNotifications.Remove(requestCode);
		scheduledNotifications.Add(requestCode);
		return requestCode;
	}

	public static void cancelNotification(int requestCode)
	{
		scheduledNotifications.Remove(requestCode);
	}

	public static void cancelAllNotifications()
	{
		scheduledNotifications.Clear();
	}
}
