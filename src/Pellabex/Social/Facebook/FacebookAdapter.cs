using System;
using System.Collections.Generic;
using System.Linq;

using Facebook.Unity;

namespace Pellabex.Social.Facebook
{
	/// <summary>
	/// Facebook sign-in. A login attempt succeeds when the SDK already holds a user with the asked permissions;
	/// the SDK used here has no login dialog, so otherwise the attempt fails with the reason.
	/// </summary>
	public static class FacebookAdapter
	{
		private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };

		/// <summary>
		/// Called once after each successful login.
		/// </summary>
		public static Action onLoginSuccessCallback;

		////////////////////
		// LOGIN METHODS
		////////////////////

		/// <summary>
		/// Logs in with read permissions; the callback gets (true, access token) or (false, reason).
		/// </summary>
		public static void AttemptLogin(Action<bool, object> callback)
		{
			FacebookAdapter.Login(FacebookAdapter.READ_PERMISSIONS, callback);
		}

		/// <summary>
		/// Logs in with the permissions the handler asks for and hands it the result.
		/// </summary>
		public static void AttemptLogin<T>(T handler) where T : FacebookPublishRequestHandler
		{
			FacebookAdapter.Login(handler.Permissions, handler.OnLoginResult);
		}

		private static void Login(IEnumerable<string> permissions, Action<bool, object> callback)
		{
			AccessToken accessToken = AccessToken.CurrentAccessToken;

			if (!FB.IsLoggedIn)
			{
				callback(false, "Facebook login failed: user is not logged in");
				return;
			}

			if (!permissions.All(permission => accessToken.Permissions.Contains(permission)))
			{
				callback(false, "Facebook login failed: permission not granted");
				return;
			}

			Action loginSuccessCallback = FacebookAdapter.onLoginSuccessCallback;

			if (loginSuccessCallback != null)
			{
				loginSuccessCallback();
			}

			callback(true, accessToken);
		}
	}
}
