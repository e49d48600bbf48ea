// Services of the area map and the tutorial's first steps.
namespace GameServerStub
{
	public static class AreaServices
	{
		public static void Register(GameServer server)
		{
		}
	}
}
