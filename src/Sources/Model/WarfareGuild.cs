/*
 * Tracks one guild in a war: Parse reads id, name and flag and starts an empty contribution map,
 * then Warfare calls AddContribution for each member, which keeps a running infamy total and the
 * highest-infamy contribution.
 */
using System.Collections.Generic;

public class WarfareGuild
{
	public WarfareGuild()
	{
	}

	public string Id { get; private set; }

	public string Name { get; private set; }

	public GuildFlag Flag { get; private set; }

	/// <summary>
	/// the total guild infamy for this war
	/// </summary>
	/// <value>The infamy.</value>
	public int Infamy { get; private set; }

	public Dictionary<string, WarfareContribution> Contributions { get; private set; }

	public WarfareContribution TopContribution { get; private set; }

	public void Parse(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_id"))
		{
			Id = data["_id"] as string;
		}
		
		if (data.ContainsKey("name"))
		{
			Name = data["name"] as string;
		}

		if (data.ContainsKey("_flag"))
		{
			Flag = new GuildFlag();
			Flag.Parse(data["_flag"] as Dictionary<string, object>);
		}

		Contributions = new Dictionary<string, WarfareContribution>();
	}

	public void AddContribution(WarfareContribution contribution)
	{
		// A second contribution with the same user id makes Add throw.
		Contributions.Add(contribution.UserId, contribution);
		Infamy += contribution.Infamy;

		// Strict greater-than keeps the earlier contribution on a tie; e.g. infamy 30 then 30
		// leaves the first as top.
		if (TopContribution == null)
		{
			TopContribution = contribution;
		}
		else if (contribution.Infamy > TopContribution.Infamy)
		{
			TopContribution = contribution;
		}
	}
}
