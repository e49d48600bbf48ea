/// <summary>
/// The kinds of badge counts (roosters) shown on buttons.
/// </summary>
public enum RoosterCategory
{
	AREA,
	MANAGEMENT,
	LOTTERY_BASIC,
	LOTTERY_PREMIUM,
	MISC,
	WAR,
	TOURNAMENT,
	GUILD_CHAT_TOPIC
}
