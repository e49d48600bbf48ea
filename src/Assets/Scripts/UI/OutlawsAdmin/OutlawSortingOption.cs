// How outlaw cards are sorted; stored as an int in PlayerPrefs, where an absent key reads as None.
public enum OutlawSortingOption
{
	None = 0,
	Rank,
	Attack,
	Defence,
	Health,
	Recovery,
	Rarity,
	SpaceCost,
	Element
}
