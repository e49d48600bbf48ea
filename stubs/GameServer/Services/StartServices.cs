// Services of the game's start and session: time, init, update, device/migration/token, crash/report, quit.
using System;
using System.Collections.Generic;

namespace GameServerStub
{
	public static class StartServices
	{
		private const int INIT_CODE_SUCCESS = 0;
		private const int INIT_CODE_VERSION_ERROR = 1;
		private const int INIT_CODE_GENERIC_ERROR = 128;

		public static void Register(GameServer server)
		{
			server.AddService("time", Time, false);
			server.AddService("init", Init, false);
			server.AddService("update", Update);
			server.AddService("device/migration/token", DeviceMigrationToken);
			server.AddService("crash/report", CrashReport, false);
			server.AddService("quit", Quit);
		}

		// Server time in ms since the Unix epoch.
		private static object Time(ServiceCall call)
		{
			return new Dictionary<string, object> { { "time", new DateTimeOffset(call.State.Now).ToUnixTimeMilliseconds() } };
		}

		// Logs in the stored user of privateId (with migrationToken: only if it is that user's token), or a new user when the id is empty or unknown;
		// the reply carries the user's guild with its warfare and participation.
		private static object Init(ServiceCall call)
		{
			if (call.Int("versionNumber") < call.State.MinVersionNumber)
			{
				return new Dictionary<string, object> { { "code", INIT_CODE_VERSION_ERROR } };
			}

			string privateId = call.String("privateId");
			UserState user;
			call.State.Users.TryGetValue(privateId ?? string.Empty, out user);

			if (call.Has("migrationToken"))
			{
				string migrationToken = call.String("migrationToken");
				if (user == null || user.MigrationToken == null || user.MigrationToken != migrationToken)
				{
					return new Dictionary<string, object> { { "code", INIT_CODE_GENERIC_ERROR } };
				}
				user.MigrationToken = null;
			}
			else if (user == null)
			{
				user = call.State.CreateUser();
			}

			call.Login(user);
			Dictionary<string, object> reply = new Dictionary<string, object>
			{
				{ "code", INIT_CODE_SUCCESS },
				{ "user", user.ToJson() }
			};
			LotteryServices.AddDailyReward(call.State, user, reply);
			WarServices.AddInitParts(call.State, user, reply);
			return reply;
		}

		// Energy recovered since the last point, at the static model's energyRecoveryRate up to the level's energyTotal; the user's news; the guild's warfare.
		private static object Update(ServiceCall call)
		{
			UserState user = call.User;
			int energyTime = user.RecoverEnergy(call.State.Now, call.State.StaticModel.ConfigInt("energyRecoveryRate"), call.State.MaxEnergy(user));
			Dictionary<string, object> reply = new Dictionary<string, object>
			{
				{ "energy", user.Energy },
				{ "energyTime", energyTime }
			};
			MiscServices.AddUpdateNews(user, reply);
			WarServices.AddUpdateParts(call.State, user, reply);
			return reply;
		}

		// A new migration token for the calling user; init with the user's private id and this token logs in as that user once.
		private static object DeviceMigrationToken(ServiceCall call)
		{
			call.User.MigrationToken = ServerState.NewId().Substring(0, 8).ToUpperInvariant();
			return new Dictionary<string, object> { { "migrationToken", call.User.MigrationToken } };
		}

		private static object CrashReport(ServiceCall call)
		{
			CrashReport report = new CrashReport();
			report.UserId = call.User != null ? call.User.Id : null;
			report.Text = call.String("text");
			report.CrashDateUnixTime = call.Long("crashDateUnixTime");
			call.State.CrashReports.Add(report);
			return new Dictionary<string, object>();
		}

		private static object Quit(ServiceCall call)
		{
			return new Dictionary<string, object>();
		}
	}
}
