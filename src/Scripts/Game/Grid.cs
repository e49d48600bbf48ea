/*
 * Models a 6-column, 5-row match board. Its cells hold shared item instances: the EMPTY, UNDEFINED
 * and HEAL singletons, plus one element item and one bomb item per element, all built once by the
 * Grid constructor. Fill, FillNoMatches and FillFromTemplate place items; GetMatches reads runs of
 * like items; Fall drops items into the EMPTY cells below them; and Fill tops up whatever stays
 * EMPTY. Because every cell value is a shared instance, most checks compare items by reference.
 * The grid handles the view's switch event from construction until Destroy, and Save and Restore
 * keep one snapshot of the cells.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GridItem
{
	/// <summary>
	/// Shared singletons. GetMatches, Fall and the fill methods test cells with == against these
	/// exact instances, so code that clears or marks a cell should store these objects rather than
	/// new items of the same type.
	/// </summary>
	public static readonly GridItem EMPTY = new GridItem(GridItemType.EMPTY);
	public static readonly GridItem UNDEFINED = new GridItem(GridItemType.UNDEFINED);
	public static readonly GridItem HEAL = new GridItem(GridItemType.HEAL);
	
	public GridItemType _Type { get; private set; }
	
	public GridItem(GridItemType type)
	{
		_Type = type;
	}
	
	public override string ToString()
	{
		switch(_Type)
		{
		case GridItemType.EMPTY:
			return "GridItem.EMPTY";
		case GridItemType.UNDEFINED:
			return "GridItem.UNDEFINED";
		case GridItemType.HEAL:
			return "GridItem.HEAL";
		default:
			return "Unknown";
		}
	}
}

/// <summary>
/// Item for a normal element cell. The Grid constructor makes one per element, so any two cells of
/// the same element hold the same instance and match by reference.
/// </summary>
public class GridElementItem : GridItem
{
	public SMElement Element { get; private set; }
	
	public GridElementItem(SMElement element) : base(GridItemType.ELEMENT)
	{
		Element = element;
	}
	
	public override string ToString()
	{
		return Element.Id;
	}
}

/// <summary>
/// Bomb variant of an element cell. ItemsMatch treats it as equal to the element item of the same
/// SMElement, so a bomb extends an ordinary run of its element.
/// </summary>
public class GridBombItem : GridItem
{
	public SMElement Element { get; private set; }
	
	public GridBombItem(SMElement element) : base(GridItemType.BOMB)
	{
		Element = element;
	}
	
	public override string ToString()
	{
		return Element.Id;
	}
}

public class Grid
{
	public const int COLUMNS = 6;
	public const int ROWS = 5;
	public const int MIN_MATCH_ITEM_COUNT = 3;
	
	/// <summary>
	/// Threshold compared with the first random draw in GetRandomItem; a draw below it yields HEAL.
	/// </summary>
	private float healItemProbability;
	/// <summary>
	/// Indexed [column, row]. Fall moves items toward higher row indexes, ending at row ROWS - 1.
	/// </summary>
	private GridItem[,] items = new GridItem[COLUMNS, ROWS];
	/// <summary>
	/// Snapshot written by Save; Restore installs this array itself as the live items.
	/// </summary>
	private GridItem[,] itemBackup;
	
	/// <summary>
	/// Element and bomb items are keyed by element Id for the conversion methods and for bombs in
	/// Fill. The order of elementItemList decides which element a given random value picks in
	/// GetRandomItem.
	/// </summary>
	private Dictionary<string, GridElementItem> elementItems;
	private List<GridElementItem> elementItemList;
	private Dictionary<string, GridBombItem> bombItems;
	
	/// <summary>
	/// Counts the random draws made by GetRandomItem, two per call, alongside their running sum;
	/// RandomItemValuesSum / RandomItemCount is the mean draw.
	/// </summary>
	public int RandomItemCount { get; private set; }
	public double RandomItemValuesSum { get; private set; }
	
	public Grid(float healItemProbability, SMElement[] missionElements)
	{
		this.healItemProbability = healItemProbability;
		
		elementItems = new Dictionary<string, GridElementItem>();
		elementItemList = new List<GridElementItem>();
		bombItems = new Dictionary<string, GridBombItem>();
		
		// Without mission elements, the grid uses every element of the static model. Either way,
		// each element gets one element item and one bomb item, and a repeated element Id makes
		// Dictionary.Add throw.
		if (missionElements == null)
		{
			var smElements = AppModel.Instance.GetStaticModel<SMElement>();
			foreach(var element in smElements.Values)
			{
				var elementItem = new GridElementItem(element);
				elementItems.Add(element.Id, elementItem);
				elementItemList.Add(elementItem);
				
				var bombItem = new GridBombItem(element);
				bombItems.Add(element.Id, bombItem);
			}
			
			if(AppModel.Instance.AdminModel.prepopulateGridItemEffects)
			{
				ParticleSystemPool.Instance.AddPrepopulatedParticles(new BattleParticleGroup(smElements.Values.ToArray()));
			}
		}
		else
		{
			foreach(var element in missionElements)
			{
				var elementItem = new GridElementItem(element);
				elementItems.Add(element.Id, elementItem);
				elementItemList.Add(elementItem);
				
				var bombItem = new GridBombItem(element);
				bombItems.Add(element.Id, bombItem);
			}
			
			if(AppModel.Instance.AdminModel.prepopulateGridItemEffects)
			{
				ParticleSystemPool.Instance.AddPrepopulatedParticles(new BattleParticleGroup(missionElements));
			}
		}
		
		// Stays subscribed until Destroy is called.
		EventManager.AddListener("GridViewEvent.SWITCH", OnSwitch);
	}
	
	/**
	* Get related model data of elements added for this grid
	*/
	public string[] GetMissionElements()
	{
		// Returns each element item's _id in list order, the same order GetRandomItem indexes
		// into.
		string[] elements = new string[elementItemList.Count];
		for(int i = 0; i < elementItemList.Count; ++i)
		{
			elements [i] = elementItemList [i].Element._id;
		}

		return elements;
	}
	
	public bool CheckCoordsInside(int column, int row)
	{
		return (column >= 0 && column < COLUMNS && row >= 0 && row < ROWS);
	}
	
	/// <summary>
	/// No bounds check; use CheckCoordsInside first for coordinates that may fall off the 6 by 5
	/// board.
	/// </summary>
	public GridItem GetItem(int column, int row)
	{
		return items[column, row];
	}
	
	public void SetItem(int column, int row, GridItem item)
	{
		items[column, row] = item;
	}
	
	public void SwitchItems(int column0, int row0, int column1, int row1)
	{
		GridItem itemTemp = GetItem(column0, row0);
		GridItem itemSwitch = GetItem(column1, row1);
		
		SetItem(column0, row0, itemSwitch);
		SetItem(column1, row1, itemTemp);
	}
	
	public void FillEmpty()
	{
		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				SetItem(column, row, GridItem.EMPTY);
			}
		}
	}
	
	/// <summary>
	/// Rerolls the whole board until GetMatches finds nothing, giving up after 100 tries, so the
	/// board can still hold matches when the loop ends.
	/// </summary>
	public void FillNoMatches()
	{
		int no = 0;
		do
		{
			for(int column = 0; column < COLUMNS; column++)
			{
				for(int row = 0; row < ROWS; row++)
				{
					SetItem(column, row, GetRandomItem());
				}
			}
			no++;
		}
		while(GetMatches().Count > 0 && no < 100);
	}
	
	/// <summary>
	/// Every EMPTY cell gets one item. In scan order, the first bombsToDrop.Count empty cells take
	/// bombs and the rest take random items, and the bag is shuffled before placement. Example:
	/// three EMPTY cells and bombsToDrop of an empty id followed by the fire id give a bag of the
	/// default bomb, the fire bomb and one random item, which is shuffled and written back column
	/// by column. Bomb ids beyond the number of empty cells are ignored.
	/// </summary>
	public void Fill(List<string> bombsToDrop, string defaultBombElementId)
	{
		int addCounter = 0;
		List<GridItem> bag = new List<GridItem>();
		
		// Fill to existing empty slots
		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				if(items[column, row] == GridItem.EMPTY)
				{
					if(addCounter < bombsToDrop.Count)
					{
						// Add bombs as long as there are any in the list
						var bombId = bombsToDrop[addCounter];
						if(String.IsNullOrEmpty(bombId))
						{
							bombId = defaultBombElementId;
						}
						
						// Throws KeyNotFoundException when the id is not one of this grid's
						// elements.
						bag.Add(bombItems[bombId]);
					}
					else
					{
						// Fill reamining slots with random items
						bag.Add(GetRandomItem());
					}
					addCounter++;
				}
			}
		}
		
		// Shuffle
		for(int i0 = 0; i0 < addCounter; i0++)
		{
			// Random.Range with int bounds excludes the upper bound, so both indexes stay inside
			// the bag; the loop performs addCounter random swaps.
			int i1 = UnityEngine.Random.Range(0, addCounter);
			int i2 = UnityEngine.Random.Range(0, addCounter);
			if(i1 != i2)
			{
				GridItem itemTemp1 = bag[i1];
				bag[i1] = bag[i2];
				bag[i2] = itemTemp1;
			}
		}
		
		// Fill
		int fillCounter = 0;
		// This second scan visits the EMPTY cells in the same order as the first, so fillCounter
		// ends at exactly addCounter.
		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				if(items[column, row] == GridItem.EMPTY)
				{
					SetItem(column, row, bag[fillCounter]);
					fillCounter++;
				}
			}
		}
	}
	
	/// <summary>
	/// The template is read row by row: the character for (column, row) sits at row * COLUMNS +
	/// column, so the string needs a character at every EMPTY cell's index, 30 for a full board.
	/// Only EMPTY cells are written.
	/// </summary>
	public void FillFromTemplate(string gridLayoutString)
	{
		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				if(items[column, row] == GridItem.EMPTY)
				{
					string elementForSetup = string.Empty;
					switch (gridLayoutString [row * COLUMNS + column].ToString())
					{
					case "e":
						elementForSetup = "element_earth";
						break;
					case "p":
						elementForSetup = "element_plant";
						break;
					case "v":
						elementForSetup = "element_volt";
						break;
					case "w":
						elementForSetup = "element_water";
						break;
					case "f":
						elementForSetup = "element_fire";
						break;
					case "h":
						elementForSetup = "element_heart";
						break;
					}
					// An id that matches no element item of this grid yields HEAL. This includes
					// letters the switch does not handle, and element_heart unless the grid has
					// that element.
					SetItem(column, row, GetElementOrHealItem(elementForSetup));
				}
			}
		}
	}

	private GridItem GetElementOrHealItem(string element)
	{
		foreach(var elementItem in elementItemList)
		{
			if (elementItem.Element.Id == element) {
				return elementItem;
			}
		}
		return GridItem.HEAL;
	}
	
	/// <summary>
	/// Runs are found per row, then per column. Each non-EMPTY item either extends the current run,
	/// when ItemsMatch says it equals the previous item, or starts a new one. A run is kept when a
	/// differing item or the end of the line closes it with at least MIN_MATCH_ITEM_COUNT items,
	/// and an EMPTY cell resets the run.
	/// </summary>
	public List<Match> GetMatches()
	{
		List<Match> matches = new List<Match>();
		
		// Scan rows
		for (int row = 0; row < ROWS; ++row)
		{
			Match match = new Match();
			// UNDEFINED marks that no run is open yet.
			GridItem prevItem = GridItem.UNDEFINED;
			for (int column = 0; column < COLUMNS; ++column)
			{
				GridItem item = items[column, row];
				if (item == GridItem.EMPTY)
				{
					match = new Match();
					prevItem = GridItem.UNDEFINED;
				}
				else if (prevItem == GridItem.UNDEFINED)
				{
					prevItem = item;
					match.Items.Add(prevItem);
					match.Positions.Add(new Vector2(column, row));
				}
				else if (ItemsMatch(item, prevItem))
				{
					match.Items.Add(item);
					match.Positions.Add(new Vector2(column, row));
					prevItem = item;
				}
				else
				{
					if (match.Items.Count >= MIN_MATCH_ITEM_COUNT)
					{
						matches.Add(match);
					}
					
					match = new Match();
					prevItem = item;
					match.Items.Add(prevItem);
					match.Positions.Add(new Vector2(column, row));
				}
			}
			
			if (match.Items.Count >= MIN_MATCH_ITEM_COUNT && !matches.Contains(match))
			{
				matches.Add(match);
			}
		}
		
		// Scan columns
		for (int column = 0; column < COLUMNS; ++column)
		{
			Match match = new Match();
			GridItem prevItem = GridItem.UNDEFINED;
			for (int row = 0; row < ROWS; ++row)
			{
				GridItem item = items[column, row];
				if (item == GridItem.EMPTY)
				{
					match = new Match();
					prevItem = GridItem.UNDEFINED;
				}
				else if (prevItem == GridItem.UNDEFINED)
				{
					prevItem = item;
					match.Items.Add(prevItem);
					match.Positions.Add(new Vector2(column, row));
				}
				else if (ItemsMatch(item, prevItem))
				{
					match.Items.Add(item);
					match.Positions.Add(new Vector2(column, row));
					prevItem = item;
				}
				else
				{
					if (match.Items.Count >= MIN_MATCH_ITEM_COUNT)
					{
						matches.Add(match);
					}
					
					match = new Match();
					prevItem = item;
					match.Items.Add(prevItem);
					match.Positions.Add(new Vector2(column, row));
				}
			}
			if (match.Items.Count >= MIN_MATCH_ITEM_COUNT && !matches.Contains(match))
			{
				matches.Add(match);
			}
		}
		
		// Pack matches containing similar items
		List<Match> trash = new List<Match>();
		
		// Runs of the same kind that share or touch a cell merge into the first one found. Because
		// match1 grows while the inner loop runs, a run can also join through cells added earlier
		// in that loop. Example: a row run at (0,2),(1,2),(2,2) and a column run at
		// (1,0),(1,1),(1,2) of one element share (1,2) and become one match of five positions.
		foreach(Match match1 in matches)
		{
			if(!trash.Contains(match1))
			{
				foreach(Match match0 in matches)
				{
					if (!trash.Contains(match0) && match0 != match1 && match1.IsPackableWith(match0))
					{
						match1.Pack(match0);
						trash.Add(match0);
					}
				}
			}
		}
		
		// Removal waits until both loops finish, because a foreach over matches cannot change that
		// list.
		foreach(Match match in trash)
		{
			matches.Remove(match);
		}
		
		return matches;
	}
	
	/// <summary>
	/// Two items match when they are the same instance, which covers two HEAL cells and two cells
	/// of one element item. They also match when both are element or bomb items of the same
	/// SMElement, so a bomb matches the plain element it carries.
	/// </summary>
	private bool ItemsMatch(GridItem item1, GridItem item2)
	{
		if (item1 == item2)
		{
			return true;
		}
		
		if (!(item1 is GridBombItem) && !(item1 is GridElementItem) || !(item2 is GridBombItem) && !(item2 is GridElementItem))
		{
			return false;
		}

		SMElement element1 = (item1 is GridBombItem) ? (item1 as GridBombItem).Element : (item1 as GridElementItem).Element;
		SMElement element2 = (item2 is GridBombItem) ? (item2 as GridBombItem).Element : (item2 as GridElementItem).Element;
		
		if(element1 == element2)
		{
			return true;
		}

		return false;
	}
	
	
	
	
	/// <summary>
	/// Works per column from row ROWS - 2 upward, so lower items settle first and upper ones land
	/// on them. Example: a column [A, EMPTY, B, EMPTY, EMPTY] moves B from row 2 to 4, then A from
	/// 0 to 3, and returns those two moves in that order. The vacated cells stay EMPTY for Fill.
	/// </summary>
	public List<GridItemFall> Fall()
	{
		List<GridItemFall> fallItems = new List<GridItemFall>();
		
		for(int c = 0; c < COLUMNS; c++)
		{
			for(int r = ROWS - 2; r >= 0; r--)
			{
				if(items[c, r] != GridItem.EMPTY)
				{
					int rC = r;
					while(items[c, rC + 1] == GridItem.EMPTY)
					{
						rC++;
						// Stops at the last row so items[c, rC + 1] is never read past the board.
						if(rC == ROWS - 1)
						{
							break;
						}
					}
					if(rC != r)
					{
						items[c, rC] = items[c, r];
						items[c, r] = GridItem.EMPTY;
						fallItems.Add(new GridItemFall(c, r, rC, items[c, rC]));
					}
				}
			}
		}
		
		return fallItems;
	}
	
	/// <summary>
	/// Only GridElementItem cells whose element is in fromElements change; bombs and HEAL cells
	/// stay. Each changed cell gets its own random pick from toElements, and a target whose Id is
	/// not in elementItems throws.
	/// </summary>
	public List<GridItemConversion> ConvertToElement(List<SMElement> fromElements, List<SMElement> toElements)
	{
		List<GridItemConversion> convertedItems = new List<GridItemConversion>();
		
		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				GridItem item = items[column, row];
				if(item is GridElementItem)
				{
					GridElementItem elementItem = item as GridElementItem;
					if(fromElements.Contains(elementItem.Element))
					{
						// The random value, scaled by toElements.Count and floored, gives the list
						// index.
						SetItem(column, row, elementItems[toElements[Mathf.FloorToInt(RandomUtils.ValueSingle() * toElements.Count)].Id]);
						convertedItems.Add(new GridItemConversion(column, row));
					}
				}
			}
		}
		
		return convertedItems;
	}
	
	/// <summary>
	/// Same scan as the list overload, but every converted cell gets toElement.
	/// </summary>
	public List<GridItemConversion> ConvertToElement(List<SMElement> fromElements, SMElement toElement)
	{
		List<GridItemConversion> convertedItems = new List<GridItemConversion>();
		
		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				GridItem item = items[column, row];
				if(item is GridElementItem)
				{
					GridElementItem elementItem = item as GridElementItem;
					if(fromElements.Contains(elementItem.Element))
					{
						SetItem(column, row, elementItems[toElement.Id]);
						convertedItems.Add(new GridItemConversion(column, row));
					}
				}
			}
		}
		
		return convertedItems;
	}
	
	/// <summary>
	/// Finds HEAL cells by type rather than by reference, and gives each one its own random element
	/// item from toElements.
	/// </summary>
	public List<GridItemConversion> ConvertFromHeal(List<SMElement> toElements)
	{
		List<GridItemConversion> convertedItems = new List<GridItemConversion>();

		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				GridItem item = items[column, row];
				if(item._Type == GridItemType.HEAL)
				{
					SetItem(column, row, elementItems[toElements[Mathf.FloorToInt(RandomUtils.ValueSingle() * toElements.Count)].Id]);
					convertedItems.Add(new GridItemConversion(column, row));
				}
			}
		}
		
		return convertedItems;
	}
	
	public List<GridItemConversion> ConvertFromHeal(SMElement toElement)
	{
		List<GridItemConversion> convertedItems = new List<GridItemConversion>();

		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				GridItem item = items[column, row];
				if(item._Type == GridItemType.HEAL)
				{
					SetItem(column, row, elementItems[toElement.Id]);
					convertedItems.Add(new GridItemConversion(column, row));
				}
			}
		}
		
		return convertedItems;
	}
	
	/// <summary>
	/// Writes the shared HEAL instance so that GetMatches can match these cells by reference.
	/// </summary>
	public List<GridItemConversion> ConvertToHeal(List<SMElement> fromElements)
	{
		List<GridItemConversion> convertedItems = new List<GridItemConversion>();
		
		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				GridItem item = items[column, row];
				if(item is GridElementItem)
				{
					GridElementItem elementItem = item as GridElementItem;
					if(fromElements.Contains(elementItem.Element))
					{
						SetItem(column, row, GridItem.HEAL);
						convertedItems.Add(new GridItemConversion(column, row));
					}
				}
			}
		}
		
		return convertedItems;
	}
	
	/// <summary>
	/// Copies the cell references into a new array, so later SetItem calls leave the snapshot
	/// unchanged.
	/// </summary>
	public void Save()
	{
		itemBackup = new GridItem[COLUMNS, ROWS];
		for(int column = 0; column < COLUMNS; column++)
		{
			for(int row = 0; row < ROWS; row++)
			{
				itemBackup[column, row] = items[column, row];
			}
		}
	}
	
	public void Restore()
	{
		// The backup array becomes the live board without copying, so changes after Restore also
		// alter the snapshot until Save runs again.
		items = itemBackup;

	}
	
	/// <summary>
	/// Makes two draws per call. The first is compared with healItemProbability; the second, scaled
	/// by elementItemList.Count and floored, picks an element. Example: with probability 0.1 and
	/// five elements, draws 0.4 and 0.5 give index 2, the third element item.
	/// </summary>
	private GridItem GetRandomItem()
	{
		var valueForHealProbability = RandomUtils.ExtraValueDouble();
		var valueForElementProbability = RandomUtils.ExtraValueDouble();
		
		if (RandomItemCount < int.MaxValue) {
			// Both draws are counted even when the item is HEAL and the second draw goes unused.
			RandomItemCount+=2;
			RandomItemValuesSum += valueForHealProbability + valueForElementProbability;

		}

		GridItem item = GridItem.UNDEFINED;
		if(valueForHealProbability < healItemProbability)
		{
			item = GridItem.HEAL;
		}
		else
		{
			item = elementItemList[Mathf.FloorToInt((float)valueForElementProbability * elementItemList.Count)];
		}
		
		return item;
	}
	
	/// <summary>
	/// Expects the event data to carry fromItemView and toItemView as GridItemView objects, and
	/// swaps the model cells at their column and row.
	/// </summary>
	private void OnSwitch(object source, Dictionary<string, object> data)
	{
		var fromItemView = data["fromItemView"] as GridItemView;
		var toItemView = data["toItemView"] as GridItemView;
		
		SwitchItems(fromItemView.column, fromItemView.row, toItemView.column, toItemView.row);
	}
	
	/// <summary>
	/// Removes the handler added in the constructor; until this runs, the grid keeps reacting to
	/// switch events.
	/// </summary>
	public void Destroy()
	{
		EventManager.RemoveListener("GridViewEvent.SWITCH", OnSwitch);
	}
	
	/// <summary>
	/// Renders one text line per row. Elements and HEAL become one letter plus a space, bombs two
	/// letters, and EMPTY or UNDEFINED an x, with two spaces between columns. An element Id outside
	/// the listed ones adds nothing for its cell.
	/// </summary>
	public override string ToString()
	{
		string string_rows = "";
		for (int row = 0; row < ROWS; ++row)
		{
			string string_row = "";
			for (int column = 0; column < COLUMNS; ++column)
			{
				switch(items[column, row]._Type)
				{
				case GridItemType.EMPTY:
				case GridItemType.UNDEFINED:
					string_row += "x ";
					break;
				case GridItemType.ELEMENT:
					switch(((GridElementItem)items[column, row]).Element.Id)
					{
					case "element_earth":
						string_row += "E ";
						break;
					case "element_plant":
						string_row += "P ";
						break;
					case "element_volt":
						string_row += "V ";
						break;
					case "element_water":
						string_row += "W ";
						break;
					case "element_fire":
						string_row += "F ";
						break;
					}
					break;
				case GridItemType.HEAL:
					string_row += "H ";
					break;
				case GridItemType.BOMB:
					switch(((GridBombItem)items[column, row]).Element.Id)
					{
					case "element_earth":
						string_row += "Be";
						break;
					case "element_plant":
						string_row += "Bp";
						break;
					case "element_volt":
						string_row += "Bv";
						break;
					case "element_water":
						string_row += "Bw";
						break;
					case "element_fire":
						string_row += "Bf";
						break;
					}
					break;
				}
				if(column < COLUMNS - 1)
					string_row += "  ";
			}
			string_rows += string_row;
			if(row < ROWS - 1)
				string_rows += "\n";
		}
		return string_rows;
	}
}

