/*
 * Typed wrapper over the framework's structural equality comparer, so arrays and other
 * IStructuralEquatable values compare and hash element by element in generic collections. Default
 * creates one instance per T on first read and caches it.
 */
using System.Collections.Generic;
using System.Collections;
using System;

public class StructuralEqualityComparer<T> : System.Collections.Generic.IEqualityComparer<T>
{
    private static StructuralEqualityComparer<T> defaultComparer;

    public static StructuralEqualityComparer<T> Default
    {
        get
        {
            StructuralEqualityComparer<T> comparer = defaultComparer;
            if (comparer == null)
            {
                comparer = new StructuralEqualityComparer<T>();
                defaultComparer = comparer;
            }
            return comparer;
        }
    }

    public bool Equals(T x, T y)
    {
        return System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(x, y);
    }

    public int GetHashCode(T obj)
    {
        return System.Collections.StructuralComparisons.StructuralEqualityComparer.GetHashCode(obj);
    }
}
