// Services of guild wars and tournaments.
namespace GameServerStub
{
	public static class WarServices
	{
		public static void Register(GameServer server)
		{
		}
	}
}
