using System;

using Pellabex.Social.Facebook.Services;

namespace Pellabex.Social.Facebook
{
	/// <summary>
	/// The Facebook requests the game makes; each is sent with its Call* method.
	/// </summary>
	public static class FacebookAPI
	{
		/// <summary>
		/// The user's friends who play the game; the callback gets (true, Graph result) or (false, reason).
		/// </summary>
		public static FBGetFriendsWithAppInstalledService GetFriendsWithAppInstalled(Action<bool, object> callback)
		{
			return new FBGetFriendsWithAppInstalledService(callback);
		}

		/// <summary>
		/// A post on the user's timeline; the callback gets (true, post id) or (false, reason).
		/// </summary>
		public static FBPublishUserPostService PublishUserPost(Action<bool, object> callback, string message, string link, string imageAssetId, string description, string name)
		{
			return new FBPublishUserPostService(callback, message, link, imageAssetId, description, name);
		}
	}
}
