/// <summary>
/// String keys for guild events used with EventManager. WarDeclarationPanel dispatches
/// GUILD_REFRESH with null data when a service reports the guild missing or the user guildless, so
/// handlers must accept a null dictionary.
/// </summary>
public class GuildEvent {
	public const string CLOSE_GUILD_PANEL = "GuildEvent.CLOSE_GUILD_PANEL";
	public const string GUILD_REFRESH = "GuildEvent.GUILD_REFRESH";
	public const string GUILD_NOT_FOUND = "GuildEvent.GUILD_NOT_FOUND";
	public const string JOIN_REQUEST_DECLINED = "GuildEvent.JOIN_REQUEST_DECLINED";
	public const string JOIN_REQUEST_ACCEPTED = "GuildEvent.JOIN_REQUEST_ACCEPTED";
	public const string FLAG_POP_UP_ACCEPT = "GuildEvent.FLAG_POP_UP_ACCEPT";
	public const string FLAG_POP_UP_CLOSE = "GuildEvent.FLAG_POP_UP_CLOSE";
	public const string ELEMENT_POP_UP_ACCEPT = "GuildEvent.ELEMENT_POP_UP_ACCEPT";
	public const string ELEMENT_POP_UP_CLOSE = "GuildEvent.ELEMENT_POP_UP_CLOSE";
}
