// Services of guild wars and tournaments, and the guild, warfare and participation parts of the init, guild and update replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GameServerStub
{
	// An outlaw of a warfare's distribution or a tournament's drop pools captured by a user: infamy (war) or score (tournament).
	public class KillState
	{
		public string UserId;
		public string GuildId;
		public string OutlawId;
		public int Points;
		public DateTime Date;
	}

	// A war between guilds: the war and reward of the static model, the outlaws distributed to encounters, the captures.
	public class WarfareState
	{
		public string Id;
		public string WarId;
		public string RewardId;
		public DateTime CreationDate;
		public DateTime DistributionDate;
		public bool Resolved;
		public readonly List<GuildState> Guilds = new List<GuildState>();
		public readonly Dictionary<string, string> Distribution = new Dictionary<string, string>();
		public readonly List<KillState> Kills = new List<KillState>();
	}

	// A guild's registration in a tournament and its members' captures.
	public class ParticipationState
	{
		public string Id;
		public string TournamentId;
		public DateTime CreationDate;
		public bool Active = true;
		public int LastRewardedTier;
		public readonly List<KillState> Kills = new List<KillState>();
	}

	public static class WarServices
	{
		private const int CONFLICT_UNKNOWN = 0;
		private const int CONFLICT_USER_HAS_NOT_GUILD = 2;

		public static void Register(GameServer server)
		{
			server.AddService("war/declare", WarDeclare);
			server.AddService("tournament/register", TournamentRegister);
		}

		////////////////////
		// STATE
		////////////////////

		public static GuildState GuildOf(ServerState state, UserState user)
		{
			GuildState guild;
			return user.GuildId != null && state.Guilds.TryGetValue(user.GuildId, out guild) ? guild : null;
		}

		// A warfare of the war between the guilds, created now, with the war's first reward and its drop pool outlaws
		// distributed, one each, to the first encounters of the missions the guilds' members have done, latest mission
		// first, up to the war's redistributionKills.
		public static WarfareState StartWarfare(ServerState state, string warId, IEnumerable<GuildState> guilds)
		{
			JsonElement war = state.StaticModel.Find("SMWar", warId).Value;
			WarfareState warfare = new WarfareState();
			warfare.Id = ServerState.NewId();
			warfare.WarId = warId;
			warfare.CreationDate = state.Now;
			warfare.DistributionDate = warfare.CreationDate;
			warfare.Guilds.AddRange(guilds);
			warfare.RewardId = state.StaticModel.All("SMWarReward").Where(reward => Ids(reward, "_wars").Contains(warId)).Select(reward => Text(reward, "_id")).FirstOrDefault();

			List<JsonElement> outlaws = DropPoolOutlaws(state, war);
			List<JsonElement> missions = warfare.Guilds
				.SelectMany(guild => guild.Members)
				.SelectMany(user => user.Missions).Distinct()
				.Select(id => state.StaticModel.Find("SMMission", id)).Where(mission => mission.HasValue).Select(mission => mission.Value)
				.OrderByDescending(mission => StaticModel.Int(mission, "index")).ToList();
			int count = Math.Min(Math.Min(outlaws.Count, missions.Count), StaticModel.Int(war, "redistributionKills"));
			for (int i = 0; i < count; i++)
			{
				warfare.Distribution[Ids(missions[i], "_encounters")[0]] = Text(outlaws[i], "_id");
			}

			foreach (GuildState guild in warfare.Guilds)
			{
				guild.Match = false;
				guild.Warfare = warfare;
			}
			return warfare;
		}

		// A warfare is resolved once its war's duration has passed; then its reward is given.
		private static void ResolveIfOver(ServerState state, WarfareState warfare)
		{
			JsonElement war = state.StaticModel.Find("SMWar", warfare.WarId).Value;
			if (!warfare.Resolved && state.Now >= warfare.CreationDate.AddMinutes(StaticModel.Int(war, "duration")))
			{
				warfare.Resolved = true;
				GiveReward(state, warfare);
			}
		}

		// The warfare's SMWarReward by the guilds' ranks (most infamy first, as the game ranks them): each member of the guild
		// at rank i gets the reward's _participantReward[i], and the guild's top contributor (MVP) also its _mVPReward[i].
		private static void GiveReward(ServerState state, WarfareState warfare)
		{
			JsonElement? reward = state.StaticModel.Find("SMWarReward", warfare.RewardId);
			if (!reward.HasValue)
			{
				return;
			}
			List<string> participantGifts = Ids(reward.Value, "_participantReward");
			List<string> mVPGifts = Ids(reward.Value, "_mVPReward");
			List<GuildState> ranked = warfare.Guilds.OrderByDescending(guild => warfare.Kills.Where(kill => kill.GuildId == guild.Id).Sum(kill => kill.Points)).ToList();
			for (int rank = 0; rank < ranked.Count; rank++)
			{
				foreach (UserState member in ranked[rank].Members)
				{
					if (rank < participantGifts.Count)
					{
						GuildServices.GiveGift(state, member, participantGifts[rank]);
					}
				}
				string mVPId = warfare.Kills.Where(kill => kill.GuildId == ranked[rank].Id).GroupBy(kill => kill.UserId)
					.OrderByDescending(user => user.Sum(kill => kill.Points)).Select(user => user.Key).FirstOrDefault();
				UserState mVP = ranked[rank].Members.FirstOrDefault(member => member.Id == mVPId);
				if (mVP != null && rank < mVPGifts.Count)
				{
					GuildServices.GiveGift(state, mVP, mVPGifts[rank]);
				}
			}
		}

		public static bool IsActive(WarfareState warfare)
		{
			return warfare != null && !warfare.Resolved;
		}

		// A participation is active from its registration for its tournament's duration.
		private static bool IsActive(ServerState state, ParticipationState participation)
		{
			return participation != null && participation.Active
				&& state.Now < participation.CreationDate.AddMinutes(StaticModel.Int(state.StaticModel.Find("SMTournament", participation.TournamentId).Value, "duration"));
		}

		////////////////////
		// BATTLES
		////////////////////

		// The drop pool outlaw that the unresolved warfare of the user's guild distributes to the encounter, or null.
		public static string WarOutlaw(ServerState state, UserState user, string encounterId)
		{
			GuildState guild = GuildOf(state, user);
			if (guild == null || guild.Warfare == null)
			{
				return null;
			}
			ResolveIfOver(state, guild.Warfare);
			string outlawId;
			return IsActive(guild.Warfare) && guild.Warfare.Distribution.TryGetValue(encounterId, out outlawId) ? outlawId : null;
		}

		// One of the tournament's drop pool outlaws, picked with the mission's random, while the participation of the
		// user's guild is active; else null.
		public static string TournamentOutlaw(ServerState state, UserState user, Random random)
		{
			GuildState guild = GuildOf(state, user);
			if (guild == null || !IsActive(state, guild.Participation))
			{
				return null;
			}
			List<JsonElement> outlaws = DropPoolOutlaws(state, state.StaticModel.Find("SMTournament", guild.Participation.TournamentId).Value);
			return outlaws.Count > 0 ? Text(outlaws[random.Next(outlaws.Count)], "_id") : null;
		}

		// Records the user's captures among the beaten enemies: a war outlaw's rewardedInfamy in the unresolved warfare
		// of the user's guild, a tournament outlaw's rewardedCurrency in its active participation, where each tier whose
		// score is reached gives its reward gifts to the guild's members. The reply gets the warfare and participation.
		public static void RecordCaptures(ServerState state, UserState user, IEnumerable<string> outlawIds, Dictionary<string, object> reply)
		{
			GuildState guild = GuildOf(state, user);
			if (guild == null)
			{
				return;
			}
			if (guild.Warfare != null)
			{
				ResolveIfOver(state, guild.Warfare);
			}
			bool inTournament = IsActive(state, guild.Participation);
			foreach (string outlawId in outlawIds)
			{
				JsonElement outlaw = state.StaticModel.Find("SMDropPoolOutlaw", outlawId).Value;
				JsonElement? warOutlaw = state.StaticModel.Find("SMWarOutlaw", Text(outlaw, "_warOutlaw"));
				JsonElement? tournamentOutlaw = state.StaticModel.Find("SMTournamentOutlaw", Text(outlaw, "_tournamentOutlaw"));
				if (warOutlaw.HasValue && IsActive(guild.Warfare))
				{
					guild.Warfare.Kills.Add(new KillState { UserId = user.Id, GuildId = guild.Id, OutlawId = outlawId, Points = StaticModel.Int(warOutlaw.Value, "rewardedInfamy"), Date = state.Now });
				}
				if (tournamentOutlaw.HasValue && inTournament)
				{
					guild.Participation.Kills.Add(new KillState { UserId = user.Id, GuildId = guild.Id, OutlawId = outlawId, Points = StaticModel.Int(tournamentOutlaw.Value, "rewardedCurrency"), Date = state.Now });
				}
			}
			if (inTournament)
			{
				RewardTiers(state, guild);
			}
			if (guild.Warfare != null)
			{
				reply["warfare"] = WarfareJson(guild.Warfare);
			}
			if (guild.Participation != null)
			{
				reply["participation"] = ParticipationJson(guild.Participation);
			}
		}

		// Each tier of the tournament above the last rewarded one whose score the participation has reached becomes the last
		// rewarded tier, and its _reward gifts go to the guild's members.
		private static void RewardTiers(ServerState state, GuildState guild)
		{
			ParticipationState participation = guild.Participation;
			int score = participation.Kills.Sum(kill => kill.Points);
			IEnumerable<JsonElement> rewards = state.StaticModel.All("SMTournamentReward")
				.Where(reward => Text(reward, "_tournament") == participation.TournamentId)
				.OrderBy(reward => StaticModel.Int(reward, "tier"));
			foreach (JsonElement reward in rewards)
			{
				int tier = StaticModel.Int(reward, "tier");
				if (tier > participation.LastRewardedTier && score >= StaticModel.Int(reward, "score"))
				{
					participation.LastRewardedTier = tier;
					foreach (UserState member in guild.Members)
					{
						foreach (string giftItemId in Ids(reward, "_reward"))
						{
							GuildServices.GiveGift(state, member, giftItemId);
						}
					}
				}
			}
		}

		////////////////////
		// SERVICES
		////////////////////

		// The guild's owner or an elite declares war in the open war: the guild waits for opponents; once the war's
		// guildCount guilds wait, they enter a warfare, which the reply carries.
		private static object WarDeclare(ServiceCall call)
		{
			GuildState guild = GuildOf(call.State, call.User);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			JsonElement? war = OpenEvent(call.State, "SMWar");
			if (call.User.GuildRole == GuildServices.ROLE_BASIC || !war.HasValue)
			{
				return Conflict(CONFLICT_UNKNOWN);
			}

			Dictionary<string, object> reply = new Dictionary<string, object>();
			if (!IsActive(guild.Warfare))
			{
				guild.Match = true;
				List<GuildState> waiting = call.State.Guilds.Values.Where(other => other != guild && other.Match && !IsActive(other.Warfare)).ToList();
				int guildCount = StaticModel.Int(war.Value, "guildCount");
				if (waiting.Count + 1 >= guildCount)
				{
					StartWarfare(call.State, Text(war.Value, "_id"), new[] { guild }.Concat(waiting.Take(guildCount - 1)));
				}
			}
			if (IsActive(guild.Warfare))
			{
				reply["warfare"] = WarfareJson(guild.Warfare);
			}
			return reply;
		}

		// The guild's owner or an elite registers the guild in the tournament open for registration.
		private static object TournamentRegister(ServiceCall call)
		{
			GuildState guild = GuildOf(call.State, call.User);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			JsonElement? tournament = OpenEvent(call.State, "SMTournament");
			if (call.User.GuildRole == GuildServices.ROLE_BASIC || !tournament.HasValue)
			{
				return Conflict(CONFLICT_UNKNOWN);
			}

			if (guild.Participation == null || guild.Participation.TournamentId != Text(tournament.Value, "_id"))
			{
				guild.Participation = new ParticipationState();
				guild.Participation.Id = ServerState.NewId();
				guild.Participation.TournamentId = Text(tournament.Value, "_id");
				guild.Participation.CreationDate = call.State.Now;
			}
			return new Dictionary<string, object> { { "participation", ParticipationJson(guild.Participation) } };
		}

		////////////////////
		// REPLY PARTS
		////////////////////

		// Init: the user's guild (unless the reply has it already) with its warfare and participation.
		public static void AddInitParts(ServerState state, UserState user, Dictionary<string, object> reply)
		{
			GuildState guild = GuildOf(state, user);
			if (guild == null)
			{
				return;
			}
			if (!reply.ContainsKey("guild"))
			{
				reply["guild"] = GuildServices.GuildJson(guild, true);
			}
			AddGuildParts(state, guild.Id, reply);
		}

		// Guild: the guild's warfare (resolved once over) and participation.
		public static void AddGuildParts(ServerState state, string guildId, Dictionary<string, object> reply)
		{
			GuildState guild;
			if (!state.Guilds.TryGetValue(guildId, out guild))
			{
				return;
			}
			if (guild.Warfare != null)
			{
				ResolveIfOver(state, guild.Warfare);
				reply["warfare"] = WarfareJson(guild.Warfare);
			}
			if (guild.Participation != null)
			{
				reply["participation"] = ParticipationJson(guild.Participation);
			}
		}

		// Update: the warfare of the user's guild, resolved once over.
		public static void AddUpdateParts(ServerState state, UserState user, Dictionary<string, object> reply)
		{
			GuildState guild = GuildOf(state, user);
			if (guild != null && guild.Warfare != null)
			{
				ResolveIfOver(state, guild.Warfare);
				reply["warfare"] = WarfareJson(guild.Warfare);
			}
		}

		////////////////////
		// JSON
		////////////////////

		private static Dictionary<string, object> FlagJson(GuildState guild)
		{
			return new Dictionary<string, object>
			{
				{ "_foreground", guild.Flag[0] },
				{ "_background", guild.Flag[1] },
				{ "_foregroundColor", guild.Flag[2] },
				{ "_backgroundColor", guild.Flag[3] }
			};
		}

		private static Dictionary<string, object> WarfareJson(WarfareState warfare)
		{
			List<object> guilds = new List<object>();
			foreach (GuildState guild in warfare.Guilds)
			{
				guilds.Add(new Dictionary<string, object> { { "_id", guild.Id }, { "name", guild.Name }, { "_flag", FlagJson(guild) } });
			}
			List<object> contributions = new List<object>();
			foreach (IGrouping<string, KillState> user in warfare.Kills.GroupBy(kill => kill.UserId))
			{
				Dictionary<string, object> contribution = ContributionJson(user, "infamy");
				contribution["_guild"] = user.First().GuildId;
				contribution["infamy"] = user.Sum(kill => kill.Points);
				contributions.Add(contribution);
			}
			return new Dictionary<string, object>
			{
				{ "_id", warfare.Id },
				{ "_war", warfare.WarId },
				{ "_guilds", guilds },
				{ "creationDate", Date(warfare.CreationDate) },
				{ "_reward", warfare.RewardId },
				{ "distributionDate", Date(warfare.DistributionDate) },
				{ "contributions", contributions },
				{ "resolved", warfare.Resolved },
				{ "distribution", warfare.Distribution }
			};
		}

		private static Dictionary<string, object> ParticipationJson(ParticipationState participation)
		{
			List<object> contributions = new List<object>();
			foreach (IGrouping<string, KillState> user in participation.Kills.GroupBy(kill => kill.UserId))
			{
				Dictionary<string, object> contribution = ContributionJson(user, "score");
				contribution["score"] = user.Sum(kill => kill.Points);
				contributions.Add(contribution);
			}
			return new Dictionary<string, object>
			{
				{ "_id", participation.Id },
				{ "_tournament", participation.TournamentId },
				{ "creationDate", Date(participation.CreationDate) },
				{ "lastRewardedTier", participation.LastRewardedTier },
				{ "contributions", contributions },
				{ "active", participation.Active }
			};
		}

		// One user's captures: {_user, outlaws: [{_outlaw, kills: [{<points name>, date}]}]}.
		private static Dictionary<string, object> ContributionJson(IGrouping<string, KillState> user, string pointsName)
		{
			List<object> outlaws = new List<object>();
			foreach (IGrouping<string, KillState> outlaw in user.GroupBy(kill => kill.OutlawId))
			{
				List<object> kills = outlaw.Select(kill => (object)new Dictionary<string, object> { { pointsName, kill.Points }, { "date", Date(kill.Date) } }).ToList();
				outlaws.Add(new Dictionary<string, object> { { "_outlaw", outlaw.Key }, { "kills", kills } });
			}
			return new Dictionary<string, object> { { "_user", user.Key }, { "outlaws", outlaws } };
		}

		////////////////////
		// STATIC MODEL
		////////////////////

		// The war (startDate..endDate) or tournament (startDate for registrationDuration minutes) open at the server's time.
		private static JsonElement? OpenEvent(ServerState state, string className)
		{
			foreach (JsonElement smEvent in state.StaticModel.All(className))
			{
				DateTime start = ParseDate(Text(smEvent, "startDate"), Text(smEvent, "startTime"));
				DateTime end = className == "SMWar"
					? ParseDate(Text(smEvent, "endDate"), Text(smEvent, "endTime"))
					: start.AddMinutes(StaticModel.Int(smEvent, "registrationDuration"));
				if (state.Now >= start && state.Now < end)
				{
					return smEvent;
				}
			}
			return null;
		}

		// The drop pool outlaws of a war's or tournament's _dropPools.
		private static List<JsonElement> DropPoolOutlaws(ServerState state, JsonElement smEvent)
		{
			List<string> dropPools = Ids(smEvent, "_dropPools");
			return state.StaticModel.All("SMDropPoolOutlaw").Where(outlaw => dropPools.Contains(Text(outlaw, "_dropPool"))).ToList();
		}

		private static string Text(JsonElement obj, string field)
		{
			JsonElement value;
			return obj.TryGetProperty(field, out value) ? value.GetString() : null;
		}

		private static List<string> Ids(JsonElement obj, string field)
		{
			JsonElement value;
			return obj.TryGetProperty(field, out value) ? value.EnumerateArray().Select(id => id.GetString()).ToList() : new List<string>();
		}

		private static DateTime ParseDate(string date, string time)
		{
			return DateTime.ParseExact(date + time, "yyyy-MM-ddHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		private static string Date(DateTime date)
		{
			return date.ToString(ServerState.DATE_FORMAT, CultureInfo.InvariantCulture);
		}

		private static object Conflict(int conflict)
		{
			return new Dictionary<string, object> { { "conflict", conflict } };
		}
	}
}
