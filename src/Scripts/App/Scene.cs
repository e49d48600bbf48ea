/// <summary>
/// The game's scenes. Each value is the scene's build index and the index of its SMScene entry.
/// </summary>
public enum Scene
{
	UNDEFINED = -1,
	MAIN = 0,
	AREA = 1,
	BATTLE = 2,
	MANAGEMENT = 3,
	SQUAD = 4,
	OUTLAW = 5,
	EVOLUTION = 6,
	FORGE = 7,
	LOTTERY = 8,
	MACHINE = 9,
	SHOP = 10,
	MISC = 11,
	SETTINGS = 12
}
