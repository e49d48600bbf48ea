using System;

using Facebook.Unity;

namespace Pellabex.Social.Facebook.Services
{
	/// <summary>
	/// Graph request for the user's friends who play the game (/me/friends).
	/// </summary>
	public class FBGetFriendsWithAppInstalledService
	{
		private Action<bool, object> callback;

		public FBGetFriendsWithAppInstalledService(Action<bool, object> callback)
		{
			this.callback = callback;
		}

		/// <summary>
		/// Sends the request only for a user already logged in, without a login attempt. The SDK used here
		/// has no Graph API, so the request fails with the reason.
		/// </summary>
		public void CallWithoutLogin()
		{
			string reason = FB.IsLoggedIn ? "Facebook Graph API not available" : "Facebook user is not logged in";
			this.callback(false, reason);
		}
	}
}
