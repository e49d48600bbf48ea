// The lottery machine being played; passed to the machine scene as an int.
public enum MachineType
{
	BASIC,
	PREMIUM,
	basic = BASIC
}
