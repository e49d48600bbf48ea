using System;
using System.Collections.Generic;
using System.Linq;

using Facebook.Unity;

namespace Pellabex.Social.Facebook
{
	/// <summary>
	/// Facebook sign-in through the SDK's login, with read permissions or with the publish permissions a handler asks for.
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
			FB.LogInWithReadPermissions(FacebookAdapter.READ_PERMISSIONS, result => FacebookAdapter.OnLoginResult(result, callback));
		}

		/// <summary>
		/// Logs in with the permissions the handler asks for and hands it the result.
		/// </summary>
		public static void AttemptLogin<T>(T handler) where T : FacebookPublishRequestHandler
		{
			FB.LogInWithPublishPermissions(handler.Permissions, result => FacebookAdapter.OnLoginResult(result, handler.OnLoginResult));
		}

		private static void OnLoginResult(ILoginResult result, Action<bool, object> callback)
		{
			if (result.AccessToken == null)
			{
				callback(false, result.Cancelled ? "Facebook login cancelled" : "Facebook login failed: " + result.Error);
				return;
			}

			Action loginSuccessCallback = FacebookAdapter.onLoginSuccessCallback;

			if (loginSuccessCallback != null)
			{
				loginSuccessCallback();
			}

			callback(true, result.AccessToken);
		}
	}
}
