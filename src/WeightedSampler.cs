/*
 * Yields items in weighted random order without repeats, each draw weighted by GetWeight over the
 * items still left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeightedSampler<T>
{
    private HashSet<T> set;

    private System.Random random;

    private Func<T, float> GetWeight;

    public WeightedSampler(IEnumerable<T> items, System.Random random, Func<T, float> GetWeight)
    {
        // Duplicate items collapse here, and enumeration empties this set, so a second pass yields
        // nothing.
        set = new HashSet<T>(items);
        this.random = random;
        this.GetWeight = GetWeight;
    }

    public IEnumerable<T> ItemsWithoutReplacement()
    {
        while (set.Count > 0)
        {
            // The total is recomputed each draw; for example, weights 1 and 3 give 4, then only
            // the remaining weight.
            float totalWeight = set.Sum(GetWeight);
            float point = (float)random.NextDouble() * totalWeight;
            T objectBasedOnWeights = set.GetObjectBasedOnWeights(point, GetWeight);
            set.Remove(objectBasedOnWeights);
            yield return objectBasedOnWeights;
        }
    }
}
