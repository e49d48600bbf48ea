using System.Collections.Generic;

/// <summary>
/// Badge counts (roosters) per category, kept in memory for the run.
/// </summary>
public static class RoosterManager
{
	private static Dictionary<RoosterCategory, int> roosters = new Dictionary<RoosterCategory, int>();

	////////////////////
	// ROOSTER METHODS
	////////////////////

	public static int GetRooster(RoosterCategory category)
	{
		int count;
		RoosterManager.roosters.TryGetValue(category, out count);
		return count;
	}

	public static void SetRooster(RoosterCategory category, int count)
	{
		RoosterManager.roosters[category] = count;
	}

	/// <summary>
	/// Turns a badge on (count 1) or off (count 0).
	/// </summary>
	public static void SetRooster(RoosterCategory category, bool on = true)
	{
		RoosterManager.roosters[category] = on ? 1 : 0;
	}

	public static void IncrementRooster(RoosterCategory category, int amount)
	{
		RoosterManager.roosters[category] = RoosterManager.GetRooster(category) + amount;
	}

	public static void ClearRooster(RoosterCategory category)
	{
		RoosterManager.roosters[category] = 0;
	}
}
