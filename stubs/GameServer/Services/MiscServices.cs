// Services of social links, quests and static model versions.
namespace GameServerStub
{
	public static class MiscServices
	{
		public static void Register(GameServer server)
		{
		}
	}
}
