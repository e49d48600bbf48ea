/*
 * Parses one user's war contribution: user and guild ids, the reported infamy total and, per
 * drop-pool outlaw, timed kills with offset-adjusted dates. Warfare compares those kill dates with
 * its last distribution date, and WarfareGuild adds the Infamy figure to its guild total.
 */
using System;
using System.Collections.Generic;

public class WarfareContribution
{
	public WarfareContribution()
	{
	}
	
	public string UserId { get; private set; }
	public string GuildId { get; private set; }
	public int Infamy { get; private set; }
	
	public Dictionary<SMDropPoolOutlaw, List<WarfareContributionKill>> Kills { get; private set; }
	
	public void Parse(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_user"))
		{
			UserId = data["_user"] as string;
		}
		
		if (data.ContainsKey("_guild"))
		{
			GuildId = data["_guild"] as string;
		}
		
		if (data.ContainsKey("infamy"))
		{
			// The total is kept as reported and is not recomputed from the per-kill infamy values
			// below.
			Infamy = Convert.ToInt32(data["infamy"]);
		}
		
		if (data.ContainsKey("outlaws"))
		{
			List<object> outlaws = data["outlaws"] as List<object>;
			Kills = new Dictionary<SMDropPoolOutlaw, List<WarfareContributionKill>>();
			
			foreach (object o in outlaws)
			{
				Dictionary<string, object> outlawData = o as Dictionary<string, object>;
				
				if (outlawData.ContainsKey("_outlaw"))
				{
					SMDropPoolOutlaw outlaw = AppModel.Instance.GetStaticModelObject<SMDropPoolOutlaw>(outlawData["_outlaw"] as string);
					
					// Added with an empty list first, so an outlaw appears even with no valid
					// kills, and a repeated outlaw id throws on Add.
					Kills.Add(outlaw, new List<WarfareContributionKill>());
					
					if (outlawData.ContainsKey("kills"))
					{
						List<object> kills = outlawData["kills"] as List<object>;
						
						foreach (object k in kills)
						{
							Dictionary<string, object> killData = k as Dictionary<string, object>;
							
							// Entries missing infamy or date are dropped.
							if (killData.ContainsKey("infamy") && killData.ContainsKey("date"))
							{
								int infamy = Convert.ToInt32(killData["infamy"]);
								DateTime date = TimeUtils.ParseTime(killData["date"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
								date = date.Add(AppModel.Instance.TimeOffset);
								
								WarfareContributionKill kill = new WarfareContributionKill(infamy, date);

								Kills[outlaw].Add(kill);
							}
						}
					}

				}
			}
		}
	}
}
