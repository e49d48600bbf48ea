/// <summary>
/// Groups string constants for three drop types and three drop subtypes; instances carry no state.
/// </summary>
public class MachineDropType {
	public const string DROP_TYPE_CURRENCY = "Currency";
	public const string DROP_TYPE_OUTLAW = "Outlaw";
	public const string DROP_TYPE_SPIN = "Spin";

	public const string DROP_SUBTYPE_OIL = "Oil";
	public const string DROP_SUBTYPE_COBALT = "Cobalt";
	public const string DROP_SUBTYPE_RARITY = "Rarity";

	public MachineDropType()
	{
	}
}
