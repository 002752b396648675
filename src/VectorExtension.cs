using UnityEngine;

public static class VectorExtension
{
    /// <summary>
    /// Drops z.
    /// </summary>
    public static Vector2 two(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
}
