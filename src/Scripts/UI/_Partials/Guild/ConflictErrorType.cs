// A conflict the server reports in a reply's "conflict" entry, by int code; UNKNOWN stands for any other code.
public enum ConflictErrorType
{
	UNKNOWN = 0,
	GUILD_NOT_FOUND = 1,
	USER_HAS_NOT_GUILD = 2
}
