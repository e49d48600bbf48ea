using System;
using System.Collections.Generic;

namespace Pellabex.Social.Facebook
{
	/// <summary>
	/// A login request for publishing: asks for the publish permission and hands the result to the callback.
	/// </summary>
	public class FacebookPublishRequestHandler
	{
		private static readonly string[] PUBLISH_PERMISSIONS = { "publish_actions" };

		private Action<bool, object> callback;

		public FacebookPublishRequestHandler(Action<bool, object> callback)
		{
			this.callback = callback;
		}

		public IEnumerable<string> Permissions
		{
			get { return FacebookPublishRequestHandler.PUBLISH_PERMISSIONS; }
		}

		public void OnLoginResult(bool success, object data)
		{
			this.callback(success, data);
		}
	}
}
