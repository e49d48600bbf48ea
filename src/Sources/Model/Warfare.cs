using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Client copy of a war, rebuilt from server data by Parse. Guild infamy and top contributors are
/// built up from the parsed contributions.
/// </summary>
public class Warfare
{
	private DateTime endDateTime;
	/// <summary>
	/// -1 makes the first GetFormattedTimeRemaining call format at once, because Time.time is never
	/// negative.
	/// </summary>
	private float lastUpdateTime = -1f;
	private String formattedTimeUntilEnd = "00:00:00";

	public Warfare()
	{
	}

	public string Id { get; private set; }
	public SMWar War { get; private set; }
	public Dictionary<string, WarfareGuild> Guilds { get; private set; }
	public DateTime CreationDate { get; private set; }
	public DateTime EndDate { get; private set; }
	public SMWarReward Reward { get; private set; }

	public Dictionary<string, WarfareContribution> Contributions { get; private set; }

	/// <summary>
	/// Whether this war has been resolved or not
	/// </summary>
	/// <value><c>true</c> if resolved; otherwise, <c>false</c>.</value>
	public bool Resolved { get; private set; }
	
	/// <summary>
	/// The distribution of outlaws for this particular war (key is SMEncounter Id, value is the distribution of that encounter)
	/// </summary>
	/// <value>The distribution.</value>
	public Dictionary<string, WarfareDistribution> Distributions { get; private set; }
	
	/// <summary>
	/// When the last distribution was Dispatched from the server for this War
	/// </summary>
	/// <value>The last distribution date.</value>
	public DateTime LastDistributionDate { get; private set; }

	/// <summary>
	/// Whether this Warfare has complete or not
	/// </summary>
	/// <value><c>true</c> if has complete; otherwise, <c>false</c>.</value>
	public bool HasComplete
	{
		get
		{
			return (DateTime.Now - EndDate).TotalMilliseconds > 0;
		}
	}

	/// <summary>
	/// Gets sorted list of guilds based off their total infamy
	/// </summary>
	/// <value>The guild rankings.</value>
	public List<WarfareGuild> RankedGuilds
	{
		get
		{
			List<WarfareGuild> ranking = Guilds.Values.ToList<WarfareGuild>();
			
			// Highest infamy first. List.Sort is not stable, so guilds with equal infamy have no
			// fixed order.
			ranking.Sort((wg1, wg2) => wg2.Infamy - wg1.Infamy);
			
			return ranking;
		}
	}
	
