using System;
using System.Collections.Generic;

// Reads the conflict that a server reply reports in its "conflict" entry (an int ConflictErrorType code).
public static class ConflictErrors
{
	public const string CONFLICT_KEY = "conflict";

	// The reply's conflict, or null when the reply reports none.
	public static ConflictError CheckForError(Dictionary<string, object> response)
	{
		if (!response.ContainsKey(CONFLICT_KEY))
		{
			return null;
		}

		switch ((ConflictErrorType)Convert.ToInt32(response[CONFLICT_KEY]))
		{
			case ConflictErrorType.GUILD_NOT_FOUND:
				return new ConflictError(ConflictErrorType.GUILD_NOT_FOUND, "guild_not_found_error", true, true);
			case ConflictErrorType.USER_HAS_NOT_GUILD:
				return new ConflictError(ConflictErrorType.USER_HAS_NOT_GUILD, "user_has_not_guild_error", true, true);
			default:
				return new ConflictError(ConflictErrorType.UNKNOWN, "non_fatal_error", true, true);
		}
	}
}
