// Services of machines, shop purchases and video ads.
namespace GameServerStub
{
	public static class LotteryServices
	{
		public static void Register(GameServer server)
		{
		}
	}
}
