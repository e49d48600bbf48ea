// Services of the area map and the tutorial's first steps: leaders, energy refill, mission start, user name,
// starter, tutorial complete, push registration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServerStub
{
	public static class AreaServices
	{
		public static void Register(GameServer server)
		{
			server.AddService("battle/leaders", Leaders);
			server.AddService("battle/energy/refill", EnergyRefill);
			server.AddService("battle/mission/start", MissionStart);
			server.AddService("tutorial/username", UserName);
			server.AddService("tutorial/starter", Starter);
			server.AddService("tutorial/complete", TutorialComplete);
			server.AddService("sns", Sns);
		}

		private static object UserReply(UserState user)
		{
			return new Dictionary<string, object> { { "user", user.ToJson() } };
		}

		// The squad leaders of other users, as many as the caller's level shows (SMUserLevel shownLeaders).
		private static object Leaders(ServiceCall call)
		{
			JsonElement? userLevel = call.State.StaticModel.UserLevel(call.User.Level);
			int shown = userLevel.HasValue ? StaticModel.Int(userLevel.Value, "shownLeaders") : 0;
			List<object> leaders = new List<object>();
			foreach (UserState other in call.State.Users.Values)
			{
				UserOutlawState leader = other.Squad.Count > 0 ? other.Outlaws.Find(o => o.Id == other.Squad[0]) : null;
				if (other == call.User || leader == null || leaders.Count >= shown)
				{
					continue;
				}
				leaders.Add(new Dictionary<string, object>
				{
					{ "userName", other.Name },
					{ "userLevel", other.Level },
					{ "tokens", call.State.LeaderTokens },
					{ "userOutlaw", leader.ToJson() }
				});
			}
			return new Dictionary<string, object> { { "leaderData", leaders } };
		}

		// Fills the energy for the refill's cobalt; a user without that cobalt is refused.
		private static object EnergyRefill(ServiceCall call)
		{
			UserState user = call.User;
			user.SpendCobalt(call.State.StaticModel.Admin("refillEnergyCobaltCost").GetInt32());
			user.Energy = call.State.MaxEnergy(user);
			user.EnergyDate = call.State.Now;
			return UserReply(user);
		}

		// Spends the mission's energy and answers what Mission reads: {mission, seed, encounters: [{encounter,
		// outlaws: [drop pool outlaw ids], outlawDrops: [indexes], oilDrop, cobaltDrop}]}, the enemies of each encounter's
		// drop pool with the war and tournament outlaws of the user's guild, the drops picked with the encounters' ratios
		// from the seed. The reply is kept as the user's started mission.
		private static object MissionStart(ServiceCall call)
		{
			StaticModel model = call.State.StaticModel;
			UserState user = call.User;
			string missionId = call.String("missionId");
			JsonElement mission = model.Find("SMMission", missionId) ?? throw new ServiceException(400, "unknown mission " + missionId);

			int energy = StaticModel.Int(mission, "energy");
			user.RecoverEnergy(call.State.Now, model.ConfigInt("energyRecoveryRate"), call.State.MaxEnergy(user));
			if (user.Energy < energy)
			{
				throw new ServiceException(400, "not enough energy");
			}
			user.Energy -= energy;

			int seed = StaticModel.Int(mission, "seed");
			if (seed < 0)
			{
				seed = new Random().Next();
			}
			Random random = new Random(seed);

			List<object> encounters = new List<object>();
			List<int> lastDrops = null;
			int outlawDropCount = 0;
			int encounterCount = mission.GetProperty("_encounters").GetArrayLength();
			foreach (JsonElement encounterId in mission.GetProperty("_encounters").EnumerateArray())
			{
				JsonElement encounter = model.Find("SMEncounter", encounterId.GetString()).Value;
				string dropPool = encounter.GetProperty("_dropPool").GetString();
				List<string> outlaws = model.All("SMDropPoolOutlaw").Where(o => o.GetProperty("_dropPool").GetString() == dropPool).Select(o => o.GetProperty("_id").GetString()).ToList();

				// The war outlaw distributed to the encounter, and a tournament outlaw in the last encounter, join its enemies.
				string warOutlaw = WarServices.WarOutlaw(call.State, user, encounterId.GetString());
				string tournamentOutlaw = encounters.Count == encounterCount - 1 ? WarServices.TournamentOutlaw(call.State, user, random) : null;
				outlaws.AddRange(new[] { warOutlaw, tournamentOutlaw }.Where(id => id != null));

				List<int> drops = new List<int>();
				double outlawRatio = Double(encounter, "outlawDropRatio");
				for (int i = 0; i < outlaws.Count && drops.Count < StaticModel.Int(encounter, "maxDrops"); i++)
				{
					if (random.NextDouble() < outlawRatio * Math.Pow(1.0 - Double(encounter, "dropDecay"), drops.Count))
					{
						drops.Add(i);
					}
				}
				outlawDropCount += drops.Count;
				lastDrops = drops;

				encounters.Add(new Dictionary<string, object>
				{
					{ "encounter", encounterId.GetString() },
					{ "outlaws", outlaws },
					{ "outlawDrops", drops },
					{ "oilDrop", random.NextDouble() < Double(encounter, "oilDropRatio") ? random.Next(outlaws.Count) : -1 },
					{ "cobaltDrop", random.NextDouble() < Double(encounter, "cobaltDropRatio") ? random.Next(outlaws.Count) : -1 }
				});
			}

			// The mission's minimum of outlaw drops is made up from the last encounter.
			Dictionary<string, object> last = (Dictionary<string, object>)encounters[encounters.Count - 1];
			for (int i = 0; outlawDropCount < StaticModel.Int(mission, "minOutlawDrops") && i < ((List<string>)last["outlaws"]).Count; i++)
			{
				if (!lastDrops.Contains(i))
				{
					lastDrops.Add(i);
					outlawDropCount++;
				}
			}

			user.StartedMission = new Dictionary<string, object>
			{
				{ "mission", missionId },
				{ "seed", seed },
				{ "encounters", encounters }
			};
			return user.StartedMission;
		}

		// Names the user; an empty name is refused.
		private static object UserName(ServiceCall call)
		{
			string name = call.String("userName");
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ServiceException(400, "empty user name");
			}
			call.User.Name = name.Trim();
			call.User.NameSelected = true;
			return UserReply(call.User);
		}

		// Gives the starter at that index of the static model's "starters" list, leading the squad.
		private static object Starter(ServiceCall call)
		{
			UserState user = call.User;
			string[] starters = call.State.StaticModel.Find("SMConfig", "starters").Value.GetProperty("value").GetString().Split(',');
			int index = call.Int("starterIndex");
			if (index < 0 || index >= starters.Length)
			{
				throw new ServiceException(400, "no starter " + index);
			}
			JsonElement starter = call.State.StaticModel.Find("SMStarterOutlaw", starters[index]).Value;
			UserOutlawState outlaw = call.State.AwardOutlaw(user, starter.GetProperty("_outlaw").GetString());
			user.Squad.Insert(0, outlaw.Id);
			user.StarterSelected = true;
			return UserReply(user);
		}

		private static object TutorialComplete(ServiceCall call)
		{
			CompleteTutorial(call.State, call.User);
			return UserReply(call.User);
		}

		// Marks the tutorial done, with the missions of the tutorial areas among the completed missions (they lock the first area).
		public static void CompleteTutorial(ServerState state, UserState user)
		{
			foreach (JsonElement area in state.StaticModel.All("SMMissionArea"))
			{
				if (!area.GetProperty("tutorial").GetBoolean())
				{
					continue;
				}
				foreach (JsonElement mission in area.GetProperty("_missions").EnumerateArray())
				{
					if (!user.Missions.Contains(mission.GetString()))
					{
						user.Missions.Add(mission.GetString());
					}
				}
			}
			user.TutorialComplete = true;
		}

		// Keeps the device's push token; answers its endpoint, a new one for a device without.
		private static object Sns(ServiceCall call)
		{
			string endpoint = call.String("sNSEndpointARN");
			call.User.SNSToken = call.String("sNSToken");
			call.User.SNSEndpointARN = string.IsNullOrEmpty(endpoint) ? "arn:local:sns:endpoint/" + ServerState.NewId() : endpoint;
			return new Dictionary<string, object> { { "sNSEndpointARN", call.User.SNSEndpointARN } };
		}

		private static double Double(JsonElement obj, string field)
		{
			JsonElement value;
			return obj.TryGetProperty(field, out value) ? value.GetDouble() : 0.0;
		}
	}
}
