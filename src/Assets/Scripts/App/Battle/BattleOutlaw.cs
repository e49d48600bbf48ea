/*
 * Tracks the battle state of enemy outlaws and lets a battle pick targets among them. Each enemy
 * holds HP clamped to its outlaw's maximum, an armor value and an attack countdown that cycles
 * through a list of turn waits. NextTurn advances the countdown until IsReadyToAttack holds, and
 * ResetAttackTurns then moves on to the next wait. Non-consumable special-ability attributes are
 * kept and stat values are rebuilt from them per type, while consumable ones take effect once. The
 * group wraps the enemy array with a selection index, alive and dead queries, and a broadcast that
 * gives each living enemy its own clone of an attribute.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleEnemyOutlaw
{
    public int Index { get; private set; }
    public Outlaw _Outlaw { get; private set; }

    private int hP;
    /// <summary>
    /// The setter clamps to the range 0 to _Outlaw.HP, so with a maximum of 100 a value of 120 is
    /// stored as 100 and -5 as 0. Every HP change, including consumable ADD and MUL effects, goes
    /// through this clamp.
    /// </summary>
    public int HP
    {
        get
        {
            return hP;
        }
        set
        {
            hP = value;
            if(hP < 0) {
                hP = 0;
            }
            if(hP > _Outlaw.HP) {
                hP = _Outlaw.HP;
            }
        }
    }
    /// <summary>
    /// Remaining health as a fraction of the maximum, for example 25 of 100 gives 0.25.
    /// </summary>
    public float HPFill
    {
        get
        {
            return (float)hP / (float)_Outlaw.HP;
        }
    }

    /// <summary>
    /// Turn waits used in order and then restarted from the first entry. The constructor reads
    /// entry 0, so the array needs at least one element.
    /// </summary>
    private int[] attackTurnsList;

    public int Armor { get; private set; }

    /// <summary>
    /// currentAttackTurn is the wait for the present cycle, and currentAttackTurnsPassed counts
    /// turns toward it.
    /// </summary>
    private int currentAttackTurn;
    private int currentAttackTurnsPassed;
    private int attackTurnIndex;
    /// <summary>
    /// Baseline armor from construction, which "ARM" attributes are recomputed from and which
    /// ArmorModifier compares against.
    /// </summary>
    private int originalArmor;

    private SMActiveAbility[] activeAbilities;
    private float[] activeAbilityWeights;
    private List<SpecialAbilityAttribute> specialAbilityAttributes = new List<SpecialAbilityAttribute>();

    public bool IsAlive
    {
        get
        {
            return hP > 0;
        }
    }

    public bool IsReadyToAttack
    {
        get
        {
            return currentAttackTurnsPassed >= currentAttackTurn;
        }
    }

    /// <summary>
    /// Turns still to wait. For example, a wait of 3 with 1 turn passed gives 2, and it reaches 0
    /// once the enemy is ready.
    /// </summary>
    public int PendingAttackTurns
    {
        get
        {
            return currentAttackTurn - currentAttackTurnsPassed;
        }
    }

    /// <summary>
    /// Armor change caused by attributes, for example a baseline of 10 raised to 15 by an ADD 5
    /// gives 5.
    /// </summary>
    public int ArmorModifier
    {
        get
        {
            return Armor - originalArmor;
        }
    }

    /// <summary>
    /// Starts at full HP with the first wait of attackTurnsList active and no turns passed.
    /// </summary>
    public BattleEnemyOutlaw(int index, Outlaw outlaw, int armor, int[] attackTurnsList, SMActiveAbility[] activeAbilities, float[] activeAbilityWeights)
    {
        Index = index;
        _Outlaw = outlaw;
        Armor = armor;
        originalArmor = Armor;
        this.attackTurnsList = attackTurnsList;
        this.activeAbilities = activeAbilities;
        this.activeAbilityWeights = activeAbilityWeights;
        hP = outlaw.HP;
        attackTurnIndex = 0;
        currentAttackTurnsPassed = 0;
        currentAttackTurn = attackTurnsList[attackTurnIndex];
    }

    /// <summary>
    /// Called after an attack. It clears the counter and advances to the next wait, wrapping
    /// around. For example, with waits [2, 3] and index 1, the index returns to 0 and the next wait
    /// is 2.
    /// </summary>
    public void ResetAttackTurns()
    {
        currentAttackTurnsPassed = 0;
        attackTurnIndex++;
        if(attackTurnIndex >= attackTurnsList.Length) {
            attackTurnIndex = 0;
        }
        currentAttackTurn = attackTurnsList[attackTurnIndex];
    }

    /// <summary>
    /// The counter stops at the current wait, so extra turns while ready do not carry over into the
    /// next cycle.
    /// </summary>
    public void NextTurn()
    {
        if(currentAttackTurnsPassed < currentAttackTurn) {
            currentAttackTurnsPassed++;
        }
    }

    /// <summary>
    /// Counts down each timed attribute once per turn. The loop runs backwards so that removing an
    /// entry does not skip the one after it. After a removal the stat for that type is rebuilt from
    /// the attributes that remain.
    /// </summary>
    public void HandleAbilityTurn()
    {
        for(int i = specialAbilityAttributes.Count - 1; i >= 0; i--) {
            SpecialAbilityAttribute attribute = specialAbilityAttributes[i];
            if(!attribute.IsPermanent) {
                attribute.NextTurn();
                if(attribute.IsTimedOut) {
                    specialAbilityAttributes.Remove(attribute);
                    UpdateSpecialAbilitiesWithAttributeType(attribute._Type);
                }
            }
        }
    }

    /// <summary>
    /// Non-consumable attributes are stored and their stat is rebuilt. Consumable ones act once and
    /// are not kept. "HP" changes HP through the clamped setter, for example MUL 0.5 on 90 HP gives
    /// 45, and any other type goes to _Outlaw.
    /// </summary>
    public void ApplySpecialAbilityAttribute(SpecialAbilityAttribute attribute)
    {
        if(!attribute.IsConsumable) {
            specialAbilityAttributes.Add(attribute);
            UpdateSpecialAbilitiesWithAttributeType(attribute._Type);
        }
        else {
            switch(attribute._Type) {
                case "HP":
                    switch(attribute.Operation) {
                        case SpecialAbilityOperationType.SET:
                            HP = (int)attribute.Value;
                            break;
                        case SpecialAbilityOperationType.ADD:
                            HP += (int)attribute.Value;
                            break;
                        case SpecialAbilityOperationType.MUL:
                            HP = Mathf.RoundToInt(HP * attribute.Value);
                            break;
                    }
                    break;
                default:
                    _Outlaw.ApplySpecialAbilityAttribute(attribute);
                    break;
            }
        }
    }

    /// <summary>
    /// Resets the stat for a type to its baseline, then reapplies every stored attribute of that
    /// type in insertion order. Order matters: with a base armor of 10, ADD 5 followed by MUL 2
    /// gives 30, but MUL 2 followed by ADD 5 gives 25.
    /// </summary>
    private void UpdateSpecialAbilitiesWithAttributeType(string type)
    {
        switch(type) {
            case "ARM":
                Armor = originalArmor;
                break;
            default:
                _Outlaw.ResetSpecialAbilityForAttributeType(type);
                break;
        }

        List<SpecialAbilityAttribute> attributes = GetSpecialAbilityAttributeWithType(type);
        foreach(SpecialAbilityAttribute attribute in attributes) {
            switch(attribute._Type) {
                case "ARM":
                    switch(attribute.Operation) {
                        case SpecialAbilityOperationType.SET:
                            Armor = (int)attribute.Value;
                            break;
                        case SpecialAbilityOperationType.ADD:
                            Armor += (int)attribute.Value;
                            break;
                        case SpecialAbilityOperationType.MUL:
                            Armor = Mathf.RoundToInt(Armor * attribute.Value);
                            break;
                    }
                    break;
                default:
                    _Outlaw.ApplySpecialAbilityAttribute(attribute);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns a new list, so callers may change it without altering the stored attributes.
    /// </summary>
    private List<SpecialAbilityAttribute> GetSpecialAbilityAttributeWithType(string type)
    {
        List<SpecialAbilityAttribute> list = new List<SpecialAbilityAttribute>();
        foreach(SpecialAbilityAttribute attribute in specialAbilityAttributes) {
            if(attribute._Type == type) {
                list.Add(attribute);
            }
        }
        return list;
    }

    /// <summary>
    /// Offers an ability only when no attributes are active and both arrays are present, non-empty
    /// and the same length. Each ability in turn is picked if a draw from RandomUtils.ValueSingle
    /// falls below its weight. The first hit wins, so earlier entries are checked first, and if
    /// none hits the result is null.
    /// </summary>
    public SMActiveAbility GetActiveAbilityOrNull()
    {
        if(specialAbilityAttributes.Count == 0 && activeAbilities != null && activeAbilityWeights != null && activeAbilities.Length > 0 && activeAbilities.Length == activeAbilityWeights.Length) {
            for(int i = 0; i < activeAbilities.Length; i++) {
                if(RandomUtils.ValueSingle() < activeAbilityWeights[i]) {
                    return activeAbilities[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the live list itself, so changes made by the caller change this enemy's attributes.
    /// </summary>
    public List<SpecialAbilityAttribute> GetSpecialAbilityAttributes()
    {
        return specialAbilityAttributes;
    }
}

public class BattleEnemyOutlawGroup
{
    public BattleEnemyOutlaw[] Outlaws { get; private set; }
    public BattleEnemyOutlaw SelectedOutlaw { get; private set; }

    private int selectedOutlawIndex;
    /// <summary>
    /// Setting -1 clears SelectedOutlaw. Any other value indexes Outlaws directly, without a range
    /// check.
    /// </summary>
    public int SelectedOutlawIndex
    {
        get
        {
            return selectedOutlawIndex;
        }
        set
        {
            selectedOutlawIndex = value;
            SelectedOutlaw = selectedOutlawIndex != -1 ? Outlaws[selectedOutlawIndex] : null;
            if(selectedOutlawIndex != -1) {
                LastSelectedOutlawIndex = selectedOutlawIndex;
            }
        }
    }
    /// <summary>
    /// Holds the most recent index other than -1, so it survives the selection being cleared.
    /// </summary>
    public int LastSelectedOutlawIndex { get; private set; }

    /// <summary>
    /// Selects the first enemy, so the array must not be empty.
    /// </summary>
    public BattleEnemyOutlawGroup(BattleEnemyOutlaw[] outlaws)
    {
        Outlaws = outlaws;
        SelectedOutlawIndex = 0;
    }

    /// <summary>
    /// Returns null for indices outside the array rather than throwing.
    /// </summary>
    public BattleEnemyOutlaw GetOutlaw(int index)
    {
        if(index >= 0 && index < Outlaws.Length) {
            return Outlaws[index];
        }
        return null;
    }

    public List<int> GetAliveOutlawIndexes()
    {
        List<int> aliveIndexes = new List<int>();
        for(int i = 0, l = Outlaws.Length; i < l; i++) {
            if(Outlaws[i].IsAlive) {
                aliveIndexes.Add(i);
            }
        }
        return aliveIndexes;
    }

    /// <summary>
    /// Matches by element Id through the outlaw's static definition, not by reference.
    /// </summary>
    public List<int> GetAliveOutlawIndexes(SMElement element)
    {
        List<int> aliveIndexes = new List<int>();
        for(int i = 0, l = Outlaws.Length; i < l; i++) {
            if(Outlaws[i].IsAlive && Outlaws[i]._Outlaw._Outlaw._element.Id == element.Id) {
                aliveIndexes.Add(i);
            }
        }
        return aliveIndexes;
    }

    public List<int> GetDeadOutlawIndexes()
    {
        List<int> deadIndexes = new List<int>();
        for(int i = 0, l = Outlaws.Length; i < l; i++) {
            if(!Outlaws[i].IsAlive) {
                deadIndexes.Add(i);
            }
        }
        return deadIndexes;
    }

    /// <summary>
    /// Picks uniformly among living enemies. For example, with 3 alive and a draw of 0.7,
    /// floor(2.1) = 2 selects the third living index. Returns -1 when none are alive.
    /// </summary>
    public int GetRandomAliveOutlawIndex()
    {
        List<int> aliveIndexes = GetAliveOutlawIndexes();
        int aliveCount = aliveIndexes.Count;
        return aliveCount > 0 ? aliveIndexes[Mathf.FloorToInt(aliveCount * RandomUtils.ValueSingle())] : -1;
    }

    /// <summary>
    /// An index at or past the end of the array gives false.
    /// </summary>
    public bool IsAliveOutlaw(int index)
    {
        return index < Outlaws.Length && Outlaws[index].IsAlive;
    }

    /// <summary>
    /// Each living enemy gets its own clone, so turn counts run separately per enemy. Dead enemies
    /// are skipped, and a null elements list applies the attribute to every living enemy.
    /// </summary>
    public void ApplySpecialAbilityAttribute(SpecialAbilityAttribute attribute, List<SMElement> elements = null)
    {
        foreach(BattleEnemyOutlaw outlaw in Outlaws) {
            if(outlaw.IsAlive) {
                if(elements == null || elements.Contains(outlaw._Outlaw._Outlaw._element)) {
                    outlaw.ApplySpecialAbilityAttribute(attribute.Clone());
                }
            }
        }
    }
}
