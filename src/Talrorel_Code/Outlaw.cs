/*
 * Holds one outlaw's battle stats. The constructors derive level-scaled or stored values from
 * static model data and keep a copy of the starting attack, defense and recovery. Special-ability
 * attributes then adjust the live stats, the *Modifier properties report how far each live stat
 * has moved from that copy, and the reset method restores it per stat type. Every stat setter
 * clamps negatives to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class Outlaw
{
	private int hP;
	private int attack;
	private int defense;
	private int recovery;
	/// <summary>
	/// Baselines captured at construction; the modifiers and resets measure against these, and
	/// nothing else writes them.
	/// </summary>
	private int originalAttack;
	private int originalDefense;
	private int originalRecovery;
	
	private static Dictionary<string, int> statsFilter;
	private static Dictionary<string, int> abilityStatsFilter;
	
	public Outlaw(SMOutlaw outlaw, int level, int activeAbilityLevel)
	{
		_Outlaw = outlaw;
		Level = level;
		
		// Fraction of the way from levelBase to levelCap. Example: base 1, cap 11, level 6 gives 5
		// * 0.1 = 0.5, so an HP range of 100 to 300 yields 100 + 200 * 0.5 = 200.
		float percent = (level - outlaw.levelBase) * (1.0f / (outlaw.levelCap - outlaw.levelBase));
		
		HP = outlaw.hPBase + Mathf.RoundToInt((outlaw.hPMax - outlaw.hPBase) * percent);
		Attack = outlaw.attBase + Mathf.RoundToInt((outlaw.attMax - outlaw.attBase) * percent);
		Defense = outlaw.defBase + Mathf.RoundToInt((outlaw.defMax - outlaw.defBase) * percent);
		Recovery = outlaw.rcvBase + Mathf.RoundToInt((outlaw.rcvMax - outlaw.rcvBase) * percent);
		// Captured after the scaled values are set, so every modifier reads 0 on a fresh outlaw.
		originalAttack = Attack;
		originalDefense = Defense;
		originalRecovery = Recovery;
		
		if(_Outlaw._activeAbility != null)
		{
			// Each ability level removes one turn, floored at minTurns: base 10, level 3, minimum
			// 8 gives max(7, 8) = 8.
			ActiveAbilityTurns = Mathf.Max(_Outlaw._activeAbility.baseTurns - activeAbilityLevel, _Outlaw._activeAbility.minTurns);
		}
		else
		{
			ActiveAbilityTurns = int.MaxValue;
		}
	}
	
	/// <summary>
	/// Takes HP, attack and defense exactly as stored on the drop entry and only scales recovery by
	/// level; ActiveAbilityTurns is not assigned, so it keeps its default of 0.
	/// </summary>
	public Outlaw(SMDropPoolOutlaw dropPoolOutlaw)
	{		
		_Outlaw = dropPoolOutlaw._outlaw;
		Level = dropPoolOutlaw.level;
		HP = dropPoolOutlaw.hP;
		Attack = dropPoolOutlaw.attack;
		Defense = dropPoolOutlaw.defense;
		originalAttack = Attack;
		originalDefense = Defense;
		
		float percent = (Level - _Outlaw.levelBase) * (1.0f / (_Outlaw.levelCap - _Outlaw.levelBase));
		
		Recovery = _Outlaw.rcvBase + Mathf.RoundToInt((_Outlaw.rcvMax - _Outlaw.rcvBase) * percent);
		originalRecovery = Recovery;
	}
	
	public SMOutlaw _Outlaw { get; private set; }

	public int HP
	{
		get
		{
			return hP;
		}
		set
		{
			hP = value;
			if(hP < 0)
			{
				hP = 0;
			}
		}
	}

	public int Level
	{
		get;
		private set;
	}

	public int Attack
	{
		get
		{
			return attack;
		}
		set
		{
			attack = value;
			if(attack < 0)
			{
				attack = 0;
			}
		}
	}

	/// <summary>
	/// Live attack minus the baseline: after a MUL of 1.5 on 150 attack, this reads 225 - 150 = 75.
	/// </summary>
	public int AttackModifier
	{
		get
		{
			return attack - originalAttack;
		}
	}

	public int Defense
	{
		get
		{
			return defense;
		}
		set
		{
			defense = value;
			if(defense < 0)
			{
				defense = 0;
			}
		}
	}

	public int DefenseModifier
	{
		get
		{
			return defense - originalDefense;
		}
	}


	public int Recovery
	{
		get
		{
			return recovery;
		}
		set
		{
			recovery = value;
			if(recovery < 0)
			{
				recovery = 0;
			}
		}
	}

	public int RecoveryModifier
	{
		get
		{
			return recovery - originalRecovery;
		}
	}

	public int ActiveAbilityTurns
	{
		get;
		private set;
	}

	/// <summary>
	/// Dispatches on the stat code and then on the operation; unknown codes or operations change
	/// nothing. SET and ADD truncate the float value to int, MUL rounds the product, and the
	/// setters clamp below zero, so 5 attack with ADD -10 ends at 0.
	/// </summary>
	public void ApplySpecialAbilityAttribute(SpecialAbilityAttribute attribute)
	{
		switch(attribute._Type)
		{
			case "ATK":
			{
				switch(attribute.Operation)
				{
					case SpecialAbilityOperationType.SET:
					{
						Attack = ((int)attribute.Value);
						break;
					}
					case SpecialAbilityOperationType.ADD:
					{
						Attack += ((int)attribute.Value);
						break;
					}
					case SpecialAbilityOperationType.MUL:
					{
						Attack = Mathf.RoundToInt(Attack * attribute.Value);
						break;
					}
				}
				break;
			}
			case "DEF":
			{
				switch(attribute.Operation)
				{
					case SpecialAbilityOperationType.SET:
					{
						Defense = ((int)attribute.Value);
						break;
					}
					case SpecialAbilityOperationType.ADD:
					{
						Defense += ((int)attribute.Value);
						break;
					}
					case SpecialAbilityOperationType.MUL:
					{
						Defense = Mathf.RoundToInt(Defense * attribute.Value);
						break;
					}
				}
				break;
			}
			case "HP":
			{
				switch(attribute.Operation)
				{
					case SpecialAbilityOperationType.SET:
					{
						HP = ((int)attribute.Value);
						break;
					}
					case SpecialAbilityOperationType.ADD:
					{
						HP += ((int)attribute.Value);
						break;
					}
					case SpecialAbilityOperationType.MUL:
					{
						HP = Mathf.RoundToInt(HP * attribute.Value);
						break;
					}
				}
				break;
			}
			case "RCV":
			{
				switch(attribute.Operation)
				{
					case SpecialAbilityOperationType.SET:
					{
						Recovery = ((int)attribute.Value);
						break;
					}
					case SpecialAbilityOperationType.ADD:
					{
						Recovery += ((int)attribute.Value);
						break;
					}
					case SpecialAbilityOperationType.MUL:
					{
						Recovery = Mathf.RoundToInt(Recovery * attribute.Value);
						break;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Covers ATK, DEF and RCV only; HP and any other code leave the stats as they are.
	/// </summary>
	public void ResetSpecialAbilityForAttributeType(string type)
	{
		switch(type)
		{
			case "ATK":
			{
				Attack = originalAttack;
				break;
			}
			case "DEF":
			{
				Defense = originalDefense;
				break;
			}
			case "RCV":
			{
				Recovery = originalRecovery;
				break;
			}
		}
	}
}
