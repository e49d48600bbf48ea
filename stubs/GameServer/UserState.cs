// One user kept by the server, written out in the shape User.Parse and UserOutlaw.Parse read.
using System;
using System.Collections.Generic;

namespace GameServerStub
{
	public class UserOutlawState
	{
		public string Id;
		public string OutlawId;
		public int Xp;
		public int Level;
		public int AbilityLevel;

		public Dictionary<string, object> ToJson()
		{
			return new Dictionary<string, object>
			{
				{ "_id", Id },
				{ "_outlaw", OutlawId },
				{ "xp", Xp },
				{ "level", Level },
				{ "abilityLevel", AbilityLevel }
			};
		}
	}

	public class UserState
	{
		public string Id;
		public string PrivateId;
		public string PublicId;
		public string Name;
		public int Xp;
		public int Level;
		public int Energy;
		public DateTime EnergyDate;
		public int Oil;
		public int Cobalt;
		public int Respect;
		public int Slots;
		public int GuildTokens;
		public int ConsecutiveLoses;
		public bool NameSelected;
		public bool StarterSelected;
		public bool TutorialComplete;
		public bool FirstSquadSet;
		public bool FirstOutlawBuilt;
		public List<UserOutlawState> Outlaws = new List<UserOutlawState>();
		public List<string> Squad = new List<string>();
		public List<string> Missions = new List<string>();
		public List<string> XPItems = new List<string>();
		public string MigrationToken;
		// The mission being played, as battle/mission/start answered it: mission, seed, encounters with their drops.
		public Dictionary<string, object> StartedMission;
		public string SNSToken;
		public string SNSEndpointARN;
		public string FacebookId;
		public string FacebookGroupId;
		public List<string> CompletedQuests = new List<string>();
		// The static model version the client works with: init's field, then the header a retried call carries.
		public int StaticModelVersion;
		// What the next update reply carries once, by the key the game's update handler reads (warning, guildChatTopicChanged, warfare, adViewsLeft, ...).
		public Dictionary<string, object> UpdateNews = new Dictionary<string, object>();
		// The index of the last SMDailyReward given (0 before the first) and the server's day it was given (at first the day the user started).
		public int DailyRewardIndex;
		public DateTime DailyRewardDay;
		public string GuildId;
		public int GuildRole;
		public DateTime GuildDate;
		public List<GiftState> Gifts = new List<GiftState>();

		// Takes the cobalt a purchase costs; a user without it is refused.
		public void SpendCobalt(int cost)
		{
			if (Cobalt < cost)
			{
				throw new ServiceException(400, "not enough cobalt");
			}
			Cobalt -= cost;
		}

		// Adds the energy recovered since EnergyDate, one point per recoveryRate ms up to maxEnergy; returns the ms since the last point.
		public int RecoverEnergy(DateTime now, int recoveryRate, int maxEnergy)
		{
			if (Energy >= maxEnergy || recoveryRate <= 0)
			{
				EnergyDate = now;
				return 0;
			}
			int points = (int)((now - EnergyDate).TotalMilliseconds / recoveryRate);
			Energy = Math.Min(maxEnergy, Energy + points);
			EnergyDate = Energy >= maxEnergy ? now : EnergyDate.AddMilliseconds((double)points * recoveryRate);
			return (int)(now - EnergyDate).TotalMilliseconds;
		}

		public Dictionary<string, object> ToJson()
		{
			List<object> outlaws = new List<object>();
			foreach (UserOutlawState outlaw in Outlaws)
			{
				outlaws.Add(outlaw.ToJson());
			}

			return WithGuild(new Dictionary<string, object>
			{
				{ "_id", Id },
				{ "privateId", PrivateId },
				{ "publicId", PublicId },
				{ "name", Name },
				{ "xp", Xp },
				{ "level", Level },
				{ "energy", Energy },
				{ "oil", Oil },
				{ "cobalt", Cobalt },
				{ "respect", Respect },
				{ "slots", Slots },
				{ "guildTokens", GuildTokens },
				{ "consecutiveLoses", ConsecutiveLoses },
				{ "nameSelected", NameSelected },
				{ "starterSelected", StarterSelected },
				{ "tutorialComplete", TutorialComplete },
				{ "firstSquadSet", FirstSquadSet },
				{ "firstOutlawBuilt", FirstOutlawBuilt },
				{ "_outlaws", outlaws },
				{ "_squad", Squad },
				{ "_missions", Missions },
				{ "_xPItems", XPItems }
			});
		}

		// Adds the user's guild, role and joining date when the user is in a guild (User.Parse reads a "_guild" as membership).
		private Dictionary<string, object> WithGuild(Dictionary<string, object> json)
		{
			if (GuildId != null)
			{
				json["_guild"] = GuildId;
				json["guildRole"] = GuildRole;
				json["guildDate"] = GuildDate.ToString(ServerState.DATE_FORMAT);
			}
			return json;
		}
	}
}
