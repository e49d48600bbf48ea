/*
 * Tracks one outlaw's state during a battle: the attack gathered this turn, how many turns its
 * active ability has charged, and the timed special-ability attributes applied to it. AddAttack
 * folds every attack into a single entry, ApplyCombo then scales that entry, and AttackDamage sums
 * it. NextTurn advances the ability charge and raises a ready event and sound once, on the turn
 * charging completes. It also ages the non-permanent attributes. When one expires, the remaining
 * attributes of that type are re-applied to the wrapped outlaw. Consumable attributes go straight
 * to the wrapped outlaw, while the rest are kept here and re-applied by type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleOutlaw
{
	/// <summary>
	/// Turns charged so far; NextTurn caps it at the outlaw's ActiveAbilityTurns, and
	/// ResetActiveAbilityTurns sets it back to 0.
	/// </summary>
	private int currentActiveAbilityTurns;
	private List<SpecialAbilityAttribute> specialAbilityAttributes = new List<SpecialAbilityAttribute>();
	
	public BattleOutlaw(int index, Outlaw outlaw, bool isLeader)
	{
		Index = index;
		_Outlaw = outlaw;
		IsLeader = isLeader;
		Attacks = new List<BattleOutlawAttack>();
		currentActiveAbilityTurns = 0;
		IsPassiveAbilityApplied = false;
	}
	
	public int Index { get; private set; }
	public Outlaw _Outlaw { get; private set; }
	public bool IsLeader { get; private set; }
	public List<BattleOutlawAttack> Attacks { get; private set; }
	
	public int AttackDamage
	{
		get
		{
			int result = 0;
			
			foreach(BattleOutlawAttack attack in Attacks)
			{
				result += attack.Damage;
			}
			
			return result;
		}
	}
	
	public bool HasActiveAbility { get { return _Outlaw._Outlaw._activeAbility != null; } }
	/// <summary>
	/// True once the counter reaches ActiveAbilityTurns, e.g. with 3 turns needed it becomes true
	/// when the counter is 3 (3 &gt; 2).
	/// </summary>
	public bool IsActiveAbilityCharged { get { return currentActiveAbilityTurns > _Outlaw.ActiveAbilityTurns - 1; } }
	public int PendingActiveAbilityTurns { get { return _Outlaw.ActiveAbilityTurns - currentActiveAbilityTurns; } }
	public bool IsPassiveAbilityApplied { get; private set; }
	
	public void ResetAttacks()
	{
		Attacks.Clear();
	}
	
	public void AddAttack(BattleOutlawAttack attack)
	{
		// Only the first list entry ever holds damage: later attacks add their damage to it, and a
		// MULTI attack turns a SINGLE entry into MULTI.
		if(Attacks.Count > 0)
		{
			if(Attacks[0]._Type == BattleOutlawAttackType.SINGLE && attack._Type == BattleOutlawAttackType.MULTI)
			{
				Attacks[0].SetType(BattleOutlawAttackType.MULTI);
			}
			
			Attacks[0].AddDamage(attack.Damage);
		}
		else
		{
			Attacks.Add(attack);
		}
	}
	
	public void ApplyCombo(int combo)
	{
		foreach(BattleOutlawAttack attack in Attacks)
		{
			attack.ApplyCombo(combo);
		}
	}
	
	public void ResetActiveAbilityTurns()
	{
		currentActiveAbilityTurns = 0;
	}
	
	public void NextTurn()
	{
		// Read before incrementing so the ready event and sound fire only on the turn the charge
		// completes, not on every turn after it.
		bool prevActiveAbilityCharged = IsActiveAbilityCharged;
		
		if(currentActiveAbilityTurns < _Outlaw.ActiveAbilityTurns)
		{
			currentActiveAbilityTurns ++;
		}
		
		if(IsActiveAbilityCharged && !prevActiveAbilityCharged)
		{
			EventManager.DispatchEvent(this, "BattleViewEvent.ACTIVE_ABILITY_READY", null);
			AudioManager.Instance.PlayEffect("sfx_ability_ready", false);
		}
        
        // Walks backwards because timed-out entries are removed from the list inside the loop.
        for (int i=specialAbilityAttributes.Count - 1; i >= 0; i--)
		{
			SpecialAbilityAttribute specialAbilityAttribute = specialAbilityAttributes[i];
			
			if(!specialAbilityAttribute.IsPermanent)
			{
				specialAbilityAttribute.NextTurn();
				
				if(specialAbilityAttribute.IsTimedOut)
				{
					specialAbilityAttributes.Remove(specialAbilityAttribute);
					// After removal, the outlaw's values for this type are reset and rebuilt from
					// the attributes of that type still held.
					UpdateSpecialAbilitiesWithAttributeType(specialAbilityAttribute._Type);
				}
			}
		}
	}
	
	public void ApplySpecialAbilityAttribute(SpecialAbilityAttribute attribute)
	{
		// Only the first passive attribute is accepted; once IsPassiveAbilityApplied is set, later
		// passive ones are ignored, while non-passive ones always pass.
		if(!attribute.Passive || !IsPassiveAbilityApplied)
		{
			if(attribute.Passive)
			{
				IsPassiveAbilityApplied = true;
			}
			
			if(attribute.IsConsumable)
			{
				_Outlaw.ApplySpecialAbilityAttribute(attribute);
			}
			else
			{
				specialAbilityAttributes.Add(attribute);
				UpdateSpecialAbilitiesWithAttributeType(attribute._Type);
			}
		}
	}
	
	private void UpdateSpecialAbilitiesWithAttributeType(string type)
	{
		_Outlaw.ResetSpecialAbilityForAttributeType(type);
        
        List<SpecialAbilityAttribute> specialAbilityAttributes = GetSpecialAbilityAttributeWithType(type);
        
        foreach(SpecialAbilityAttribute attr in specialAbilityAttributes)
        {
            _Outlaw.ApplySpecialAbilityAttribute(attr);
        }
	}
	
	private List<SpecialAbilityAttribute> GetSpecialAbilityAttributeWithType(string type)
	{
		List<SpecialAbilityAttribute> matchingAttributes = new List<SpecialAbilityAttribute>();
		
		foreach(SpecialAbilityAttribute attribute in specialAbilityAttributes)
		{
			if(attribute._Type == type)
			{
				matchingAttributes.Add(attribute);
			}
		}
		
		return matchingAttributes;
	}
    
    /// <summary>
    /// Returns the live list rather than a copy, so changes made by callers affect the attributes
    /// that NextTurn ages.
    /// </summary>
    public List<SpecialAbilityAttribute> GetSpecialAbilityAttributes()
    {
        return specialAbilityAttributes;
    }
}
