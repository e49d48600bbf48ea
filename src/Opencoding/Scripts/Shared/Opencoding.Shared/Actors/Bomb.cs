/*
 * Records a grid item and its cell, with the column as X and the row as Y of a Vector2.
 */
using UnityEngine;

public class Bomb
{
	public Bomb(GridItem item, int column, int row)
	{
		Item = item;
		Position = new Vector2(column, row);
	}
	
	public GridItem Item { get; private set; }
	public Vector2 Position { get; private set; }
	public bool IsElementType { get{ return Item._Type == GridItemType.ELEMENT; } }
	/// <summary>
	/// The as-cast yields null for an item that is not a GridBombItem, so reading Element on such
	/// an item throws NullReferenceException.
	/// </summary>
	public SMElement Element { get{ return (Item as GridBombItem).Element; } }
}
