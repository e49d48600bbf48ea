// Services of battles: continue, complete, leave.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServerStub
{
	public static class BattleServices
	{
		public static void Register(GameServer server)
		{
			server.AddService("battle/mission/continue", MissionContinue);
			server.AddService("battle/mission/complete", MissionComplete);
			server.AddService("battle/mission/leave", MissionLeave);
		}

		// Another try at the encounter for the continue's cobalt; without a started mission or that cobalt it is refused.
		private static object MissionContinue(ServiceCall call)
		{
			UserState user = call.User;
			if (user.StartedMission == null)
			{
				throw new ServiceException(400, "no mission started");
			}
			user.SpendCobalt(call.State.StaticModel.Admin("battleContinueCobaltCost").GetInt32());
			return new Dictionary<string, object> { { "user", user.ToJson() } };
		}

		// Ends the started mission. A victory gives the mission's XP (with the levels it reaches: energy refilled, the
		// level's reward), the borrowed leader's tokens, and every encounter's drops; a defeat gives the drops of the
		// encounters before topCompleteEncounterIndex. Drops: the enemies at outlawDrops as their drop outlaws, the oil
		// of the enemy at oilDrop and the cobalt of the enemy at cobaltDrop. The war and tournament outlaws among the
		// beaten enemies are captured.
		private static object MissionComplete(ServiceCall call)
		{
			UserState user = call.User;
			Dictionary<string, object> started = user.StartedMission;
			if (started == null)
			{
				throw new ServiceException(400, "no mission started");
			}
			StaticModel model = call.State.StaticModel;
			bool victory = call.Field("victory").GetBoolean();
			int encounterCount = victory ? int.MaxValue : call.Int("topCompleteEncounterIndex");
			string missionId = (string)started["mission"];

			int index = 0;
			List<string> beaten = new List<string>();
			foreach (IDictionary encounter in (IEnumerable)started["encounters"])
			{
				if (index++ >= encounterCount)
				{
					break;
				}
				List<string> outlaws = new List<string>();
				foreach (object outlaw in (IEnumerable)encounter["outlaws"])
				{
					outlaws.Add((string)outlaw);
				}
				beaten.AddRange(outlaws);
				foreach (object drop in (IEnumerable)encounter["outlawDrops"])
				{
					JsonElement dropPoolOutlaw = model.Find("SMDropPoolOutlaw", outlaws[Convert.ToInt32(drop)]).Value;
					UserOutlawState outlaw = call.State.AwardOutlaw(user, dropPoolOutlaw.GetProperty("_dropOutlaw").GetString());
					outlaw.Level = StaticModel.Int(dropPoolOutlaw, "dropOutlawLevel");
				}
				user.Oil += DropOf(model, outlaws, encounter["oilDrop"], "dropOil");
				user.Cobalt += DropOf(model, outlaws, encounter["cobaltDrop"], "dropCobalt");
			}

			if (victory)
			{
				user.ConsecutiveLoses = 0;
				user.GuildTokens += call.Int("tokens");
				if (!user.Missions.Contains(missionId))
				{
					user.Missions.Add(missionId);
				}
				AddXp(call.State, user, StaticModel.Int(model.Find("SMMission", missionId).Value, "xPEarned"));
			}
			else
			{
				user.ConsecutiveLoses++;
			}
			user.StartedMission = null;
			Dictionary<string, object> reply = new Dictionary<string, object> { { "user", user.ToJson() } };
			WarServices.RecordCaptures(call.State, user, beaten, reply);
			return reply;
		}

		// Leaving gives nothing: the started mission is dropped.
		private static object MissionLeave(ServiceCall call)
		{
			call.User.StartedMission = null;
			return new Dictionary<string, object>();
		}

		// The oil or cobalt of the enemy at that index of the encounter (none for -1).
		private static int DropOf(StaticModel model, List<string> outlaws, object dropIndex, string field)
		{
			int index = Convert.ToInt32(dropIndex);
			return index >= 0 && index < outlaws.Count ? StaticModel.Int(model.Find("SMDropPoolOutlaw", outlaws[index]).Value, field) : 0;
		}

		// Adds XP; each user level whose xPRequired it reaches refills the energy and gives its reward in its currency.
		public static void AddXp(ServerState state, UserState user, int xp)
		{
			user.Xp += xp;
			JsonElement? next;
			while ((next = state.StaticModel.UserLevel(user.Level + 1)).HasValue && user.Xp >= StaticModel.Int(next.Value, "xPRequired"))
			{
				user.Level++;
				user.Energy = state.MaxEnergy(user);
				user.EnergyDate = state.Now;
				int reward = StaticModel.Int(next.Value, "reward");
				if (next.Value.GetProperty("currency").GetString() == "Oil")
				{
					user.Oil += reward;
				}
				else
				{
					user.Cobalt += reward;
				}
			}
		}
	}
}
