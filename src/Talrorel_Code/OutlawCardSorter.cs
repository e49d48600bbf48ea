/*
 * Sorts lists of outlaw cards in place by a chosen option, looking up one shared comparer per
 * option in a table built once by the static constructor. Every comparer reads the card's
 * CustomData as a UserOutlaw, so each card must carry one. The stat comparers rebuild level-scaled
 * Outlaw objects on every comparison and order the highest value first.
 */
using System;
using System.Collections.Generic;

public static class OutlawCardSorter
{
	/// <summary>
	/// One comparer per sorting option; an option missing from this table makes Sort throw
	/// KeyNotFoundException.
	/// </summary>
	private static Dictionary<OutlawSortingOption, IComparer<OutlawCardView>> comparers;

	static OutlawCardSorter()
	{
		comparers = new Dictionary<OutlawSortingOption, IComparer<OutlawCardView>>
			{
				{ OutlawSortingOption.Rank, new OutlawRankComparer() },
				{ OutlawSortingOption.Attack, new OutlawAttackComparer() },
				{ OutlawSortingOption.Defence, new OutlawDefenceComparer() },
				{ OutlawSortingOption.Health, new OutlawHealthComparer() },
				{ OutlawSortingOption.Recovery, new OutlawRecoveryComparer() },
				{ OutlawSortingOption.Rarity, new OutlawRarityComparer() },
				{ OutlawSortingOption.SpaceCost, new OutlawSpaceCostComparer() },
				{ OutlawSortingOption.Element, new OutlawElementComparer() },
				{ OutlawSortingOption.None, new OutlawDefaultComparer() }
			};
	}

	public static void Sort(List<OutlawCardView> cards, OutlawSortingOption sortingOption)
	{
		// List.Sort is not stable, so cards that compare equal can come out in any order.
		cards.Sort(comparers[sortingOption]);
	}
}

/// <summary>
/// Squad members first, then element id in ordinal order.
/// </summary>
public class OutlawDefaultComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;

		int xInSquad = Convert.ToInt32(AppModel.Instance._User.IsUserOutlawSquad(xa));
		int yInSquad = Convert.ToInt32(AppModel.Instance._User.IsUserOutlawSquad(ya));

		// Flags are 1 or 0; a squad member x against a non-member y gives 0 - 1 = -1, placing x
		// first.
		if(xInSquad != yInSquad)
		{
			return yInSquad - xInSquad;
		}

		return string.Compare(xa.Outlaw._element.Id, ya.Outlaw._element.Id, StringComparison.Ordinal);
	}
}

public class OutlawAttackComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;
		// Stats are recomputed from level and ability level on each call, so the sort uses base
		// stats, not any ability-modified values.
		var xOutlaw = new Outlaw(xa.Outlaw, xa.Level, xa.AbilityLevel);
		var yOutlaw = new Outlaw(ya.Outlaw, ya.Level, ya.AbilityLevel);

		// Reversed subtraction sorts descending: attack 120 against 90 gives 90 - 120 = -30, so x
		// goes first.
		return yOutlaw.Attack - xOutlaw.Attack;
	}
}

public class OutlawRecoveryComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;
		var xOutlaw = new Outlaw(xa.Outlaw, xa.Level, xa.AbilityLevel);
		var yOutlaw = new Outlaw(ya.Outlaw, ya.Level, ya.AbilityLevel);

		return yOutlaw.Recovery - xOutlaw.Recovery;
	}
}

public class OutlawHealthComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;
		var xOutlaw = new Outlaw(xa.Outlaw, xa.Level, xa.AbilityLevel);
		var yOutlaw = new Outlaw(ya.Outlaw, ya.Level, ya.AbilityLevel);

		return yOutlaw.HP - xOutlaw.HP;
	}
}

public class OutlawDefenceComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;
		var xOutlaw = new Outlaw(xa.Outlaw, xa.Level, xa.AbilityLevel);
		var yOutlaw = new Outlaw(ya.Outlaw, ya.Level, ya.AbilityLevel);

		return yOutlaw.Defense - xOutlaw.Defense;
	}
}

public class OutlawRarityComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;

		// Higher rarity first.
		return ya.Outlaw.rarity - xa.Outlaw.rarity;
	}
}

public class OutlawSpaceCostComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;

		// Higher space cost sorts first; equal costs return 0.
		if(xa.Outlaw.spaceCost < ya.Outlaw.spaceCost)
		{
			return 1;
		}
		else if(xa.Outlaw.spaceCost > ya.Outlaw.spaceCost)
		{
			return -1;
		}
		
		return 0;
	}
}

public class OutlawRankComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;

		// Higher level first.
		return ya.Level - xa.Level;
	}
}

public class OutlawElementComparer : IComparer<OutlawCardView>
{
	public int Compare(OutlawCardView x, OutlawCardView y)
	{
		var xa = x.CustomData as UserOutlaw;
		var ya = y.CustomData as UserOutlaw;
		
		// Ascending ordinal order of element id, with no tie-break.
		return string.Compare(xa.Outlaw._element.Id, ya.Outlaw._element.Id, StringComparison.Ordinal);
	}
}
