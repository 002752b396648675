using Unity.Mathematics;
using UnityEngine;

public static class Util
{
    public static int2 ToInt2(Vector2Int v)
    {
        return new int2(v.x, v.y);
    }

    /// <summary>
    /// Destroys at the end of the frame in play mode, and at once in the editor, where a deferred
    /// destroy is not allowed.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (Application.isPlaying) Object.Destroy(obj);
        else Object.DestroyImmediate(obj);
    }
}
