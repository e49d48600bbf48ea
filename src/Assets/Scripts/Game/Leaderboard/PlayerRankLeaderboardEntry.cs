/*
 * Builds one leaderboard row from a single dictionary. The user fields come from its top level,
 * and a Guild is created only when "_guild" holds a dictionary.
 */
using System.Collections.Generic;

public class PlayerRankLeaderboardEntry : ILeaderboardEntry
{
    public PlayerRankLeaderboardEntry()
    {

    }

    public GuildUser User { get; private set; }
    public Guild Guild { get; private set; }

    public int Position { get; set; }
    public bool IsFacebookUser { get; set; }
    public bool IsCurrentUser { get; set; }

    public void Parse(Dictionary<string, object> data)
    {
        User = new GuildUser();
        User.Parse(data);

        if (data.ContainsKey("_guild"))
        {
            Dictionary<string, object> guildData = data["_guild"] as Dictionary<string, object>;

            if(guildData != null)
            {
                Guild = new Guild();
                // Warfare and participation are read from the entry's top level, not from inside
                // "_guild"; when a key is absent, null is passed.
                Guild.Parse(guildData,
                    data.ContainsKey("warfare") ? data["warfare"] as Dictionary<string, object> : null,
                    data.ContainsKey("participation") ? data["participation"] as Dictionary<string, object> : null);
            }
        }
    }
}
