/*
 * Adds a Resize that truncates or pads a list and an in-place Fisher–Yates Shuffle.
 */
using System;
using System.Collections.Generic;

public static class ListExtension
{
    public static void Resize<T>(this List<T> list, int sz, Func<T> construct = null)
    {
        if (sz < list.Count)
        {
            list.RemoveRange(sz, list.Count - sz);
        }
        else if (sz > list.Count)
        {
            if (sz > list.Capacity)//this bit is purely an optimisation, to avoid multiple automatic capacity changes.
                list.Capacity = sz;
            // Pads with construct() results, one call per new slot, or with default(T) when no
            // factory is given; growing from 2 to 5 adds three.
            while (sz > list.Count)
            {
                if(construct != null)
                    list.Add(construct());
                else
                    list.Add(default(T));
            }
        }
    }

    private static System.Random rng = new System.Random();

    public static void Shuffle<T>(this IList<T> list, System.Random rng = null)
    {
        if (rng == null)
            rng = ListExtension.rng;
        int n = list.Count;
        // Walks n down from the end, swapping each slot with a random index at or below it; lists
        // of 0 or 1 items stay untouched.
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            (list[n], list[k]) = (list[k], list[n]);
        }
    }
}
