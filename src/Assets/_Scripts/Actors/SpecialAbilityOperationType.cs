// How a special ability's value changes an attribute: replaces it, adds to it or multiplies it.
public enum SpecialAbilityOperationType
{
	SET,
	ADD,
	MUL
}
