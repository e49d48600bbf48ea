/*
 * Reuses the victory record for a loss, passing -1 for each of its three numeric arguments.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLoss : BattleVictory
{
    public BattleLoss(Mission mission, List<string> previousOwnedOutlawIds) : base(mission, -1, -1, previousOwnedOutlawIds, -1) { }
}
