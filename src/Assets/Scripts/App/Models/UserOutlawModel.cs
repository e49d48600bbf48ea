/*
 * One outlaw owned by the user: its instance id, its static definition, and its xp, level and
 * ability level. An instance is built empty and filled by Parse, which sets only the keys present,
 * or built complete through the full constructor.
 */
using System;
using System.Collections.Generic;

public class UserOutlaw
{
    public string Id { get; private set; }
    public SMOutlaw Outlaw { get; private set; }
    public int Xp { get; private set; }
    public int Level { get; private set; }
    public int AbilityLevel { get; private set; }

    /// <summary>
    /// Squad position of the leader, the same index 0 that User.IsUserOutlawSquadLeader checks.
    /// </summary>
    public const int LEADER_OUTLAW_INDEX = 0;

    public void Parse(Dictionary<string, object> data)
    {
        if(data.ContainsKey("_id")) {
            Id = data["_id"] as string;
        }

        if(data.ContainsKey("_outlaw")) {
            // Resolves the static outlaw from its id through AppModel.
            Outlaw = AppModel.Instance.GetStaticModelObject<SMOutlaw>(data["_outlaw"] as string);
        }

        if(data.ContainsKey("xp")) {
            Xp = Convert.ToInt32(data["xp"]);
        }

        if(data.ContainsKey("level")) {
            Level = Convert.ToInt32(data["level"]);
        }

        if(data.ContainsKey("abilityLevel")) {
            AbilityLevel = Convert.ToInt32(data["abilityLevel"]);
        }
    }

    public UserOutlaw() { }

    public UserOutlaw(string id, SMOutlaw outlaw, int xp, int level, int abilityLevel)
    {
        Id = id;
        Outlaw = outlaw;
        Xp = xp;
        Level = level;
        AbilityLevel = abilityLevel;
    }
}
