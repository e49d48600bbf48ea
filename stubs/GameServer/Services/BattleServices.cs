// Services of battles: continue, complete, leave.
namespace GameServerStub
{
	public static class BattleServices
	{
		public static void Register(GameServer server)
		{
		}
	}
}
