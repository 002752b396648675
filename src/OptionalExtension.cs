/*
 * Unwraps a nullable struct into an out value, giving default and false when empty.
 */
using UnityEngine;

public static class OptionalExtension
{
    public static bool TryGet<T>(this T? optional, out T obj) where T : struct
    {
        if (optional.HasValue)
        {
            obj = optional.Value;
            return true;
        }

        obj = default;
        return false;
    }
}
