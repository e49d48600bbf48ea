/*
 * Holds the mission just won together with the user's level, XP, owned outlaw ids and infamy
 * recorded before the win; each value is set once in the constructor.
 */
using System.Collections.Generic;

public class BattleVictory
{
	public BattleVictory(Mission mission, int previousUserLevel,
                       int previousUserXP, List<string> previousOwnedOutlawIds,
	                   int previousUserInfamy)
	{
		_Mission = mission;
		PreviousUserLevel = previousUserLevel;
		PreviousUserXP = previousUserXP;
		// The list reference is stored as passed, so later changes to the caller's list show here
		// too.
		PreviousOwnedOutlawIds = previousOwnedOutlawIds;
		PreviousUserInfamy = previousUserInfamy;
	}
	
	public Mission _Mission { get; private set; }
	public int PreviousUserLevel { get; private set; }
	public int PreviousUserXP { get; private set; }
	public List<string> PreviousOwnedOutlawIds { get; private set; }
	public int PreviousUserInfamy { get; private set; }
}
