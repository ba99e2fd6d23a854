/*
 * Maps keys to values through a Dictionary for lookup, while a List holds the same pair objects in
 * insertion order for iteration by index. Both collections share one ZenmevelSparseLookupPair per
 * key, so changing a pair's Value is seen through both. Adding, clearing and removing touch both
 * collections to keep them in step.
 */
using System;
using System.Collections.Generic;

public class ZenmevelSparseLookup<K, T>
{
    private readonly System.Collections.Generic.Dictionary<K, ZenmevelSparseLookupPair<K, T>> internalCollection = null;
    private readonly List<ZenmevelSparseLookupPair<K, T>> internalList = null;

    private ZenmevelSparseLookup(int Capacity)
    {
        // A capacity of 0 or less falls back to default-sized collections.
        if (Capacity > 0)
        {
            internalCollection = new Dictionary<K, ZenmevelSparseLookupPair<K, T>>(Capacity);
            internalList = new List<ZenmevelSparseLookupPair<K, T>>(Capacity);
        }
        else
        {
            internalCollection = new Dictionary<K, ZenmevelSparseLookupPair<K, T>>();
            internalList = new List<ZenmevelSparseLookupPair<K, T>>();
        }
    }

    public static ZenmevelSparseLookup<K, T> Create()
    {
        ZenmevelSparseLookup<K, T> toReturn = new ZenmevelSparseLookup<K, T>(0);
        return toReturn;
    }

    public static ZenmevelSparseLookup<K, T> Create(int Capacity)
    {
        ZenmevelSparseLookup<K, T> toReturn = new ZenmevelSparseLookup<K, T>(Capacity);
        return toReturn;
    }

    public void AddPair(K Key, T Item)
    {
        ZenmevelSparseLookupPair<K, T> item;
        // An existing key keeps its pair object and its list position; only the value changes.
        if (internalCollection.ContainsKey(Key))
        {
            //just overwrite it
            item = internalCollection[Key];
            item.Value = Item;
        }
        else
        {
            item = new ZenmevelSparseLookupPair<K, T>();
            item.Key = Key;
            item.Value = Item;
            internalCollection.Add(Key, item);
            internalList.Add(item);
        }
    }

    public T GetItemForKey(K Key)
    {
        // A missing key returns default(T), which for reference types looks the same as a stored
        // null; GetHasKey tells the two apart.
        if (!internalCollection.ContainsKey(Key))
            return default(T);
        return internalCollection[Key].Value;
    }

    public bool GetHasKey(K Key)
    {
        return internalCollection.ContainsKey(Key);
    }

    public int GetPairCount()
    {
        return internalCollection.Count;
    }

    public ZenmevelSparseLookupPair<K, T> GetPairByIndex(int Index)
    {
        // The index follows insertion order after removals: after adding A, B and C and removing
        // B, index 1 is C.
        return internalList[Index];
    }

    public void Clear()
    {
        internalCollection.Clear();
        internalList.Clear();
    }

    public void RemovePairByKey(K Key)
    {
        internalCollection.Remove(Key);
        // Linear scan of the list, stopping at the first pair whose key equals the removed key.
        for (int i = 0; i < internalList.Count; i++)
        {
            if (internalList[i].Key.Equals(Key))
            {
                internalList.RemoveAt(i);
                break;
            }
        }
    }

    public void SetItemForKey(K Key, T Item)
    {
        if (!internalCollection.ContainsKey(Key))
            AddPair(Key, Item);
        internalCollection[Key].Value = Item;
    }
    
}
