// Stand-in for Unity.Mathematics.math (Unity.Mathematics package): the maths functions the game calls, written from the game's callers.
#pragma warning disable CS8981 // the package's own lower-case type names
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public static int2 abs(int2 x)
        {
            return new int2(Math.Abs(x.x), Math.Abs(x.y));
        }

        /// <summary>The larger component.</summary>
        public static int cmax(int2 x)
        {
            return Math.Max(x.x, x.y);
        }

        /// <summary>-1, 0 or 1, as an int (it feeds Vector2Int).</summary>
        public static int sign(int x)
        {
            return Math.Sign(x);
        }

        /// <summary>Radians to degrees.</summary>
        public static float degrees(float x)
        {
            return x * (180f / MathF.PI);
        }

        public static float atan2(float y, float x)
        {
            return MathF.Atan2(y, x);
        }
    }
}
