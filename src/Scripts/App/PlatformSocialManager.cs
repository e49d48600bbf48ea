using UnityEngine;

/// <summary>
/// The platform's social service (Game Center / Google Play Games): sign-in, achievements, events, leaderboards.
/// Everything but sign-in needs a signed-in local user; without one the calls do nothing.
/// </summary>
public static class PlatformSocialManager
{
	private const string USER_LEVEL_LEADERBOARD_ID = "UserLevel";

	////////////////////
	// SIGN-IN METHODS
	////////////////////

	/// <summary>
	/// Answers with AppEvent.SOCIAL_USER_AUTHENTICATED when the platform's local user is signed in,
	/// AppEvent.SOCIAL_USER_AUTHENTICATION_ERROR otherwise.
	/// </summary>
	public static void Authenticate()
	{
		if (Social.Active.localUser.authenticated)
		{
			EventManager.DispatchEvent(null, AppEvent.SOCIAL_USER_AUTHENTICATED);
		}
		else
		{
			LogUtils.Log("PlatformSocialManager.Authenticate :: No platform user signed in", LogUtils.Categories.GENERAL);
			EventManager.DispatchEvent(null, AppEvent.SOCIAL_USER_AUTHENTICATION_ERROR);
		}
	}

	////////////////////
	// PLATFORM UI METHODS
	////////////////////

	public static void ShowLeaderboardUI()
	{
		if (Social.Active.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
	}

	public static void ShowAchievementsUI()
	{
		if (Social.Active.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
	}

	/// <summary>
	/// Unity's Social has no quests screen (a Google Play Games one): nothing to open through it.
	/// </summary>
	public static void ShowGooglePlayQuestsUI()
	{
	}

	////////////////////
	// REPORT METHODS
	////////////////////

	public static void CompleteAchievement(string id)
	{
		PlatformSocialManager.UpdateAchievement(id, 100);
	}

	/// <summary>
	/// Reports the achievement's progress (100 completes it).
	/// </summary>
	public static void UpdateAchievement(string id, int value)
	{
		if (Social.Active.localUser.authenticated)
		{
			Social.ReportProgress(id, value, success => PlatformSocialManager.OnReported("achievement " + id, success));
		}
	}

	/// <summary>
	/// Unity's Social has no events (a Google Play Games feature): nothing to report through it.
	/// </summary>
	public static void IncrementEvent(string id, int steps)
	{
	}

	/// <summary>
	/// Reports the user's level to the level leaderboard, once there is a user.
	/// </summary>
	public static void TryReportUserLevel()
	{
		User user = AppModel.Instance._User;
		if (user != null && Social.Active.localUser.authenticated)
		{
			Social.ReportScore(user.Level, PlatformSocialManager.USER_LEVEL_LEADERBOARD_ID, success => PlatformSocialManager.OnReported("level " + user.Level, success));
		}
	}

	private static void OnReported(string report, bool success)
	{
		if (!success)
		{
			LogUtils.Log("PlatformSocialManager :: The platform refused the report of " + report, LogUtils.Categories.GENERAL);
		}
	}
}
