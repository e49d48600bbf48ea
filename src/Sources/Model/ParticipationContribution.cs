/*
 * Parses one user's share of a tournament participation: the reported score and, per drop-pool
 * outlaw, a list of timed kills, each kill time shifted by AppModel.Instance.TimeOffset like the
 * participation's own dates.
 */
using System;
using System.Collections.Generic;

public class ParticipationContribution
{
	public ParticipationContribution()
	{
	}
	
	public string UserId { get; private set; }
	public int Score { get; private set; }
	
	public Dictionary<SMDropPoolOutlaw, List<ParticipationContributionKill>> Kills { get; private set; }
	
	public void Parse(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_user"))
		{
			UserId = data["_user"] as string;
		}
		
		if (data.ContainsKey("score"))
		{
			Score = Convert.ToInt32(data["score"]);
		}
		
		// Kills stays null when the data has no outlaws key, so readers must check it.
		if (data.ContainsKey("outlaws"))
		{
			List<object> outlaws = data["outlaws"] as List<object>;
			Kills = new Dictionary<SMDropPoolOutlaw, List<ParticipationContributionKill>>();
			
			foreach (object o in outlaws)
			{
				Dictionary<string, object> outlawData = o as Dictionary<string, object>;
				
				if (outlawData.ContainsKey("_outlaw"))
				{
					SMDropPoolOutlaw outlaw = AppModel.Instance.GetStaticModelObject<SMDropPoolOutlaw>(outlawData["_outlaw"] as string);
					
					// The empty list goes in before any kill is read, so an outlaw with no valid
					// kills still appears, and a repeated outlaw id throws on Add.
					Kills.Add(outlaw, new List<ParticipationContributionKill>());
					
					if (outlawData.ContainsKey("kills"))
					{
						List<object> kills = outlawData["kills"] as List<object>;
						
						foreach (object k in kills)
						{
							Dictionary<string, object> killData = k as Dictionary<string, object>;
							
							// Kills that lack either a score or a date are skipped, not defaulted.
							if (killData.ContainsKey("score") && killData.ContainsKey("date"))
							{
								int score = Convert.ToInt32(killData["score"]);
								DateTime date = TimeUtils.ParseTime(killData["date"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
								date = date.Add(AppModel.Instance.TimeOffset);
								
								ParticipationContributionKill kill = new ParticipationContributionKill(score, date);
								
								Kills[outlaw].Add(kill);
							}
						}
					}
				}
			}
		}
	}

}
