// What fills a cell of the battle grid.
public enum GridItemType
{
	EMPTY,
	UNDEFINED,
	HEAL,
	ELEMENT,
	BOMB
}