	public void Parse(Dictionary<string, object> data)
	{
		AppModel appModel = AppModel.Instance;
		
		if (data.ContainsKey("_id"))
		{
			Id = data["_id"] as string;
		}
		
		if (data.ContainsKey("_war"))
		{
			War = appModel.GetStaticModelObject<SMWar>(data["_war"] as string);
		}
		
		// Guilds is filled before contributions so that each contribution can be added to its
		// guild.
		Guilds = new Dictionary<string, WarfareGuild>();
		
		if (data.ContainsKey("_guilds"))
		{
			List<object> guildsList = data["_guilds"] as List<object>;
			
			for (int i = 0; i < guildsList.Count; i++)
			{
				WarfareGuild guild =new WarfareGuild();
				guild.Parse(guildsList[i] as Dictionary<string, object>);
				Guilds.Add(guild.Id, guild);
			}
		}
		
		if (data.ContainsKey("creationDate"))
		{
			CreationDate = TimeUtils.ParseTime(data["creationDate"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
			CreationDate = CreationDate.Add(AppModel.Instance.TimeOffset);
			// Relies on War, so the _war step has to run before this one.
			EndDate = CreationDate.AddMinutes(War.duration);
		}

		if (data.ContainsKey("_reward"))
		{
			Reward = appModel.GetStaticModelObject<SMWarReward>(data["_reward"] as string);
		}
		
		if (data.ContainsKey("distributionDate"))
		{
			LastDistributionDate = TimeUtils.ParseTime(data["distributionDate"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
			LastDistributionDate = LastDistributionDate.Add(AppModel.Instance.TimeOffset);
		}

		Contributions = new Dictionary<string, WarfareContribution>();

		if (data.ContainsKey("contributions"))
		{
			List<object> contributionsList = data["contributions"] as List<object>;
			
			for (int i = 0; i < contributionsList.Count; i++)
			{
				WarfareContribution contribution =new WarfareContribution();
				contribution.Parse(contributionsList[i] as Dictionary<string, object>);
				// Keyed by user id; a user id that appears twice throws on Add.
				Contributions.Add(contribution.UserId, contribution);

				// Also add the contribution for maintaining war infamy for each guild
				if (Guilds.ContainsKey(contribution.GuildId))
				{
					Guilds[contribution.GuildId].AddContribution(contribution);
				}
			}
		}

		if (data.ContainsKey("resolved"))
		{
			Resolved = Convert.ToBoolean(data["resolved"]);
		}
		
		Distributions = new Dictionary<string, WarfareDistribution>();
		
		if (data.ContainsKey("distribution"))
		{
			Dictionary<string, object> distributionsList = data["distribution"] as Dictionary<string, object>;
			
			// Keys are encounter ids and values are outlaw ids, so each encounter maps to exactly
			// one outlaw.
			foreach (String encounterId in distributionsList.Keys)
			{
				SMEncounter encounter = AppModel.Instance.GetStaticModelObject<SMEncounter>(encounterId);
				SMDropPoolOutlaw outlaw = AppModel.Instance.GetStaticModelObject<SMDropPoolOutlaw>(distributionsList[encounterId] as string);
				WarfareDistribution distribution = new WarfareDistribution(encounter, outlaw);
				
				Distributions.Add(distribution.Encounter.Id, distribution);
			}
		}
		
		// endDateTime holds the same value as EndDate and drives the countdown.
		endDateTime = CreationDate.AddMinutes(War.duration);
	}

	/// <summary>
	/// Gets the formatted time remaining for this war.  NOTE: there is a performance cost if called every frame, so please cache the value!
	/// </summary>
	/// <returns>The formatted time remaining.</returns>
	public string GetFormattedTimeRemaining()
	{
		// Performance: only update the string every second
		if (Time.time - lastUpdateTime >= 1f)
		{
			TimeSpan deltaTimeUntilEnd = endDateTime - DateTime.Now;
			
			if (deltaTimeUntilEnd.TotalSeconds > 0)
			{
				// Each part is padded to two digits. No part can be negative here because the
				// total is positive.
				string formattedHour = deltaTimeUntilEnd.Hours > 0 ?  (deltaTimeUntilEnd.Hours < 10 ? "0"+deltaTimeUntilEnd.Hours.ToString() : deltaTimeUntilEnd.Hours.ToString()) : "00";
				string formattedMinutes = deltaTimeUntilEnd.Minutes > 0 ? (deltaTimeUntilEnd.Minutes < 10 ?  "0"+deltaTimeUntilEnd.Minutes.ToString() : deltaTimeUntilEnd.Minutes.ToString()) : "00";
				string formattedSeconds = deltaTimeUntilEnd.Seconds > 0 ? (deltaTimeUntilEnd.Seconds < 10 ? "0"+deltaTimeUntilEnd.Seconds.ToString()  : deltaTimeUntilEnd.Seconds.ToString() ) : "00";
				
				// From one day upward, the day count takes the place of the hours. Example: 1 day
				// 3 h 5 min 9 s shows as "1:05:09".
				formattedTimeUntilEnd = string.Format ("{0}:{1}:{2}", (deltaTimeUntilEnd.Days > 0 ? deltaTimeUntilEnd.Days.ToString() : formattedHour), formattedMinutes, formattedSeconds);
			}
			else
			{
				// While the war stays over, the update service is called at most once per second,
				// because lastUpdateTime is still reset below.
				formattedTimeUntilEnd = LocalisationManager.Get("war_finished");

				// Refresh the war state once the time has run out
				UpdateManager.CallUpdateService(true);
			}
			
			lastUpdateTime = Time.time;
		}
		
		return formattedTimeUntilEnd;
	}
	
	/// <summary>
	/// Gets the war outlaws still availble for the user to slay
	/// </summary>
	/// <returns>The war outlaws available for user.</returns>
	/// <param name="user">User.</param>
	public List<SMDropPoolOutlaw> GetWarOutlawsAvailableForUser(User user)
	{
		// Areas from TopMissionAreaIndex - missionAreaCount up to TopMissionAreaIndex, both
		// inclusive. Example: top 12 and count 3 give areas 9 to 12.
		int missionIndex = user.TopMissionAreaIndex - War.missionAreaCount;
		List<SMMissionArea> missionAreas = AppModel.Instance.GetStaticModel<SMMissionArea>().Values.ToList<SMMissionArea>();
		List<SMDropPoolOutlaw> warOutlaws = new List<SMDropPoolOutlaw>();

		// Highest areas and missions come first, so the cap below keeps the outlaws closest to the
		// user's progress.
		missionAreas.Sort((ma1, ma2) => ma2.index - ma1.index);

		foreach (SMMissionArea ma in missionAreas)
		{
			if (ma.index < missionIndex || ma.index > user.TopMissionAreaIndex)
			{
				continue;
			}

			List<SMMission> missions = ma._missions.ToList<SMMission>();

			missions.Sort((m1, m2) => m2.index - m1.index);

			foreach (SMMission mission in missions)
			{
				// The TopMissionIndex check applies in every area of the window, not only the top
				// area.
				if (mission.index > user.TopMissionIndex)
				{
					continue;
				}

				foreach (SMEncounter e in mission._encounters)
				{
					if (Distributions.ContainsKey(e.Id))
					{
						// Stops at redistributionKills entries. The same outlaw can appear more
						// than once if it is spread over several encounters.
						if (warOutlaws.Count < War.redistributionKills)
						{
							warOutlaws.Add(Distributions[e.Id].Outlaw);
						}
					}
				}

			}
		}

		return warOutlaws;
	}

	/// <summary>
	/// Gets the outlaws killed by user in current distribution
	/// </summary>
	/// <returns>The outlaws killed by user in current distribution.</returns>
	/// <param name="user">User.</param>
	public List<SMDropPoolOutlaw> GetOutlawsKilledByUserInCurrentDistribution(User user)
	{
		List<SMDropPoolOutlaw> outlaws = new List<SMDropPoolOutlaw>();

		if (Contributions.ContainsKey(user.Id))
		{
			WarfareContribution contribution = Contributions[user.Id];
			DateTime distributionDispatch = LastDistributionDate;
			
			foreach (KeyValuePair<SMDropPoolOutlaw, List<WarfareContributionKill>> kv in contribution.Kills)
			{
				foreach (WarfareContributionKill kill in kv.Value)
				{
					// An outlaw is counted once if any of its kills falls at or after the last
					// distribution. The break stops at the first such kill.
					if (kill.Date >= distributionDispatch)
					{
						outlaws.Add(kv.Key);
						break;
					}
				}

			}
		}

		return outlaws;
	}

	/// <summary>
	/// Gets the guild's total infamy by guild identifier
	/// </summary>
	/// <returns>The guild infamy by guild identifier.</returns>
	/// <param name="guildId">Guild identifier.</param>
	public int GetGuildInfamyByGuildId(string guildId)
	{
		int infamy = 0;

		// Sums over all contributions, including those whose guild is missing from Guilds.
		foreach (WarfareContribution wc in Contributions.Values)
		{
			if (wc.GuildId == guildId)
			{
				infamy += wc.Infamy;
			}
		}

		return infamy;
	}
}
