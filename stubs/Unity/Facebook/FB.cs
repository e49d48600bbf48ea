// Stand-in for the Facebook SDK (Facebook.Unity 7.x): never logged in; calls with a callback, a login included, answer with a "not logged in" error.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IAppInviteResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		private AccessToken()
		{
		}

		// No user ever logs in, so there is never a token.
		public static AccessToken CurrentAccessToken
		{
			get { return null; }
		}

		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			// The real SDK opens a login dialog and reports its outcome later. Here the callback
			// gets the not-logged-in result at once, before this call returns.
			if (callback != null)
			{
				callback(new NotLoggedInResult());
			}
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null)
			{
				callback(new NotLoggedInResult());
			}
		}

		public static void LogOut()
		{
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			if (callback != null)
			{
				callback(new NotLoggedInResult());
			}
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			if (callback != null)
			{
				callback(new NotLoggedInResult());
			}
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				if (callback != null)
				{
					callback(new NotLoggedInResult());
				}
			}
		}

		private class NotLoggedInResult : IShareResult, IAppRequestResult, IAppInviteResult, ILoginResult
		{
			public string Error
			{
				get { return "User is not logged in"; }
			}

			public bool Cancelled
			{
				get { return false; }
			}

			public string RawResult
			{
				get { return string.Empty; }
			}

			public string PostId
			{
				get { return null; }
			}

			public AccessToken AccessToken
			{
				get { return null; }
			}
		}
	}
}
