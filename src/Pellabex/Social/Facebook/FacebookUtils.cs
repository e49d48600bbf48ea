using System.Collections.Generic;

using MiniJSON;

namespace Pellabex.Social.Facebook
{
	/// <summary>
	/// Helpers for Facebook Graph results.
	/// </summary>
	public static class FacebookUtils
	{
		/// <summary>
		/// The ids of a Graph user list ({"data": [{"id": ..., "name": ...}, ...]}, parsed or as JSON text).
		/// </summary>
		public static void ProcessFriendIds(object data, out List<string> ids)
		{
			ids = new List<string>();

			Dictionary<string, object> result = data is string ? Json.Deserialize((string)data) as Dictionary<string, object> : data as Dictionary<string, object>;

			if (result == null || !result.ContainsKey("data"))
			{
				return;
			}

			foreach (object friend in (List<object>)result["data"])
			{
				ids.Add((string)((Dictionary<string, object>)friend)["id"]);
			}
		}
	}
}
