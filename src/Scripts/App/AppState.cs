/// <summary>
/// What the app is showing: the scene last asked for (same numbers as Scene), UNDEFINED until the main scene is ready.
/// </summary>
public enum AppState
{
	UNDEFINED = -1,
	MAIN_SCENE = 0,
	AREA_SCENE = 1,
	BATTLE_SCENE = 2,
	MANAGEMENT_SCENE = 3,
	SQUAD_SCENE = 4,
	OUTLAW_SCENE = 5,
	EVOLUTION_SCENE = 6,
	FORGE_SCENE = 7,
	LOTTERY_SCENE = 8,
	MACHINE_SCENE = 9,
	SHOP_SCENE = 10,
	MISC_SCENE = 11,
	SETTINGS_SCENE = 12
}
