// Services of outlaws: slots, selling, squad, forge, evolution.
namespace GameServerStub
{
	public static class OutlawServices
	{
		public static void Register(GameServer server)
		{
		}
	}
}
