/*
 * Holds the player's battle party keyed by index and a shared HP pool equal to the sum of every
 * member's HP at construction. The constructor publishes itself through the static Instance, which
 * Destroy clears. Damage, healing and HP attributes change only the pool, clamped between 0 and
 * the starting total. Other attributes, combos and turn advances are passed on to each member,
 * optionally filtered by element.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleOutlawGroup
{
	/// <summary>
	/// Set by the most recent constructor and cleared by Destroy.
	/// </summary>
	public static BattleOutlawGroup Instance;
	
	/// <summary>
	/// Sum of member HP when the group was built; it is the upper bound for totalHP and the divisor
	/// for HPFill.
	/// </summary>
	private int initialTotalHP;
	private int totalHP;

	public BattleOutlawGroup(Dictionary<int,BattleOutlaw> outlaws)
	{
		Instance = this;

		Outlaws = outlaws;
		
		initialTotalHP = 0;
		
		foreach(BattleOutlaw outlaw in Outlaws.Values)
		{
			initialTotalHP += outlaw._Outlaw.HP;
		}
		
		totalHP = initialTotalHP;
	}
	
    public Dictionary<int,BattleOutlaw> Outlaws { get; private set; }
	
	public int TotalHP
	{
		get
		{
			return totalHP;
		}
		set
		{
			totalHP = value;
			
			//0 <= totalHP <= initialTotalHP
			if(totalHP < 0)
			{
				totalHP = 0;
			}
			if(totalHP > initialTotalHP)
			{
				totalHP = initialTotalHP;
			}
		}
	}
	/// <summary>
	/// Fraction of the pool left, from 0 to 1, e.g. 450 of 600 gives 0.75.
	/// </summary>
	public float HPFill { get { return TotalHP / (float)initialTotalHP; } }
	public bool IsAlive { get { return totalHP > 0; } }
	public float AverageAttack
	{
		get
		{
			float average = 0;
			
			foreach(BattleOutlaw outlaw in Outlaws.Values)
			{
				average += outlaw._Outlaw.Attack;
			}
			
			average /= Outlaws.Count;
			
			return average;
		}
	}
	
	public float AverageDefense
	{
		get
		{
			float average = 0;
			
			foreach(BattleOutlaw outlaw in Outlaws.Values)
			{
				average += outlaw._Outlaw.Defense;
			}
			
			average /= Outlaws.Count;
			
			return average;
		}
	}

    public float TotalRecovery
    {
        get
        {
			 float result = 0;
			
			foreach(BattleOutlaw outlaw in Outlaws.Values)
			{
				result += outlaw._Outlaw.Recovery;
			}
			
			return result;
        }
    }
    
    public BattleOutlaw GetOutlaw(int index)
    {
        return Outlaws[index];
    }
    
    public List<int> GetOutlawIndexes()
    {
        List<int> indexes = new List<int>();
        
        foreach(int index in Outlaws.Keys)
        {
            indexes.Add(index);
        }
        
        return indexes;
    }

    public List<int> GetOutlawIndexes(SMElement element)
    {
        List<int> indexes = new List<int>();

        foreach(int index in Outlaws.Keys)
        {
            BattleOutlaw outlaw = Outlaws[index];
            if(outlaw._Outlaw._Outlaw._element.Id == element.Id)
            {
                indexes.Add(index);
            }
        }

        return indexes;
    }
	
	public void IncreaseHP(int hP)
	{
		TotalHP += hP;
	}
	
	public void DecreaseHP(int hP)
	{
        TotalHP -= hP;
        
        // Before the tutorial is complete a lethal hit leaves 1 HP, so IsAlive stays true.
        if(TotalHP <= 0 && !AppModel.Instance._User.TutorialComplete)
        {
            TotalHP = 1;
        }
	}
	
	public void ResetHP()
	{
		// Writes the field directly, skipping the setter's clamp, which the starting total already
		// satisfies.
		totalHP = initialTotalHP;
	}
	
	public void ApplyCombo(int combo)
	{
		foreach(BattleOutlaw outlaw in Outlaws.Values)
		{
			outlaw.ApplyCombo(combo);
		}
	}
    
    public void InitializeForEncounter()
	{
	}
	
	public void NextTurn()
	{
		foreach(BattleOutlaw outlaw in Outlaws.Values)
		{
			outlaw.NextTurn();
		}
	}
	
	public void ApplySpecialAbilityAttribute(SpecialAbilityAttribute attribute, List<SMElement> elements=null)
	{
		// HP attributes act on the shared pool; every other type is cloned for each matching
		// member, so each member ages its own copy of the duration.
		switch(attribute._Type)
		{
		case SpecialAbilityAttribute.HP:
			switch(attribute.Operation)
			{
			case SpecialAbilityOperationType.SET:
				TotalHP = (int)attribute.Value;
				break;
			case SpecialAbilityOperationType.ADD:
				TotalHP += (int)attribute.Value;
				break;
			case SpecialAbilityOperationType.MUL:
				// e.g. 500 HP times 1.5 gives 750, which the setter then clamps to the starting
				// total.
				TotalHP = Mathf.RoundToInt(TotalHP * attribute.Value);
				break;
			}
			break;
		default:
			foreach(int index in Outlaws.Keys)
			{
				BattleOutlaw outlaw = Outlaws[index];
				
				// A null element list applies the attribute to all members; otherwise it applies
				// only to members whose outlaw's element is in the list.
				if(elements == null || elements.Contains(outlaw._Outlaw._Outlaw._element))
				{
                    outlaw.ApplySpecialAbilityAttribute(attribute.Clone());
				}
			}
			break;
		}
	}
	
	public void Destroy()
	{
		Instance = null;
	}
}
