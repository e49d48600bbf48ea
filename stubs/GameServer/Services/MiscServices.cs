// Services of social links, quests and static model versions; the news an update reply carries.
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStub
{
	public static class MiscServices
	{
		private const int STATUS_CODE_OBSOLETE_STATIC_MODEL_VERSION = 420;

		public static void Register(GameServer server)
		{
			server.AddService("social/fb/id/set", FacebookIdSet);
			server.AddService("social/fb/group/set", FacebookGroupSet);
			server.AddService("social/quest/complete", QuestComplete);
			server.State.Messages.Add(Welcome());
		}

		// The message every player finds in the message center, in the shape TokenMessage reads: it leads to the settings.
		private static Dictionary<string, object> Welcome()
		{
			return new Dictionary<string, object>
			{
				{ "_id", "welcome" },
				{ "order", 1 },
				{ "startDate", "2020-01-01" }, { "startTime", "00:00:00" },
				{ "endDate", "2099-12-31" }, { "endTime", "23:59:59" },
				{ "useTitleInThumbnail", true },
				{ "titleText_en_us", "Welcome, outlaw!" },
				{ "titleText_es", "¡Bienvenido, forajido!" },
				{ "contentText_en_us", "Choose your language and sound in the settings." },
				{ "contentText_es", "Elige tu idioma y el sonido en los ajustes." },
				{ "targetScene", 12 }
			};
		}

		// The user's Facebook id; the reply's user carries it as fbId.
		private static object FacebookIdSet(ServiceCall call)
		{
			call.User.FacebookId = call.String("id");
			Dictionary<string, object> user = call.User.ToJson();
			user["fbId"] = call.User.FacebookId;
			return new Dictionary<string, object> { { "user", user } };
		}

		// The Facebook group the user links to the guild, as the guild's fbGroupId.
		private static object FacebookGroupSet(ServiceCall call)
		{
			call.User.FacebookGroupId = call.String("id");
			return new Dictionary<string, object> { { "fbGroupId", call.User.FacebookGroupId } };
		}

		private static object QuestComplete(ServiceCall call)
		{
			string questId = call.String("questId");
			if (!call.User.CompletedQuests.Contains(questId))
			{
				call.User.CompletedQuests.Add(questId);
			}
			return new Dictionary<string, object> { { "user", call.User.ToJson() } };
		}

		// Moves the user's news (a warning, guild changes, ...) into the update reply: each is told once.
		public static void AddUpdateNews(UserState user, Dictionary<string, object> reply)
		{
			foreach (KeyValuePair<string, object> news in user.UpdateNews)
			{
				reply[news.Key] = news.Value;
			}
			user.UpdateNews.Clear();
		}

		// Before a session's call: the header a retried call carries sets the client's static model version; an older version
		// than the server's is answered 420 with the server's version. Init, which sends its version as a field, is not checked.
		public static void CheckStaticModelVersion(ServiceCall call, string header)
		{
			if (call.User == null || call.Has("staticModelVersion"))
			{
				return;
			}
			if (header != null)
			{
				call.User.StaticModelVersion = int.Parse(header);
			}
			if (call.User.StaticModelVersion < call.State.StaticModelVersion)
			{
				ServiceException obsolete = new ServiceException(STATUS_CODE_OBSOLETE_STATIC_MODEL_VERSION, "obsolete static model version");
				obsolete.Reply = call.State.StaticModelVersion;
				throw obsolete;
			}
		}

		// The static model file of a version up to the server's ("<version>.json"): the shipped file with its
		// staticModelVersion config raised to that version; null for any other name.
		public static byte[] StaticModelFile(ServerState state, string fileName)
		{
			int version;
			if (!fileName.EndsWith(".json") || !int.TryParse(fileName.Substring(0, fileName.Length - 5), out version) || version < 1 || version > state.StaticModelVersion)
			{
				return null;
			}
			JsonNode model = JsonNode.Parse(state.StaticModel.Text);
			foreach (JsonNode config in model["SMConfig"].AsArray())
			{
				if ((string)config["_id"] == "staticModelVersion")
				{
					config["value"] = version.ToString();
				}
			}
			return Encoding.UTF8.GetBytes(model.ToJsonString());
		}
	}
}