/// <summary>
/// One move made by Fall: the item in Column went from FromRow down to ToRow.
/// </summary>
public struct GridItemFall
{
	public int Column { get; private set; }
	public int FromRow { get; private set; }
	public int ToRow { get; private set; }
	public GridItem Item { get; private set; }
	
	public GridItemFall(int column, int fromRow, int toRow, GridItem item)
	{
		Column = column;
		FromRow = fromRow;
		ToRow = toRow;
		Item = item;
	}
}

/// <summary>
/// Cell position reported by the conversion methods for each cell they changed.
/// </summary>
public class GridItemConversion
{
	public int Column { get; private set; }
	public int Row { get; private set; }
	
	public GridItemConversion(int column, int row)
	{
		Column = column;
		Row = row;
	}
}

/// <summary>
/// A group of cells found by GetMatches. Items and Positions are parallel lists, and Items[0]
/// decides the match's kind and element, so these properties need at least one item.
/// </summary>
public class Match
{
	public List<GridItem> Items { get; private set; }
	public List<Vector2> Positions { get; private set; }
	
	public bool IsElementType
	{
		get { return Items[0]._Type == GridItemType.ELEMENT || Items[0]._Type == GridItemType.BOMB; }
	}
	
	public bool IsHealType
	{
		get { return Items[0]._Type == GridItemType.HEAL; }
	}

