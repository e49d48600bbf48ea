/*
 * Holds one war kill: the infamy it earned and its offset-adjusted time.
 */
using System;

public class WarfareContributionKill
{
	public WarfareContributionKill(int infamy, DateTime date)
	{
		Infamy = infamy;
		Date = date;
	}
	
	public int Infamy { get; private set; }
	public DateTime Date { get; private set; }
}
