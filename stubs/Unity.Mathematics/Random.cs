// Stand-in for Unity.Mathematics.Random (Unity.Mathematics package): a small xorshift generator held in a struct, written from the game's callers.
namespace Unity.Mathematics
{
    /// <summary>
    /// 32-bit xorshift; the state advances in place, so calls on a field draw a sequence. The seed
    /// must not be zero (xorshift sticks at 0).
    /// </summary>
    public struct Random
    {
        private uint _state;

        public Random(uint seed)
        {
            _state = seed;
        }

        public uint NextUInt()
        {
            _state ^= _state << 13;
            _state ^= _state >> 17;
            _state ^= _state << 5;
            return _state;
        }
    }
}
