using System.Collections.Generic;

// An entry of a leaderboard, read from a server reply; implementers have a public parameterless constructor.
public interface ILeaderboardEntry
{
	int Position { get; set; }

	/// <summary>
	/// Fills this entry from one item of a parsed server reply.
	/// </summary>
	void Parse(Dictionary<string, object> data);
}
