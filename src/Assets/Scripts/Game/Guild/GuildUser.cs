/*
 * Models a guild member with their outlaws and squad. Parse sets only fields whose keys are
 * present, and squad ids resolve into the outlaw dictionary. Infamy is read live from the attached
 * Guild's warfare data, and _Type steps by doubling or halving.
 */
using System;
using System.Collections.Generic;

public class GuildUser 
{
	private int infamy;

    public GuildUser() {

    }

	public string UserId { get; private set; }
    public string PublicId { get; private set; }
	public string Name { get; private set; }
	public int _Type { get; private set; }
	public DateTime Date { get; private set; }
	/// <summary>
	/// Looks up this user's contribution by UserId in UserGuild's warfare contributions, and
	/// returns 0 when the warfare data, its contributions or this user's entry is absent; UserGuild
	/// must be assigned before this is read.
	/// </summary>
	public int Infamy
    {
        get 
        {
            if (this.UserGuild.Warfare != null && this.UserGuild.Warfare.Contributions != null &&this.UserGuild.Warfare.Contributions.ContainsKey(this.UserId))
            {
                return this.UserGuild.Warfare.Contributions[this.UserId].Infamy;
            }
            else
            {
                return 0;
            }
        }
    }
	public int Level { get; set; }
	public Dictionary<string, UserOutlaw> Outlaws { get; private set; }
	public List<UserOutlaw> Squad { get; private set; }
	public DateTime JoinedGuildDate { get; private set; }
	public string FacebookUserId { get; private set; }
	public Guild UserGuild { get; set; }

	public void Parse(Dictionary<string, object> data)
    {
        if (data.ContainsKey("_id")) this.UserId = data["_id"] as string;
        if (data.ContainsKey("publicId")) this.PublicId = data["publicId"] as string;
        if (data.ContainsKey("name")) this.Name = data["name"] as string;
		if (data.ContainsKey("guildRole")) this._Type = Convert.ToInt32(data["guildRole"]);
		if (data.ContainsKey("guildDate")) this.Date = TimeUtils.ParseTime(data["guildDate"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
		if (data.ContainsKey("infamy")) this.infamy = Convert.ToInt32(data["infamy"]);
		if (data.ContainsKey("level")) this.Level = Convert.ToInt32(data["level"]);
		if (data.ContainsKey("_outlaws")) {
			List<object> outlawList = data["_outlaws"] as List<object>;

			this.Outlaws = new Dictionary<string, UserOutlaw>();

			// Each outlaw is keyed by its parsed Id; a repeated Id makes Dictionary.Add throw.
			foreach (Dictionary<string, object> outlawObject in outlawList) {
				UserOutlaw userOutlaw = new UserOutlaw();
				userOutlaw.Parse(outlawObject);
				this.Outlaws.Add(userOutlaw.Id, userOutlaw);
			}
		}
		if (data.ContainsKey("_squad")) {
			List<object> squadList = data["_squad"] as List<object>;

			this.Squad = new List<UserOutlaw>();

			// Squad entries are ids looked up in Outlaws, so "_outlaws" must come in this or an
			// earlier Parse; an unknown id throws KeyNotFoundException.
			foreach (object squadId in squadList) {
				this.Squad.Add(Outlaws[squadId as string]);
			}
		}
		// Reads the same "guildDate" key as Date above, so both hold the same value after Parse.
		if (data.ContainsKey("guildDate")) this.JoinedGuildDate = TimeUtils.ParseTime(data["guildDate"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
		if (data.ContainsKey("fbId")) this.FacebookUserId = data["fbId"] as string;
	}

	/// <summary>
	/// Doubles the role value while it is below 4: 1 becomes 2, and 2 becomes 4; at 4 nothing
	/// changes.
	/// </summary>
	public void Promote () {
		if (this._Type < 4) this._Type = this._Type*2;
	}

	/// <summary>
	/// Halves the role value while it is above 1: 4 becomes 2, and 2 becomes 1.
	/// </summary>
	public void Degrade () {
		if (this._Type > 1) this._Type = this._Type/2;
	}

	public void PromoteToOwner() {
		this._Type = 4;
	}

	public void DegradeToBasic() {
		this._Type = 1;
	}
}
