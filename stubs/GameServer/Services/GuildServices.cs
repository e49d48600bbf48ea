// Services of guilds, the player-rank leaderboard and chat.
namespace GameServerStub
{
	public static class GuildServices
	{
		public static void Register(GameServer server)
		{
		}
	}
}
