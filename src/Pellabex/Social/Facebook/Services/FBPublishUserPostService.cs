using System;

using Facebook.Unity;

namespace Pellabex.Social.Facebook.Services
{
	/// <summary>
	/// A post on the user's timeline: the link with its name and description, shared through the SDK's share dialog,
	/// where the user writes the message and the link brings its own picture (so the given message and image are not sent).
	/// </summary>
	public class FBPublishUserPostService
	{
		private Action<bool, object> callback;
		private string link;
		private string description;
		private string name;

		public FBPublishUserPostService(Action<bool, object> callback, string message, string link, string imageAssetId, string description, string name)
		{
			this.callback = callback;
			this.link = link;
			this.description = description;
			this.name = name;
		}

		/// <summary>
		/// Logs in with the publish permission first; the post is made only when the login succeeds.
		/// </summary>
		public void CallWithLogin()
		{
			FacebookAdapter.AttemptLogin(new FacebookPublishRequestHandler(this.OnLoginResult));
		}

		private void OnLoginResult(bool success, object data)
		{
			if (!success)
			{
				this.callback(false, data);
				return;
			}

			FB.ShareLink(new Uri(this.link), this.name, this.description, null, this.OnShareResult);
		}

		private void OnShareResult(IShareResult result)
		{
			if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
			{
				this.callback(false, result.Cancelled ? "Facebook post cancelled" : result.Error);
			}
			else
			{
				this.callback(true, result.PostId);
			}
		}
	}
}
