/*
 * One accumulated attack of a battle outlaw: a type and a damage total, raised by AddDamage and
 * scaled by ApplyCombo.
 */
using UnityEngine;

public class BattleOutlawAttack
{
	public BattleOutlawAttack(BattleOutlawAttackType type, int damage)
	{
		_Type = type;
		Damage = damage;
	}
	
	public BattleOutlawAttackType _Type { get; private set; }
	public int Damage { get; private set; }
	
	public void SetType(BattleOutlawAttackType type)
	{
		_Type = type;
	}
	
	public void AddDamage(int damage)
	{
		Damage += damage;
	}
	
	public void ApplyCombo(int combo)
	{
		float gemDamagedMultiplier = AppModel.Instance.AdminModel.comboActionMultiplier;
		float damage = Damage;
		// Damage grows by combo times the admin multiplier, e.g. 100 damage, combo 3 and
		// multiplier 0.1 give 100 × 1.3 = 130, rounded up.
		damage *= (1.0f + (combo * gemDamagedMultiplier));
		
		Damage = Mathf.CeilToInt(damage);
	}
}
