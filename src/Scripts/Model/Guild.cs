/*
 * Holds a guild's state as read from keyed dictionaries, plus its members' donations. Parse copies
 * each field only when its key is present, so a later Parse with partial data keeps earlier
 * values. The exception is Elements, which is rebuilt on every call. Users, Requests and Donations
 * stay null until a Parse sees their keys, and the lookup and counting members read them without a
 * null check. Setter methods let callers change single fields after parsing.
 */
using System;
using System.Collections.Generic;

public class Guild
{
	public string Id { get; private set; }
	public string PublicId { get; private set; }
	public string Name { get; private set; }
	public string Description { get; private set; }
	public string Web { get; private set; }
	public int MinRank { get; private set; }
	public DateTime CreationDate { get; private set; }
	public int XP { get; private set; }
	public int Level { get; private set; }
	public int Respect { get; private set; }
	public int Tokens { get; private set; }
	public int Infamy { get; private set; }
	public bool Open { get; private set; }
	public int TimeZone { get; private set; }
	public int Slots { get; private set; }
	public int EliteSlots { get; private set; }
	
	public GuildUser Creator { get; private set; }
	public GuildFlag Flag { get; private set; }
	public string FacebookGroupId { get; private set; }
	public Dictionary<int, GuildElement> Elements { get; private set; }
	public GuildRequest[] Requests { get; private set; }
	public Dictionary<string, GuildUser> Users { get; private set; }
	public Dictionary<string, GuildDonation> Donations { get; private set; }
	public string ChatTopic { get; private set; }
	public int MemberCount { get; private set; }
	
	public Warfare Warfare { get; private set; }
	public bool Match { get; private set; }
	public bool Warfaring { get; private set; }
	public Participation Participation { get; private set; }


