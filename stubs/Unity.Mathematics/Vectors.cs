// Stand-in for Unity.Mathematics float2 and int2 (Unity.Mathematics package): small value vectors, written from the game's callers.
#pragma warning disable CS8981 // the package's own lower-case type names
namespace Unity.Mathematics
{
    /// <summary>
    /// Converts implicitly FROM UnityEngine.Vector2 only: with both directions, as in the real
    /// package, Map's `float2 * Vector2` would be an ambiguous operator.
    /// </summary>
    public struct float2
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float2 operator +(float2 a, float2 b)
        {
            return new float2(a.x + b.x, a.y + b.y);
        }

        /// <summary>Component-wise.</summary>
        public static float2 operator *(float2 a, float2 b)
        {
            return new float2(a.x * b.x, a.y * b.y);
        }

        public static implicit operator float2(UnityEngine.Vector2 v)
        {
            return new float2(v.x, v.y);
        }

        public static implicit operator float2(int2 v)
        {
            return new float2(v.x, v.y);
        }

        public override string ToString()
        {
            return $"float2({x}f, {y}f)";
        }
    }

    public struct int2
    {
        public int x;
        public int y;

        public int2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return $"int2({x}, {y})";
        }
    }
}
