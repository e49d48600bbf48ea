/*
 * Builds a tournament participation from a parsed server dictionary: Parse resolves the
 * tournament, shifts the creation time by AppModel.Instance.TimeOffset, derives the end time from
 * the tournament duration, then parses each contribution and sums their scores. HasComplete
 * compares that end time with the clock on every read.
 */
using System;
using System.Collections.Generic;

public class Participation
{
	public Participation()
	{
	}

	public string Id { get; private set; }
	public SMTournament Tournament { get; private set; }
	public DateTime CreationDate { get; private set; }
	public DateTime EndDate { get; private set; }
	public int LastRewardedTier { get; private set; }

	public Dictionary<string, ParticipationContribution> Contributions { get; private set; }

	/// <summary>
	/// Whether the participation is active or not
	/// </summary>
	public bool Active { get; private set; }
	
	/// <summary>
	/// The total score for this participation (based on the sum of contributions)
	/// </summary>
	/// <value>The score.</value>
	public int Score { get; private set; }
	
	/// <summary>
	/// Whether this Participation has complete or not
	/// </summary>
	/// <value><c>true</c> if has complete; otherwise, <c>false</c>.</value>
	public bool HasComplete
	{
		get
		{
			// If creationDate was never parsed, EndDate stays DateTime.MinValue and this reads
			// true.
			return (DateTime.Now - EndDate).TotalMilliseconds > 0;
		}
	}

	public void Parse(Dictionary<string, object> data)
	{
		AppModel appModel = AppModel.Instance;

		if (data.ContainsKey("_id"))
		{
			Id = data["_id"] as string;
		}

		if (data.ContainsKey("_tournament"))
		{
			Tournament = appModel.GetStaticModelObject<SMTournament>(data["_tournament"] as string);
		}
		
		if (data.ContainsKey("creationDate"))
		{
			CreationDate = TimeUtils.ParseTime(data["creationDate"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
			CreationDate = CreationDate.Add(AppModel.Instance.TimeOffset);
			// Depends on Tournament being set by the earlier step; e.g. a duration of 90 puts
			// EndDate 90 minutes after the shifted creation time.
			EndDate = CreationDate.AddMinutes(Tournament.duration);
		}
		
		if (data.ContainsKey("lastRewardedTier"))
		{
			LastRewardedTier = Convert.ToInt32(data["lastRewardedTier"]);
		}

		// Score and Contributions are rebuilt on each Parse, so a reparse replaces totals instead
		// of adding to them; e.g. contributions of 40 and 60 give 100.
		Score = 0;
		Contributions = new Dictionary<string, ParticipationContribution>();

		if (data.ContainsKey("contributions"))
		{
			List<object> contributionsList = data["contributions"] as List<object>;

			for (int i = 0; i < contributionsList.Count; i++)
			{
				ParticipationContribution contribution = new ParticipationContribution();
				contribution.Parse(contributionsList[i] as Dictionary<string, object>);
				// Keyed by user id, so a repeated id makes Dictionary.Add throw.
				Contributions.Add(contribution.UserId, contribution);
				Score += contribution.Score;
			}
		}

		if (data.ContainsKey("active"))
		{
			Active = Convert.ToBoolean(data["active"]);
		}
	}
}