	/// <summary>
	/// Null for HEAL matches; bomb and element items both report their element.
	/// </summary>
	public SMElement Element
	{
		get { return (Items[0] is GridElementItem) ? (Items[0] as GridElementItem).Element : (Items[0] is GridBombItem) ? (Items[0] as GridBombItem).Element : null; }
	}
	
	public Match()
	{
		Items = new List<GridItem>();
		Positions = new List<Vector2>();
	}
	
	/// <summary>
	/// Adds the other match's cells whose positions are not already present, keeping Items and
	/// Positions aligned.
	/// </summary>
	public void Pack(Match match)
	{
		for (int i = 0; i < match.Items.Count; ++i)
		{
			if (!Positions.Contains(match.Positions[i]))
			{
				Items.Add(match.Items[i]);
				Positions.Add(match.Positions[i]);
			}
		}
	}
	
	/// <summary>
	/// Two matches pack when they are of the same kind, share the same element if they are element
	/// type, and have some pair of positions that is equal or orthogonally adjacent. Adjacent means
	/// the same row with columns at most one apart, or the same column with rows at most one apart.
	/// </summary>
	public bool IsPackableWith(Match match)
	{
		if (IsElementType != match.IsElementType)
		{
			return false;
		}
		else if (IsElementType && match.IsElementType)
		{
			if (Element != match.Element)
			{
				return false;
			}
		}
		
		foreach(Vector2 p0 in Positions)
		{
			foreach(Vector2 p1 in match.Positions)
			{
				if ((p0 == p1) || (Mathf.Abs(p0.x - p1.x) <= 1f && p0.y == p1.y) || (Mathf.Abs(p0.y - p1.y) <= 1f && p0.x == p1.x))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	public override string ToString()
	{
		string str = string.Format("IsElementType: {0}", IsElementType);
		if (IsElementType)
		{
			str += string.Format("\nElement: {0}", Element.Id);
		}
		foreach(Vector2 p in Positions)
		{
			str += string.Format("\n{0}", p);
		}
		return str;
	}
}
