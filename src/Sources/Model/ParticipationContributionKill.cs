/*
 * Holds one tournament kill: the score it earned and its offset-adjusted time.
 */
using System;

public class ParticipationContributionKill
{
	public ParticipationContributionKill(int score, DateTime date)
	{
		Score = score;
		Date = date;
	}
	
	public int Score { get; private set; }
	public DateTime Date { get; private set; }
}
