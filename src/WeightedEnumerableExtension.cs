using System;
using System.Collections.Generic;

public static class WeightedEnumerableExtension
{
    /// <summary>
    /// Lays the weights end to end and returns the item whose span holds point, which is expected
    /// in [0, sum of weights). A point past the end gives the last item. Example: weights 1, 3 and
    /// point 2.5 give the second item.
    /// </summary>
    public static T GetObjectBasedOnWeights<T>(this IEnumerable<T> items, float point, Func<T, float> getWeight)
    {
        float sum = 0f;
        T last = default;
        foreach (T item in items)
        {
            sum += getWeight(item);
            if (point < sum) return item;
            last = item;
        }

        return last;
    }
}
