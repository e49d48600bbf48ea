// The server's in-memory state: settings, users by private id, sessions, crash reports, and the static model it checks against.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServerStub
{
	public class CrashReport
	{
		public string UserId;
		public string Text;
		public long CrashDateUnixTime;
	}

	public class ServerState
	{
		// How replies write dates, as the game's parsers read them.
		public const string DATE_FORMAT = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

		// Settings: init answers code 1 to a client whose version number is below MinVersionNumber.
		public int MinVersionNumber = 0;
		public string DefaultUserName = "Player";
		public int StartingOil = 500;
		public int StartingCobalt = 20;
		// One slot increment (the admin settings' outlawSlotIncrement) below the first SMOutlawSlot, the first one the game offers to buy.
		public int StartingSlots;
		// The guild tokens a borrowed leader brings.
		public int LeaderTokens = 5;

		public readonly StaticModel StaticModel;
		public readonly Dictionary<string, UserState> Users = new Dictionary<string, UserState>();
		public readonly Dictionary<string, UserState> Sessions = new Dictionary<string, UserState>();
		public readonly List<CrashReport> CrashReports = new List<CrashReport>();
		// The messages the game reads from static/messages/Message.json.
		public readonly List<Dictionary<string, object>> Messages = new List<Dictionary<string, object>>();
		// Receipts of the store purchases already validated.
		public readonly HashSet<string> IAPReceipts = new HashSet<string>();
		// Added to the real UTC time to give the server's time (dates it writes, wars and tournaments open).
		public TimeSpan ClockShift = TimeSpan.Zero;

		public DateTime Now
		{
			get { return DateTime.UtcNow + ClockShift; }
		}
		// The guilds by id.
		public readonly Dictionary<string, GuildState> Guilds = new Dictionary<string, GuildState>();

		private int publicIdCounter = 100000;

		// The static model version the server works with (at first the shipped file's); a client with an older one is answered 420.
		public int StaticModelVersion;

		public ServerState(StaticModel staticModel)
		{
			StaticModel = staticModel;
			StaticModelVersion = staticModel.ConfigInt("staticModelVersion");
			StartingSlots = staticModel.All("SMOutlawSlot").Min(slot => StaticModel.Int(slot, "slotNumber")) - staticModel.Admin("outlawSlotIncrement").GetInt32();
		}

		public static string NewId()
		{
			return Guid.NewGuid().ToString("N");
		}

		// A level 1 user with the starting currencies and the level's full energy; tutorial not done, no outlaws; its first daily reward on the next day.
		public UserState CreateUser()
		{
			UserState user = new UserState();
			user.Id = NewId();
			user.PrivateId = NewId();
			user.PublicId = (++publicIdCounter).ToString();
			user.Name = DefaultUserName;
			user.Level = 1;
			user.Energy = MaxEnergy(user);
			user.EnergyDate = Now;
			user.Oil = StartingOil;
			user.Cobalt = StartingCobalt;
			user.Slots = StartingSlots;
			user.DailyRewardDay = Now.Date;
			Users[user.PrivateId] = user;
			return user;
		}

		public int MaxEnergy(UserState user)
		{
			JsonElement? userLevel = StaticModel.UserLevel(user.Level);
			return userLevel.HasValue ? StaticModel.Int(userLevel.Value, "energyTotal") : 0;
		}

		// Gives the user a new outlaw of that static-model id at its base level; an id the static model lacks is refused.
		public UserOutlawState AwardOutlaw(UserState user, string outlawId)
		{
			JsonElement? smOutlaw = StaticModel.Find("SMOutlaw", outlawId);
			if (!smOutlaw.HasValue)
			{
				throw new ServiceException(400, "unknown outlaw " + outlawId);
			}
			UserOutlawState outlaw = new UserOutlawState();
			outlaw.Id = NewId();
			outlaw.OutlawId = outlawId;
			outlaw.Level = StaticModel.Int(smOutlaw.Value, "levelBase");
			user.Outlaws.Add(outlaw);
			return outlaw;
		}
	}

	public class ServiceException : Exception
	{
		public readonly int StatusCode;
		// What the reply carries instead of {"error": message}, when set.
		public object Reply;

		public ServiceException(int statusCode, string message) : base(message)
		{
			StatusCode = statusCode;
		}
	}
}
