// Admin services the debug console calls: add oil, cobalt or guild tokens, award an outlaw, skip the tutorial.
using System.Collections.Generic;

namespace GameServerStub
{
	public static class AdminServices
	{
		public static void Register(GameServer server)
		{
			server.AddService("admin/user/oil/set", OilSet);
			server.AddService("admin/user/cobalt/set", CobaltSet);
			server.AddService("admin/user/token/set", GuildTokensSet);
			server.AddService("admin/user/outlaws/add", OutlawAdd);
			server.AddService("admin/user/skiptutorial", SkipTutorial);
		}

		private static object UserReply(UserState user)
		{
			return new Dictionary<string, object> { { "user", user.ToJson() } };
		}

		// The console's AddUserOil adds the amount to its own copy too, so the server adds it.
		private static object OilSet(ServiceCall call)
		{
			call.User.Oil += call.Int("oil");
			return UserReply(call.User);
		}

		private static object CobaltSet(ServiceCall call)
		{
			call.User.Cobalt += call.Int("cobalt");
			return UserReply(call.User);
		}

		private static object GuildTokensSet(ServiceCall call)
		{
			call.User.GuildTokens += call.Int("guildTokens");
			return UserReply(call.User);
		}

		private static object OutlawAdd(ServiceCall call)
		{
			call.State.AwardOutlaw(call.User, call.String("outlaw"));
			return UserReply(call.User);
		}

		// Marks the tutorial steps done; a given first outlaw is awarded and leads an empty squad.
		private static object SkipTutorial(ServiceCall call)
		{
			UserState user = call.User;
			if (call.Has("outlaw"))
			{
				UserOutlawState outlaw = call.State.AwardOutlaw(user, call.String("outlaw"));
				if (user.Squad.Count == 0)
				{
					user.Squad.Add(outlaw.Id);
				}
			}
			user.NameSelected = true;
			user.StarterSelected = true;
			AreaServices.CompleteTutorial(call.State, user);
			return UserReply(user);
		}
	}
}
