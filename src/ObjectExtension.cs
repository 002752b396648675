/*
 * Returns real null for Unity objects that compare equal to null.
 */
using UnityEngine;

public static class ObjectExtension
{
    public static T csnull<T>(this T obj) where T : UnityEngine.Object
    {
        return obj == null ? null : obj;
    }
}
