// Whether an outlaw's attack hits one enemy or all of them; SINGLE and MULTI are other names of the same values.
public enum BattleOutlawAttackType
{
	SIMPLE,
	MULTIPLE,
	SINGLE = SIMPLE,
	MULTI = MULTIPLE
}
