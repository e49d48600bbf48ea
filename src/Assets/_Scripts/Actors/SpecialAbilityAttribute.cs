/// <summary>
/// Describes one stat modifier from a special ability: the stat it targets, a value, an operation
/// (set, add or multiply), a duration in turns and whether it is passive. The string-operation
/// constructor maps each operation code to its operation. For the percent codes it also turns the
/// value into an amount of the source outlaw's matching stat. A duration of 0 or less marks the
/// attribute permanent; otherwise NextTurn counts turns until IsTimedOut. HP attributes are
/// consumable, and Clone copies everything but the turn count, so each holder ages its own copy.
/// </summary>
public class SpecialAbilityAttribute
{
	public const string ATTACK = "ATK";
	public const string DEFENSE = "DEF";
	public const string RECOVERY = "RCV";
	public const string ARMOR = "ARM";
	public const string HP = "HP";
	
	public SpecialAbilityAttribute(string type, float value, string operationId, int duration, bool passive, Outlaw outlaw)
	{
		_Type = type;
		Value = value;
		Duration = duration;
		Passive = passive;
		_Outlaw = outlaw;
		
		// An unrecognised code leaves Operation at the enum's default value and Value as given.
		switch(operationId)
		{
			case "SET":
				Operation = SpecialAbilityOperationType.SET;
				break;
			case "ADD":
				Operation = SpecialAbilityOperationType.ADD;
				break;
			case "MUL":
				Operation = SpecialAbilityOperationType.MUL;
				break;
			
			// Percent codes scale the source outlaw's stat, e.g. SET_HP_PER with value 0.2 and
			// outlaw HP 500 sets Value to 100.
			case "SET_HP_PER":
				Operation = SpecialAbilityOperationType.SET;
				Value = outlaw.HP * value;
				break;
			case "SET_ATK_PER":
				Operation = SpecialAbilityOperationType.SET;
				Value = outlaw.Attack * value;
				break;
			case "SET_DEF_PER":
				Operation = SpecialAbilityOperationType.SET;
				Value = outlaw.Defense * value;
				break;
			case "SET_RCV_PER":
				Operation = SpecialAbilityOperationType.SET;
				Value = outlaw.Recovery * value;
				break;
				
			case "ADD_HP_PER":
				Operation = SpecialAbilityOperationType.ADD;
				Value = outlaw.HP * value;
				break;
			case "ADD_ATK_PER":
				Operation = SpecialAbilityOperationType.ADD;
				Value = outlaw.Attack * value;
				break;
			case "ADD_DEF_PER":
				Operation = SpecialAbilityOperationType.ADD;
				Value = outlaw.Defense * value;
				break;
			case "ADD_RCV_PER":
				Operation = SpecialAbilityOperationType.ADD;
				Value = outlaw.Recovery * value;
				break;
				
			case "MUL_HP_PER":
				Operation = SpecialAbilityOperationType.MUL;
				Value = outlaw.HP * value;
				break;
			case "MUL_ATK_PER":
				Operation = SpecialAbilityOperationType.MUL;
				Value = outlaw.Attack * value;
				break;
			case "MUL_DEF_PER":
				Operation = SpecialAbilityOperationType.MUL;
				Value = outlaw.Defense * value;
				break;
			case "MUL_RCV_PER":
				Operation = SpecialAbilityOperationType.MUL;
				Value = outlaw.Recovery * value;
				break;
		}
		
		IsPermanent = duration <= 0;
	}
	
	public SpecialAbilityAttribute(string type, float value, SpecialAbilityOperationType operation, int duration, bool passive, Outlaw outlaw)
	{
		_Type = type;
		Value = value;
		Operation = operation;
		Duration = duration;
		Passive = passive;
		_Outlaw = outlaw;
		
		IsPermanent = duration <= 0;
	}
	
	/// <summary>
	/// Turns elapsed, starting at 0 and capped at Duration by NextTurn; Clone does not copy it.
	/// </summary>
	private int currentTurns;
	
	public string _Type { get; private set; }
	public float Value { get; private set; }
	public SpecialAbilityOperationType Operation { get; private set; }
	public int Duration { get; private set; }
	public bool Passive { get; private set; }
	public Outlaw _Outlaw { get; private set; }
	public bool IsPermanent { get; private set; }
	public bool IsConsumable { get{ return _Type == HP; } }
	public int PendingTurns { get { return Duration - currentTurns; } }
	/// <summary>
	/// Also true for permanent attributes, whose Duration is 0 or less, so callers check
	/// IsPermanent before relying on it.
	/// </summary>
	public bool IsTimedOut { get { return PendingTurns <= 0; } }
	
	public void NextTurn()
	{
		if(currentTurns < Duration)
		{
			currentTurns ++;
		}
	}
	
	public SpecialAbilityAttribute Clone()
	{
		return new SpecialAbilityAttribute(_Type, Value, Operation, Duration, Passive, _Outlaw);
	}
}
