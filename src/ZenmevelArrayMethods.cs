/*
 * Generic array helpers: reset every slot to its default value, and a linear membership test; the
 * constants name comparison results.
 */
using System;

public static class ZenmevelArrayMethods
{

    public const int SORT_PREFER_LEFT = -1;
    public const int SORT_PREFER_NEITHER = 0;
    public const int SORT_PREFER_RIGHT = 1;


    public static void Clear<T>(T[] Array)
    {
        for (int i = 0; i < Array.Length; i++)
            Array[i] = default(T);
    }

    public static bool Contains<T>(T[] Array, T Item)
    {
        if (Array == null)
            return false;
        for (int i = 0; i < Array.Length; i++)
            if (object.Equals(Array[i], Item))
                return true;
        return false;
    }
}
