// Stand-in for Unity's Social API (Game Center / Google Play sign-in): the local user is not signed in.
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
