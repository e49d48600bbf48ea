using UnityEngine;

/// <summary>
/// The platform's social service (Game Center / Google Play Games): sign-in, achievements, events, leaderboards.
/// Everything but sign-in needs a signed-in local user; without one the calls do nothing.
/// </summary>
public static class PlatformSocialManager
{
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
	}

	public static void ShowAchievementsUI()
	{
	}

	public static void ShowGooglePlayQuestsUI()
	{
	}

	////////////////////
	// REPORT METHODS
	////////////////////

	public static void CompleteAchievement(string id)
	{
	}

	public static void UpdateAchievement(string id, int value)
	{
	}

	public static void IncrementEvent(string id, int steps)
	{
	}

	public static void TryReportUserLevel()
	{
	}
}
