// A member's role in a guild, as the server's int code; ELDER is another name of the elite role.
public enum GuildUserType
{
	GUILD_USER_TYPE_UNDEFINED = 0,
	GUILD_USER_TYPE_BASIC = 1,
	GUILD_USER_TYPE_ELITE = 2,
	GUILD_USER_TYPE_OWNER = 4,
	ELDER = GUILD_USER_TYPE_ELITE
}
