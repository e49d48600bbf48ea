// Stand-in for Unity's Social API (Game Center / Google Play sign-in): the local user is not signed in, so a report
// answers its callback with false and the platform's screens do not open.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform platform = new LocalPlatform();

		public static ISocialPlatform Active
		{
			get { return platform; }
			set { platform = value; }
		}

		/// <summary>
		/// Always answers false, even after Active is replaced; Unity passes the report on to
		/// Active.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			callback(false);
		}

		public static void ShowAchievementsUI()
		{
		}

		public static void ShowLeaderboardUI()
		{
		}

		private class LocalPlatform : ISocialPlatform
		{
			private readonly LocalUser user = new LocalUser();

			public ILocalUser localUser
			{
				get { return this.user; }
			}
		}

		private class LocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
	}
}
