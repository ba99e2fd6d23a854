/*
 * Holds weighted items for random draws: each distinct item is stored once with a count, and
 * totalCount keeps the sum of all counts. A draw rolls from 1 to totalCount and walks the list,
 * subtracting counts until the roll is used up, so items are chosen in proportion to their counts.
 * Draws can leave the bag unchanged or take one copy out, removing the entry when its count
 * reaches zero.
 */
using System.Collections.Generic;

public class ZenmevelRandomDrawBag<T>
{
	private readonly List<RefPair<T, int>> internalList = new List<RefPair<T, int>>();

	/// <summary>
	/// Must always equal the sum of the stored counts, since draws roll against it.
	/// </summary>
	private int totalCount = 0;

	private ZenmevelRandomDrawBag()
	{
	}

	public static ZenmevelRandomDrawBag<T> Create()
	{
		ZenmevelRandomDrawBag<T> result = new ZenmevelRandomDrawBag<T>();
		return result;
	}

	public void AddItem(T Item, int Count)
	{
		// Zero or negative counts are ignored, so no entry can hold a non-positive weight.
		if (Count <= 0)
		{
			return;
		}
		int existingIndex = GetIndexOfItem(Item);
		if (existingIndex >= 0)
		{
			// Adding an item already present raises its existing count instead of adding a second
			// entry.
			internalList[existingIndex].RightItem += Count;
		}
		else
		{
			internalList.Add(RefPair<T, int>.Create(Item, Count));
		}
		totalCount += Count;
	}

	public int InternalListSize => internalList.Count;

	public T GetInternalListItemAtIndex(int Index)
	{
		return internalList[Index].LeftItem;
	}

	public void AddItems(int Count, params T[] Items)
	{
		for (int i = 0; i < Items.Length; i++)
		{
			AddItem(Items[i], Count);
		}
	}

	public void CopyFrom(ZenmevelRandomDrawBag<T> OtherBag)
	{
		Clear();
		for (int i = 0; i < OtherBag.internalList.Count; i++)
		{
			// New pairs are created so changes to this bag's counts do not affect OtherBag.
			internalList.Add(RefPair<T, int>.Create(OtherBag.internalList[i].LeftItem, OtherBag.internalList[i].RightItem));
		}
		totalCount = OtherBag.totalCount;
	}

	public T PickRandomItemAndReplace(MersenneTwister RandomToUse)
	{
		if (internalList.Count == 0)
		{
			return default(T);
		}
		// The loop stops once roll reaches zero or below. E.g. counts 2 and 3: values 1-2 pick the
		// first, 3-5 the second.
		int roll = RandomToUse.NextWithInclusiveUpperBound(1, totalCount);
		for (int i = 0; i < internalList.Count; i++)
		{
			RefPair<T, int> refPair = internalList[i];
			roll -= refPair.RightItem;
			if (roll <= 0)
			{
				return refPair.LeftItem;
			}
		}
		ZenmevelDebugging.ZenmevelDebugLog("ZenmevelRandomDrawBag.PickRandomItemAndReplace did not pick an item, returning default value", Verbosity.Silent);
		return default(T);
	}

	public T PickRandomItemAndDoNotReplace(MersenneTwister RandomToUse)
	{
		if (internalList.Count == 0)
		{
			return default(T);
		}
		int roll = RandomToUse.NextWithInclusiveUpperBound(1, totalCount);
		for (int i = 0; i < internalList.Count; i++)
		{
			RefPair<T, int> refPair = internalList[i];
			roll -= refPair.RightItem;
			if (roll <= 0)
			{
				T leftItem = refPair.LeftItem;
				// Takes one copy out: counts 2 and 3 become 1 and 3, with totalCount going from 5
				// to 4.
				refPair.RightItem--;
				totalCount--;
				if (refPair.RightItem <= 0)
				{
					// An entry whose count hits zero is removed so the walk never passes
					// zero-weight entries.
					internalList.RemoveAt(i);
				}
				return leftItem;
			}
		}
		ZenmevelDebugging.ZenmevelDebugLog("ZenmevelRandomDrawBag.PickRandomItemAndDoNotReplace did not pick an item, returning default value", Verbosity.Silent);
		return default(T);
	}

	public void Clear()
	{
		internalList.Clear();
		totalCount = 0;
	}

	public bool GetHasItems()
	{
		return totalCount > 0;
	}

	public int GetIndexOfItem(T Item)
	{
		for (int i = 0; i < internalList.Count; i++)
		{
			if (internalList[i].LeftItem.Equals(Item))
			{
				return i;
			}
		}
		return -1;
	}

	public T GetItemByIndex(int Index)
	{
		// Out-of-range indexes give the default value, while GetInternalListItemAtIndex lets the
		// list indexer throw.
		if (Index < 0 || Index >= internalList.Count)
		{
			return default(T);
		}
		return internalList[Index].LeftItem;
	}

	public bool GetHasItem(T Item)
	{
		for (int i = 0; i < internalList.Count; i++)
		{
			if (internalList[i].LeftItem.Equals(Item))
			{
				return true;
			}
		}
		return false;
	}

	public int GetTotalCountOfItemInListHasItem(T Item)
	{
		int itemCount = 0;
		for (int i = 0; i < internalList.Count; i++)
		{
			RefPair<T, int> refPair = internalList[i];
			if (refPair.LeftItem.Equals(Item))
			{
				itemCount += refPair.RightItem;
			}
		}
		return itemCount;
	}

	public void RemoveAnyItemsMatching(T Item)
	{
		for (int i = 0; i < internalList.Count; i++)
		{
			if (internalList[i].LeftItem.Equals(Item))
			{
				// totalCount is reduced by the removed count to keep the sum correct.
				totalCount -= internalList[i].RightItem;
				internalList.RemoveAt(i);
				// Steps back so the entry moved into slot i by RemoveAt is checked too.
				i--;
			}
		}
	}
}
