// What a can holds; the names are part of the can prefab paths (Shared/Can{type}, Shared/CanContent{type}).
public enum CanType
{
	XP,
	Oil,
	Cobalt,
	Infamy,
	Energy
}