	/// <summary>
	/// Counts users whose _Type is ELDER; needs Users to have been set by Parse.
	/// </summary>
	public int EliteUserCount
	{
		get
		{
			var count = 0;
			foreach(var user in Users.Values)
			{
				if ( user._Type == (int)GuildUserType.ELDER ) {
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Not clamped: with EliteSlots 3 and four elders this returns -1.
	/// </summary>
	public int FreeEliteSlots
	{
		get
		{
			return EliteSlots - EliteUserCount;
		}
	}

	public bool IsInWarfare
	{
		get { return Warfare != null; }
	}

	public bool IsInActiveWarfare
	{
		// A missing Warfare gives false, because IsInWarfare is checked before Resolved is read.
		get { return IsInWarfare && !Warfare.Resolved; }
	}
	
	public bool IsInTournament
	{
		get { return Participation != null; }
	}
		
	public Guild()
	{}
	
		public Guild(string id)
		{
			Id = id;
		}



		/// <summary>
		/// Non-null warfareData and participationData replace Warfare and Participation with newly
		/// parsed objects; null leaves any earlier objects in place.
		/// </summary>
		public void Parse(Dictionary<string, object> guildData, Dictionary<string, object> warfareData, Dictionary<string, object> participationData)
	{
		if (guildData.ContainsKey("_id"))
		{
			Id = guildData["_id"] as string;
		}
		if (guildData.ContainsKey("publicId"))
		{
			PublicId = guildData["publicId"] as string;
		}
		if (guildData.ContainsKey("name"))
		{
			Name = guildData["name"] as string;
		}
		if (guildData.ContainsKey("description"))
		{
			Description = guildData["description"] as string;
		}
		if (guildData.ContainsKey("web"))
		{
			Web = guildData["web"] as string;
		}
		if (guildData.ContainsKey("minRank"))
		{
			MinRank = Convert.ToInt32(guildData["minRank"]);
		}
		if (guildData.ContainsKey("creationDate"))
		{
			// The value is read with as string, so a non-string entry reaches ParseTime as null;
			// the pattern fixes the exact text layout expected.
			CreationDate = TimeUtils.ParseTime(guildData["creationDate"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
		}
		if(guildData.ContainsKey("xp"))
		{
			XP = Convert.ToInt32(guildData["xp"]);
		}
		if (guildData.ContainsKey("level"))
		{
			// Setting the level also reloads Slots and EliteSlots from the static guild-level
			// table; nothing else in this class changes them.
			Level = Convert.ToInt32(guildData["level"]);

			var glevel = StaticModelUtils.GetGuildLevelByLevel(Level);
			Slots = glevel.members;
			EliteSlots = glevel.elites;

		}
		if (guildData.ContainsKey("respect"))
		{
			Respect = Convert.ToInt32(guildData["respect"]);
		}
		if (guildData.ContainsKey("tokens"))
		{
			Tokens = Convert.ToInt32(guildData["tokens"]);
		}
		if (guildData.ContainsKey("infamy"))
		{
			Infamy = Convert.ToInt32(guildData["infamy"]);
		}
		if (guildData.ContainsKey("open"))
		{
			Open = Convert.ToBoolean(guildData["open"]);
		}
		if (guildData.ContainsKey("timeZone"))
		{
			TimeZone = Convert.ToInt32(guildData["timeZone"]);
		}
		if (guildData.ContainsKey("fbGroupId"))
		{
			FacebookGroupId = guildData["fbGroupId"] as string;
		}
		if (guildData.ContainsKey("_flag"))
		{
			Flag = new GuildFlag();
			Flag.Parse(guildData["_flag"] as Dictionary<string, object>);
		}
		// Rebuilt on every Parse; two entries with the same Level make Add throw.
		Elements = new Dictionary<int, GuildElement>();
		if (guildData.ContainsKey("_elements"))
		{
			List<object> elements = guildData["_elements"] as List<object>;
			for (int i = 0; i < elements.Count; ++i)
			{
				GuildElement element = new GuildElement();
				element.Parse(elements[i] as Dictionary<string, object>);
				Elements.Add(element.Level, element);
			}
		}
		if (guildData.ContainsKey("_requests"))
		{
			List<object> requests = guildData["_requests"] as List<object>;
			Requests = new GuildRequest[requests.Count];
			for (int i = 0; i < requests.Count; ++i)
			{
				GuildRequest request = new GuildRequest();
				request.Parse(requests[i] as Dictionary<string, object>);
				Requests[i] = request;
			}
		}
		if (guildData.ContainsKey("_users"))
		{
			List<object> users = guildData["_users"] as List<object>;
			
			// The creator is the parsed user whose UserId equals the _creator value.
			string creatorId = guildData.ContainsKey("_creator") ? (string)guildData["_creator"] : string.Empty;
			
			Users = new Dictionary<string, GuildUser>();
			for (int i = 0; i < users.Count; ++i)
			{
				GuildUser user = new GuildUser();
				
				var userDict = users[i] as Dictionary<string, object>;
				// Entries that are not dictionaries are skipped rather than added.
				if(userDict != null)
				{
                	user.Parse(userDict);
                	user.UserGuild = this;
					Users[user.UserId] = user;
				}
				
				if (user.UserId == creatorId)
				{
					Creator = user;
				}
			}
			// A memberCount key, parsed further down, overrides this count.
			MemberCount = Users.Count;
		}
		if (guildData.ContainsKey("_donations"))
		{
			List<object> donations = guildData["_donations"] as List<object>;
			Donations = new Dictionary<string, GuildDonation>();
			for (int i = 0; i < donations.Count; ++i)
			{
				GuildDonation donation = new GuildDonation();
				donation.Parse(donations[i] as Dictionary<string, object>);
				// Donations without a user id are dropped, and a later donation from the same user
				// replaces the earlier one.
				if (donation.UserId != null)
				{
					Donations[donation.UserId] = donation;
				}
			}
		}
		if (guildData.ContainsKey("chatTopic"))
		{
			ChatTopic = guildData["chatTopic"] as string;
		}
		if (guildData.ContainsKey("memberCount"))
		{
			MemberCount = Convert.ToInt32(guildData["memberCount"]);
		}
		if (guildData.ContainsKey("match"))
		{
			Match = Convert.ToBoolean(guildData["match"]);
		}
		if (guildData.ContainsKey("warfaring"))
		{
			Warfaring = Convert.ToBoolean(guildData["warfaring"]);
		}
		if (warfareData != null)
		{
			Warfare = new Warfare();
			Warfare.Parse(warfareData);
		}
		if (participationData != null)
		{
			Participation = new Participation();
			Participation.Parse(participationData);
		}
	}
	
	/// <summary>
	/// Only Level changes; Slots and EliteSlots keep what Parse last set.
	/// </summary>
	public void IncrementLevel()
	{
		Level++;
	}
	
	/// <summary>
	/// Clamped at zero: 5 tokens minus 8 leaves 0.
	/// </summary>
	public void ConsumeTokens(int consumedTokens)
	{
		Tokens -= consumedTokens;
		if (Tokens < 0)
		{
			Tokens = 0;
		}
	}
	
	public void AddTokens(int addedTokens)
	{
		Tokens += addedTokens;
	}
	
	/// <summary>
	/// Returns null for unknown ids; Users must already exist.
	/// </summary>
	public GuildUser GetUser(string userId)
	{
		if (Users.ContainsKey(userId))
		{
			return Users[userId];
		}
		return null;
	}
	
	/// <summary>
	/// Linear search by PublicId; the first hit wins, and null comes back when there is none.
	/// </summary>
	public GuildUser GetUserByPublicId(string userPublicId)
	{
		foreach(var user in Users.Values)
		{
			if (user.PublicId == userPublicId)
			{
				return user;
			}
		}
		return null;
	}
	
	public void RemoveUser(string userId)
	{
		Users.Remove(userId);
	}
	
	public void SetFlag(GuildFlag flag)
	{
		Flag = flag;
	}
	
	public GuildElement GetGuildElement(int level)
	{
		if (Elements.ContainsKey(level))
		{
			return Elements[level];
		}
		return null;
	}
	
	/// <summary>
	/// Replaces the entry at that level or adds a new one.
	/// </summary>
	public void SetGuildElement(int level, GuildElement guildElement)
	{
		if (Elements.ContainsKey(level))
		{
			Elements[level] = guildElement;
		}
		else
		{
			Elements.Add(level, guildElement);
		}
	}
	
	/// <summary>
	/// Compares by element Id, not by object reference.
	/// </summary>
	public bool IsGuildElement(SMElement element)
	{
		foreach(var element0 in Elements.Values)
		{
			if (element0.Element.Id == element.Id)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Zero when the user has no donation entry.
	/// </summary>
	public int GetDonationForUser(string userId)
	{
		if (Donations.ContainsKey(userId))
		{
			return Donations[userId].Tokens;
		}
		return 0;
	}
	
	public void SetChatTopic(string chatTopic)
	{
		ChatTopic = chatTopic;
	}
	
	public void SetWarfare(Warfare warfare)
	{
		Warfare = warfare;
	}
	
	public void SetParticipation(Participation participation)
	{
		Participation = participation;
	}

	public void SetFacebookGroupId(string groupId)
	{
		FacebookGroupId = groupId;
	}

	public void SetTokens (int amount){
		Tokens = amount;
	}
	public void SetXP (int amount){
		XP = amount;
	}
}

public class GuildDonation
{
	public string UserId { get; private set; }
	public int Tokens { get; private set; }
	public DateTime Date { get; private set; }
	
	public GuildDonation()
	{}
	
	/// <summary>
	/// The user id comes from the nested _user dictionary's _id. Without it, UserId stays null and
	/// Guild.Parse drops the donation.
	/// </summary>
	public void Parse(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_user"))
		{
			var user = data["_user"] as Dictionary<string, object>;
			if (user != null && user.ContainsKey("_id")) {
				UserId = user["_id"] as string;
			}
		}
		if (data.ContainsKey("tokens"))
		{
			Tokens = Convert.ToInt32(data["tokens"]);
		}
		if (data.ContainsKey("date"))
		{
			Date = TimeUtils.ParseTime(data["date"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
		}
	}
}
